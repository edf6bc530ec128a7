/*
 * Holds one chapter's bundle entries, each named chapterName plus "_" plus a template name that is
 * also stored in extraInfo. This lets entries be found by full name or by template (partial) name.
 * The add, remove, rename and fill operations keep both fields in that form, and the set can be
 * deep-copied and round-tripped through JSON.
 */
using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class ChapterAssetBundleInfoSet:ICloneable
	{
		public string chapterName = string.Empty;
		public List<AssetBundleInfo> assetBundleInfoList = new List<AssetBundleInfo>();
		
		public ChapterAssetBundleInfoSet(string chapterName)
		{
			this.chapterName = chapterName;
		}
		
		/// <summary>
		/// Used only by Clone, which sets every field itself.
		/// </summary>
		private ChapterAssetBundleInfoSet()
		{

		}
		
		/// <summary>
		/// Adds an entry only for template names that have no matching extraInfo yet, so repeated
		/// calls add nothing new. For example, chapter "Ch1" with templates "A" and "B" and an
		/// existing "A" entry gains only "Ch1_B".
		/// </summary>
		public void FillInAssetBundleList(List<string> bundleNames)
		{
			foreach(string bundleName in bundleNames)
			{
				if(GetBundleInfoByPartialName(bundleName) == null)
				{
					assetBundleInfoList.Add(new AssetBundleInfo(){
						name = chapterName + "_" + bundleName,
						extraInfo = bundleName
					});
				}
			}	
		}
		
		/// <summary>
		/// Unlike FillInAssetBundleList, this does not check for an existing entry, so a repeated
		/// name adds a duplicate.
		/// </summary>
		public void AddBundleInfo(string bundleName)
		{
			assetBundleInfoList.Add(new AssetBundleInfo(){
				name = chapterName + "_" + bundleName,
				extraInfo = bundleName
			});	
		}
		
		public void RemoveBundleInfo(string bundleName)
		{
			AssetBundleInfo bundleInfo = GetBundleInfoByPartialName(bundleName);
			if(bundleInfo != null)
			{
				assetBundleInfoList.Remove(bundleInfo);
			}
		}
		
		public void ChangeBundlePartialName(string oldName,string newName)
		{
			AssetBundleInfo bundleInfo = GetBundleInfoByPartialName(oldName);
			if(bundleInfo != null)
			{
				bundleInfo.extraInfo = newName;
				// Both fields change together; updating only extraInfo would leave the full name
				// pointing at the old template.
				bundleInfo.name = chapterName + "_" + newName;
			}
		}

		public AssetBundleInfo GetBundleInfoByFullName(string bundleName)
		{
			foreach(AssetBundleInfo info in assetBundleInfoList)
			{
				if(info.name == bundleName)
				{
					return info;
				}
			}
			return null;
		}

		public AssetBundleInfo GetBundleInfoByPartialName(string bundleName)
		{
			foreach(AssetBundleInfo info in assetBundleInfoList)
			{
				if(info.extraInfo == bundleName)
				{
					return info;
				}
			}
			return null;
		}

		public object Clone()
		{
			ChapterAssetBundleInfoSet cloneSet = new ChapterAssetBundleInfoSet();
			cloneSet.chapterName = this.chapterName;
			cloneSet.assetBundleInfoList = new List<AssetBundleInfo>();
			for(int i=0;i<assetBundleInfoList.Count;i++)
			{
				cloneSet.assetBundleInfoList.Add(assetBundleInfoList[i].Clone() as AssetBundleInfo);
			}
			return cloneSet;
		}
		
		public JSONNode DataToJson()
		{
			JSONClass jsonResult = new JSONClass();
			jsonResult["chapterName"] = chapterName;
			JSONArray jsonBundles = new JSONArray();
			for(int i=0;i<assetBundleInfoList.Count;i++)
			{
				jsonBundles[i] = assetBundleInfoList[i].DataToJson();
			}
			jsonResult["assetBundleInfoList"] = jsonBundles;
			return jsonResult;
		}		
		
		public void JsonToData(JSONNode json)
		{
			chapterName = json["chapterName"].Value;
			// Replaces the list; a missing or non-array key leaves it empty.
			assetBundleInfoList = new List<AssetBundleInfo>();
			JSONArray jsonSetTemplate = json["assetBundleInfoList"] as JSONArray;
			if(jsonSetTemplate != null)
			{
				for(int i=0;i<jsonSetTemplate.Count;i++)
				{
					AssetBundleInfo bundleInfo = new AssetBundleInfo();
					bundleInfo.JsonToData(jsonSetTemplate[i]);
					assetBundleInfoList.Add(bundleInfo);
				}
			}
		}
	}

}
