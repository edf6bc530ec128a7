/*
 * Spawns one pattern of collectibles from CollectiblePatternData, laid out in layers along z and
 * grouped by colour, and slides the whole pattern toward negative z each frame. Init(data, ...)
 * empties the lists, copies the data and randomly mirrors it. It then asks the caller's factory
 * for each collectible, parents it here and registers it with its group. Group random angles are
 * applied only after every collectible exists. Collectibles leave through OnDetachCollectible when
 * collected, and Cleanup or Recycle despawns whatever is still attached.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor
{
	namespace Complementary
	{
        public class CollectiblePatternController : MonoBehaviourBase
        {
            public LazyList<CollectibleController> collectibleList;
            public LazyList<CollectibleGroupController> groupControllerList;

            private CollectiblePatternData collectiblePatternData;

            private float speed;

            /// <summary>
            /// How far behind the player, in z, the pattern's far end may fall before isVisible
            /// reports false.
            /// </summary>
            private float _distanceToDestruct = -100.0f;

            public float Length
            {
                get
                {
                    // Uses the distToFirst of the last layer in the list as the pattern's extent
                    // along z, or 0 when there are no layers.
                    if (collectiblePatternData.layerDataList.count > 0)
                    {
                        return collectiblePatternData.layerDataList.buffer[collectiblePatternData.layerDataList.count - 1].distToFirst;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
            }

            public override void InitOnce()
            {
                if (!isInitOnceDone)
                {
                    collectibleList = new LazyList<CollectibleController>();
                    groupControllerList = new LazyList<CollectibleGroupController>();

                    Init();
                }

                base.InitOnce();
            }

            public override void Init()
            {
                collectibleList.Clear(true);
                groupControllerList.Clear(true);

                base.Init();
            }

            public override void Cleanup()
            {
                // Despawns only collectibles still in the list; collected ones were removed when
                // they detached.
                for (int i = 0; i < collectibleList.count; i++)
                {
                    if (collectibleList.buffer[i] != null && collectibleList.buffer[i].gameObject != null)
                    {
                        RecycleManager.Despawn(collectibleList.buffer[i].gameObject);
                    }
                }

                base.Cleanup();
            }

            protected override void Awake()
            {
                base.Awake();
            }

            protected override void Start()
            {
                base.Start();
            }

            protected virtual void Update()
            {
                // Movement is scaled by the obstacle time scale, so slowing obstacles also slows
                // patterns.
                float timeScale = TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Obstacle);

                transform.position += - Vector3.forward * speed * timeScale * Time.deltaTime;
            }

            public bool isVisible(float playerSystemZ) 
            { 

                // Example: a pattern at z 50 with Length 20 and a player at 200 gives -130, which
                // is below -100, so the pattern is no longer visible.
                float dist = transform.position.z + Length - playerSystemZ;

                if (dist < _distanceToDestruct)
                    return false;

                return true;
            }

            public void Init(CollectiblePatternData data, System.Func<CollectibleSizeType, CollectibleController> createCallback, SectorType preferType)
            {   
                // Clears any previous layout so a reused pattern starts empty.
                Init();

                if (collectiblePatternData == null)
                {
                    collectiblePatternData = data.Clone() as CollectiblePatternData;
                }
                else
                {
                    collectiblePatternData.CopyFrom(data);
                }

                bool needCrossLayout = false;
                bool needCoverLayout = false;

                // Green on either side leaves the colours free, so the pattern is mirrored left to
                // right about half the time, if canXMirror allows. Otherwise it is mirrored
                // exactly when its colour differs from preferType, so that its colours match the
                // preferred side.
                if ((preferType == SectorType.Green) || (collectiblePatternData.patternType == SectorType.Green))
                {
                    if (collectiblePatternData.canXMirror)
                    {
                        needCrossLayout = Random.Range(-1.0f, 1.0f) > 0.0f;
                    }
                }
                else
                {
                    if (collectiblePatternData.patternType != preferType)
                    {
                        needCrossLayout = true;
                    }
                }

                if (collectiblePatternData.canYMirror)
                {
                    // About half the time the pattern is also flipped top to bottom.
                    needCoverLayout = Random.Range(-1.0f, 1.0f) > 0.0f;
                }


                for (int i = 0; i < collectiblePatternData.groupDataList.count; i++)
                {
                    GroupData groupData = collectiblePatternData.groupDataList.buffer[i];
                    

                    if (needCrossLayout)
                    {
                        // Swapping blue and orange on the groups keeps them in step with the
                        // per-collectible swap below; Green stays as it is.
                        if (groupData.type == SectorType.Blue)
                        {
                            groupData.type = SectorType.Orange;
                        }
                        else if (groupData.type == SectorType.Orange)
                        {
                            groupData.type = SectorType.Blue;
                        }
                    }


                    CollectibleGroupController groupController = new CollectibleGroupController();
                    groupController.Init(groupData);
                    groupControllerList.Add(groupController);
                }


                for (int i = 0; i < collectiblePatternData.layerDataList.count; i++)
                {
                    CollectibleLayerData layerData = collectiblePatternData.layerDataList.buffer[i];

                    for (int j = 0; j < layerData.collectibleDataList.count; j++)
                    {
                        CollectibleData cd = layerData.collectibleDataList.buffer[j];

                        if (needCrossLayout)
                        {
                            // Negating the angle mirrors across the ring's vertical axis, so 30
                            // becomes -30.
                            cd.rotateAngle = -cd.rotateAngle;

                            if (cd.type == SectorType.Blue)
                            {
                                cd.type = SectorType.Orange;
                            }
                            else if (cd.type == SectorType.Orange)
                            {
                                cd.type = SectorType.Blue;
                            }
                        }

                        if(needCoverLayout)
                        {
                            // 180 minus the angle mirrors across the horizontal axis, so 30
                            // becomes 150. Results outside -180 to 180, such as 210 from -30, are
                            // passed through MathUtil.Repeat.
                            cd.rotateAngle = 180.0f - cd.rotateAngle;
                            cd.rotateAngle = MathUtil.Repeat(cd.rotateAngle, -180.0f, 180.0f);
                        }



                        // The factory picks the object by size; the controller is initialized
                        // before use.
                        CollectibleController controller = createCallback(cd.sizeType);

                        controller.InitOnce();
                        // Parented and given its layer z first, because SetCollectibleData below
                        // rewrites only world x and y.
                        controller.transform.parent = this.transform;
                        controller.SetPatternController(this);

                        controller.transform.localPosition = new Vector3(0, 0, layerData.distToFirst);
                        controller.transform.localScale = new Vector3(1f, 1f, 1f);

                        controller.SetCollectibleData(cd);

                        collectibleList.Add(controller);
                        // Must follow SetCollectibleData, since GroupIndex reads the copied data;
                        // groupNum has to fall within the number of groups.
                        groupControllerList.buffer[controller.GroupIndex].AddCollectible(controller);
                    }
                }

                
                // Runs after every collectible has been added, so each group's extremes cover all
                // its members.
                if (collectiblePatternData.isRandomAngle)
                {
                    for (int i = 0; i < groupControllerList.count; i++)
                    {
                        groupControllerList.buffer[i].SetRandomAngle(collectiblePatternData.isSnap, collectiblePatternData.snapAngle);
                    }
                }

            }

            public void OnDetachCollectible(CollectibleController collectibleController)
            {
                collectibleList.Remove(collectibleController);
                // Called from DetachFromPattern while the collectible's data is still set, so
                // GroupIndex finds the right group.
                groupControllerList.buffer[collectibleController.GroupIndex].RemoveCollectible(collectibleController);
            }

            public void Recycle()
            {
                // Despawns the remaining collectibles before the pattern object itself.
                Cleanup();

                if (this.gameObject != null)
                {
                    RecycleManager.Despawn(this.gameObject);
                }
            }


            /// <summary>
            /// Units per second toward negative z, before time scaling.
            /// </summary>
            public void SetSpeed(float speed)
            {
                this.speed = speed;
            }

        }
	}
}
