/*
 * Manages the art, gameplay and trail cameras under this rig. InitOnce gives all three the shared
 * viewport rect from MainController. Init pins the art and gameplay cameras to the rig's origin
 * and detaches the trail camera, and Cleanup reattaches it. CameraLerpToTarget starts an eased
 * return of the art and gameplay cameras to the rig's origin, which Update drives until both
 * arrive.
 */
using UnityEngine;

namespace TelmeLor.Complementary {
	public class CameraSystemController : MonoBehaviourBase {	
		
		public bool DebugMode = false;
		
		public Camera ArtCamera;
		public Camera GameplayCamera;
		public Camera TrailCamera;
		
		public CameraShake cameraShake;
		
		GameObject _lerpTarget = null;
		bool _isLerping = false;
		
		float _targetBlur = 0.0f;
		MotionBlur _blurRef;
		
		
		/// <summary>
		/// Ignores the call while a lerp is running. The target is stored, but Update moves the
		/// cameras toward the local origin.
		/// </summary>
		void startCameraLerp(GameObject target) {
			if(_isLerping == true)
				return;
			_isLerping = true;
			_lerpTarget = target;

		}
		
		public void CameraLerpToTarget(GameObject target) {
			if(_isLerping == true)
				return;
			startCameraLerp(target);
		}
		
		public override void InitOnce ()
		{
			if(!isInitOnceDone) {
				if(DebugMode == false) {
					Rect cameraRect = MainController.Instance.cameraRect;
					
					ArtCamera.rect = cameraRect;
					GameplayCamera.rect = cameraRect;
					TrailCamera.rect = cameraRect;
				}		
			}
			
			base.InitOnce ();
		}
		
		public override void Init ()
		{
			// Cancels any running lerp, since the cameras are snapped to the origin below.
			_isLerping = false;

			ArtCamera.transform.parent = transform;
			ArtCamera.transform.localPosition = Vector3.zero;
			ArtCamera.transform.localRotation = Quaternion.identity;
			
			GameplayCamera.transform.parent = transform;
			GameplayCamera.transform.localPosition = Vector3.zero;
			GameplayCamera.transform.localRotation = Quaternion.identity;
			
			// The child camera operates independent of its parent - we have to do this, otherwise it'll turn jittery when parented to the dragon
			TrailCamera.transform.parent = null;
			TrailCamera.transform.localPosition = Vector3.zero;
			
			base.Init ();
		}
		
		public override void Cleanup ()
		{			
			TrailCamera.transform.parent = transform;
			TrailCamera.transform.localPosition = Vector3.zero;
		
			base.Cleanup ();
		}
		
		protected override void Awake ()
		{
			base.Awake ();
		}
				
		protected override void Start ()
		{
			base.Start ();
		}
		
		protected virtual void Update() {
			
			if(_isLerping == true) {
				// Each frame covers deltaTime of the remaining distance, so at 60 fps a 1-unit
				// offset drops to about 0.98 after one frame. Unity's approximate Vector3 equality
				// below then ends the lerp.
				ArtCamera.transform.localPosition = Vector3.Lerp(ArtCamera.transform.localPosition, Vector3.zero, Time.deltaTime * 1.0f);
				GameplayCamera.transform.localPosition = Vector3.Lerp(GameplayCamera.transform.localPosition, Vector3.zero, Time.deltaTime * 1.0f);
				if(	ArtCamera.transform.localPosition == Vector3.zero	&&
					GameplayCamera.transform.localPosition == Vector3.zero
				) {
					_isLerping = false;
				}
			}
		}

		public void SetTargetBlur(float t) {
			_targetBlur = t;
		}
	}		
}
