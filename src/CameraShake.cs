using UnityEngine;
using System.Collections;

namespace TelmeLor {
	// Shakes the camera
	public class CameraShake : MonoBehaviourBase
	{
		//Flag if the camera is currently shaking
		private bool isShaking = false;
		
		/// <summary>
		/// Sideways offset in local units for the first cycle.
		/// </summary>
		[SerializeField]
		float startingShakeDistance = 0.8f;
		
		/// <summary>
		/// Multiplies the offset after each full cycle. At 0.5 the cycles run 0.8, 0.4, 0.2.
		/// </summary>
		[SerializeField]
		float decreasePercentage = 0.5f;
		
		/// <summary>
		/// Radians per second. At 55 one cycle of 2π lasts about 0.11 s.
		/// </summary>
		[SerializeField]
		float shakeSpeed = 55.0f;
		
		/// <summary>
		/// Counted down by one per cycle, so it must be a whole number for the loop to end.
		/// </summary>
		[SerializeField]
		float numberOfShakes = 3.0f;
	
		//Shake the camera potentially when something happens
		public void Shake()
		{
			// A second shake while one is running is dropped, so the saved rest position stays
			// correct.
			if(!isShaking)
				StartCoroutine(DoShake());
		}
	
		protected IEnumerator DoShake()
		{
			//Set the flag to true so we don't corrupt our original position
			isShaking = true;
			
			float hitTime = Time.time;
			
			// Local position, so the shake rides along with a moving parent.
			Vector3 originalPosition = transform.localPosition;
			
			float shake = numberOfShakes;
			float shakeDistance = startingShakeDistance;
			while(shake != 0)
			{
				//How long has the shake been going
				float timer = (Time.time - hitTime) * shakeSpeed;
				
				//Changes the x value
				transform.localPosition = new Vector3(originalPosition.x + Mathf.Sin(timer) * shakeDistance, transform.localPosition.y, transform.localPosition.z);
				
				// One full sine cycle is done. The clock restarts, the offset shrinks and one
				// cycle is used up.
				if(timer > Mathf.PI*2)
				{
					hitTime = Time.time;
					shakeDistance *= decreasePercentage;
					shake--;
				}
				
				// Waits one frame.
				yield return true;
			}
			
			// Snaps back exactly, since the last frame can leave a small sine offset.
			transform.localPosition = originalPosition;
			isShaking = false;
		}
	}
}
