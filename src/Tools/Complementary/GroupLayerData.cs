/*
 * Tracks one layer of sectors within a group and keeps their rotation angles in line with the
 * layer's interval. GroupEditorData calls Refresh on each layer in order and passes the angle the
 * previous layer returned, so prevAngle accumulates the intervals of earlier layers. Each sector's
 * rotateAngle is kept equal to firstAngle + prevAngle + intervalAngle + angleIntervalOffset.
 * ShiftToNewIntervalAngle moves sectors to match this, while the override path leaves sectors
 * where they are and recomputes their offsets.
 */
namespace TelmeLor.Tools.Complementary
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class GroupLayerData
	{
		public List<SectorEditorData>	sectorEditorDataList;
		public int						sign;						// 1 or -1
		public float					intervalAngle;
		public float					prevAngle;
		public bool						isOverrideGroupIntervalAngle;
		public bool						isFirstLayerInGroup;

		public GroupLayerData()
		{
			sectorEditorDataList		= new List<SectorEditorData>();
			sign						= 1;
			intervalAngle				= 0;
			prevAngle					= 0;
			isOverrideGroupIntervalAngle = false;
			isFirstLayerInGroup			= false;
		}

		/// <summary>
		/// Copies settings only; the new layer starts with no sectors.
		/// </summary>
		public GroupLayerData(GroupLayerData sampleData)
		{
			sectorEditorDataList		= new List<SectorEditorData>();
			sign						= sampleData.sign;
			intervalAngle				= sampleData.intervalAngle;
			prevAngle					= sampleData.prevAngle;
			isOverrideGroupIntervalAngle = sampleData.isOverrideGroupIntervalAngle;
			isFirstLayerInGroup			= sampleData.isFirstLayerInGroup;
		}

		public bool HasSector {
			get {
				return sectorEditorDataList.Count > 0;
			}
		}

		/// <summary>
		/// Repositions sectors with the copied prevAngle, not one from a fresh Refresh.
		/// </summary>
		public void CopySettings(GroupLayerData sampleData, float firstAngle)
		{
			sign						= sampleData.sign;
			intervalAngle				= sampleData.intervalAngle;
			prevAngle					= sampleData.prevAngle;
			isOverrideGroupIntervalAngle = sampleData.isOverrideGroupIntervalAngle;
			isFirstLayerInGroup			= sampleData.isFirstLayerInGroup;

			ShiftToNewIntervalAngle(intervalAngle, firstAngle);
		}

		public void AddSector(SectorEditorData sectorEditorData)
		{
			if (false == sectorEditorDataList.Contains(sectorEditorData)) {
				sectorEditorDataList.Add(sectorEditorData);
			}
		}

		public void RemoveSector(SectorEditorData sectorEditorData)
		{
			sectorEditorDataList.Remove(sectorEditorData);
		}

		/// <summary>
		/// Example with override: a first sector at 100 with offset 5, firstAngle 10 and
		/// lastAngleToFirst 30 gives an interval of 85 - 30 = 55, and the method returns 85.
		/// </summary>
		public float Refresh(float lastAngleToFirst, float firstAngle, float groupIntervalAngle)
		{
			prevAngle 							= lastAngleToFirst;
			// Returns prevAngle unchanged here, and the sectors keep their angles.
			if (false == HasSector || isFirstLayerInGroup) {
				// When the layer has no sector or it is the first layer in the group
				intervalAngle 					= 0;
				isOverrideGroupIntervalAngle	= false;
			}
			else if (isOverrideGroupIntervalAngle) {
				// When the layer overrides the group interval angle
				SectorEditorData	sData 		= sectorEditorDataList[0];
				float overrideAngle				= 
					sData.sectorData.rotateAngle - 
					(sData.sectorData.angleIntervalOffset) - 
					firstAngle;
				intervalAngle 					= (overrideAngle - lastAngleToFirst);

				foreach (SectorEditorData setData in sectorEditorDataList) {
					setData.sectorData.angleIntervalOffset = 
						setData.sectorData.rotateAngle - 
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
			foreach (SectorEditorData setData in sectorEditorDataList) {
				// Example: prevAngle 30, interval 30, offset 5 and firstAngle 10 place the sector
				// at 75; the sector's Refresh then applies that angle as its transform's z
				// rotation.
				setData.sectorData.rotateAngle 	= prevAngle + intervalAngle + (setData.sectorData.angleIntervalOffset) + firstAngle;
				setData.Refresh();
			}
		}
	}
}
