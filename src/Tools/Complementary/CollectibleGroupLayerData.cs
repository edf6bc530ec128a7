/*
 * Tracks one layer of collectibles within a group and keeps their rotation angles in line with the
 * layer's interval. A group walks its layers in order and passes each layer the running angle the
 * previous layer's Refresh returned, so prevAngle is the sum of the earlier intervals. Each
 * collectible's rotateAngle is kept equal to firstAngle + prevAngle + intervalAngle +
 * angleIntervalOffset. The non-override path moves collectibles to satisfy this, while the
 * override path leaves their angles alone and rewrites their offsets instead.
 */
namespace TelmeLor.Tools.Complementary
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using TelmeLor.Complementary;

	public class CollectibleGroupLayerData
	{
		public List<CollectibleEditorData>	collectibleEditorDataList;
		/// <summary>
		/// Refresh multiplies the group interval by this value, so a negative sign steps this layer
		/// backward.
		/// </summary>
		public int 							sign;
		public float 						intervalAngle;
		public float 						prevAngle;
		public bool 						isOverrideGroupIntervalAngle;
		public bool 						isFirstLayerInGroup;

		public CollectibleGroupLayerData()
		{
			collectibleEditorDataList			= new List<CollectibleEditorData>();
			sign 								= 1;
			intervalAngle 						= 0;
			prevAngle 							= 0;
			isOverrideGroupIntervalAngle 		= false;
			isFirstLayerInGroup 				= false;
		}

		/// <summary>
		/// Copies only the settings; the new layer starts with no collectibles.
		/// </summary>
		public CollectibleGroupLayerData(CollectibleGroupLayerData sampleData)
		{
			collectibleEditorDataList			= new List<CollectibleEditorData>();
			sign 								= sampleData.sign;
			intervalAngle 						= sampleData.intervalAngle;
			prevAngle 							= sampleData.prevAngle;
			isOverrideGroupIntervalAngle 		= sampleData.isOverrideGroupIntervalAngle;
			isFirstLayerInGroup					= sampleData.isFirstLayerInGroup;
		}

		public bool HasCollectible {
			get {
				return collectibleEditorDataList.Count > 0;
			}
		}

		/// <summary>
		/// Uses the copied prevAngle and interval to reposition this layer's own collectibles, and
		/// each collectible keeps its offset.
		/// </summary>
		public void CopySettings(CollectibleGroupLayerData sampleData, float firstAngle)
		{
			sign 								= sampleData.sign;
			intervalAngle 						= sampleData.intervalAngle;
			prevAngle 							= sampleData.prevAngle;
			isOverrideGroupIntervalAngle 		= sampleData.isOverrideGroupIntervalAngle;
			isFirstLayerInGroup					= sampleData.isFirstLayerInGroup;

			ShiftToNewIntervalAngle(intervalAngle, firstAngle);
		}

		public void AddCollectible(CollectibleEditorData collectibleEditorData)
		{
			// Adding the same collectible twice leaves a single entry.
			if (false == collectibleEditorDataList.Contains(collectibleEditorData)) {
				collectibleEditorDataList.Add(collectibleEditorData);
			}
		}

		public void RemoveCollectible(CollectibleEditorData collectibleEditorData)
		{
			collectibleEditorDataList.Remove(collectibleEditorData);
		}

		/// <summary>
		/// Returns the running angle for the next layer. Example, non-override: lastAngleToFirst
		/// 30, groupIntervalAngle 30, sign 1 and firstAngle 10 give an interval of 30, move a
		/// collectible with offset 5 to 75, and return 60.
		/// </summary>
		public float Refresh(float lastAngleToFirst, float firstAngle, float groupIntervalAngle)
		{
			prevAngle 							= lastAngleToFirst;
			// An empty layer or a first layer adds no interval, so it returns prevAngle unchanged
			// and its collectibles are not moved.
			if (false == HasCollectible || isFirstLayerInGroup) {
				// When the layer has no collectible or it is the first layer in the group
				intervalAngle 					= 0;
				isOverrideGroupIntervalAngle	= false;
			}
			else if (isOverrideGroupIntervalAngle) {
				// When the layer overrides the group interval angle
				CollectibleEditorData cData 	= collectibleEditorDataList[0];
				float overrideAngle				= 
					cData.collectibleData.rotateAngle - 
					cData.collectibleData.angleIntervalOffset - 
					firstAngle;
				// Example: a first collectible at 100 with offset 5, firstAngle 10 and
				// lastAngleToFirst 30 gives overrideAngle 85 and an interval of 55. The loop then
				// sets that collectible's offset back to 5, and the method returns 85.
				intervalAngle 					= overrideAngle - lastAngleToFirst;

				foreach (CollectibleEditorData ceData in collectibleEditorDataList) {
					ceData.collectibleData.angleIntervalOffset = 
						ceData.collectibleData.rotateAngle - 
						firstAngle - prevAngle - intervalAngle;
				}
			}
			else {
				ShiftToNewIntervalAngle(groupIntervalAngle * sign, firstAngle);
			}

			return (prevAngle + intervalAngle);
		}

		public void ShiftToNewIntervalAngle(float newIntervalAngle, float firstAngle)
		{
			intervalAngle 						= newIntervalAngle;
			foreach (CollectibleEditorData ceData in collectibleEditorDataList) {
				ceData.collectibleData.rotateAngle = 
					prevAngle + intervalAngle + ceData.collectibleData.angleIntervalOffset + 
					firstAngle;
				ceData.Refresh();
			}
		}
	}
}
