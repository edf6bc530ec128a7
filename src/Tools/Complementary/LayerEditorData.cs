/*
 * Connects the scene's sector editor objects for one layer to the stored LayerData. Refresh clears
 * the stored sector list and refills it with the Clone of each editor object's SectorData, plus
 * the override flag. The stored data therefore lags behind the editor until Refresh runs.
 */
namespace TelmeLor.Tools.Complementary
{
	using System.Collections.Generic;
	using TelmeLor.Complementary;

	public class LayerEditorData
	{
		public List<SectorEditorData>	sectorEditorDataList;
		public LayerData				layerData;
		public bool						isOverrideObstacleInterval;

		public LayerEditorData()
		{
			layerData					= new LayerData();
			sectorEditorDataList		= new List<SectorEditorData>();
			isOverrideObstacleInterval	= false;
		}

		public LayerEditorData(LayerData layerData)
		{
			// Holds the result of Clone, not the passed LayerData; the editor list starts empty
			// whatever sectors are stored.
			this.layerData				= layerData.Clone() as LayerData;
			sectorEditorDataList		= new List<SectorEditorData>();
			isOverrideObstacleInterval	= layerData.isOverrideObstacleInterval;
		}

		public LayerEditorData(LayerEditorData layerEditorData)
		{
			layerData					= layerEditorData.layerData.Clone() as LayerData;
			sectorEditorDataList		= new List<SectorEditorData>();
			isOverrideObstacleInterval	= layerEditorData.isOverrideObstacleInterval;
		}

		public void AddSector(SectorEditorData sectorEditorData)
		{
			// There is no duplicate check here, unlike GroupLayerData.AddSector.
			sectorEditorDataList.Add(sectorEditorData);
		}

		public void RemoveSector(SectorEditorData sectorEditorData)
		{
			sectorEditorDataList.Remove(sectorEditorData);
		}

		public void Refresh()
		{
			// Duplicate the data
			layerData.sectorDataList.Clear(false);
			foreach (SectorEditorData data in sectorEditorDataList) {
				layerData.sectorDataList.Add(data.sectorData.Clone() as SectorData);
			}
			layerData.isOverrideObstacleInterval = isOverrideObstacleInterval;
		}


	}
}
