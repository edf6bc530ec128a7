/*
 * Hooks fireEvent to each play callback of an AnimatePeriodicallyInTime on this object, and
 * removes the hook on Cleanup.
 */
using UnityEngine;

namespace TelmeLor.Complementary {
	public class OpenSpaceAudioSourceMultiPosLightening : OpenSpaceAudioSourceMultiPos {

		AnimatePeriodicallyInTime animScript;
		
		public override void Initialize ()
		{
			animScript = GetComponent<AnimatePeriodicallyInTime>();
			if(animScript != null) {
				animScript.playCallback += fireEvent;
			}
			base.Initialize ();
		}
		
		public override void Cleanup ()
		{
			if(animScript != null) {
				animScript.playCallback -= fireEvent;
			}
			base.Cleanup ();
		}
	}
}
