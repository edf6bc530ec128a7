/*
 * Holds the editor-side state of one sector group: its layers, start angle, default interval angle
 * and sector type. Sectors are filed into layers by their 1-based layerNum.
 * RefreshGroupLayerDataList walks the layers in order, takes startAngle from the first sector of
 * the first non-empty layer, and passes each layer's returned angle to the next. Edits that move
 * sectors, such as a shift or a mirror, change sector angles first and then rerun that walk.
 * Refresh writes the interval, type and per-layer helpers back into groupData, which the GroupData
 * constructor reads again.
 */
namespace TelmeLor.Tools.Complementary
{
	using System;
	using System.Collections.Generic;
	using TelmeLor.Framework;
	using TelmeLor.Complementary;

	public class GroupEditorData
	{
		public GroupData				groupData;
		public List<GroupLayerData>		groupLayerDataList;
		public float					startAngle;
		/// <summary>
		/// This is the default for an empty group; the GroupData constructor overwrites it.
		/// </summary>
		public float					intervalAngle				= 30f;
		public SectorType				type;

		// Constructors
		public GroupEditorData()
		{
			groupData					= new GroupData();
			groupLayerDataList			= new List<GroupLayerData>();
		}

		/// <summary>
		/// Layers are rebuilt from the helper list with settings only, so sectors must be added
		/// afterwards. startAngle stays 0 until RefreshGroupLayerDataList runs.
		/// </summary>
		public GroupEditorData(GroupData groupData)
		{
			this.groupData				= groupData.Clone() as GroupData;
			intervalAngle				= groupData.intervalAngle;
			type						= groupData.type;

			InitLayers(groupData.groupLayerHelperList.count);
			for (int i = 0; i < groupData.groupLayerHelperList.count; ++i) {
				GroupLayerHelper helper			= groupData.groupLayerHelperList.buffer[i];
				groupLayerDataList[i].intervalAngle 	= helper.intervalAngle;
				groupLayerDataList[i].isOverrideGroupIntervalAngle = helper.isOverrideGroupIntervalAngle;
				groupLayerDataList[i].sign				= helper.sign;
			}
		}

		/// <summary>
		/// The layer list starts empty, so InitLayers must run before AddSector or any call that
		/// indexes a layer.
		/// </summary>
		public GroupEditorData(GroupEditorData groupEditorData)
		{
			groupData					= groupEditorData.groupData.Clone() as GroupData;
			startAngle					= groupEditorData.startAngle;
			intervalAngle				= groupEditorData.intervalAngle;
			type						= groupEditorData.type;

			groupLayerDataList			= new List<GroupLayerData>();
		}

		public void AddSector(SectorEditorData sectorEditorData)
		{
			// layerNum is 1-based, so layerNum 1 goes to index 0; a value outside 1..Count throws.
			groupLayerDataList[sectorEditorData.sectorData.layerNum - 1].AddSector(sectorEditorData);
		}

		public void RemoveSector(SectorEditorData sectorEditorData)
		{
			// User changed the layerNum in editor data
			if (sectorEditorData.oldLayerNum >= 1 &&
			    sectorEditorData.oldLayerNum < groupLayerDataList.Count + 1) {
				groupLayerDataList[sectorEditorData.oldLayerNum - 1].RemoveSector(sectorEditorData);
			}
			groupLayerDataList[sectorEditorData.sectorData.layerNum - 1].RemoveSector(sectorEditorData);
		}

		public SectorEditorData[] GetSectorArray()
		{
			List<SectorEditorData>	result			= new List<SectorEditorData>();
			foreach (GroupLayerData data in groupLayerDataList) {
				result.AddRange(data.sectorEditorDataList);
			}
			return result.ToArray();
		}

		public void InitLayers(int layerCount)
		{
			groupLayerDataList			= new List<GroupLayerData>(layerCount);
			for (int i = 0; i < layerCount; ++i) {
				groupLayerDataList.Add(new GroupLayerData());
			}
		}

		public void InitLayers(List<GroupLayerData> sampleList)
		{
			groupLayerDataList			= new List<GroupLayerData>(sampleList.Count);
			for (int i = 0; i < sampleList.Count; ++i) {
				groupLayerDataList.Add(new GroupLayerData(sampleList[i]));
			}
		}

		public void CopyLayerSettings(List<GroupLayerData> sampleList)
		{
			for (int i = 0; i < sampleList.Count; ++i) {
				// sampleList must be no longer than this group's layer list. Settings are applied
				// by index, and sectors are repositioned relative to this group's startAngle.
				groupLayerDataList[i].CopySettings(sampleList[i], startAngle);
			}
		}

