/*
 * Connects the editor's collectible objects for one layer to the stored CollectibleLayerData.
 * Collectibles are added and removed as editor objects. The stored data shows these edits only
 * after Refresh rebuilds its list from them.
 */
namespace TelmeLor.Tools.Complementary
{
	using UnityEngine;
	using System.Collections.Generic;
	using TelmeLor.Complementary;

	public class CollectibleLayerEditorData
	{
		public List<CollectibleEditorData>	collectibleEditorDataList;
		public CollectibleLayerData 		collectibleLayerData;
		public bool							isOverrideObstacleInterval;

		public CollectibleLayerEditorData()
		{
			collectibleLayerData				= new CollectibleLayerData();
			collectibleEditorDataList			= new List<CollectibleEditorData>();
			isOverrideObstacleInterval			= false;
		}

		public CollectibleLayerEditorData(CollectibleLayerData collectibleLayerData)
		{
			// Keeps the result of Clone rather than the passed object. The editor list starts
			// empty and must be filled through AddCollectible.
			this.collectibleLayerData			= collectibleLayerData.Clone() as CollectibleLayerData;
			collectibleEditorDataList			= new List<CollectibleEditorData>();
			isOverrideObstacleInterval			= collectibleLayerData.isOverrideObstacleInterval;
		}

		public CollectibleLayerEditorData(CollectibleLayerEditorData layerEditorData)
		{
			collectibleLayerData				= layerEditorData.collectibleLayerData.Clone() as CollectibleLayerData;
			collectibleEditorDataList			= new List<CollectibleEditorData>();
			isOverrideObstacleInterval			= layerEditorData.isOverrideObstacleInterval;
		}

		public void AddCollectible(CollectibleEditorData collectibleEditorData)
		{
			// Duplicates are not filtered, so adding an object twice yields two stored entries on
			// the next Refresh.
			collectibleEditorDataList.Add(collectibleEditorData);
		}

		public void RemoveCollectible(CollectibleEditorData collectibleEditorData)
		{
			collectibleEditorDataList.Remove(collectibleEditorData);
		}

		public void Refresh()
		{
			// Duplicate the data
			collectibleLayerData.collectibleDataList.Clear(false);
			// Stored order follows the order in which collectibles were added.
			foreach (CollectibleEditorData data in collectibleEditorDataList) {
				collectibleLayerData.collectibleDataList.Add(data.collectibleData.Clone() as CollectibleData);
			}
			collectibleLayerData.isOverrideObstacleInterval = isOverrideObstacleInterval;
		}


	}
}
