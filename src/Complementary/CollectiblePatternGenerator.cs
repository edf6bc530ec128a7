/*
 * Loads one chapter's three collectible prefabs, either synchronously from a formatted asset path
 * or through an asset-bundle request holder, and builds spawn pools from them. Patterns are
 * spawned by name from stored pattern data, and each one gets CreateCollectible as the factory for
 * its individual collectibles. Calls are expected in this order: InitOnce, DoAsyncLoad, InitPools
 * once the prefabs are assigned, then CreateCollectiblePattern as needed, and finally Cleanup to
 * destroy the pools and unload the bundle.
 */
using UnityEngine;
using TelmeLor.Framework;
using System;

namespace TelmeLor.Complementary
{
    public class CollectiblePatternGenerator
    {
        /// <summary>
        /// Each ID is both the prefab file name used in resourcePath and the key that doManualLoad
        /// and setPrefab switch on to pick the field to fill.
        /// </summary>
        private const string collectiblePrefabId = "CollectiblePrefab";
        private const string openspaceCollectiblePrefabId = "OpenspaceCollectiblePrefab";
        private const string collectiblePatternPrefabId = "CollectiblePatternPrefab";

        /// <summary>
        /// Assigned from outside; Cleanup destroys its pool but leaves this reference set, unlike
        /// the three loaded prefabs.
        /// </summary>
        public GameObject miniCollectiblePrefab;   

        private GameObject collectiblePrefab;
        private GameObject openspaceCollectiblePrefab;
        private GameObject collectiblePatternPrefab;

        private bool isInitOnceDone = false;

        /// <summary>
        /// Formatted with the chapter name, then the resource ID; for example, chapter Forest with
        /// CollectiblePrefab gives .../Mobile/Forest/CollectiblePrefab.prefab.
        /// </summary>
        private string resourcePath = "Assets/Prefabs/CollectibleBundle/Mobile/{0}/{1}.prefab";

        /// <summary>
        /// Saved by DoAsyncLoad so Cleanup unloads the same bundle.
        /// </summary>
        private string _assetBundleName;

        public CollectiblePatternGenerator()
        { }


        public 
        GameObject CollectiblePrefab
        {
            get 
            { return collectiblePrefab; }
        }

        public
        GameObject OpenspaceCollectiblePrefab
        {
            get
            { return openspaceCollectiblePrefab; }
        }

        public void InitOnce()
        {
            // Pattern data is loaded at most once per generator, however often this is called.
            if (!isInitOnceDone)
            {
                isInitOnceDone = true;
                GameDataCenter.InitOnce();
                GameDataCenter.collectiblePatternDataStorage.Load();
            }
        }

        public FCRequestHolder DoAsyncLoad(ChapterData data, Action callBack)
        {
            _assetBundleName = SingletonMonoBase<ResourceManager>.Instance.GetAssetBundleName(data.name, "collectible");
            FCRequestHolder holder = null;

            if (SingletonMonoBase<ResourceManager>.Instance.useAssetBundle)
            {
                holder = SingletonMonoBase<ResourceManager>.Instance.CreateARequestHolder(_assetBundleName, callBack);
            }

            LoadPrefab(data.name, collectiblePrefabId, holder, false);
            LoadPrefab(data.name, openspaceCollectiblePrefabId, holder, false);
            LoadPrefab(data.name, collectiblePatternPrefabId, holder, false);

            // Without asset bundles the LoadPrefab calls have already assigned the prefabs, so the
            // callback runs at once and null is returned. In bundle mode, Activate starts the
            // queued requests and the holder, created with callBack, is returned.
            if (!SingletonMonoBase<ResourceManager>.Instance.useAssetBundle && callBack != null)
            {
                callBack.Invoke();
                return null;
            }
            else if (holder != null)
            {
                holder.Activate();
            }

            return holder;
        }

        public void LoadPrefab(string chapterName, string resourceID, FCRequestHolder holder, bool forceResourceLoad = false)
        {
            // forceResourceLoad takes the synchronous path even in bundle mode; in bundle mode
            // with a null holder nothing is loaded.
            if (!SingletonMonoBase<ResourceManager>.Instance.useAssetBundle || forceResourceLoad)
            {
                doManualLoad(chapterName, resourceID);
            }
            else if (holder != null)
            {
                // setPrefab receives the loaded object with its ID and stores it in the matching
                // field.
                holder.DoRequest(resourceID, typeof(GameObject), new System.Action<UnityEngine.Object, string>(setPrefab));
            }
        }

