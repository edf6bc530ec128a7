/*
 * Describes where one collectible sits in a pattern layer, using plain values for size, sector
 * type, rotation, layer, group and offsets. Clone, CopyFrom, Equals and the JSON pair each handle
 * all seven fields, so a field added here must be added to all of them.
 */
using System;
using UnityEngine;
using TelmeLor.Framework;


namespace TelmeLor.Complementary
{
	///<summary>
	///单个水晶的数据
	///</summary>
	[Serializable]
	public class CollectibleData : ICloneable
	{
		public CollectibleSizeType sizeType;
		public SectorType type;//每个水晶的属性
		public float rotateAngle;//在panel上绕过点的半径旋转的角度
		public int layerNum;//处于第几个layer?
		public int groupNum;//属于几个组...比方说,5层三角形,每一层都是属于第1个多边形.
		public float angleIntervalOffset;//当需要等边三角形的时候,表示相对等角距离偏移了多少
		public float radiusOffset;//距离中心偏移了几半径
		public CollectibleData()
		{
		}

		/// <summary>
		/// Every field is an enum or a number, so the copy shares nothing with the source.
		/// </summary>
		public object Clone()
		{
			return new CollectibleData()
			{
				sizeType = this.sizeType,
                type = this.type,
				rotateAngle=this.rotateAngle,
				layerNum=this.layerNum,
				groupNum=this.groupNum,
				angleIntervalOffset=this.angleIntervalOffset,
				radiusOffset=this.radiusOffset
			};			
		}
		// JSON methods
		public JSONNode DataToJson()

		{       
			JSONClass pJsonClass=new JSONClass();
			pJsonClass["sizeType"]=sizeType.ToString();
			pJsonClass["type"]=type.ToString();
			pJsonClass["rotateAngle"].AsFloat=rotateAngle;
			pJsonClass["layerNum"].AsInt=layerNum;
			pJsonClass["groupNum"].AsInt=groupNum;
			pJsonClass["angleIntervalOffset"].AsFloat=angleIntervalOffset;
			pJsonClass["radiusOffset"].AsFloat=radiusOffset;        
			return pJsonClass;
		}
		
		public void JsonToData(JSONNode json)
		{						
            // An empty sizeType falls back to Small. type has no fallback, and an empty or unknown
            // name makes Enum.Parse throw.
            if (json["sizeType"].Value == string.Empty)
            {
                sizeType = CollectibleSizeType.Small;
            }
            else
            {
                sizeType = (CollectibleSizeType)Enum.Parse(typeof(CollectibleSizeType), json["sizeType"].Value);
            }

            
			type=(SectorType)Enum.Parse(typeof(SectorType),json["type"].Value);
			rotateAngle=json["rotateAngle"].AsFloat;
			layerNum=json["layerNum"].AsInt;
			groupNum=json["groupNum"].AsInt;
			angleIntervalOffset=json["angleIntervalOffset"].AsFloat;
			radiusOffset=json["radiusOffset"].AsFloat;     
		}
		
		// Custom methods
		public bool Equals(CollectibleData other)
		{
			// Equals is null-safe on its argument, but CopyFrom needs a non-null other.
			if(other==null)
			{
				return false;
			}
			return 
                this.sizeType == other.sizeType
                && this.type == other.type
				&& this.rotateAngle==other.rotateAngle
				&& this.layerNum==other.layerNum
				&& this.groupNum==other.groupNum
				&& this.angleIntervalOffset==other.angleIntervalOffset
				&& this.radiusOffset==other.radiusOffset;
		}
		
		/// <summary>
		/// Overwrites this instance in place, so objects that hold a reference to it see the new
		/// values.
		/// </summary>
		public void CopyFrom(CollectibleData other)
		{
            this.sizeType = other.sizeType;
            this.type = other.type;
			this.rotateAngle=other.rotateAngle;
			this.layerNum=other.layerNum;
			this.groupNum=other.groupNum;
			this.angleIntervalOffset=other.angleIntervalOffset;
			this.radiusOffset=other.radiusOffset;
		}
	}

}
