/*
 * Runs one obstacle in the tunnel: it builds group and layer controllers from a copy of
 * ObstacleData, randomly mirroring colours and angles and choosing start angles, then moves toward
 * the camera each frame while its groups rotate and scale. CheckCollision is called with the
 * players' positions and a window around a middle line; layers entering the window test the
 * players, layers leaving it are scored, recycled and removed. The obstacle fails once its hit
 * count reaches the data's maximum and succeeds when no layers remain. ObstacleCollisionResult
 * carries the outcome and is reused by every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary {
	public class ObstacleController : MonoBehaviourBase {

		#region Members

		/// <summary>
		/// Private copy of the data so mirroring and speed flips never touch the caller's
		/// ObstacleData.
		/// </summary>
		private ObstacleData obstacleData;
		/// <summary>
		/// Layers in data order; CheckCollision removes each layer once it is scored, so the list
		/// shrinks as the obstacle passes.
		/// </summary>
		public LazyList<SectorLayerController> layerControllerList;
		public LazyList<SectorGroupController> groupControllerList;

		private float speed;
		private float stageRotateSpeed;

		private int hitCount;

		private GameObject outterCylinder;
		private GameObject backgroundDisk;
		private GameObject frontDisk;
		private float totalLength;
		/// <summary>
		/// Stored as float so GetLayerRatio divides without integer truncation.
		/// </summary>
		private float initLayerCount;

		/// <summary>
		/// Set once the front disk has been attached to the camera so the distance test in Update
		/// stops.
		/// </summary>
		private bool frontDiskDone;

		#endregion

		#region Public Properties

		public bool CanPassMiddleLine {
			get {
				return obstacleData.canPassMiddleLine;
			}
		}

		public bool IsMultiLayer {
			get {
				return obstacleData.layerDataList.count > 1;
			}
		}

		/// <summary>
		/// Z of the first layer still in the list, which moves to the next layer as scored layers
		/// are removed; with no layers left it is the obstacle's own z.
		/// </summary>
		public float FirstSectorZ {
			get {
				float offset = 0;
				if (layerControllerList.count > 0) {
					offset = layerControllerList.buffer[0].ZOffset;
				}
				return transform.position.z + offset;
			}
		}

		public float LastSectorZ {
			get {
				float offset = 0;
				if (layerControllerList.count > 0) {
					offset = layerControllerList.buffer[layerControllerList.count-1].ZOffset;
				}
				return transform.position.z + offset;
			}
		}

		public float Length {
			get {
				return totalLength;
			}
		}

		/// <summary>
		/// Any option other than UseParentSpeed returns the obstacle's own rotate speed.
		/// </summary>
		public float RotateSpeed {
			get {
				switch (obstacleData.obstacleRotateOption) {
				case ObstacleRotateOption.OverrideParentSpeed:
					return obstacleData.rotateSpeed;
				case ObstacleRotateOption.UseParentSpeed:
					return stageRotateSpeed;
				}
				return obstacleData.rotateSpeed;
			}
		}

		#endregion
		#region Result storage

		/// <summary>
		/// Single result instance returned by every CheckCollision call, so a held reference
		/// changes on the next call.
		/// </summary>
		private	ObstacleCollisionResult _collisionResult;

		#endregion 

		#region Public Init

		/// <summary>
		/// Lists and result are created only on the first InitOnce, then Init resets per-run
		/// counters.
		/// </summary>
		public override void InitOnce() {
			if (!isInitOnceDone) {
				layerControllerList = new LazyList<SectorLayerController>();
				groupControllerList = new LazyList<SectorGroupController>();
				_collisionResult = new ObstacleCollisionResult ();
				Init();
			}
			base.InitOnce();
		}

		public override void Init () {
			hitCount = 0;
			frontDiskDone = false;
			base.Init ();
		}

		/// <summary>
		/// Outer parts are detached before being despawned so they do not stay parented to this
		/// obstacle; remaining layers recycle their sectors before the lists are cleared.
		/// </summary>
		public override void Cleanup() {
			if (outterCylinder != null) {
				outterCylinder.transform.parent = null;
				RecycleManager.Despawn(outterCylinder);
				outterCylinder = null;
			}

			if (backgroundDisk != null) {
				backgroundDisk.transform.parent = null;
				RecycleManager.Despawn(backgroundDisk);
				backgroundDisk = null;
			}

			if (frontDisk != null) {
				frontDisk.transform.parent = null;
				RecycleManager.Despawn(frontDisk);
				frontDisk = null;
			}

			for (int i = 0; i < layerControllerList.count; i++) {
				layerControllerList.buffer[i].RecycleSectors();
			}
			layerControllerList.Clear(true);
			groupControllerList.Clear(true);

			speed = 0;
			stageRotateSpeed = 0;

			hitCount = 0;
			_collisionResult.Clear();

			base.Cleanup();
		}

		#endregion

		#region MonoBehaviour Flow

		protected override void Awake () {
			base.Awake ();
		}

		protected override void Start () {
			base.Start ();
		}

		/// <summary>
		/// Main update loop
		/// </summary>
		protected virtual void Update () {
			// Movement and rotation are scaled by the obstacle time scale; player movement in the
			// front disk test is not.
			float timeScalePitch = TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Obstacle);
			float distOffset = speed * timeScalePitch * Time.deltaTime;
			float playerOffset = SingletonMonoBase<StageController>.Instance.PlayerSystemSpeed * Time.deltaTime;

			if (!frontDiskDone && frontDisk != null) {
				// Tests the disk's z for this frame, offset by the player's movement, relative to
				// the camera; within 10 units it is reparented to the camera at local z 1 so it
				// stays in front of the view.
				if (frontDisk.transform.position.z + playerOffset - distOffset - SingletonMonoBase<StageController>.Instance.GameplayCamera.transform.position.z < 10) {
					frontDisk.transform.parent = SingletonMonoBase<StageController>.Instance.GameplayCamera.transform;
					frontDisk.transform.localPosition = new Vector3( 0f , 0f , 1f);
					frontDiskDone = true;
				}
			}
			// The obstacle moves toward negative z by distOffset each frame.
			transform.position += - Vector3.forward * distOffset;

			UpdateScaleAngle(timeScalePitch * Time.deltaTime);
			UpdateRotation(timeScalePitch * Time.deltaTime);

			// update sectors' visual position
			int layerCount = layerControllerList.count;
			for (int i = 0; i < layerCount; i++) {
				// The layer originally first is skipped; others get their list index as a
				// fraction, e.g. with 4 layers the values 0.25, 0.5 and 0.75.
				if (layerControllerList.buffer[i].originOrder > 0) {
					layerControllerList.buffer[i].UpdateSectorVisual((float)i / layerCount);
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Resets counters and builds controllers from the data; the data needs at least one layer
		/// since the last layer's distToFirst gives the length.
		/// </summary>
		public void Init (ObstacleData data, 
		                  Texture2D blueTex, Texture2D orangeTex, Texture2D greenTex, Texture2D maskTex,
		                  Func<SectorController> createCallback,
		                  bool isRandomAngle, bool isSnap, float snapAngle) {

			Init();

			// clone
			if (obstacleData == null){
				// Clones once, then reuses that copy with CopyFrom on later runs of a recycled
				// obstacle.
				obstacleData = data.Clone() as ObstacleData;
			} else {
				obstacleData.CopyFrom(data);
			}

			totalLength = obstacleData.layerDataList.buffer[obstacleData.layerDataList.count-1].distToFirst;
			initLayerCount = obstacleData.layerDataList.count;

			//mirror handling
			bool isMirrorX = false;
			bool isMirrorY = false;
			if (obstacleData.canXMirror) {
				// Each enabled mirror is chosen with even chance from a random value in -1 to 1.
				isMirrorX = UnityEngine.Random.Range(-1f, 1f) > 0;
			}
			if (obstacleData.canYMirror) {
				isMirrorY = UnityEngine.Random.Range(-1f, 1f) > 0;
			}
			if (obstacleData.canSpeedMirror) {
				// Flips the rotation direction with even chance.
				obstacleData.rotateSpeed = (UnityEngine.Random.Range(0f, 1f) > 0.5f ? 1 : -1) * obstacleData.rotateSpeed;
			}

			for (int i = 0; i < obstacleData.groupDataList.count; i++) {
				GroupData groupData = obstacleData.groupDataList.buffer[i];
				// X mirror swaps Blue and Orange and reverses group rotation; with both mirrors
				// the speed is negated twice and ends unchanged.
				if (isMirrorX) {
					if (groupData.type == SectorType.Blue) {
						groupData.type = SectorType.Orange;
					} else if (groupData.type == SectorType.Orange) {
						groupData.type = SectorType.Blue;
					}
					groupData.rotateSpeed = -groupData.rotateSpeed;
				} 
				if (isMirrorY) {
					groupData.rotateSpeed = -groupData.rotateSpeed;
				}

				SectorGroupController groupController = new SectorGroupController();
				groupController.Init(groupData, this);
				groupControllerList.Add(groupController);
			}

			//init all layers-sectors
			for (int i = 0; i < obstacleData.layerDataList.count; i++) {
				LayerData layerData = obstacleData.layerDataList.buffer[i];
				for (int c = 0; c < layerData.sectorDataList.count; c++){
					SectorData sectorData = layerData.sectorDataList.buffer[c];
					// X mirror negates the sector angle, e.g. 30 becomes -30, and swaps Blue and
					// Orange; group speed was already reversed above.
					if (isMirrorX) {
						sectorData.rotateAngle = -sectorData.rotateAngle;
						if (sectorData.type == SectorType.Blue) {
							sectorData.type = SectorType.Orange;
						} else if (sectorData.type == SectorType.Orange) {
							sectorData.type = SectorType.Blue;
						}
						//speed already mirrored
					} 
					if (isMirrorY) {
						// Y mirror reflects the angle, e.g. 30 becomes 150, then wraps it into
						// -180 to 180.
						sectorData.rotateAngle = 180-sectorData.rotateAngle;
						sectorData.rotateAngle = MathUtil.Repeat(sectorData.rotateAngle,-180,180);
					}
				}
				SectorLayerController layerController = new SectorLayerController();
				
				layerController.Init(layerData, this, 
				                     blueTex, orangeTex, greenTex, maskTex,
				                     createCallback);
				layerController.originOrder = i;

				// Only the first layer in data order is marked first.
				if (i == 0) {
					layerController.SetFirst();
				}

				layerControllerList.Add(layerController);
			}

			if (isRandomAngle) {
				//determine start angles(controlled by obstacle)
				int randomOption = 0;
				// With both flags set, Range(1,3) picks option 1 or 2 with even chance.
				if (obstacleData.isRandomLockGroup && obstacleData.isRandomSymmetric) {
					randomOption = UnityEngine.Random.Range(1,3);
				} else if (obstacleData.isRandomLockGroup) {
					randomOption = 1;
				} else if (obstacleData.isRandomSymmetric) {
					randomOption = 2;
				}

				float randomAngle = 0;
				if (randomOption == 0) {
					//no random sides
					for (int i = 0; i < groupControllerList.count; i++) {
						SectorGroupController groupController = groupControllerList.buffer[i];
						groupController.SetRandomAngle(isSnap, snapAngle, out randomAngle);
					}
				} else if (randomOption == 1) {
					bool assignedRandomAngle = false;
					// Groups try SetRandomAngle until one returns true; every later group gets the
					// same angle through SetDiffAngle.
					for (int i = 0; i < groupControllerList.count; i++) {
						SectorGroupController groupController = groupControllerList.buffer[i];
						if (!assignedRandomAngle) {
							assignedRandomAngle = groupController.SetRandomAngle(isSnap, snapAngle, out randomAngle);
						} else {
							groupController.SetDiffAngle(randomAngle);
						}
					}
				} else if (randomOption == 2){
					// The first group to accept a random angle fixes the reference type; groups of
					// that type follow the angle and other non-Green groups take its negative.
					bool assignedRandomAngle = false;
					SectorType blueOrOrangeType = SectorType.Green;
					SectorType maxDiffAngleType = SectorType.Green;
					float maxDiffAngle = 0;

					// figure out the most convenient
					for (int i = 0; i < groupControllerList.count; i++) {
						SectorGroupController groupController = groupControllerList.buffer[i];
						if (!assignedRandomAngle) {
							assignedRandomAngle = groupController.SetRandomAngle(isSnap, snapAngle, out randomAngle);
							if (assignedRandomAngle) {
								blueOrOrangeType = groupController.Type;
							}
						} else {
							// Groups of the first group's type get the same angle; other non-Green
							// groups get the opposite angle.
							if (groupController.Type == blueOrOrangeType) {
								float diffAngle = groupController.SetDiffAngle(randomAngle);
								if (Mathf.Abs(diffAngle) > Mathf.Abs(maxDiffAngle)) {
									maxDiffAngle = diffAngle;
									maxDiffAngleType = groupController.Type;
								}
							} else if (groupController.Type != SectorType.Green ) {
								float diffAngle = groupController.SetDiffAngle(-randomAngle);
								if (Mathf.Abs(diffAngle) > Mathf.Abs(maxDiffAngle)) {
									maxDiffAngle = diffAngle;
									maxDiffAngleType = groupController.Type;
								}
							}
						}
					}

					//special handle isSnap click safety detection so decide base on the most convenient diff between Blue and Orange
					if (maxDiffAngleType != SectorType.Green) {
						for (int i = 0; i < groupControllerList.count; i++) {
							SectorGroupController groupController = groupControllerList.buffer[i];
							if (groupController.Type == maxDiffAngleType) {
								groupController.SetDiffAngle(maxDiffAngle);
							} else if (groupController.Type != SectorType.Green ) {
								groupController.SetDiffAngle(-maxDiffAngle);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Cleans up, then returns this object to the pool.
		/// </summary>
		public void Recycle() {
			Cleanup();
			if (gameObject != null) {
				RecycleManager.Despawn(gameObject);
			}
		}

		public void SetOutterParts(GameObject outterCylinder, GameObject backgroundDisk, GameObject frontDisk) {
			this.outterCylinder = outterCylinder;
			this.backgroundDisk = backgroundDisk;
			this.frontDisk = frontDisk;
		}

		public void SetSpeed(float speed) {
			this.speed = speed;
		}

		/// <summary>
		/// Groups refresh after the stage speed changes, since RotateSpeed returns it under
		/// UseParentSpeed.
		/// </summary>
		public void SetRotateSpeed(float speed) {
			this.stageRotateSpeed = speed;
			for (int i = 0; i < groupControllerList.count; i++) {
				groupControllerList.buffer[i].RefreshRotationSpeed();
			}
		}

		public void UpdateRotation(float deltaTime) {
			for (int i = 0; i < groupControllerList.count; i++) {
				groupControllerList.buffer[i].UpdateRotation(deltaTime);
			}
		}

		public void UpdateScaleAngle(float deltaTime) {
			for (int i = 0; i < groupControllerList.count; i++) {
				groupControllerList.buffer[i].UpdateScaleAngle(deltaTime);
			}
		}
		/// <summary>
		/// GroupIndex must be a valid index into groupControllerList.
		/// </summary>
		public void OnCreateSector (SectorController sectorContoller) {
			groupControllerList.buffer[sectorContoller.GroupIndex].AddSector(sectorContoller);
		}

		/// <summary>
		/// Converts the points to distances from the middle line; e.g. center z 0, start z 2, end z
		/// -1 give a window from 2 down to -1.
		/// </summary>
		public ObstacleCollisionResult CheckCollision (Vector3 bluePlayerPosition, Vector3 orangePlayerPosition, Vector3 centerPoint, Vector3 startPoint, Vector3 endPoint) {
			return CheckCollision(ref bluePlayerPosition, ref orangePlayerPosition, centerPoint.z, startPoint.z - centerPoint.z, centerPoint.z - endPoint.z);
		}

		/// <summary>
		/// Layers past the start z test the players; layers past the end z are scored and removed.
		/// Flags begin as passed and are ANDed with each scored layer.
		/// </summary>
		public ObstacleCollisionResult CheckCollision (ref Vector3 bluePlayerPosition, ref Vector3 orangePlayerPosition, float centerPointZ, float relativeStartAbsDist, float relativeEndAbsDist) {

			_collisionResult.owner = this;
			_collisionResult.bluePassed = true;
			_collisionResult.orangePassed = true;
			_collisionResult.isPassGreen = false;
			_collisionResult.isMultiLayer = IsMultiLayer;
			_collisionResult.hasLayerResult = false;
			_collisionResult.hasObstacleResult = false;

			float absoluteStartZ = centerPointZ + relativeStartAbsDist;
			float absoluteEndZ = centerPointZ - relativeEndAbsDist;

			// the whole thing hasn't reached middle line
			if (transform.position.z > absoluteStartZ) {
				_collisionResult.bluePassed = false;
				_collisionResult.orangePassed = false;
				return _collisionResult;
			}

			// Iterates a copy because scored layers are removed from the list inside the loop.
			foreach (SectorLayerController layerController in layerControllerList.ToArray()) {
				float layerAbsoluteZ = transform.position.z + layerController.ZOffset;
				if (layerAbsoluteZ < absoluteStartZ) {
					// collision check
					layerController.CheckPass(ref bluePlayerPosition, ref orangePlayerPosition);
					// Overwritten by each layer in the window, so the last one checked decides.
					_collisionResult.isPassGreen = layerController.IsPassGreen;
				}
				if (layerAbsoluteZ < absoluteEndZ) {
					_collisionResult.hasLayerResult = true;
					// layer check
					_collisionResult.layerCountThisFrame++;
					_collisionResult.layerRatio = GetLayerRatio(_collisionResult.layerCountThisFrame);
					_collisionResult.bluePassed &= layerController.BluePassed;
					_collisionResult.orangePassed &= layerController.OrangePassed;
					// A layer failed by either player counts one hit and has its sectors recycled;
					// only fully passed layers play the pass effect.
					if (!layerController.BluePassed || !layerController.OrangePassed) {
						hitCount ++;
						layerController.RecycleSectors();
					} else {
						layerController.PlayPassEffect();
					}
					layerControllerList.Remove(layerController);
				}
			}

			_collisionResult.hitCountTillNow = hitCount;
			// Failure is checked first, so a final layer that hits the maximum reports failure
			// even though no layers remain.
			if(hitCount >= obstacleData.maxHitCount) {
				_collisionResult.hasObstacleResult = true;
				_collisionResult.isObstacleSuccess = false;
			} else if (layerControllerList.count == 0){
				_collisionResult.hasObstacleResult = true;
				_collisionResult.isObstacleSuccess = true;
			}


			return _collisionResult;
		}
		
		/// <summary>
		/// Maps a scored layer count to 0..1, e.g. with 5 layers a count of 3 gives 2 / 4 = 0.5 and
		/// 5 gives 1; a single-layer obstacle always gives 1.
		/// </summary>
		private float GetLayerRatio (int layerCount) {
			if (initLayerCount > 1) {
				if (layerCount == initLayerCount) {
					return 1;
				} else {
					return Mathf.Clamp01((layerCount-1) / (initLayerCount-1));
				}
			} else {
				return 1;
			}
		}

		#endregion

	} //Class End


	/// <summary>
	/// Outcome of one CheckCollision call for one obstacle.
	/// </summary>
	public class ObstacleCollisionResult {
		public ObstacleController owner;
		public bool hasObstacleResult;
		public bool hasLayerResult;
		public bool isObstacleSuccess;

		public bool bluePassed;
		public bool orangePassed;
		public int layerCountThisFrame;
		public float layerRatio;
		public int hitCountTillNow;
		public bool isPassGreen;
		public bool isMultiLayer;

		/// <summary>
		/// Resets every field to its default.
		/// </summary>
		public void Clear () {
			owner = null;
			hasObstacleResult = false;
			hasLayerResult = false;
			isObstacleSuccess = false;

			bluePassed = false;
			orangePassed = false;
			layerCountThisFrame = 0;
			layerRatio = 0;
			hitCountTillNow = 0;
			isPassGreen = false;
			isMultiLayer = false;
		}
	}
}
