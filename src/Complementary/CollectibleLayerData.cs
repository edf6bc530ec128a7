/*
 * Holds one ring of collectibles, its distance to the previous and first layers, and a flag about
 * the obstacle interval. The list is a LazyList, so every loop here walks buffer up to count
 * instead of the whole buffer. Clone builds fresh CollectibleData objects. CopyFrom reuses the
 * element objects this layer already has and clones only the extra ones, so those existing objects
 * stay in place.
 */
using System;
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// 一层很多个collectibleData
    /// 
    /// </summary>
    public class CollectibleLayerData : ICloneable
    {
        public LazyList<CollectibleData> collectibleDataList = new LazyList<CollectibleData>();
        public float distToPrev;//和前一层之间的距离
        public float distToFirst;//和第一层之间的距离...如果distToFirst<=ObstaclePattern.length+distToPrev && !isOverrideObstacelInterval,则会修改为ObstaclePattern.length+distToPrev
        public bool isOverrideObstacleInterval;
        public CollectibleLayerData()
		{

		}
		
		
		public object Clone()
		{
            CollectibleLayerData pData = new CollectibleLayerData();
            pData.distToPrev = this.distToPrev;
            pData.distToFirst = this.distToFirst;
            pData.isOverrideObstacleInterval = this.isOverrideObstacleInterval;
            pData.collectibleDataList = new LazyList<CollectibleData>();
            foreach (CollectibleData pCollectibleData in this.collectibleDataList)
            {
                pData.collectibleDataList.Add(pCollectibleData.Clone() as CollectibleData);
            }
            return pData;
		}
		// JSON methods
        public JSONNode DataToJson()

        {
            JSONClass pJsonClass = new JSONClass();
            JSONArray pCollectibleDataArray = new JSONArray();
            // The loop is bounded by count, not by the buffer's length; slots past count are never
            // written.
            for (int i = 0; i < collectibleDataList.count; i++)
            {
                pCollectibleDataArray[i] = collectibleDataList.buffer[i].DataToJson();
            }
            pJsonClass["collectibleDataList"] = pCollectibleDataArray;
            pJsonClass["distToPrev"].AsFloat = distToPrev;
            pJsonClass["distToFirst"].AsFloat = distToFirst;
            pJsonClass["isOverrideObstacleInterval"].AsBool = isOverrideObstacleInterval;
            return pJsonClass;
        }
		
		public void JsonToData(JSONNode json)
		{
            this.collectibleDataList = new LazyList<CollectibleData>();
            // collectibleDataList must be present as an array. The list is replaced, not appended
            // to.
            JSONArray pCollectibleDataArray = json["collectibleDataList"] as JSONArray;
            for (int i = 0; i < pCollectibleDataArray.Count; i++)
            {
                CollectibleData pCollectibleData = new CollectibleData();
                pCollectibleData.JsonToData(pCollectibleDataArray[i]);
                this.collectibleDataList.Add(pCollectibleData);
            }
            this.distToPrev = json["distToPrev"].AsFloat;
            this.distToFirst = json["distToFirst"].AsFloat;
            this.isOverrideObstacleInterval = json["isOverrideObstacleInterval"].AsBool;
		}
		
		// Custom methods
		public bool Equals(CollectibleLayerData other)
		{
			if(other==null)
			{
				return false;
			}
            // Returns early when counts differ, which also keeps the index loop inside other's
            // buffer.
            if (this.collectibleDataList.count != other.collectibleDataList.count)
			{
				return false;
			}
			bool pFlag=true;
            for (int i = 0; i < this.collectibleDataList.count;i++ )
            {
                pFlag &= this.collectibleDataList.buffer[i].Equals(other.collectibleDataList.buffer[i]);
            }
            
			return pFlag
                && this.distToPrev == other.distToPrev
                && this.distToFirst == other.distToFirst
                && this.isOverrideObstacleInterval == other.isOverrideObstacleInterval;
		}

		public void CopyFrom(CollectibleLayerData other)
		{
            this.distToPrev = other.distToPrev;
            this.distToFirst = other.distToFirst;
            this.isOverrideObstacleInterval = other.isOverrideObstacleInterval;
            // Drops surplus elements first so both lists end the same length. For example, if this
            // has 5 and other has 3, it trims to 3 and then copies 3 in place. If this has 2 and
            // other has 4, it copies 2 in place and appends clones of the last 2.
            if (this.collectibleDataList.count > other.collectibleDataList.count)
            {
                this.collectibleDataList.TrimEndClear(other.collectibleDataList.count, true);
            }
            for (int i = 0; i < other.collectibleDataList.count; i++)
            {
                if (i < this.collectibleDataList.count)
                {
                    this.collectibleDataList.buffer[i].CopyFrom(other.collectibleDataList.buffer[i]);
                }
                else
                {
                    this.collectibleDataList.Add(other.collectibleDataList.buffer[i].Clone() as CollectibleData);
                }
            }
		}
	}

}
