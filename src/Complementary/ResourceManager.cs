/*
 * Singleton that owns loaded asset bundles and Resources objects and drives the queue of
 * FCRequestHolder batches. Bundles are opened either synchronously from a file or through a WWW
 * coroutine, and are stored by name for later lookups. CreateARequestHolder appends holders to a
 * list that Update walks each frame after InitOnce. With SequenceLoading set, only the head holder
 * is started and polled, so batches run one after another. Most bundle methods do nothing, or
 * return null or empty, when useAssetBundle is off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelmeLor.Complementary
{	
	public class ResourceManager : SingletonMonoBase<ResourceManager>
	{
		List<UnityEngine.Object> _loadedResources;
		Dictionary<string, AssetBundle> _loadedAssetBundles;
		string _assetBundlePath;
		Dictionary<AssetBundle, List<FCRequestHolder>> _bundleRequest;
		List<FCRequestHolder> _bundleRequests;
        private bool _initialized;

        public bool useAssetBundle = true;

		public bool SequenceLoading = true;
		
		#region Unity Internal Callbacks
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				_loadedResources = new List<UnityEngine.Object>();
				_loadedAssetBundles = new Dictionary<string, AssetBundle>();
				_bundleRequest = new Dictionary<AssetBundle, List<FCRequestHolder>>();
				_bundleRequests = new List<FCRequestHolder>();
				// Bundles are read from the assets folder inside the Android package. Each bundle
				// file is this prefix plus the name plus .unity3d.
				_assetBundlePath = "jar:file://" + Application.dataPath + "!/assets/AssetBundles/Android/";
                _initialized = true;
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public string GetAssetBundleName(string chapterName, string bundlePartialName)
		{
            if (!useAssetBundle)
                return string.Empty;

			return GameDataCenter.assetBundleDataStorage.Data.GetChapterAssetBundleInfo(chapterName, bundlePartialName).name;
		}
		
		public void LoadAssetBundle(string name)
		{
            if (!useAssetBundle)
                return;

			AssetBundle l_bundle = AssetBundle.CreateFromFile(_assetBundlePath + name + ".unity3d");
			
			if(l_bundle != null)
			{
				// Dictionary.Add throws if a bundle with this name is already loaded, so each name
				// must be unloaded before it is loaded again.
				_loadedAssetBundles.Add(name, l_bundle);
				_bundleRequest.Add(l_bundle, new List<FCRequestHolder>());
			}else{
				DebugConsole.LogError("(ResourceManager) Asset Bundle Not Found " + name);
			}
		}
		
		public void UnloadAssetBundle(string name, bool removeAllRef)
		{
            if (!useAssetBundle)
                return;

			if(name != null && _loadedAssetBundles.ContainsKey(name))
			{
				_loadedAssetBundles[name].Unload(removeAllRef);
				// The holder-table entry is removed before the name entry, because finding the
				// bundle for that removal needs the name entry.
				_bundleRequest.Remove(_loadedAssetBundles[name]);
				_loadedAssetBundles.Remove(name);
			}
		}
		
		public void LoadAssetBundleUsingWWW(string name, Action callback)
		{
			StartCoroutine(LoadAssetBundleWWW(name, callback));
		}
		
		IEnumerator LoadAssetBundleWWW(string name, Action callback)
		{
			string url = _assetBundlePath + name + ".unity3d";
			WWW wwwObj = new WWW(url);
			// Polls once per frame until the download finishes. A null bundle ends the coroutine
			// without calling back, so a waiting holder never issues its loads.
			while(!wwwObj.isDone)
				yield return null;
			if(wwwObj.assetBundle == null)
				yield break;
			AssetBundle tempBundleRef = wwwObj.assetBundle;
			_loadedAssetBundles.Add(name, tempBundleRef);
			_bundleRequest.Add(tempBundleRef, new List<FCRequestHolder>());
			if(callback != null)
				callback();
			wwwObj.Dispose();
		}
		
		
		public GameObject LoadResourceFromBundle(string bundleName, string resourceId)
		{
            if (!useAssetBundle)
                return null;

			if(!_loadedAssetBundles.ContainsKey(bundleName))
				return null;
			
			GameObject l_tempResource = (GameObject) _loadedAssetBundles[bundleName].Load(resourceId, typeof(GameObject));
			return l_tempResource;
		}
		
		public UnityEngine.Object LoadResourceFromBundle<T>(string bundleName, string resourceId)
		{
            if (!useAssetBundle)
                return null;

			if(!_loadedAssetBundles.ContainsKey(bundleName))
				return null;
			
			return _loadedAssetBundles[bundleName].Load(resourceId, typeof(T));
		}
		
		public FCRequestHolder CreateARequestHolder(string bundleName, Action callBack)
		{
            if (!useAssetBundle)
                return null;

			FCRequestHolder holder = new FCRequestHolder(bundleName, callBack);
			_bundleRequests.Add(holder);
			
			return holder;
		}
		
		public AssetBundle GetBundle(string name)
		{
			if(!_loadedAssetBundles.ContainsKey(name))
				return null;
			
			return _loadedAssetBundles[name];
		}
		
		public int GetNoOfRequestHolders(string bundleName)
		{			
			if(!_loadedAssetBundles.ContainsKey(bundleName))
				return 0;
			
			if(!_bundleRequest.ContainsKey(_loadedAssetBundles[bundleName]))
				return 0;
						
			return _bundleRequest[_loadedAssetBundles[bundleName]].Count;
		}
		
		public void ActivateRequestHolder(FCRequestHolder holder)
		{
			holder.Activate();
		}
		
		public UnityEngine.Object LoadResource(string path)
		{
			UnityEngine.Object l_tempResource = Resources.Load(path, typeof(UnityEngine.Object));
			
			// Each load is recorded, a null result included. UnloadResource only drops the record;
			// memory is freed by UnloadUnusedResources.
			_loadedResources.Add(l_tempResource);
			return l_tempResource;
		}
		
		public void UnloadResource(UnityEngine.Object obj)
		{
			if(!_loadedResources.Contains(obj))
				return;
			
			_loadedResources.Remove(obj);
		}
		
		public void UnloadUnusedResources()
		{
			Resources.UnloadUnusedAssets();
		}
		
		public override void Cleanup()
		{
			base.Cleanup();	
		}
		
		#region Unity Callbacks
		
		protected override void	Awake()
		{
			base.Awake();	
		}
        protected override void Start()
        {
            base.Start();
        }

		protected virtual void Update()
		{
            if (!_initialized)
                return;

			processHolders();
		}
		
		void processHolders()
		{
			if(_bundleRequests.Count == 0)
				return;
			
			if(!SequenceLoading)
			{
				for(int i = 0; i < _bundleRequests.Count; i++)
				{
					if(!_bundleRequests[i].IsStarted())
						_bundleRequests[i].StartRequests();
					
					// The done check comes before the update, so a holder that finishes inside
					// UpdateRequestStatus is removed on the following frame.
					if(!_bundleRequests[i].AllRequestsDone())
					{
						_bundleRequests[i].UpdateRequestStatus();
					}else{
						_bundleRequests.RemoveAt(i);
					}
				}
			}else{
				// Only the head holder runs. The next one is started in the frame after the head
				// is removed, which gives strictly sequential batches.
				if(!_bundleRequests[0].IsStarted())
						_bundleRequests[0].StartRequests();
					
					if(!_bundleRequests[0].AllRequestsDone())
					{
						_bundleRequests[0].UpdateRequestStatus();
					}else{
						_bundleRequests.RemoveAt(0);
					}
			}
				
		}
		
		public FCRequestHolder CombineHolders(FCRequestHolder[] holders)
		{
			FCRequestHolder combined = null;
			
			return combined;
		}
		
		public UnityEngine.Object LoadResource(string path, System.Type type)
		{
			// Unlike the one-argument overload, this load is not recorded in the loaded-resources
			// list.
			return Resources.LoadAssetAtPath(path, type);
		}
		#endregion
		
		
		#endregion
	}
}
