/*
 * Groups one platform's global bundle list with its chapter bundle sets, which are keyed by
 * chapter name. It offers a deep copy and a JSON form in which the chapter dictionary becomes an
 * array and each key is rebuilt from the set's own chapterName.
 */
using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class AssetBundleInfoDataContainer:ICloneable
	{
		public ProcessBuildTarget platform;
		public List<AssetBundleInfo> globalBundles = new List<AssetBundleInfo>();	
		public Dictionary<string,ChapterAssetBundleInfoSet> chapterBundleSets = new Dictionary<string, ChapterAssetBundleInfoSet>();


		/// <summary>
		/// Linear search by exact name; returns the first match, or null if none matches.
		/// </summary>
		public AssetBundleInfo GetGlobalBundleInfo(string bundleName)
		{
			for(int i=0;i<globalBundles.Count;i++)
			{
				if(globalBundles[i].name == bundleName)
					return globalBundles[i];
			}
			return null;
		}

		public object Clone()
		{
			AssetBundleInfoDataContainer container = new AssetBundleInfoDataContainer();
			container.platform = this.platform;
			container.globalBundles = new List<AssetBundleInfo>();
			for(int i=0;i<globalBundles.Count;i++)
			{
				container.globalBundles.Add(globalBundles[i].Clone() as AssetBundleInfo);
			}
			container.chapterBundleSets = new Dictionary<string, ChapterAssetBundleInfoSet>();
			foreach(string chapterName in chapterBundleSets.Keys)
			{
				container.chapterBundleSets[chapterName] = chapterBundleSets[chapterName].Clone() as ChapterAssetBundleInfoSet;
			}
			return container;
		}
		
		public JSONNode DataToJson()
		{
			JSONClass jsonResult = new JSONClass();
			// Stored as the enum's name so that JsonToData can convert it back with Enum.Parse,
			// which throws on a name the enum lacks.
			jsonResult["platform"] = platform.ToString();
			JSONArray jsonBundleContainer = new JSONArray();
			
			for(int i=0;i<globalBundles.Count;i++)
			{
				jsonBundleContainer[i] = globalBundles[i].DataToJson();
			}
			jsonResult["globalBundles"] = jsonBundleContainer;
			JSONArray jsonChapterSets = new JSONArray();
			int j=0;
			foreach(ChapterAssetBundleInfoSet set in chapterBundleSets.Values)
			{
				jsonChapterSets[j] = set.DataToJson();
				j++;
			}
			
			jsonResult["chapterBundleSets"] = jsonChapterSets;
			
			return jsonResult;
		}		
		
		/// <summary>
		/// Replaces both collections rather than merging into them; a missing or non-array key
		/// leaves that collection empty.
		/// </summary>
		public void JsonToData(JSONNode json)
		{
			platform = (ProcessBuildTarget)Enum.Parse(typeof(ProcessBuildTarget),json["platform"].Value);
			globalBundles = new List<AssetBundleInfo>();
			JSONArray jsonSetTemplate = json["globalBundles"] as JSONArray;
			if(jsonSetTemplate != null)
			{
				for(int i=0;i<jsonSetTemplate.Count;i++)
				{
					AssetBundleInfo assetBundle = new AssetBundleInfo();
					assetBundle.JsonToData(jsonSetTemplate[i]);
					globalBundles.Add(assetBundle);
				}
			}
			chapterBundleSets = new Dictionary<string, ChapterAssetBundleInfoSet>();
			JSONArray jsonChapterSets = json["chapterBundleSets"] as JSONArray;
			if(jsonChapterSets != null)
			{
				for(int i=0;i<jsonChapterSets.Count;i++)
				{
					// The chapter name passed here is overwritten by JsonToData on the next line.
					ChapterAssetBundleInfoSet bundleSet = new ChapterAssetBundleInfoSet(String.Empty);
					bundleSet.JsonToData(jsonChapterSets[i]);
					// Keyed by the name read from JSON; if two sets share a chapter name, the
					// later one replaces the earlier.
					chapterBundleSets[bundleSet.chapterName] = bundleSet;
				}
			}
		}
	}
}
