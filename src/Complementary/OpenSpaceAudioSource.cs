/*
 * Plays a named 3D sound event on Initialize and a stop event on Cleanup. Both play at
 * centerOverride when it is set, otherwise at this object. Subclasses override fireEvent and
 * StopEvent.
 */
using UnityEngine;



namespace TelmeLor.Complementary {
	public class OpenSpaceAudioSource : MonoBehaviourBase {
	
		public string eventName;
		public string stopEventName;
		public GameObject centerOverride = null;
		
		protected bool _initialized = false;
		
		public virtual void Initialize () {
			_initialized = true;
			fireEvent();
		}
		
		public virtual void fireEvent () {
			// An empty name skips playback.
			if(eventName.CompareTo(string.Empty) == 0) {
				return;
			}
			AudioManager.Play3DSound(eventName, (centerOverride == null ? gameObject : centerOverride));
		}
		
		public virtual void StopEvent () {
			if(stopEventName.CompareTo(string.Empty) == 0) {
				return;
			}
			AudioManager.Play3DSound(stopEventName, (centerOverride == null ? gameObject : centerOverride));
		}
		
		public override void Cleanup ()
		{
			_initialized = false;
			StopEvent();
			base.Cleanup ();
		}
	}
}
