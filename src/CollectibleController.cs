/*
 * Represents one collectible placed on a ring around the z axis. When a player of the matching
 * colour comes within reach, it leaves its pattern and flies to that player before being
 * despawned. The owning pattern calls SetPatternController and SetCollectibleData, which copies
 * the data and places the object. checkCollision is then called with both players' positions, and
 * on a hit the collectible detaches itself, notifying the pattern, while moveTimer drives the
 * flight.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor
{
	namespace Complementary
	{
		/// <summary>
		/// Flags returned by checkCollision; at most one is set per call, matching the
		/// collectible's type.
		/// </summary>
		public struct CollectibleCollisionResult
		{
			public bool blueCollected;
			public bool orangeCollected;
			
			public void Clear()
			{
				blueCollected = false;
				orangeCollected = false;
			}
		}


		public class CollectibleController : MonoBehaviourBase
		{
			public GameObject blueObject;
			public GameObject orangeObject;

			/// <summary>
			/// Pickup reach: a player within 8 units (64 squared) triggers collection.
			/// </summary>
			private float collectibleRadius = 8.0f;
            private float collectibleSpeed = 100.0f;


            /// <summary>
            /// The flight ends once the collectible is within 2 units of the player.
            /// </summary>
            private float distanceToDestruct = 2.0f;

			GeneralTimer moveTimer = new GeneralTimer();

			private CollectibleData collectibleData;

			private CollectibleCollisionResult _collisionResult;

			private CollectiblePatternController patternController;

			private Transform playerObjTrans;


			//=============================================
			//*		property
			//=============================================
			public SectorType Type
			{
                get { return collectibleData.type; }
			}
			
			public int GroupIndex
			{
                // Converts the 1-based group number in the data to a list index, so group 1 maps
                // to index 0.
                get { return collectibleData.groupNum - 1; }
			}
			
			public int LayerIndex
			{
                get { return collectibleData.layerNum - 1; }
			}

            public float RotateAngle
            {
                get { return collectibleData.rotateAngle; }
            }

            public CollectibleSizeType SizeType
            {
                get { return collectibleData.sizeType; }
            }
			
			//*		end of property
			public override void InitOnce ()
			{
                if (!isInitOnceDone)
                {
                    _collisionResult = new CollectibleCollisionResult();

                    _collisionResult.Clear();
                }

				base.InitOnce ();
			}
			
			public void InitializeExp() 
			{
				
			}

            public override void Init()
            {
            }

            public override void Cleanup()
            {
                moveTimer.Reset();
                playerObjTrans = null;

                base.Cleanup();
            }


            protected override void Start()
            {
                base.Start();

            }

			public CollectibleCollisionResult checkCollision(GameObject bluePlayer, GameObject orangePlayer, ref Vector3 bluePos, ref Vector3 orangePos)
			{
				// Cleared first because the same struct field is reused on every call; returning
				// it hands the caller a copy.
				_collisionResult.Clear();

                // Green collectibles match neither branch and are never collected here.
                if (Type == SectorType.Blue)
				{
                    if ((transform.position - bluePos).sqrMagnitude < collectibleRadius * collectibleRadius)
					{
                        // Detaches before flying, so the pattern's movement no longer carries it
                        // and the pattern drops it from its lists.
                        DetachFromPattern();

						_collisionResult.blueCollected = true;
                        
                        playerObjTrans = bluePlayer.transform;
                        // Starts moveTimer in infinite mode with MoveTimerUpdate as its update
                        // callback, which drives the flight.
                        moveTimer.StartInfinite(0.01f, null, null, MoveTimerUpdate);
					}
				}
                else if (Type == SectorType.Orange)
				{
                    if ((transform.position - orangePos).sqrMagnitude < collectibleRadius * collectibleRadius)
					{
                        DetachFromPattern();

						_collisionResult.orangeCollected = true;

                        playerObjTrans = orangePlayer.transform;
                        moveTimer.StartInfinite(0.01f, null, null, MoveTimerUpdate);
					}
				}

				return _collisionResult;
			}

            private void MoveTimerUpdate(GeneralTimer timer)
            {
                Vector3 target = playerObjTrans.position;
                Vector3 pos = transform.position;

                Vector3 diff = transform.position - target;
                // Moves at twice the player system speed so it can catch a moving player. It stops
                // and despawns once the timer's Time reaches 0.05 or the player is within 2 units
                // (4 squared).
                if (timer.Time < 0.05f && diff.sqrMagnitude > (distanceToDestruct*distanceToDestruct))
                {
                    transform.position = Vector3.MoveTowards(pos, target, StageController.Instance.PlayerSystemSpeed * 2.0f * Time.deltaTime);
                }
                else
                {
                    timer.Reset();
                    RecycleManager.Despawn(this.gameObject);
                }

            }

            private void MoveTimerFinish(GeneralTimer timer)
            {
                RecycleManager.Despawn(this.gameObject);
            }

            public void DetachFromPattern()
            {
                // Clearing patternController after notifying means a second call only unparents.
                transform.parent = null;

                if (patternController != null)
                {
                    patternController.OnDetachCollectible(this);
                    patternController = null;
                }
            }

            public void SetPatternController(CollectiblePatternController patternController)
            {
                this.patternController = patternController;
            }

            public void SetCollectibleData(CollectibleData data)
            {
                // The first call clones the data and later calls copy into the same instance, so
                // SetRotationByDiff edits this object's own copy.
                if (collectibleData == null)
                {
                    collectibleData = data.Clone() as CollectibleData;
                }
                else
                {
                    collectibleData.CopyFrom(data);
                }

                RefreshVisual();
            }

            public void SetRotationByDiff(float diffAngle)
            {
                // Adds the offset and passes the sum through MathUtil.Repeat with the -180 to 180
                // bounds used across these files, then repositions the object.
                collectibleData.rotateAngle = MathUtil.Repeat(collectibleData.rotateAngle + diffAngle, -180.0f, 180.0f);

                SetRotateAngle();
            }

			//@property.visual.1
			public void RefreshVisual()
			{
				RefreshTypeVisual();

                SetRotateAngle();
			}

            private void RefreshTypeVisual()
            {
                switch (collectibleData.type)
                {
                    case SectorType.Blue:
                        blueObject.SetActive(true);
                        orangeObject.SetActive(false);
                        break;
                    case SectorType.Orange:
                        blueObject.SetActive(false);
                        orangeObject.SetActive(true);
                        break;
                    // Green shows neither model.
                    case SectorType.Green:
                        blueObject.SetActive(false);
                        orangeObject.SetActive(false);
                        break;
                }
            }
            //@property.visual.2
            private void SetRotateAngle()
            {
                // Adding 90 degrees puts angle 0 at the top of the ring: rotateAngle 0 with
                // radiusOffset 0 gives (0, 10), and rotateAngle 90 gives (-10, 0).
                float angle = (collectibleData.rotateAngle + 90) * Mathf.Deg2Rad;
                float radius = collectibleData.radiusOffset + 10;

                // Writes world x and y but keeps the current world z, so the z the pattern set
                // beforehand survives.
                transform.position = new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), transform.position.z);
            }

			protected override void OnDestroy()
			{
				base.OnDestroy ();
			}
			
			
			void OnDrawGizmos () 
			{
				Gizmos.DrawWireSphere(transform.position, collectibleRadius);			
			}
			
		}
	}
}
