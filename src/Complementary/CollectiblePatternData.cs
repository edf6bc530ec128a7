/*
 * Defines a collectible pattern as layers of collectibles, group data, mirror and snapping options
 * and an interval distance. patternType derives one overall SectorType from the groups' types.
 * Clone makes a fully separate copy. CopyFrom brings an existing instance into line with another
 * while reusing its layer and group objects, trimming or appending so each list ends with the
 * other's count.
 */
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// 水晶的数据.
	/// 由Layer组成,每一层是一个环,包括半径,高度(起始角度)
	/// </summary>
	public class CollectiblePatternData:GameDataBase
	{
		public bool canXMirror;
		public bool canYMirror;
		public bool isRandomAngle;
		public bool isSnap;
		public float snapAngle;
		public LazyList<CollectibleLayerData> layerDataList = new LazyList<CollectibleLayerData>();
		public LazyList<GroupData> groupDataList = new LazyList<GroupData>();
        public float intervalDist = 5;

        /// <summary>
        /// Folds the group types into two flags: Blue sets one, Orange the other, and Green sets
        /// both, while any other type is ignored. Both flags give Green, one flag gives that
        /// colour, and none, including an empty group list, also gives Green. For example, groups
        /// Blue, Blue give Blue, and Blue, Orange give Green.
        /// </summary>
        public SectorType patternType
        {
            get
            {
                bool containsBlue = false;
                bool containsOrange = false;
                for (int i = 0; i < groupDataList.count; i++)
                {
                    switch (groupDataList.buffer[i].type)
                    {
                        case SectorType.Blue:
                            containsBlue = true;
                            break;
                        case SectorType.Orange:
                            containsOrange = true;
                            break;
                        case SectorType.Green:
                            containsBlue = true;
                            containsOrange = true;
                            break;
                    }
                }
                if (containsBlue && containsOrange)
                {
                    return SectorType.Green;
                }
                if (containsBlue)
                {
                    return SectorType.Blue;
                }
                if (containsOrange)
                {
                    return SectorType.Orange;
                }

                return SectorType.Green;

            }
            
        }
		public CollectiblePatternData()
		{
			// Sets a default name, which Clone and CopyFrom replace with the source's name.
			name="collectiblePattern";
		}


		public override object Clone()
		{
			CollectiblePatternData pData=new CollectiblePatternData();
			pData.name=name;
            // Capacity is preset to the source count, and each layer and group is cloned, so the
            // copy shares no element objects.
            pData.layerDataList = new LazyList<CollectibleLayerData>(layerDataList.count);
            for (int i = 0; i < layerDataList.count;i++ )
            {
                pData.layerDataList.Add(layerDataList.buffer[i].Clone() as CollectibleLayerData);
            }
            pData.groupDataList = new LazyList<GroupData>(groupDataList.count);
            for (int i = 0; i < groupDataList.count; i++)
            {
                pData.groupDataList.Add(groupDataList.buffer[i].Clone() as GroupData);
            }
			pData.canXMirror=canXMirror;
			pData.canYMirror=canYMirror;
			pData.isRandomAngle=isRandomAngle;
			pData.isSnap=isSnap;
			pData.snapAngle=snapAngle;
            pData.intervalDist = intervalDist;
			return pData;
		}

		public bool Equals(CollectiblePatternData other)
		{
			if(other==null)
			{
				return false;
			}

			// Counts are checked first so the index loops below stay inside other's buffers;
			// elements are then compared by position.
			if(this.layerDataList.count!=other.layerDataList.count)
			{
				return false;
			}

			if(this.groupDataList.count!=other.groupDataList.count)
			{
				return false;
			}

			bool pFlag=true;
			for(int i=0;i<this.layerDataList.count;i++)
			{
				pFlag &=layerDataList.buffer[i].Equals(other.layerDataList.buffer[i]);
			}

			bool pFlag1=true;
			for(int i=0;i<this.groupDataList.count;i++)
			{
				pFlag1 &=groupDataList.buffer[i].Equals(other.groupDataList.buffer[i]);
			}
			return pFlag1 && pFlag &&
				this.canXMirror==other.canXMirror
				&& this.canYMirror==other.canYMirror
				&& this.isRandomAngle==other.isRandomAngle
				&& this.isSnap==other.isSnap
				&& this.snapAngle==other.snapAngle
                && this.intervalDist == other.intervalDist
				;
		}

		public void CopyFrom(CollectiblePatternData other)
		{

			name=other.name;

			// Applies the same trim, copy-in-place and append pattern as
			// CollectibleLayerData.CopyFrom, first to layers and then to groups. other must not be
			// null.
			if(layerDataList.count>other.layerDataList.count)
			{
				layerDataList.TrimEndClear(other.layerDataList.count, true);
			}

			for(int i=0;i<other.layerDataList.count;i++)
			{
				if(i<layerDataList.count)
				{
					layerDataList.buffer[i].CopyFrom(other.layerDataList.buffer[i]);                    
				}
				else
				{
					layerDataList.Add(other.layerDataList.buffer[i].Clone() as CollectibleLayerData);
				}
			}
			if(groupDataList.count>other.groupDataList.count)
			{
                groupDataList.TrimEndClear(other.groupDataList.count, true);
			}

			for(int i=0;i<other.groupDataList.count;i++)
			{
				if(i<groupDataList.count)
				{
					groupDataList.buffer[i].CopyFrom(other.groupDataList.buffer[i]);                    
				}
				else
				{
					groupDataList.Add(other.groupDataList.buffer[i].Clone() as GroupData);
				}
			}
			canXMirror=other.canXMirror;
			canYMirror=other.canYMirror;
			isRandomAngle=other.isRandomAngle;
			isSnap=other.isSnap;
			snapAngle=other.snapAngle;
            intervalDist = other.intervalDist;
		}

	}

}
