using UnityEngine;

using TelmeLor;
using TelmeLor.Complementary;
namespace TelmeLor
{
	/// <summary>
	/// Once the tunnel target comes within range, eases the art camera's far clip toward
	/// NewDrawDistance and then destroys itself.
	/// </summary>
	public class ArtCameraDrawDistanceTrigger : MonoBehaviourBase 
	{	
		public float DistanceToTrigger;
		float _distanceToTarget;
		public GameObject _target;
		bool _initialized;
		bool _triggered;
		
		public float NewDrawDistance;
		public float LerpSpeed;
		Camera _artCameraRef;
		
		public AnimationCurve SpeedCurve;
		
		
		void Start () 
		{
		
		}

		void Update () 
		{
			if(_triggered && _initialized)
			{
				// The step size is scaled by SpeedCurve, which is evaluated at the current far
				// clip as a fraction of the target.
				_artCameraRef.farClipPlane = Mathf.Lerp( _artCameraRef.farClipPlane, NewDrawDistance, LerpSpeed*Time.deltaTime* SpeedCurve.Evaluate(_artCameraRef.farClipPlane/NewDrawDistance));
				// Stops within 1 unit of the target, because lerping only ever approaches it. This
				// check assumes the far clip is increasing.
				if(_artCameraRef.farClipPlane >= NewDrawDistance-1)
				{
					Destroy(gameObject);
				}
			}
			
			if(!_initialized || _triggered) {
				return;
			}
			
			_distanceToTarget = (transform.position - SingletonMonoBase<TunnelGeneratorGame>.Instance.GetCurrentTarget().transform.position).sqrMagnitude;
			
			if(_distanceToTarget < DistanceToTrigger*DistanceToTrigger && !_triggered)
			{
				_triggered = true;
				// Detached so that parent-side cleanup does not remove it while the lerp is still
				// running.
				transform.parent = null;
			}
			
		}
		

		#region IBase Interface
		
		//Default value must be assigned before entering InitOnce
		public override void InitOnce() {
			if(!isInitOnceDone) {

			}
			
			base.InitOnce ();
		}
		
		
		public void Initialize(GameObject target, Camera artCameraRef) {
			_target = target;
			_initialized = true;
			_triggered = false;
			_artCameraRef = artCameraRef;
		}

		public override void Init() {
			_initialized = false;
			
			base.Init ();
		}
		
		public override void Cleanup() {
			StopAllCoroutines();
			base.Cleanup ();
		}
		
		#endregion
	}
}
