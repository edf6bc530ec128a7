using UnityEngine;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Moves the fish-and-bird pair forward along world Z and switches their trails and states when
	/// the two come within distanceForGreenColorChange of each other.
	/// </summary>
	public class PlayerSystemController : MonoBehaviourBase 
	{

		#region IBase Interface

		//Default value must be assigned before entering InitOnce
		public override void InitOnce() {
			// Caches the transform only on the first InitOnce, so later calls keep the same
			// reference.
			if(!isInitOnceDone) {
				_mTrans = transform;
				_currentPosition = Vector3.zero;
			}
			
			base.InitOnce ();
		}

		public override void Init() {
			//Reinitialize the default value on every Init()
			moveSpeed = 0f;
			targetSpeed = 0f;
			state = PlayerSystemState.Normal;
			birdAndFishMet = false;
			// Resets the Z progress so the next Update starts from the origin along Z.
			_currentPosition = Vector3.zero;

			// The controllers are only set through SetFishAndBird, so Init can run before they
			// exist.
			if(fishController != null && birdController != null)
			{
				birdController.ChangeTrailsToNormal();
				fishController.ChangeTrailsToNormal();
				birdController.SetGreenRatio(1f);
				fishController.SetGreenRatio(1f);
			}
			
			base.Init ();
		}

		public override void Cleanup() {
			base.Cleanup ();
		}

		#endregion
		
		#region Refs Copied by Reference

		#endregion

		#region Refs Allocated Inside InitOnce

		#endregion

		private float moveSpeed;
		public float targetSpeed;
		private float accelFactor = 8f;

		public float distanceForGreenColorChange = 6f;

		public bool isSlipStreamTest = false;

		[HideInInspector] public BezierCurvePoint3D pointData = new BezierCurvePoint3D();
		public float currentIntervalTime = 1f;
		public float surviveTime = 4f;

		public bool DebugMode = false;
		public Transform attachedTrans;
		public Vector3 attachedOffset;

		private Transform _mTrans;
		private PlayerSystemState state;
		private FishController fishController;
		private BirdController birdController;
		public float distBetweenBirdAndFish = 0f;
		bool birdAndFishMet;
		private Vector3 _forward = new Vector3(0,0,1);
		private Vector3 _currentPosition;

		protected virtual void Update() {
			// DebugMode ignores the Character time scale, so a paused or slowed scale does not
			// stall movement while debugging.
			float deltaTime = Time.deltaTime * (DebugMode ? 1f : TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Character));
			UpdateSpeed (deltaTime);
			UpdatePosition (deltaTime);
			
			if(fishController != null && birdController != null)
			{
				// This is a squared distance, so it is always compared against the squared
				// threshold, which saves a square root.
				distBetweenBirdAndFish = (fishController.gameObject.transform.position - birdController.gameObject.transform.position).sqrMagnitude;
				// The ratio is the squared distance over the squared threshold, clamped to 0..1.
				// With a threshold of 6 and a distance of 3 it is 9/36 = 0.25. A smaller value
				// means the pair is closer.
				float ratio =  Mathf.Clamp(distBetweenBirdAndFish/(distanceForGreenColorChange*distanceForGreenColorChange),0,1);
				
				// Both objects must be active. Otherwise a hidden partner would still turn the
				// trails green.
				if (distBetweenBirdAndFish < distanceForGreenColorChange*distanceForGreenColorChange && fishController.gameObject.activeSelf
				    && birdController.gameObject.activeSelf)
				{
					birdController.SetGreenRatio(ratio);
					fishController.SetGreenRatio(ratio);
					birdController.ChangeTrailsToGreen();
					fishController.ChangeTrailsToGreen();
					
					if(!birdAndFishMet)
					{
						birdAndFishMet = true;
					}
					birdController.SwitchState(BirdController.BirdState.NotTouching);
					fishController.SwitchState(FishController.FishState.NotTouching);
				}
				else
				{
					// Trails and states are reset only once, when the pair separates, not on every
					// frame while they are apart.
					if(birdAndFishMet)
					{
						birdController.SetGreenRatio(1f);
						fishController.SetGreenRatio(1f);
						birdController.ChangeTrailsToNormal();
						fishController.ChangeTrailsToNormal();
						birdAndFishMet = false;
						// Only the NotTouching state set by proximity is undone. Any other state a
						// controller has switched to is kept.
						if(birdController.CurrentState == BirdController.BirdState.NotTouching)
						{
							birdController.SwitchState(birdController.BaseState);
						}
						
						if(fishController.CurrentState == FishController.FishState.NotTouching)
						{
							fishController.SwitchState(fishController.BaseState);
						}
						
					}
				}
				
				// The last argument is 1 - ratio, so it is 1 when the pair overlap and 0 at or
				// beyond the threshold.
				AudioManager.SetFishBirdParams(fishController.speedRatio,
				                               birdController.speedRatio,
				                               fishController.heightRatio,
				                               birdController.heightRatio,
				                               1-ratio);

			}


		}
		
		private void UpdateSpeed(float deltaTime) {
			// First-order approach: the speed closes a fixed fraction of the gap per second. With
			// accelFactor 8 and a frame longer than 1/8 s it overshoots the target.
			float accel = (targetSpeed - moveSpeed) * accelFactor;
		
			moveSpeed += accel * deltaTime;
		}
		
		private void UpdatePosition(float deltaTime) {
			switch (state) {
				case PlayerSystemState.Normal:
					_currentPosition.z += moveSpeed * deltaTime;
					// Only Z is driven here. X and Y are read back from the transform so other
					// code can still move the pair sideways.
					_currentPosition.x = _mTrans.position.x;
					_currentPosition.y = _mTrans.position.y;
					_mTrans.position = _currentPosition;
					break;
			}
		}
		
		public void SetFishAndBird(FishController fishController, BirdController birdController) {
			this.fishController = fishController;
			this.birdController = birdController;
		}
		
		public void InitNormalMovement()
		{
			InitNormalMovement(6);
		}

		public void InitNormalMovement(float radius)
		{
			state = PlayerSystemState.Normal;
			// Requires SetFishAndBird to have been called first, because the controllers are used
			// without a null check.
			fishController.SetRadius(radius);
			birdController.SetRadius(radius);
			fishController.TurnOnInput();
			birdController.TurnOnInput();

			fishController.SetRandomLocalMove(false);
			birdController.SetRandomLocalMove(false);
		}

		public void SetFishBirdActive(bool isActive)
		{
			fishController.gameObject.SetActive(isActive);
			birdController.gameObject.SetActive(isActive);
		}

		public void SetTargetSpeed(float speed) {
			targetSpeed = speed;
		}

		public void SetAccFactor(float factor)
		{
			accelFactor = factor;
		}
	}
	
}