		public void AddLayer(int layerIndex)
		{
			groupLayerDataList.Insert(layerIndex, new GroupLayerData());
		}

		public void DuplicateLayer(int layerIndex)
		{
			// Inserts a copy of the layer before layerIndex at layerIndex, so layerIndex must be
			// at least 1; the copy carries settings but no sectors.
			groupLayerDataList.Insert(layerIndex, new GroupLayerData(groupLayerDataList[layerIndex - 1]));
		}

		public void RemoveLayer(int layerIndex)
		{
			groupLayerDataList.RemoveAt(layerIndex);
		}

		public void SwitchLayer(int prevIndex, int nextIndex)
		{
			GroupLayerData	temp		= groupLayerDataList[prevIndex];
			groupLayerDataList[prevIndex] = groupLayerDataList[nextIndex];
			groupLayerDataList[nextIndex] = temp;
		}

		public void RefreshGroupLayerDataList()
		{
			float lastAngle				= 0;
			bool isFirstLayerFound		= false;
			foreach (GroupLayerData gData in groupLayerDataList) {
				// Empty layers before the first layer with sectors are not marked first; each adds
				// an interval of 0 and passes 0 on.
				if (false == isFirstLayerFound && gData.HasSector) {
					isFirstLayerFound	= true;
					startAngle			= gData.sectorEditorDataList[0].sectorData.rotateAngle;
					gData.isFirstLayerInGroup = true;
				}
				else {
					gData.isFirstLayerInGroup = false;
				}

				// Each layer's return value becomes the next layer's prevAngle, so layer order
				// decides the position of every non-override sector.
				lastAngle			= gData.Refresh(lastAngle, startAngle, intervalAngle);
			}
		}

		public void ShiftStartAngle(float diff)
		{
			foreach (GroupLayerData gData in groupLayerDataList) {
				foreach (SectorEditorData sectorEditorData in gData.sectorEditorDataList) {
					sectorEditorData.sectorData.rotateAngle += diff;
					sectorEditorData.Refresh();
				}
			}
			// startAngle is read again from a sector that was also shifted, so offsets and
			// intervals stay the same and the whole group rotates by diff.
			RefreshGroupLayerDataList();
		}

		public float GetIntervalAngle(int layerIndex)
		{
			return (groupLayerDataList[layerIndex].intervalAngle);
		}

		public float GetPrevAngle(int layerIndex)
		{
			return groupLayerDataList[layerIndex].prevAngle;
		}

		public void SetSectorType(SectorType type)
		{
			this.type					= type;
			foreach (SectorEditorData sectorEditorData in GetSectorArray()) {
				sectorEditorData.sectorData.type = type;
				sectorEditorData.Refresh();
			}
		}

		public void XMirror()
		{
			startAngle					= -startAngle;
			intervalAngle				= -intervalAngle;
			foreach (SectorEditorData sectorEditorData in GetSectorArray()) {
				// Example: a sector at 40 with offset 5 becomes -40 with offset -5. Negating the
				// group interval makes non-override layers step the other way.
				sectorEditorData.sectorData.rotateAngle = - sectorEditorData.sectorData.rotateAngle;
				sectorEditorData.sectorData.angleIntervalOffset = - sectorEditorData.sectorData.angleIntervalOffset;
				sectorEditorData.Refresh();
			}
			RefreshGroupLayerDataList();
		}

		public void YMirror()
		{
			// Reflects angles across 90 degrees, so a start angle of 40 becomes 140; offsets and
			// the interval are negated as in XMirror.
			startAngle					= 180 - startAngle;
			intervalAngle				= -intervalAngle;
			foreach (SectorEditorData sectorEditorData in GetSectorArray()) {
				sectorEditorData.sectorData.rotateAngle = 180 - sectorEditorData.sectorData.rotateAngle;
				sectorEditorData.sectorData.angleIntervalOffset = - sectorEditorData.sectorData.angleIntervalOffset;
				sectorEditorData.Refresh();
			}
			RefreshGroupLayerDataList();
		}

		public void Refresh()
		{
			groupData.intervalAngle		= intervalAngle;
			groupData.type				= type;
			// A new helper list is built each time, with one helper per layer in list order, so
			// layer indices match when the data is loaded again.
			groupData.groupLayerHelperList = new LazyList<GroupLayerHelper>();
			foreach (GroupLayerData layerData in groupLayerDataList) {
				GroupLayerHelper helper = new GroupLayerHelper();
				helper.sign				= layerData.sign;
				helper.intervalAngle	= layerData.intervalAngle;
				helper.isOverrideGroupIntervalAngle = layerData.isOverrideGroupIntervalAngle;
				groupData.groupLayerHelperList.Add(helper);
			}
		}
	}
}
