/*
 * Also fires the sound event on every play callback of an AnimatePeriodicallyInTime, looked up on
 * this object if not assigned, and unhooks it on Cleanup.
 */
using UnityEngine;



namespace TelmeLor.Complementary {
	public class OpenSpaceAudioSourceLightening : OpenSpaceAudioSource {

		public AnimatePeriodicallyInTime animScript;

		public override void Initialize () {
			if(animScript == null) {
				animScript = GetComponent<AnimatePeriodicallyInTime>();
			}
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
