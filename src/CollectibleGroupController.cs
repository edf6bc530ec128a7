/*
 * Holds the collectibles of one group within a pattern and can shift all of them by one shared
 * random angle. Each add or remove rescans the list for the members with the largest and smallest
 * RotateAngle, and SetRandomAngle uses these two to bound the shift.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor
{
	namespace Complementary
	{
		public class CollectibleGroupController
		{
			GroupData groupData;
			
			LazyList<CollectibleController> collectibleControllerList;
			
			public SectorType Type
			{
                get { return groupData.type; }
			}

			/// <summary>
			/// Extremes of RotateAngle in the group, both null when it is empty. On ties the
			/// earlier list entry is kept, because the scan compares strictly.
			/// </summary>
			private CollectibleController mostPosCollectible;
			private CollectibleController mostNegCollectible;
			
			
			public void Init(GroupData groupData)
			{
                this.groupData = groupData;
				
				collectibleControllerList = new LazyList<CollectibleController>();
			}

            public void AddCollectible(CollectibleController collectibleController)
            {
                collectibleControllerList.Add(collectibleController);
                Refresh();
            }

            public void RemoveCollectible(CollectibleController collectibleController)
            {
                collectibleControllerList.Remove(collectibleController);
                Refresh();
            }

            public void SetRandomAngle(bool isSnap, float snapAngle)
            {
                // Does nothing unless the group asks for a random start angle and has members.
                if (!groupData.isRandomStartAngle)
                    return;

                if (mostPosCollectible == null || mostNegCollectible == null)
                    return;

                float halfAngle = Mathf.Min(Mathf.Abs(mostPosCollectible.RotateAngle), Mathf.Abs(mostNegCollectible.RotateAngle));


                float topAngle = 0.0f;
                float bottomAngle = 0.0f;

                switch (groupData.type)
                {
                    case SectorType.Blue:
                        // Example for Blue with angles from -100 to -40: halfAngle is 40, topAngle
                        // is 0 and bottomAngle is -40, so the shift falls between -40 and 0. Types
                        // other than Blue and Orange leave both bounds at 0, so no shift is
                        // applied.
                        topAngle = 0.0f - (mostPosCollectible.RotateAngle + halfAngle);
                        bottomAngle = -180.0f - (mostNegCollectible.RotateAngle - halfAngle);
                        break;
                    case SectorType.Orange:
                        topAngle = 180.0f - (mostPosCollectible.RotateAngle + halfAngle);
                        bottomAngle = 0.0f - (mostNegCollectible.RotateAngle - halfAngle);
                        break;
                }

                float diffAngle = topAngle - bottomAngle;

                float randomAngle = 0.0f;
                if (isSnap && snapAngle > 0.0f)
                {
                    // Random.Range with ints excludes its upper bound, so this picks whole
                    // multiples 0 through floor(diff / snap). A diff of 40 and a snap of 15 give
                    // 0, 15 or 30.
                    randomAngle = Random.Range(0, Mathf.FloorToInt(diffAngle / snapAngle) + 1) * snapAngle;
                }
                else
                {
                    randomAngle = Random.Range(0.0f, diffAngle);
                }


                float finalDifAngle = randomAngle + bottomAngle;

                for (int i = 0; i < collectibleControllerList.count; i++)
                {
                    // Every member gets the same offset, which keeps their spacing.
                    collectibleControllerList.buffer[i].SetRotationByDiff(finalDifAngle);
                }

            }


            private void Refresh()
            {
                if (collectibleControllerList.count > 0)
                {
                    mostPosCollectible = collectibleControllerList.buffer[0];
                    mostNegCollectible = collectibleControllerList.buffer[0];
                    float maxAngle = mostPosCollectible.RotateAngle;
                    float minAngle = mostNegCollectible.RotateAngle;
                    for (int i = 0; i < collectibleControllerList.count; i++)
                    {
                        CollectibleController collectibleBase = collectibleControllerList.buffer[i];

                        if(collectibleBase.RotateAngle > maxAngle)
                        {
                            maxAngle = collectibleBase.RotateAngle;
                            mostPosCollectible = collectibleBase;
                        }

                        if(collectibleBase.RotateAngle < minAngle)
                        {
                            minAngle = collectibleBase.RotateAngle;
                            mostNegCollectible = collectibleBase;
                        }
                    }
                }
                else
                {
                    mostPosCollectible = null;
                    mostNegCollectible = null;
                }
            }

		}
	}
}
