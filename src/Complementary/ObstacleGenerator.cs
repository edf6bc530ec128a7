/*
 * Loads one chapter's sector mask textures and four shared obstacle prefabs, then spawns pooled
 * obstacles from them. Each asset is loaded either straight from a project path or by queuing a
 * request on an asset-bundle holder. Bundle requests report back through SetObj and SetTexture,
 * which fill the same fields the direct path fills. A caller runs InitOnce, then DoAsyncLoad and
 * DoAsyncLoadPrefabs, then InitPools once the prefab fields are set, and only then CreateObstacle.
 * Cleanup destroys the pools, drops the asset references and unloads both bundles.
 */
using System;
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class ObstacleGenerator
    {
        #region Variables
        /// <summary>
        /// Resource ID
        /// </summary>
        private const string sectorTexMaskId = "sectorTexMask";

        /// <summary>
        /// Number of mask variants in the final chapter. SetTexture reads only one trailing digit as
        /// the index, so this cannot go above 10 without changing it.
        /// </summary>
        private const int totalSectorNum = 8;

        /// <summary>
        /// Each ID constant is both the asset name sent to DoRequest and the case label that SetObj
        /// and doManualLoad switch on, so it has to stay a const.
        /// </summary>
        private const string sectorPrefabId = "SectorPrefab";
        /// <summary>
        /// Read only by doManualLoad. Unlike resourcePathTemp, it does not contain the chapter
        /// name.
        /// </summary>
        private string prefabPath = "Assets/Prefabs/ObstacleBundle/Mobile/SectorPrefab.prefab";

        private const string backgroundDiskPrefabId = "BackgroundDiskPrefab";
        private const string frontDiskPrefabId = "FrontDiskPrefab";
        private const string obstaclePrefabId = "ObstaclePrefab";
        private string obstaclePrefabPath = "Assets/Prefabs/ObstacleBundle/Mobile/ObstaclePrefab.prefab";
        private string backgroundDiskPrefabPath = "Assets/Prefabs/ObstacleBundle/Mobile/BackgroundDiskPrefab.prefab";
        private string frontDiskPrefabPath = "Assets/Prefabs/ObstacleBundle/Mobile/FrontDiskPrefab.prefab";
        /// <summary>
        /// {0} is the chapter name and {1} the resource ID. For example, "Chapter 9" with
        /// "sectorTexMask3" gives Assets/Art/DiskVisual/Mobile/Chapter 9/sectorTexMask3.png.
        /// </summary>
        private string resourcePathTemp = "Assets/Art/DiskVisual/Mobile/{0}/{1}.png";

        private GameObject sectorPrefab;
        /// <summary>
        /// Cached because CreatePrefab and InitPools rely on RecycleManager, and CreatePrefab
        /// spawns by these names.
        /// </summary>
        private string sectorPrefabName;
        private SectorController prefabSectorController;
        private GameObject obstaclePrefab;
        private string obstaclePrefabName;
        private GameObject backgroundDiskPrefab;
        private string backgroundDiskPrefabName;
        private GameObject frontDiskPrefab;
        private string frontDiskPrefabName;
        /// <summary>
        /// Z offsets in the obstacle's local space. The background disk goes this far past the last
        /// layer, and the front disk sits at a fixed depth.
        /// </summary>
        private float backgroudDiskOffset = 1.0f;
        private float frontDiskOffset = 0.5f;
        /// <summary>
        /// Passed into every obstacle's Init. Nothing in this class assigns these three; Cleanup
        /// only clears them.
        /// </summary>
        public Texture2D sectorTexBlue;
        public Texture2D sectorTexOrange;
        public Texture2D sectorTexGreen;
        /// <summary>
        /// The single mask used in every chapter except the final one.
        /// </summary>
        private Texture2D sectorTexMask;

        /// <summary>
        /// Filled only for the final chapter. Slot i holds the texture whose resource ID ends in
        /// digit i.
        /// </summary>
        private Texture2D[] sectorTexMaskArray;
        /// <summary>
        /// Kept so that Cleanup unloads the same chapter bundle that DoAsyncLoad chose.
        /// </summary>
        private string _assetBundleName;
        /// <summary>
        /// Set by DoAsyncLoad. It decides both which mask loader runs and which mask CreateObstacle
        /// hands out.
        /// </summary>
        private bool _isFinalChapter = false;

        private string _globalAssetBundleName = "ObstacleBundle";

        private bool isInitOnceDone = false;
        #endregion

        #region Functions
        /// <summary>
        /// Guarded by a flag, so later calls do nothing. A later Cleanup replaces sectorTexMaskArray
        /// with an empty array of the same size, since this method never rebuilds it.
        /// </summary>
        public void InitOnce()
        {
            if (!isInitOnceDone)
            {
                isInitOnceDone = true;

                // Allocated here because LoadTextureArray and SetTexture write into existing
                // slots. Loading the final chapter before InitOnce would write into a null array.
                sectorTexMaskArray = new Texture2D[totalSectorNum];

                GameDataCenter.InitOnce();
                // Obstacle definitions must be loaded here, before CreateObstacle looks obstacles
                // up by name.
                GameDataCenter.obstatcleDataStorage.Load();
            }
        }

        public void InitPools()
        {
            // Pools are built from the prefab fields, so in bundle mode this must wait until the
            // SetObj callbacks have run. The sector pool is sized at 20 because each obstacle
            // spawns several sectors.
            RecycleManager.CreatePool(sectorPrefab, 20, true);
            RecycleManager.CreatePool(backgroundDiskPrefab, 5, true);
            RecycleManager.CreatePool(frontDiskPrefab, 5, true);
            RecycleManager.CreatePool(obstaclePrefab, 5, true);
        }

        public ObstacleController CreateObstacle(string obstacleName, bool isRandomAngle = false, bool isSnap = false, float snapAngle = 0, bool isGenerateOutterPart = true)
        {
            // An unknown name spawns nothing and returns null.
            if (GameDataCenter.obstatcleDataStorage.Contains(obstacleName))
            {
                GameObject go = CreatePrefab(obstaclePrefab, obstaclePrefabName);
                ObstacleController oc = go.GetComponent<ObstacleController>();
                oc.InitOnce();
                ObstacleData data = GameDataCenter.obstatcleDataStorage[obstacleName];
                Texture2D maskTex = null;
                if (_isFinalChapter)
                {
                    // Random.Range with int bounds excludes the upper bound, so this picks index 0
                    // to 7. Each obstacle draws its mask on its own.
                    maskTex = sectorTexMaskArray[UnityEngine.Random.Range(0, totalSectorNum)];
                }
                else
                {
                    maskTex = sectorTexMask;
                }
                // CreateSector is passed as a factory, so the obstacle's sectors come from the
                // same sector pool.
                oc.Init(data, sectorTexBlue, sectorTexOrange, sectorTexGreen, maskTex, CreateSector, isRandomAngle, isSnap, snapAngle);
                if (isGenerateOutterPart)
                {
                    // Reads the last layer, so the data needs at least one layer. If that layer's
                    // distToFirst is 3, the background disk lands at local z 4.
                    float backDiskZOffset = data.layerDataList.buffer[data.layerDataList.count - 1].distToFirst;
                    GameObject bgDisk = CreatePrefab(backgroundDiskPrefab, backgroundDiskPrefabName);
                    // Parented so the disk moves with the obstacle. The scale is set after
                    // parenting so the disk takes the obstacle's scale instead of keeping a
                    // leftover one.
                    bgDisk.transform.parent = go.transform;
                    bgDisk.transform.localPosition = new Vector3(0, 0, backDiskZOffset + backgroudDiskOffset);
                    bgDisk.transform.localScale = new Vector3(1, 1, 1);
                    ObstacleBackgroundDisk obd = bgDisk.GetComponent<ObstacleBackgroundDisk>();
                    obd.InitOnce();

                    GameObject frontDisk = null;
                    // Only multi-layer obstacles get a front disk. frontDisk stays null otherwise,
                    // and the later SetColor and SetOutterParts calls rely on that.
                    if (oc.IsMultiLayer)
                    {
                        frontDisk = CreatePrefab(frontDiskPrefab, frontDiskPrefabName);
                        frontDisk.transform.parent = go.transform;
                        frontDisk.transform.localPosition = new Vector3(0, 0, frontDiskOffset);
                        frontDisk.transform.localScale = new Vector3(1, 1, 1);
                        frontDisk.GetComponent<ObstacleFrontDisk>().InitOnce();
                    }

                    // Picks a disk colour that contrasts with the groups. Any green group, or both
                    // blue and orange groups, gives Green. Only blue gives Orange, and only orange
                    // gives Blue. An empty group list leaves the Green default.
                    SectorType innerType = SectorType.Green;
                    bool isBlue = false;
                    bool isOrange = false;
                    bool isGreen = false;
                    for (int i = 0; i < oc.groupControllerList.count; i++)
                    {
                        if (oc.groupControllerList.buffer[i].Type == SectorType.Blue)
                        {
                            isBlue = true;
                        }
                        else if (oc.groupControllerList.buffer[i].Type == SectorType.Orange)
                        {
                            isOrange = true;
                        }
                        else
                        {
                            isGreen = true;
                        }
                    }
                    if (isGreen || (isBlue && isOrange))
                    {
                        innerType = SectorType.Green;
                    }
                    else if (isBlue)
                    {
                        innerType = SectorType.Orange;
                    }
                    else if (isOrange)
                    {
                        innerType = SectorType.Blue;
                    }
                    obd.SetColor(innerType, !oc.IsMultiLayer);
                    if (frontDisk != null)
                    {
                        frontDisk.GetComponent<ObstacleFrontDisk>().SetColor(innerType);
                    }
                    oc.SetOutterParts(null, bgDisk, frontDisk);
                }

                return oc;
            }
            else
            {
                return null;
            }
        }

        private SectorController CreateSector()
        {
            GameObject go = CreatePrefab(sectorPrefab, sectorPrefabName);
            return go.GetComponent<SectorController>();
        }

        public void Update()
        {
        }

        public FCRequestHolder DoAsyncLoad(ChapterData data, Action callBack)
        {
            // The final chapter is detected by an exact match on the chapter name.
            _isFinalChapter = data.name == "Chapter 9";
            _assetBundleName = ResourceManager.Instance.GetAssetBundleName(data.name, "obstacle");

            FCRequestHolder holder = null;
            if (ResourceManager.Instance.useAssetBundle)
            {
                holder = ResourceManager.Instance.CreateARequestHolder(_assetBundleName, callBack);

                // When no holder exists for the chapter's bundle, requests go to the "Default"
                // bundle instead.
                if (holder == null) //assetbundle file not exists
                {
                    holder = ResourceManager.Instance.CreateARequestHolder("Default", callBack);
                }
            }

            // The mask loads are queued on the holder before Activate below. Without bundles they
            // load on the spot.
            if (!_isFinalChapter)
            {
                LoadTexture(data.name, sectorTexMaskId, ref sectorTexMask, holder);
            }
            else
            {
                LoadTextureArray(data.name, sectorTexMaskId, sectorTexMaskArray, holder);
            }

            // Without bundles every asset is already assigned, so the callback runs at once and no
            // holder is returned. With a null callback this branch is skipped and null is still
            // returned, because holder was never created.
            if (!ResourceManager.Instance.useAssetBundle && callBack != null)
            {
                callBack.Invoke();
                return null;
            }

            // Activated only after every request is queued.
            if (holder != null)
                holder.Activate();

            return holder;
        }

        /// <summary>
        /// Follows the same pattern as DoAsyncLoad, but uses the shared prefab bundle, which has no
        /// fallback.
        /// </summary>
        public FCRequestHolder DoAsyncLoadPrefabs(ChapterData data, Action callBack)
        {
            FCRequestHolder holder = null;
            if (ResourceManager.Instance.useAssetBundle)
            {
                holder = ResourceManager.Instance.CreateARequestHolder(_globalAssetBundleName, callBack);
            }

            LoadPrefab(data.name, sectorPrefabId, holder);
            LoadPrefab(data.name, backgroundDiskPrefabId, holder);
            LoadPrefab(data.name, frontDiskPrefabId, holder);
            LoadPrefab(data.name, obstaclePrefabId, holder);

            if (!ResourceManager.Instance.useAssetBundle && callBack != null)
            {
                callBack.Invoke();
                return null;
            }

            if (holder != null)
                holder.Activate();

            return holder;
        }

        /// <summary>
        /// In direct mode the texture is written through tex immediately. In bundle mode tex is not
        /// touched: the asset arrives later through SetObj, which stores it by resource ID, so only
        /// IDs that SetObj recognises get kept.
        /// </summary>
        public void LoadTexture(string chapterName, string resourceID, ref Texture2D tex, FCRequestHolder holder, bool forceResourceLoad = false)
        {
            if (!ResourceManager.Instance.useAssetBundle || forceResourceLoad)
            {
                tex = Resources.LoadAssetAtPath(string.Format(resourcePathTemp, chapterName, resourceID), typeof(Texture2D)) as Texture2D;
            }
            else if (holder != null)
            {
                holder.DoRequest(resourceID, typeof(Texture2D), SetObj);
            }
        }

        /// <summary>
        /// Slot i is requested under resourceID plus i, for example "sectorTexMask" plus 5 gives
        /// "sectorTexMask5". SetTexture recovers the slot from that trailing digit.
        /// </summary>
        public void LoadTextureArray(string chapterName, string resourceID, Texture2D[] texArray, FCRequestHolder holder, bool forceResourceLoad = false)
        {
            for (int i = 0; i < totalSectorNum; i++)
            {
                if (!ResourceManager.Instance.useAssetBundle || forceResourceLoad)
                {
                    texArray[i] = Resources.LoadAssetAtPath(string.Format(resourcePathTemp, chapterName, resourceID + i), typeof(Texture2D)) as Texture2D;
                }
                else if (holder != null)
                {
                    holder.DoRequest(resourceID + i, typeof(Texture2D), SetTexture);
                }
            }
        }

        public void LoadPrefab(string chapterName, string resourceID, FCRequestHolder holder, bool forceResourceLoad = false)
        {
            if (!ResourceManager.Instance.useAssetBundle || forceResourceLoad)
            {
                // Loads synchronously from the fixed prefab paths rather than from a bundle.
                doManualLoad(resourceID);
            }
            else if (holder != null)
                holder.DoRequest(resourceID, typeof(GameObject), SetObj);
        }

        /// <summary>
        /// IDs it does not know are ignored. A path that fails to load leaves the field null, and
        /// the .name read that follows then throws.
        /// </summary>
        private void doManualLoad(string resourceID)
        {
            switch (resourceID)
            {
                case sectorPrefabId:
                    sectorPrefab = Resources.LoadAssetAtPath(prefabPath, typeof(GameObject)) as GameObject;
                    sectorPrefabName = sectorPrefab.name;
                    prefabSectorController = sectorPrefab.GetComponent<SectorController>();
                    break;
                case backgroundDiskPrefabId:
                    backgroundDiskPrefab = Resources.LoadAssetAtPath(backgroundDiskPrefabPath, typeof(GameObject)) as GameObject;
                    backgroundDiskPrefabName = backgroundDiskPrefab.name;
                    break;
                case frontDiskPrefabId:
                    frontDiskPrefab = Resources.LoadAssetAtPath(frontDiskPrefabPath, typeof(GameObject)) as GameObject;
                    frontDiskPrefabName = frontDiskPrefab.name;
                    break;
                case obstaclePrefabId:
                    obstaclePrefab = Resources.LoadAssetAtPath(obstaclePrefabPath, typeof(GameObject)) as GameObject;
                    obstaclePrefabName = obstaclePrefab.name;
                    break;
            }
        }

        /// <summary>
        /// Runs once for each completed bundle request. The prefab cases read .name right away, so
        /// a null or wrongly typed asset throws here.
        /// </summary>
        private void SetObj(UnityEngine.Object obj, string resourceID)
        {
            switch (resourceID)
            {
                case sectorTexMaskId:
                    sectorTexMask = obj as Texture2D;
                    break;
                case sectorPrefabId:
                    sectorPrefab = obj as GameObject;
                    sectorPrefabName = sectorPrefab.name;
                    prefabSectorController = sectorPrefab.GetComponent<SectorController>();
                    break;
                case backgroundDiskPrefabId:
                    backgroundDiskPrefab = obj as GameObject;
                    backgroundDiskPrefabName = backgroundDiskPrefab.name;
                    break;
                case frontDiskPrefabId:
                    frontDiskPrefab = obj as GameObject;
                    frontDiskPrefabName = frontDiskPrefab.name;
                    break;
                case obstaclePrefabId:
                    obstaclePrefab = obj as GameObject;
                    obstaclePrefabName = obstaclePrefab.name;
                    break;
            }
        }

        private void SetTexture(UnityEngine.Object obj, string resourceID)
        {
            // For "sectorTexMask7" (length 14), Substring(13) returns "7", so the texture goes to
            // slot 7.
            int index = int.Parse(resourceID.Substring(resourceID.Length - 1));
            sectorTexMaskArray[index] = obj as Texture2D;
        }

        private GameObject CreatePrefab(GameObject prefab, string prefabName)
        {
            // Spawns by pool name at the origin with no rotation. The caller then parents and
            // positions the object.
            return RecycleManager.Spawn(prefabName, Vector3.zero, Quaternion.identity);
        }

        public void Cleanup()
        {
            // Reads the prefab names, so all four prefabs must still be loaded when Cleanup runs.
            RecycleManager.DestroyPool(sectorPrefab.name);
            RecycleManager.DestroyPool(backgroundDiskPrefab.name);
            RecycleManager.DestroyPool(frontDiskPrefab.name);
            RecycleManager.DestroyPool(obstaclePrefab.name);

            sectorPrefab = null;
            backgroundDiskPrefab = null;
            frontDiskPrefab = null;
            obstaclePrefab = null;

            sectorTexBlue = null;
            sectorTexGreen = null;
            sectorTexMask = null;
            sectorTexOrange = null;
            sectorTexMaskArray = new Texture2D[totalSectorNum];
            // The references are dropped first so UnloadUnusedAssets can free those assets.
            Resources.UnloadUnusedAssets();

            // Skipped when no ResourceManager instance exists. The boolean argument is passed as
            // true for both bundles.
            if (ResourceManager.Instance != null)
            {
                ResourceManager.Instance.UnloadAssetBundle(_assetBundleName, true);
                ResourceManager.Instance.UnloadAssetBundle(_globalAssetBundleName, true);
            }
        }
        #endregion
    }
}
