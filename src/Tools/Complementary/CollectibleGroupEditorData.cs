/*
 * Editor model of a collectible group: a GroupData plus one CollectibleGroupLayerData per layer,
 * each listing its CollectibleEditorData. One constructor builds layers from a GroupData's helper
 * list. Another copies angles and type from an existing editor group but leaves the layers to be
 * filled. Edits such as shifts, mirrors and sector type change each collectible's data and call
 * its Refresh, then RefreshGroupLayerDataList recomputes layer angles. Refresh writes the
 * interval, type and layer settings back into groupData.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Complementary;
using TelmeLor.Framework;

namespace TelmeLor.Tools.Complementary
{
	public class CollectibleGroupEditorData
	{
		public GroupData groupData;
		public List <CollectibleGroupLayerData> groupLayerDataList;
		/// <summary>
		/// Set by RefreshGroupLayerDataList from the first collectible of the first non-empty
		/// layer.
		/// </summary>
		public float startAngle;
		/// <summary>
		/// Default for a new empty group; the GroupData constructor overwrites it.
		/// </summary>
		public float intervalAngle = 30;
		public SectorType type;

		public CollectibleGroupEditorData ()
		{
			groupData = new GroupData ();
			groupLayerDataList = new List <CollectibleGroupLayerData> ();
		}

		public CollectibleGroupEditorData (GroupData groupData)
		{
			this.groupData = groupData.Clone () as GroupData;
		
			intervalAngle = groupData.intervalAngle;
			type = groupData.type;

			// Creates one empty layer per helper entry before the loop indexes them by i; only the
			// first count entries of buffer are read.
			InitLayers (groupData.groupLayerHelperList.count);

			for (int i=0; i<groupData.groupLayerHelperList.count; i++)
			{
				GroupLayerHelper help = groupData.groupLayerHelperList.buffer[i];
				groupLayerDataList[i].intervalAngle = help.intervalAngle;
				groupLayerDataList[i].isOverrideGroupIntervalAngle = help.isOverrideGroupIntervalAngle;
				groupLayerDataList[i].sign = help.sign;
			}
		}

		// Refresh from new group asset, so some data need to transfer from the old
		public CollectibleGroupEditorData (CollectibleGroupEditorData groupEditorData)
		{
			this.groupData = groupEditorData.groupData.Clone () as GroupData;
			this.startAngle = groupEditorData.startAngle;
			this.intervalAngle = groupEditorData.intervalAngle;
			this.type = groupEditorData.type;

			// Layers start empty here. CopyLayerSettings indexes existing layers, so layers must
			// be created first, for example with InitLayers.
			groupLayerDataList = new List <CollectibleGroupLayerData> ();
		}

		public void AddCollectible (CollectibleEditorData collectibleEditorData)
		{
			// layerNum is 1-based: layerNum 1 maps to index 0, and a layerNum above Count throws
			// ArgumentOutOfRangeException.
			groupLayerDataList[collectibleEditorData.collectibleData.layerNum - 1]
				.AddCollectible (collectibleEditorData);
		}

		public void RemoveCollectible (CollectibleEditorData collectibleEditorData)
		{
			// Removes from the previous layer only when oldLayerNum lies in 1..Count, then also
			// from the current layer. For example, oldLayerNum 3 with 2 layers skips the first
			// removal.
			if (collectibleEditorData.oldLayerNum >= 1 && 
			    collectibleEditorData.oldLayerNum < groupLayerDataList.Count + 1)
			{
				groupLayerDataList[collectibleEditorData.oldLayerNum - 1]
					.RemoveCollectible (collectibleEditorData);
			}

			groupLayerDataList[collectibleEditorData.collectibleData.layerNum - 1]
				.RemoveCollectible (collectibleEditorData);
		}

		public CollectibleEditorData[] GetCollectibleArray ()
		{
			List <CollectibleEditorData> list = new List <CollectibleEditorData> ();

			foreach (CollectibleGroupLayerData groupLayerData in groupLayerDataList)
			{
				// Result order is layer order, then order within each layer.
				list.AddRange (groupLayerData.collectibleEditorDataList);
			}

			return list.ToArray ();
		}

		// For new group from the asset file
		public void InitLayers (int layerCount)
		{
			groupLayerDataList = new List <CollectibleGroupLayerData> (layerCount);

			for (int i=0; i<layerCount; i++)
			{
				groupLayerDataList.Add (new CollectibleGroupLayerData ());
			}
		}

		// For new group cloned from exists group
		public void InitLayers (List <CollectibleGroupLayerData> sampleList)
		{
			groupLayerDataList = new List <CollectibleGroupLayerData> (sampleList.Count);
			
			for (int i = 0; i < sampleList.Count; i++)
			{
				groupLayerDataList.Add (new CollectibleGroupLayerData (sampleList[i]));
			}
		}

		public void CopyLayerSettings (List <CollectibleGroupLayerData> sampleList)
		{
			for (int i = 0; i < sampleList.Count; i++)
			{
				// Passes the group's startAngle to every layer. A sampleList longer than the layer
				// list throws.
				groupLayerDataList[i].CopySettings (sampleList[i], startAngle);
			}
		}

		public void AddLayer (int layerIndex)
		{
			groupLayerDataList.Insert (layerIndex, new CollectibleGroupLayerData());
		}

		public void DuplicateLayer (int layerIndex)
		{
			// Copies the layer just above and places the copy right after it, so layerIndex must
			// be at least 1.
			groupLayerDataList.Insert (layerIndex, new CollectibleGroupLayerData (groupLayerDataList[layerIndex - 1]));
		}

		public void RemoveLayer (int layerIndex)
		{
			groupLayerDataList.RemoveAt (layerIndex);
		}

		public void SwitchLayer (int prevIndex, int nextIndex)
		{
			CollectibleGroupLayerData temp = groupLayerDataList[prevIndex];
			groupLayerDataList[prevIndex] = groupLayerDataList[nextIndex];
			groupLayerDataList[nextIndex] = temp;
		}

		#region Data process
		public void RefreshGroupLayerDataList ()
		{
			// Each layer's Refresh returns a value that is fed into the next layer. isFirstLayer
			// means "first non-empty layer already found".
			float prev = 0;
			bool isFirstLayer = false;
			foreach (CollectibleGroupLayerData groupLayerData in groupLayerDataList)
			{
				// Only the first layer with collectibles is flagged. If no layer has any,
				// startAngle keeps its old value.
				if (!isFirstLayer && groupLayerData.HasCollectible)
				{
					isFirstLayer = true;
					startAngle = groupLayerData.collectibleEditorDataList[0].collectibleData.rotateAngle;
					groupLayerData.isFirstLayerInGroup = true;
				}
				else
				{
					groupLayerData.isFirstLayerInGroup = false;
				}

				prev = groupLayerData.Refresh (prev, startAngle, intervalAngle);
			}
		}

		public void ShiftStartAngle (float diff)
		{
			foreach (CollectibleGroupLayerData groupLayerData in groupLayerDataList)
			{
				foreach (CollectibleEditorData collectibleData in groupLayerData.collectibleEditorDataList)
				{
					// Every collectible is rotated and repositioned first, so the recomputation
					// below reads the shifted start angle.
					collectibleData.collectibleData.rotateAngle += diff;
					collectibleData.Refresh ();
				}
			}

			RefreshGroupLayerDataList ();
		}

		public float GetIntervalAngle (int layerIndex)
		{
			return groupLayerDataList[layerIndex].intervalAngle;
		}
		
		public float GetPrevAngle (int layerIndex)
		{
			return groupLayerDataList[layerIndex].prevAngle;
		}

		public void SetSectorType (SectorType type)
		{
			this.type = type;

			foreach (CollectibleEditorData data in GetCollectibleArray ())
			{
				data.collectibleData.type = type;
				data.Refresh ();
			}
		}
		#endregion

		#region Mirror
		public void XMirror ()
		{
			// Negating rotateAngle flips x, given Refresh's +90 offset: rotateAngle 30 puts x at
			// -r/2, and -30 puts it at +r/2 with y unchanged. The interval and offsets are negated
			// because the angular direction reverses.
			startAngle = -startAngle;
			intervalAngle = -intervalAngle;

			foreach (CollectibleEditorData data in GetCollectibleArray ())
			{
				data.collectibleData.rotateAngle = -data.collectibleData.rotateAngle;
				data.collectibleData.angleIntervalOffset = -data.collectibleData.angleIntervalOffset;
				data.Refresh ();
			}

			RefreshGroupLayerDataList ();
		}

		public void YMirror ()
		{
			// Replacing a with 180 - a flips y: position (-r sin a, r cos a) becomes (-r sin a, -r
			// cos a).
			startAngle = 180 - startAngle;
			intervalAngle = -intervalAngle;
			
			foreach (CollectibleEditorData data in GetCollectibleArray ())
			{
				data.collectibleData.rotateAngle = 180 - data.collectibleData.rotateAngle;
				data.collectibleData.angleIntervalOffset = -data.collectibleData.angleIntervalOffset;
				data.Refresh ();
			}

			RefreshGroupLayerDataList ();
		}
		#endregion

		public void Refresh ()
		{
			groupData.intervalAngle = intervalAngle;
			groupData.type = type;

			// Rebuilt from scratch, one helper per layer in current order, so added, removed or
			// swapped layers are reflected.
			groupData.groupLayerHelperList = new LazyList<GroupLayerHelper> ();

			foreach (CollectibleGroupLayerData layerData in groupLayerDataList)
			{
				GroupLayerHelper help = new GroupLayerHelper ();
				help.sign = layerData.sign;
				help.intervalAngle = layerData.intervalAngle;
				help.isOverrideGroupIntervalAngle = layerData.isOverrideGroupIntervalAngle;
				groupData.groupLayerHelperList.Add (help);
			}
		}
	}
}
