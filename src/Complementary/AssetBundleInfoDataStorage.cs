/*
 * Converts AssetBundleInfoData to and from JSON for GameDataStorage. It writes the name, the
 * platform containers as an array and the chapter template names as a string array.
 */
using System.Collections.Generic;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class AssetBundleInfoDataStorage : GameDataStorage<AssetBundleInfoData>
	{
		public AssetBundleInfoDataStorage(string dataName):base(dataName)
		{ }

		public override JSONNode DataToJsonNode (AssetBundleInfoData data)
		{
			JSONClass jsonResult = new JSONClass();
			jsonResult["name"] = data.name;
			JSONArray jsonBundleContainer = new JSONArray();
			int i=0;
			// Dictionary keys are not written; each container carries its own platform, which
			// JsonNodeToData uses to rebuild the key.
			foreach(AssetBundleInfoDataContainer container in data.bundleContainers.Values)
			{
				jsonBundleContainer[i] = container.DataToJson();
				i++;
			}
			jsonResult["bundleContainers"] = jsonBundleContainer;
			
			JSONArray jsonSetTemplate = new JSONArray();
			for(int j=0;j<data.chapterSetTemplate.Count;j++)
			{
				jsonSetTemplate[j] = data.chapterSetTemplate[j];
			}
			jsonResult["chapterSetTemplate"] = jsonSetTemplate;
			return jsonResult;
		}

		public override AssetBundleInfoData JsonNodeToData(JSONNode json)
		{
			AssetBundleInfoData data = new AssetBundleInfoData();
			
			data.name = json["name"].Value;

			
			// These fresh collections replace the ones the constructor made; arrays absent from
			// the JSON leave them empty.
			data.bundleContainers = new Dictionary<ProcessBuildTarget, AssetBundleInfoDataContainer>();
			
			JSONArray jsonBundleContainers = json["bundleContainers"] as JSONArray;
			if(jsonBundleContainers != null)
			{
				for(int i=0;i<jsonBundleContainers.Count;i++)
				{
					AssetBundleInfoDataContainer bundleContainer = new AssetBundleInfoDataContainer();
					bundleContainer.JsonToData(jsonBundleContainers[i]);
					// Containers with the same platform overwrite one another, and the last one in
					// the array is kept.
					data.bundleContainers[bundleContainer.platform] = bundleContainer;
				}
			}

			data.chapterSetTemplate = new List<string>();
			// A missing or non-array key yields an empty template list rather than null.
			JSONArray jsonSetTemplate = json["chapterSetTemplate"] as JSONArray;
			if(jsonSetTemplate != null)
			{
				for(int i=0;i<jsonSetTemplate.Count;i++)
				{
					data.chapterSetTemplate.Add(jsonSetTemplate[i].Value);
				}
			}

			return data;
		}
	}
}