        private void doManualLoad(string chapterName, string resourceID)
        {
            GameObject prefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(string.Format(resourcePath, chapterName, resourceID), typeof(GameObject)) as GameObject;

            // An ID matching none of the constants leaves every field unchanged, and a null load
            // result is stored as is.
            switch (resourceID)
            {
                case collectiblePrefabId:
                    collectiblePrefab = prefab;
                    break;
                case openspaceCollectiblePrefabId:
                    openspaceCollectiblePrefab = prefab;
                    break;
                case collectiblePatternPrefabId:
                    collectiblePatternPrefab = prefab;
                    break;

            }
        }

        private void setPrefab(UnityEngine.Object obj, string resourceID)
        {
            switch (resourceID)
            {
                case collectiblePrefabId:
                    collectiblePrefab = obj as GameObject;
                    break;
                case openspaceCollectiblePrefabId:
                    openspaceCollectiblePrefab = obj as GameObject;
                    break;
                case collectiblePatternPrefabId:
                    collectiblePatternPrefab = obj as GameObject;
                    break;

            }
        }

        public void InitPools()
        {
            // Prefabs still null are skipped, so this must run after loading finishes; the pattern
            // pool starts with 2 instances and the others with 1.
            if (collectiblePatternPrefab != null)
            {
                RecycleManager.CreatePool(collectiblePatternPrefab, 2, true);
            }
            
            if (collectiblePrefab != null)
            {
                RecycleManager.CreatePool(collectiblePrefab, 1, true);
            }

            if (miniCollectiblePrefab != null)
            {
                RecycleManager.CreatePool(miniCollectiblePrefab, 1, true);
            }
            
            if (openspaceCollectiblePrefab != null)
            {
                RecycleManager.CreatePool(openspaceCollectiblePrefab, 1, true);
            }
        }

        public CollectiblePatternController CreateCollectiblePattern(string collectiblePatternName, SectorType preferType = SectorType.Green)
        {
            // An unknown pattern name returns null without spawning anything.
            if (GameDataCenter.collectiblePatternDataStorage.Contains(collectiblePatternName))
            {
                GameObject obj = CreatePrefab(collectiblePatternPrefab);
                CollectiblePatternController collectiblePatternController = obj.GetComponent<CollectiblePatternController>();
                
                // InitOnce is called on each spawned controller, pooled or new, before Init
                // applies the pattern data, the collectible factory and preferType, which defaults
                // to Green.
                collectiblePatternController.InitOnce();
                CollectiblePatternData data = GameDataCenter.collectiblePatternDataStorage[collectiblePatternName];
                collectiblePatternController.Init(data, CreateCollectible, preferType);

                return collectiblePatternController;
            }
            else
            {
                return null;
            }
        }

        private CollectibleController CreateCollectible(CollectibleSizeType sizeType)
        {
            CollectibleController collectibleController;

            // The Mini size uses miniCollectiblePrefab, and every other size uses the regular
            // collectible prefab.
            GameObject obj = CreatePrefab(sizeType == CollectibleSizeType.Mini ? miniCollectiblePrefab : collectiblePrefab);

            collectibleController = obj.GetComponent<CollectibleController>();
            collectibleController.InitOnce();

            // Each spawn, new or reused from the pool, goes through InitOnce, InitializeExp and
            // Init in that order.
            collectibleController.InitializeExp();
            collectibleController.Init();
            return collectibleController;
        }

        private GameObject CreatePrefab(GameObject prefab)
        {
            return RecycleManager.Spawn(prefab, Vector3.zero, Quaternion.identity);
        }

        public void Cleanup()
        {
            if (collectiblePatternPrefab != null)
            {
                // Pools are destroyed by prefab name, so this has to happen before the fields are
                // cleared below.
                RecycleManager.DestroyPool(collectiblePatternPrefab.name);
            }

            if (collectiblePrefab != null)
            {
                RecycleManager.DestroyPool(collectiblePrefab.name);
            }

            if (miniCollectiblePrefab != null)
            {
                RecycleManager.DestroyPool(miniCollectiblePrefab.name);
            }

            if (openspaceCollectiblePrefab != null)
            {
                RecycleManager.DestroyPool(openspaceCollectiblePrefab.name);
            }

            collectiblePatternPrefab = null;
            collectiblePrefab = null;
            openspaceCollectiblePrefab = null;

            // Clearing the fields first leaves the loaded prefabs unreferenced here, so Unity's
            // unused-asset pass can free them; miniCollectiblePrefab stays referenced.
            Resources.UnloadUnusedAssets();

            if (SingletonMonoBase<ResourceManager>.Instance != null)
            {
                // Unloads the bundle named by the last DoAsyncLoad, with true also unloading the
                // assets loaded from it.
                SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle(_assetBundleName, true);
            }
        }
    }
}
