/*
 * Plays one sound event from several marker transforms at once. Initialize builds a position array
 * from each marker's position and forward vector. After Initialize, unless isStatic is set, Update
 * refreshes the array every frame and pushes it to the audio manager.
 */
using UnityEngine;



namespace TelmeLor.Complementary {
	public class OpenSpaceAudioSourceMultiPos : OpenSpaceAudioSource {
		public Transform[] positionMarkers;
		
		public bool isStatic = false;
		
		AkPositionArray positionArray;

		public override void Initialize () {
			positionArray = new AkPositionArray((uint)positionMarkers.Length);
			for(int i = 0; i < positionMarkers.Length; i++) {
				positionArray.Add(positionMarkers[i].position, positionMarkers[i].forward);
			}
			
			// Runs after the array is filled, since base.Initialize calls fireEvent, which passes
			// positionArray on.
			base.Initialize ();
		}
		
		public override void fireEvent () {
			if(eventName != string.Empty) {
				AudioManager.Play3DSoundMultiPosition(eventName, gameObject, positionArray, positionMarkers.Length, MultiPositionType.MultiPositionType_MultiSources);
			}
		}
		
		public override void StopEvent () {
			if(!string.IsNullOrEmpty(stopEventName)) {
				AudioManager.Play3DSound(stopEventName, gameObject);
			}
		}
		
		void Update () {
			if((!isStatic) && (_initialized == true)) {
				for(int i = 0; i < positionMarkers.Length; i++) {
					positionArray.Update(i, positionMarkers[i].position, positionMarkers[i].forward);
				}
				AudioManager.Update3DSoundMultiPosition(gameObject, positionArray, positionMarkers.Length, MultiPositionType.MultiPositionType_MultiSources);
			}
		}

	}
}
