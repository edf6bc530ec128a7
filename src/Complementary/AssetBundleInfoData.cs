/*
 * Keeps a separate asset bundle table for each platform, plus one shared list of chapter template
 * names, and applies each edit to every platform's container so they stay in step. Global bundles
 * are looked up by exact name, and chapter bundles by chapter and by the template name stored in
 * each entry's extraInfo. Lookups without a platform argument use SystemUtil.CurrentPlatform, and
 * every lookup returns null when the container, chapter or entry is absent. FillInAllPlatforms
 * brings chapter sets up to date with the template list and gives each enum platform a container,
 * so it should run before lookups rely on a platform being present.
 */
using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class AssetBundleInfoData:GameDataBase
	{
		/// <summary>
		/// One container per platform; the platform-wide edits below touch only the containers
		/// already in this dictionary.
		/// </summary>
		public Dictionary<ProcessBuildTarget, AssetBundleInfoDataContainer> bundleContainers;
		/// <summary>
		/// Template names that each chapter set should have; for chapter "Ch1" and template
		/// "Audio", the chapter entry is named "Ch1_Audio" and has extraInfo "Audio".
		/// </summary>
		public List<string> chapterSetTemplate;
		public AssetBundleInfoData()
		{
			bundleContainers = new Dictionary<ProcessBuildTarget, AssetBundleInfoDataContainer>();
			chapterSetTemplate = new List<string>();
			name = string.Empty;
		}

		/// <summary>
		/// Adds without checking for an existing entry, so repeating a name gives a second entry,
		/// and GetGlobalBundleInfo returns the first one.
		/// </summary>
		public void AddGlobalAssetBundle(string bundleName)
		{
			foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
			{
				container.globalBundles.Add(new AssetBundleInfo(){
					name = bundleName
				});
			}
		}
		
		public void RemoveGlobalAssetBundle(string bundleName)
		{
			foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
			{
				// If the name is absent the lookup yields null, and removing null from the list
				// removes nothing; only the first match is removed.
				container.globalBundles.Remove(container.GetGlobalBundleInfo(bundleName));
			}
		}
		
		public void ChangeGlobalAssetBundleName(string newName,string oldName)
		{
			foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
			{
				var assetBundle = container.GetGlobalBundleInfo(oldName);
				if(assetBundle != null)
				{
					assetBundle.name = newName;
				}
			}
		}
		public void AddChapterTemplate(string templateName)
		{
			if(!chapterSetTemplate.Contains(templateName))
			{
				chapterSetTemplate.Add(templateName);
				foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
				{
					foreach(ChapterAssetBundleInfoSet chapterSet in container.chapterBundleSets.Values)
					{
						chapterSet.AddBundleInfo(templateName);
					}
				}
			}
		}
		
		public void RemoveChapterTemplate(string templateName)
		{
			if(chapterSetTemplate.Contains(templateName))
			{
				chapterSetTemplate.Remove(templateName);
				foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
				{
					foreach(ChapterAssetBundleInfoSet chapterSet in container.chapterBundleSets.Values)
					{
						chapterSet.RemoveBundleInfo(templateName);
					}
				}
			}
		}
		
		public void ChangeChapterTemplateName(string newName,string oldName)
		{
			// Renames only when the old name exists and the new one is free, so two templates
			// never share a name; the renamed entry moves to the end of the list.
			if(chapterSetTemplate.Contains(oldName) && !chapterSetTemplate.Contains(newName))
			{
				chapterSetTemplate.Remove(oldName);
				chapterSetTemplate.Add(newName);
				foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
				{
					foreach(ChapterAssetBundleInfoSet chapterSet in container.chapterBundleSets.Values)
					{
						chapterSet.ChangeBundlePartialName(oldName,newName);
					}
				}
			}
		}
		
		public AssetBundleInfo GetGlobalAssetBundleInfo(string bundleName)
		{
			AssetBundleInfo assetBundle = null;
			AssetBundleInfoDataContainer bundleContainer;
			if(bundleContainers.TryGetValue(SystemUtil.CurrentPlatform,out bundleContainer))
			{
				assetBundle = bundleContainer.GetGlobalBundleInfo(bundleName);
			}
			return assetBundle;
		}

		public ChapterAssetBundleInfoSet GetChapterAssetBundleSet(string chapterName)
		{
			ChapterAssetBundleInfoSet bundleSet = null;
			AssetBundleInfoDataContainer bundleContainer;
			if(bundleContainers.TryGetValue(SystemUtil.CurrentPlatform,out bundleContainer))
			{
				bundleContainer.chapterBundleSets.TryGetValue(chapterName,out bundleSet);
			}
			return bundleSet;
		}


		public ChapterAssetBundleInfoSet GetChapterAssetBundleSet(ProcessBuildTarget platform,string chapterName)
		{
			ChapterAssetBundleInfoSet bundleSet = null;
			AssetBundleInfoDataContainer bundleContainer;
			if(bundleContainers.TryGetValue(platform,out bundleContainer))
			{
				bundleContainer.chapterBundleSets.TryGetValue(chapterName,out bundleSet);
			}
			return bundleSet;
		}

		public AssetBundleInfo GetChapterAssetBundleInfo(string chapterName,string partialBundleName)
		{
			ChapterAssetBundleInfoSet bundleSet = GetChapterAssetBundleSet(chapterName);
			if(bundleSet != null)
				return bundleSet.GetBundleInfoByPartialName(partialBundleName);
			return null;
		}
		
		public AssetBundleInfo GetChapterAssetBundleInfo(ProcessBuildTarget platform,string chapterName,string partialBundleName)
		{
			ChapterAssetBundleInfoSet bundleSet = GetChapterAssetBundleSet(platform,chapterName);
			if(bundleSet != null)
				return bundleSet.GetBundleInfoByPartialName(partialBundleName);
			return null;
		}		
		
		public AssetBundleInfoDataContainer GetCurrentAssetBundleInfoData()
		{
			return GetCurrentAssetBundleInfoData(SystemUtil.CurrentPlatform);
		}
		
		public AssetBundleInfoDataContainer GetCurrentAssetBundleInfoData(ProcessBuildTarget platform)
		{
			AssetBundleInfoDataContainer bundleContainer = null;
			bundleContainers.TryGetValue(platform,out bundleContainer);
			return bundleContainer;
		}
		
		public AssetBundleInfo GetGlobalAssetBundleInfo(ProcessBuildTarget platform ,string bundleName)
		{
			AssetBundleInfo assetBundle = null;
			AssetBundleInfoDataContainer bundleContainer;
			if(bundleContainers.TryGetValue(platform,out bundleContainer))
			{
				assetBundle = bundleContainer.GetGlobalBundleInfo(bundleName);
			}
			return assetBundle;
		}

		/// <summary>
		/// Deep copy: each container and each template string go into new collections, so edits to
		/// the clone leave this instance unchanged.
		/// </summary>
		public override object Clone()
		{
			AssetBundleInfoData bundleData = new AssetBundleInfoData();
			bundleData.bundleContainers = new Dictionary<ProcessBuildTarget, AssetBundleInfoDataContainer>();
			foreach(ProcessBuildTarget platform in bundleContainers.Keys)
			{
				bundleData.bundleContainers[platform] = bundleContainers[platform].Clone() as AssetBundleInfoDataContainer;
			}
			bundleData.chapterSetTemplate = new List<string> ();
			for(int i=0;i<chapterSetTemplate.Count;i++)
			{
				bundleData.chapterSetTemplate.Add(chapterSetTemplate[i]);
			}
			return bundleData;
		}
		
		public bool Equals(AssetBundleInfoData other)
		{
			return false;
		}

		/// <summary>
		/// Order matters: chapter sets are filled first, so platforms created below from a clone of
		/// Default already carry the filled entries.
		/// </summary>
		public void FillInAllPlatforms()
		{
			foreach(AssetBundleInfoDataContainer container in bundleContainers.Values)
			{
				foreach(ChapterAssetBundleInfoSet chapterSet in container.chapterBundleSets.Values)
				{
					chapterSet.FillInAssetBundleList(chapterSetTemplate);
				}
			}

			foreach(String name in Enum.GetNames(typeof(ProcessBuildTarget)))
			{
				ProcessBuildTarget platform = (ProcessBuildTarget)Enum.Parse(typeof(ProcessBuildTarget), name);
				if(!bundleContainers.ContainsKey(platform))
				{
					// A platform with no container copies the Default one if it exists, otherwise
					// it gets an empty container; existing containers are left as they are.
					if(bundleContainers.ContainsKey(ProcessBuildTarget.Default))
						bundleContainers[platform] = bundleContainers[ProcessBuildTarget.Default].Clone() as AssetBundleInfoDataContainer;
					else
						bundleContainers[platform] = new AssetBundleInfoDataContainer();
					// Clone copies Default's platform value, so it is overwritten here to match
					// the dictionary key.
					bundleContainers[platform].platform = platform;
				}
			}
		}
	}
}
