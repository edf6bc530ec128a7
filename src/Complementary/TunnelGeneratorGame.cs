/*
 * Builds a tunnel from pooled prefab pieces described by a TunnelDataNew, and drives camera, fog
 * and fade values for it. DoAsyncLoad queues the data's prefabs on a request holder.
 * InitializeTunnel then configures the art camera, spawns lights and followers, and chains story,
 * loopable and outer-layer pieces along z. Each piece is placed by an updateLast* helper that
 * records it and returns where the next piece starts. Each frame Update despawns pieces behind an
 * end point parented to the art camera, refills looping layers, leaves Story mode once the player
 * passes the story end, and eases effects toward targets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// Singleton MonoBehaviour. InitOnce must run before any other member, since it creates the
    /// lists, event args, effect wrappers and draw-distance timer that the rest dereferences.
    /// </summary>
    public class TunnelGeneratorGame : SingletonMonoBase<TunnelGeneratorGame> 
    {
        /// <summary>
        /// Story lasts from InitializeTunnel until the player passes the story end z. Only in
        /// Loopable mode does checkOutOfView append replacement pieces to looping layers.
        /// </summary>
        public enum GenerationMode { Story, Loopable };
        /// <summary>
        /// Changed through switchMode so that the fog follows the change; assigning it directly
        /// skips that step.
        /// </summary>
        public GenerationMode CurrentMode;

        /// <summary>
        /// Extra distance, added to the fixed 100 units, by which the culling end point sits behind
        /// the art camera. It is zero after setCameraSettings and becomes the current piece length
        /// in updateTunnelGenEndPosition.
        /// </summary>
        private float _tunnelGenOffset;

        //TunnelDataStorage
        private TunnelDataStorage _tunnelStorage;

        //AssetBundle variables
        private TunnelDataNew _tunnelData;
        /// <summary>
        /// Filled by DoAsyncLoadTutorial and read back by DestroyTutorialTunnelPools to release the
        /// pools it created.
        /// </summary>
        private TunnelDataNew _tutorialTunnelData;
        /// <summary>
        /// Data that InitializeTunnel builds from. It is set by DoAsyncLoad, which must therefore
        /// run first.
        /// </summary>
        private TunnelDataNew _normalTunnelData;

        //generated tunnel 
        private List<GameObject> _currentTunnel;
        /// <summary>
        /// Every placed piece. Story, outer and loopable start pieces are also in _currentTunnel,
        /// and layer pieces are in _loopableLayerPrefabs, which is how they get despawned. This
        /// list is only searched by the radius and length lookups and is cleared on reset.
        /// </summary>
        private List<GameObject> _allTunnelObjects;

        //story section variables
        private Vector3 _storyEndPosition;
        /// <summary>
        /// Where the loopable section begins: the farther end of the story tunnel and of its story
        /// layers.
        /// </summary>
        private Vector3 _startPosition;
        /// <summary>
        /// Piece spawned most recently. Every updateLast* helper positions and records this object,
        /// so it must be assigned just before each call.
        /// </summary>
        private GameObject _lastCreatedPrefab;
        private GameObject _tunnelRoot;                  //parent of tunnel pieces

        /// <summary>
        /// Child of the art camera placed behind it. Any tracked piece whose end z is below this
        /// object's world z is despawned by checkOutOfView. It is created once and reused across
        /// InitializeTunnel calls.
        /// </summary>
        private GameObject _tunnelGenEndPoint;
        private bool _initialized;
        private GameplayController _gameplayControllerRef;
        /// <summary>
        /// Origin from which the story tunnel, each story layer and each outer layer start. With
        /// tutorialSwitch it is the previous generation's _finalPosition.
        /// </summary>
        private Vector3 _absStartPosition;
        /// <summary>
        /// Farthest end reached by loopable pieces. It grows as addPrefabToTheEnd appends pieces.
        /// </summary>
        private Vector3 _finalPosition;
        /// <summary>
        /// For each loopable layer, the end of its last piece, which is where that layer's next
        /// piece goes; indexed by layer number.
        /// </summary>
        private List<Vector3> _loopableLayersStartPositions;
        /// <summary>
        /// Live pieces of each loopable layer, with the same indexing. checkOutOfView culls and
        /// refills from these lists.
        /// </summary>
        private List<List<GameObject>> _loopableLayerPrefabs;
        /// <summary>
        /// Per layer, whether culled pieces are replaced. It is false for a layer followed by a
        /// sequential layer, and that value also gives the layer its EndPrefab.
        /// </summary>
        private List<bool> _loopable;

        //general 
        private GameObject _generalLight;
        private GameObject _cookieLights;
        private GameObject _tunnelVignette;
        private GameObject _generalParticles;

        //skybox
        private GameObject _skybox;

        //camera settings
        private Camera _artCameraRef;
        private Camera _gameplayCameraRef;
        /// <summary>
        /// Fog values that lerpToTargetFog eases toward each frame; while null, the fog lerp does
        /// nothing. Set by applyFog and cleared by InitializeTunnel.
        /// </summary>
        private TunnelFogData _fogTarget;
        private Color _cameraBackgroundColorTarget;
        /// <summary>
        /// Soft clip target stored as an inverse distance, the same unit as _InvFadeDistance: a
        /// fade distance of 20 is stored as 0.05.
        /// </summary>
        private float _softClipFadeTarget;
        /// <summary>
        /// Copied from the data's useGameplayTriggers. When true, disc events come from
        /// DoStateChange rather than from leaving Story mode.
        /// </summary>
        private bool _useTriggers;

        //gameplay events
        private GameplayEvents _gameplayEvents;

        //AssetBundle variables
        private string _assetBundleName;

        //Lerping variables
        private BloomWrapper _bloomTarget;
        private VignetteWrapper _vignetteTarget;
        private FastBloom _bloomRef;
        private Vignetting _vignetteRef;
        /// <summary>
        /// Target far clip plane. It starts as the data's CameraFarPlane and is replaced by
        /// SetTargetArtCameraDD.
        /// </summary>
        private float _artCameraDrawDistanceTarget;
        /// <summary>
        /// Curve used by both draw-distance lerps. It is only set by SetTargetArtCameraDD, and both
        /// lerps are guarded by _doDrawDistance, which that call sets.
        /// </summary>
        private AnimationCurve _curveTarget;
        private float _lerpSpeed;

        //open space gen parameters
        private float _openSectionMaxHeight;
        private float _openSectionMinHeight;
        private float _openSectionWaterHeight;
        public bool hasWater;

        private float _FogStart;
        private float _FogDensity;
        private Color _FogColor;

        /// <summary>
        /// Inverse of the soft clip fade distance, written to the global _InvFadeDistance shader
        /// property. The value 100 stands for fade distances of 0.01 or less.
        /// </summary>
        private float _InvFadeDistance;
        /// <summary>
        /// True while a draw-distance transition started by SetTargetArtCameraDD is running;
        /// cleared by its finish callback.
        /// </summary>
        private bool _doDrawDistance;
        private float _drawDistanceTime;
        /// <summary>
        /// Timer driving the timed far-plane change; started by SetTargetArtCameraDD and reset by
        /// Reset.
        /// </summary>
        public GeneralTimer _drawDistanceGT;

        /// <summary>
        /// Far clip plane at the moment SetTargetArtCameraDD was called. The timed lerp
        /// interpolates from this value.
        /// </summary>
        private float _startDrawDistance;

        /// <summary>
        /// Scratch vector reused by the updateLast* helpers. Each call overwrites all three
        /// components before using it.
        /// </summary>
        private Vector3 tempPosition;

        /// <summary>
        /// Allocates the shared collections, event args, effect wrappers and timer once, guarded by
        /// isInitOnceDone. Every other member dereferences these, so this must run before
        /// InitializeTunnel.
        /// </summary>
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                _loopableLayersStartPositions = new List<Vector3>();
                _loopableLayerPrefabs = new List<List<GameObject>>();
                _loopable = new List<bool>();
                _allTunnelObjects = new List<GameObject>();
                _currentTunnel = new List<GameObject>();
                _gameplayEvents = new GameplayEvents();
                _bloomTarget = new BloomWrapper();
                _vignetteTarget = new VignetteWrapper();
                _drawDistanceGT = new GeneralTimer();
            }

            //always call the base.Init() after doing YOUR initialization
            base.InitOnce();
        }
        /// <summary>
        /// Empties all bookkeeping lists and releases their capacity with TrimExcess. It despawns
        /// nothing, so callers despawn the listed objects first, as Reset does.
        /// </summary>
        private void clearArraysAndLists()
        {
            _loopableLayersStartPositions.Clear();
            _loopableLayersStartPositions.TrimExcess();

            _loopableLayerPrefabs.Clear();
            _loopableLayerPrefabs.TrimExcess();

            _loopable.Clear();
            _loopable.TrimExcess();

            _allTunnelObjects.Clear();
            _allTunnelObjects.TrimExcess();

            _currentTunnel.Clear();
            _currentTunnel.TrimExcess();
        }

        /// <summary>
        /// Builds a whole tunnel from _normalTunnelData. It expects DoAsyncLoad to have filled that
        /// data and its prefabs. It also expects the layer lists to be empty, as after InitOnce or
        /// Reset, because generateLoopableSection appends one entry per layer and addresses them by
        /// layer index.
        /// </summary>
        public void InitializeTunnel(GameplayController gameplayControllerRef, bool tutorialSwitch = false)
        {
            // Cleared first so that Update and introStoryModeOver do nothing while pieces are
            // being built; it is set again only at the end.
            _initialized = false;

            // The end point and the root are created on the first call and kept; later calls reuse
            // them.
            if (_tunnelGenEndPoint == null)
            {
                _tunnelGenEndPoint = new GameObject("TunnelEndGenPosition");
                _tunnelGenEndPoint.AddComponent<DisableRotations>();
            }

            _gameplayControllerRef = gameplayControllerRef;
            // The tutorial switch changes only where the tunnel starts; the data used is still the
            // normal data.
            _tunnelData = _normalTunnelData;

            if (_tunnelRoot == null)
            {
                _tunnelRoot = new GameObject("TunnelRoot");
            }

            // Normal start: the story tunnel, its layers and the loopable section all begin at the
            // data's StartPosition.
            if (!tutorialSwitch)
            {
                _absStartPosition = _tunnelData.StartPosition;
                _startPosition = _absStartPosition;
                _storyEndPosition = _tunnelData.StartPosition;
            }
            else
            {
                // _startPosition begins at the previous tunnel's end until generateStorySection
                // overwrites it.
                _absStartPosition = _finalPosition;
                _startPosition = _absStartPosition;
                _storyEndPosition = _finalPosition;
            }

            // Per-run state: no fog target until applyFog sets one, no water, and trigger use
            // taken from the data.
            _fogTarget = null;
            hasWater = false;
            _useTriggers = _tunnelData.useGameplayTriggers;

            // Camera settings come first. They parent the culling end point and store the art
            // camera that InitializeGeneralPrefabs hands to the vignette's CameraFacing.
            setCameraSettings();
            InitializeLights();
            InitializeGeneralPrefabs();

            // The story section must be generated before the loopable section, which starts at the
            // _startPosition that the story steps leave behind.
            generateStorySection();

            generateLoopableSection();

            // Outer layers start from _absStartPosition on their own, so their place in this order
            // does not change their positions.
            generateOuterLayers();

            generateSkyBox();

            CurrentMode = GenerationMode.Story;
            // The mode is assigned directly rather than through switchMode, so handleFog is called
            // here to apply the story fog at once.
            handleFog(CurrentMode);

            ResetFadeDistance();

            _initialized = true;
        }

        /// <summary>
        /// Looks up tunnel data by ID in the shared storage and returns null when the ID is
        /// missing. Both loaders read members of the result straight away, so the ID must be
        /// present.
        /// </summary>
        private TunnelDataNew getTunnelData(string ID)
        {
            _tunnelStorage = GameDataCenter.tunnelDataStorage;
            TunnelDataNew tc = null;
            if (!_tunnelStorage.Contains(ID))
            {
                return tc;
            }

            tc = _tunnelStorage.GetData(ID);
            return tc;
        }

        /// <summary>
        /// Runs the same loading pass as DoAsyncLoad, but for the data with ID Tutorial and the
        /// fixed TutorialTunnel bundle. It stores the data in _tutorialTunnelData for
        /// DestroyTutorialTunnelPools.
        /// </summary>
        public FCRequestHolder DoAsyncLoadTutorial(Action callBack)
        {
            _assetBundleName = "TutorialTunnel";
            _tutorialTunnelData = getTunnelData("Tutorial");

            FCRequestHolder rH = SingletonMonoBase<ResourceManager>.Instance.CreateARequestHolder(_assetBundleName, callBack);

            if (_tutorialTunnelData.GeneralLights != null)
            {
                _tutorialTunnelData.GeneralLights.LoadPrefabAsync(rH);
            }
            if (_tutorialTunnelData.GeneralParticles != null)
            {
                _tutorialTunnelData.GeneralParticles.LoadPrefabAsync(rH);
            }
            if (_tutorialTunnelData.SkyBoxPrefab != null)
            {
                _tutorialTunnelData.SkyBoxPrefab.LoadPrefabAsync(rH);
            }
            if (_tutorialTunnelData.CookieLights != null)
            {
                _tutorialTunnelData.CookieLights.LoadPrefabAsync(rH);
            }
            if (_tutorialTunnelData.OpenSpaceStub != null)
            {
                _tutorialTunnelData.OpenSpaceStub.LoadPrefabAsync(rH);
            }
            if (_tutorialTunnelData.TunnelVignette != null)
            {
                _tutorialTunnelData.TunnelVignette.LoadPrefabAsync(rH);
            }

            //OuterLayers - Loadable
            for (int i = 0; i < _tutorialTunnelData.OuterLayers.Count; i++)
            {
                for (int j = 0; j < _tutorialTunnelData.OuterLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _tutorialTunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        _tutorialTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].LoadPrefabAsync(rH);
                    }
                }
            }

            //StoryTunnel Itself - Loadable
            //Regular Speed Version 
            for (int i = 0; i < _tutorialTunnelData.storyPrefabs.Count; i++)
            {
                _tutorialTunnelData.storyPrefabs[i].LoadPrefabAsync(rH);
            }

            //Story Layers - Loadable
            for (int i = 0; i < _tutorialTunnelData.StoryLayers.Count; i++)
            {
                for (int j = 0; j < _tutorialTunnelData.StoryLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _tutorialTunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        _tutorialTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].LoadPrefabAsync(rH);
                    }
                }
            }

            //LoopableLayers - Loadable
            if (_tutorialTunnelData.StartLoopableTunnel != null)
            {
                _tutorialTunnelData.StartLoopableTunnel.LoadPrefabAsync(rH);
            }

            for (int i = 0; i < _tutorialTunnelData.LoopableLayers.Count; i++)
            {
                if (_tutorialTunnelData.LoopableLayers[i].StartPrefab != null)
                {
                    _tutorialTunnelData.LoopableLayers[i].StartPrefab.LoadPrefabAsync(rH);
                }

                for (int j = 0; j < _tutorialTunnelData.LoopableLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _tutorialTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        _tutorialTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].LoadPrefabAsync(rH);
                    }
                }

                if (_tutorialTunnelData.LoopableLayers[i].EndPrefab != null)
                {
                    _tutorialTunnelData.LoopableLayers[i].EndPrefab.LoadPrefabAsync(rH);
                }
            }

            if (_tutorialTunnelData.EndLoopableTunnel != null)
            {
                _tutorialTunnelData.EndLoopableTunnel.LoadPrefabAsync(rH);
            }

            if (!(SingletonMonoBase<ResourceManager>.Instance.useAssetBundle) && callBack != null)
            {
                callBack();
                return null;
            }

            if (rH != null)
            {
                rH.Activate();
            }

            return rH;
        }

        /// <summary>
        /// Resolves the chapter's bundle name and tunnel data, queues a load for each prefab entry
        /// the data references on one request holder, and starts it. This must finish before
        /// InitializeTunnel, which spawns from these entries and reads the _normalTunnelData set
        /// here.
        /// </summary>
        public FCRequestHolder DoAsyncLoad(ChapterData data, Action callBack)
        {
            //get the name of assetBundle
            _assetBundleName = SingletonMonoBase<ResourceManager>.Instance.GetAssetBundleName(data.name, "tunnel");
            _normalTunnelData = getTunnelData(data.TunnelID);

            //create the request holder
            FCRequestHolder rH = SingletonMonoBase<ResourceManager>.Instance.CreateARequestHolder(_assetBundleName, callBack);

            // Single prefabs are queued only when their entry exists. The layer loops below queue
            // every entry of every list.
            if (_normalTunnelData.GeneralLights != null)
            {
                _normalTunnelData.GeneralLights.LoadPrefabAsync(rH);
            }
            if (_normalTunnelData.GeneralParticles != null)
            {
                _normalTunnelData.GeneralParticles.LoadPrefabAsync(rH);
            }
            if (_normalTunnelData.SkyBoxPrefab != null)
            {
                _normalTunnelData.SkyBoxPrefab.LoadPrefabAsync(rH);
            }
            if (_normalTunnelData.CookieLights != null)
            {
                _normalTunnelData.CookieLights.LoadPrefabAsync(rH);
            }
            if (_normalTunnelData.OpenSpaceStub != null)
            {
                _normalTunnelData.OpenSpaceStub.LoadPrefabAsync(rH);
            }
            if (_normalTunnelData.TunnelVignette != null)
            {
                _normalTunnelData.TunnelVignette.LoadPrefabAsync(rH);
            }

            //OuterLayers - Loadable
            for (int i = 0; i < _normalTunnelData.OuterLayers.Count; i++)
            {
                for (int j = 0; j < _normalTunnelData.OuterLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _normalTunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        _normalTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].LoadPrefabAsync(rH);
                    }
                }
            }

            //StoryTunnel Itself - Loadable

            //Regular Speed Version 
            for (int i = 0; i < _normalTunnelData.storyPrefabs.Count; i++)
            {
                _normalTunnelData.storyPrefabs[i].LoadPrefabAsync(rH);
            }

            //Story Layers - Loadable
            for (int i = 0; i < _normalTunnelData.StoryLayers.Count; i++)
            {
                for (int j = 0; j < _normalTunnelData.StoryLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _normalTunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        _normalTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].LoadPrefabAsync(rH);
                    }
                }
            }

            //LoopableLayers - Loadable
            if (_normalTunnelData.StartLoopableTunnel != null)
            {
                _normalTunnelData.StartLoopableTunnel.LoadPrefabAsync(rH);
            }

            for (int i = 0; i < _normalTunnelData.LoopableLayers.Count; i++)
            {
                if (_normalTunnelData.LoopableLayers[i].StartPrefab != null)
                {
                    _normalTunnelData.LoopableLayers[i].StartPrefab.LoadPrefabAsync(rH);
                }

                for (int j = 0; j < _normalTunnelData.LoopableLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _normalTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        _normalTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].LoadPrefabAsync(rH);
                    }
                }

                if (_normalTunnelData.LoopableLayers[i].EndPrefab != null)
                {
                    _normalTunnelData.LoopableLayers[i].EndPrefab.LoadPrefabAsync(rH);
                }
            }

            if (_normalTunnelData.EndLoopableTunnel != null)
            {
                _normalTunnelData.EndLoopableTunnel.LoadPrefabAsync(rH);
            }

            // Without asset bundles, a non-null callback is invoked at once and null is returned,
            // so the holder is never activated; callers must accept a null holder. With a null
            // callback, the holder is activated and returned as usual.
            if (!(SingletonMonoBase<ResourceManager>.Instance.useAssetBundle) && callBack != null)
            {
                callBack();
                return null;
            }

            if (rH != null)
            {
                rH.Activate();
            }

            return rH;
        }

        /// <summary>
        /// True only between the end of InitializeTunnel and the next Reset.
        /// </summary>
        public bool isInitialized()
        {
            return _initialized;
        }

        //all the prefabs that need to be unloaded 
        //only use this upon total unloading
        private void UnloadPrefabs()
        {

            //general essential
            if (_normalTunnelData.GeneralLights != null && _normalTunnelData.GeneralLights.prefab != null)
            {
                // Each pool is destroyed by its prefab's name and the reference dropped, so a
                // later use needs the prefab to be loaded again.
                RecycleManager.DestroyPool(_normalTunnelData.GeneralLights.prefab.name);
                _normalTunnelData.GeneralLights.prefab = null;
            }
            if (_normalTunnelData.GeneralParticles != null && _normalTunnelData.GeneralParticles.prefab != null)
            {
                RecycleManager.DestroyPool(_normalTunnelData.GeneralParticles.prefab.name);
                _normalTunnelData.GeneralParticles.prefab = null;
            }
            if (_normalTunnelData.SkyBoxPrefab.prefab != null)
            {
                RecycleManager.DestroyPool(_normalTunnelData.SkyBoxPrefab.prefab.name);
                _normalTunnelData.SkyBoxPrefab.prefab = null;
            }
            if (_normalTunnelData.CookieLights != null && _normalTunnelData.CookieLights.prefab != null)
            {
                RecycleManager.DestroyPool(_normalTunnelData.CookieLights.prefab.name);
                _normalTunnelData.CookieLights.prefab = null;
            }
            if (_normalTunnelData.TunnelVignette.prefab != null)
            {
                RecycleManager.DestroyPool(_normalTunnelData.TunnelVignette.prefab.name);
                _normalTunnelData.TunnelVignette.prefab = null;
            }

            //OuterLayers - Loadable
            for (int i = 0; i < _normalTunnelData.OuterLayers.Count; i++)
            {
                for (int j = 0; j < _normalTunnelData.OuterLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _normalTunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        if (_normalTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].prefab != null)
                        {
                            RecycleManager.DestroyPool(_normalTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].prefab.name);
                            _normalTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].prefab = null;
                        }
                    }
                }
            }

            //StoryTunnel Itself - Loadable

            //Regular Speed Version 
            for (int i = 0; i < _normalTunnelData.storyPrefabs.Count; i++)
            {
                if (_normalTunnelData.storyPrefabs[i].prefab != null)
                {
                    RecycleManager.DestroyPool(_normalTunnelData.storyPrefabs[i].prefab.name);
                    _normalTunnelData.storyPrefabs[i].prefab = null;
                }
            }

            //Story Layers - Loadable
            for (int i = 0; i < _normalTunnelData.StoryLayers.Count; i++)
            {
                for (int j = 0; j < _normalTunnelData.StoryLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _normalTunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        if (_normalTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].prefab != null)
                        {
                            RecycleManager.DestroyPool(_normalTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].prefab.name);
                            _normalTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].prefab = null;
                        }
                    }
                }
            }

            //LoopableLayers - Loadable
            if (_normalTunnelData.StartLoopableTunnel != null && _normalTunnelData.StartLoopableTunnel.prefab != null)
            {
                RecycleManager.DestroyPool(_normalTunnelData.StartLoopableTunnel.prefab.name);
                _normalTunnelData.StartLoopableTunnel.prefab = null;
            }

            for (int i = 0; i < _normalTunnelData.LoopableLayers.Count; i++)
            {
                if (_normalTunnelData.LoopableLayers[i].StartPrefab != null && _normalTunnelData.LoopableLayers[i].StartPrefab.prefab != null)
                {
                    RecycleManager.DestroyPool(_normalTunnelData.LoopableLayers[i].StartPrefab.prefab.name);
                    _normalTunnelData.LoopableLayers[i].StartPrefab.prefab = null;
                }

                for (int j = 0; j < _normalTunnelData.LoopableLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _normalTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        if (_normalTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].prefab != null)
                        {
                            RecycleManager.DestroyPool(_normalTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].prefab.name);
                            _normalTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].prefab = null;
                        }
                    }
                }

                if (_normalTunnelData.LoopableLayers[i].EndPrefab != null && _normalTunnelData.LoopableLayers[i].EndPrefab.prefab != null)
                {
                    RecycleManager.DestroyPool(_normalTunnelData.LoopableLayers[i].EndPrefab.prefab.name);
                    _normalTunnelData.LoopableLayers[i].EndPrefab.prefab = null;
                }
            }

            if (_normalTunnelData.EndLoopableTunnel != null && _normalTunnelData.EndLoopableTunnel.prefab != null)
            {
                RecycleManager.DestroyPool(_normalTunnelData.EndLoopableTunnel.prefab.name);
                _normalTunnelData.EndLoopableTunnel.prefab = null;
            }

            // Last, the bundle named by the most recent load call is unloaded through the
            // ResourceManager, if one still exists.
            if (SingletonMonoBase<ResourceManager>.Instance != null)
            {
                DebugConsole.LogError("(TunnelGeneratorGame) Unloading " + _assetBundleName);
                SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle(_assetBundleName, true);
            }
        }

        //gameplay functions
        private void switchMode(GenerationMode newMode)
        {
            // Switching to the current mode does nothing, so repeated calls do not re-apply the
            // fog.
            if (newMode == CurrentMode)
            {
                return;
            }

            CurrentMode = newMode;
            handleCurrentMode();
            handleFog(CurrentMode);
        }
        private void handleCurrentMode()
        {
        }

        /// <summary>
        /// Copies field of view, clip planes and background colour from the data to the art camera,
        /// turns off motion blur, and hangs the culling end point 100 units behind the camera along
        /// its local z.
        /// </summary>
        private void setCameraSettings()
        {
            _artCameraRef = _gameplayControllerRef.GetArtCamera();
            _artCameraRef.fieldOfView = _tunnelData.CameraFOV;
            _artCameraRef.nearClipPlane = _tunnelData.CameraNearPlane;
            _artCameraRef.farClipPlane = _tunnelData.CameraFarPlane;
            applyCameraBackgroundColorDirect(_tunnelData.CameraBackgroundColor);
            // The draw-distance target starts at the configured far plane, so no transition is
            // pending.
            _artCameraDrawDistanceTarget = _artCameraRef.farClipPlane;

            _gameplayCameraRef = _gameplayControllerRef.GetGameplayCamera();
            _gameplayControllerRef.DeactivateMotionBlur();

            // Parented first, so the local position set next is measured from the camera and the
            // end point moves with it.
            _tunnelGenEndPoint.transform.parent = _artCameraRef.transform;
            _tunnelGenOffset = 0f;
            _tunnelGenEndPoint.transform.localPosition = new Vector3(0f, 0f, -100f - _tunnelGenOffset);
        }

        //initializing essential components for the Tunnel
        private void InitializeLights()
        {
            // General lights are spawned at the prefab's own position and rotation and stay
            // unparented.
            if (_tunnelData.GeneralLights != null && _tunnelData.GeneralLights.prefab != null)
            {
                _generalLight = RecycleManager.Spawn(_tunnelData.GeneralLights.prefab, _tunnelData.GeneralLights.prefab.transform.position,
                                                        _tunnelData.GeneralLights.prefab.transform.rotation);
            }

            if (_tunnelData.CookieLights != null && _tunnelData.CookieLights.prefab != null)
            {
                _cookieLights = RecycleManager.Spawn(_tunnelData.CookieLights.prefab, Vector3.zero,
                                                            _tunnelData.CookieLights.prefab.transform.rotation);
                // Cookie lights follow the player system; OffsetDistance then shifts them along
                // its local z.
                _cookieLights.transform.parent = _gameplayControllerRef.GetPlayerSystem().transform;

                _cookieLights.transform.localPosition += new Vector3(0f, 0f, _tunnelData.CookieLights.OffsetDistance);
            }
        }

        /// <summary>
        /// Spawns the particles and the tunnel vignette as children of the player system, each
        /// shifted along its local z by OffsetDistance. It needs setCameraSettings to have run
        /// first for the art camera reference.
        /// </summary>
        private void InitializeGeneralPrefabs()
        {
            if (_tunnelData.GeneralParticles.prefab != null)
            {
                _generalParticles = RecycleManager.Spawn(_tunnelData.GeneralParticles.prefab, Vector3.zero,
                _tunnelData.GeneralParticles.prefab.transform.rotation);
                _generalParticles.transform.parent = _gameplayControllerRef.GetPlayerSystem().transform;

                _generalParticles.transform.localPosition += new Vector3(0f, 0f, _tunnelData.GeneralParticles.OffsetDistance);
            }

            if (_tunnelData.TunnelVignette.prefab != null)
            {
                _tunnelVignette = RecycleManager.Spawn(_tunnelData.TunnelVignette.prefab, Vector3.zero,
                                    _tunnelData.TunnelVignette.prefab.transform.rotation);
                _tunnelVignette.transform.parent = _gameplayControllerRef.GetPlayerSystem().transform;

                _tunnelVignette.transform.localPosition += new Vector3(0f, 0f, _tunnelData.TunnelVignette.OffsetDistance);

                // Outside the tutorial the vignette fades in over 0.8 s. In the tutorial it fades
                // out over 0.5 s, and ActivateTunnelVignette can fade it in later.
                if (!_gameplayControllerRef.isTutorial())
                {
                    _tunnelVignette.GetOrAddComponent<UITweenAlpha>().TweenIn(0.8f);
                }
                else
                {
                    _tunnelVignette.GetOrAddComponent<UITweenAlpha>().TweenOut(0.5f);
                }

                // The vignette is kept facing the art camera, with reverseFace set.
                CameraFacing cF = _tunnelVignette.GetOrAddComponent<CameraFacing>();
                cF.reverseFace = true;
                cF.SetReferenceCamera(_artCameraRef);
            }
        }
        /// <summary>
        /// Moves the culling end point back by the length of the piece the camera is in: a 30-unit
        /// piece puts it at local z -130. Outside every piece the length is 0 and the point returns
        /// to -100.
        /// </summary>
        private void updateTunnelGenEndPosition()
        {
            _tunnelGenOffset = GetTheLengthOfCurrentTunnel(_artCameraRef.gameObject.transform.position);
            _tunnelGenEndPoint.transform.localPosition = new Vector3(0f, 0f, -100f - _tunnelGenOffset);
        }

        /// <summary>
        /// Chains each outer layer's pieces from _absStartPosition. Each layer restarts at that
        /// origin, so layers run side by side rather than end to end. Pieces go into _currentTunnel
        /// and are culled but never refilled.
        /// </summary>
        private void generateOuterLayers()
        {
            Vector3 tempStartPosition = _absStartPosition;

            if (_tunnelData.OuterLayers.Count == 0)
            {
                return;
            }

            TunnelPrefabData prefabData;
            int sectionNumber = 1;
            int? selectedPrefab = 0;
            int loopCount = 0;

            for (int i = 0; i < _tunnelData.OuterLayers.Count; i++)
            {
                for (int j = 0; j < _tunnelData.OuterLayers[i].AllLists.Count; j++)
                {
                    // A list marked Loopable with a positive LoopNumber spawns LoopNumber pieces.
                    // Any other list spawns each of its entries once, in order, skipping null
                    // prefabs.
                    if (_tunnelData.OuterLayers[i].AllLists[j].Loopable && _tunnelData.OuterLayers[i].AllLists[j].LoopNumber > 0)
                    {
                        if (_tunnelData.OuterLayers[i].AllLists[j].RandomLoop)
                        {
                            // Random loop: a random entry is drawn for each piece, and a null
                            // prefab draws again without counting. A list of 2 entries, one of
                            // them null, with LoopNumber 3 gives three copies of the other entry.
                            selectedPrefab = UnityEngine.Random.Range(0, _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count);

                            while (loopCount < _tunnelData.OuterLayers[i].AllLists[j].LoopNumber)
                            {
                                // Without this check, a list whose prefabs are all null would
                                // redraw forever; such a list is skipped instead.
                                if (isANullList(_tunnelData.OuterLayers[i].AllLists[j].AllPrefabs))
                                {
                                    break;
                                }

                                prefabData = _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs[selectedPrefab.GetValueOrDefault()];
                                if (prefabData.prefab == null)
                                {
                                    selectedPrefab = UnityEngine.Random.Range(0, _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count);
									continue;
                                }
                                _lastCreatedPrefab = RecycleManager.Spawn(prefabData.prefab, tempStartPosition, prefabData.prefab.transform.rotation);
                                tempStartPosition = updateLastOuterPrefab(tempStartPosition, prefabData.OffsetDistance, prefabData.rotation,
                                                                             prefabData.initialRotation, prefabData.localOffset);
                                sectionNumber++;
                                loopCount++;
                                selectedPrefab = UnityEngine.Random.Range(0, _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count);
                            }
                        }
                        else
                        {
                            // Ordered loop: entries cycle by index modulo the list size, and nulls
                            // are skipped without counting. With 3 entries and LoopNumber 5 the
                            // order is 0,1,2,0,1; if entry 1 is null it becomes 0,2,0,2,0.
                            selectedPrefab = 0;
                            while (loopCount < _tunnelData.OuterLayers[i].AllLists[j].LoopNumber)
                            {
                                if (isANullList(_tunnelData.OuterLayers[i].AllLists[j].AllPrefabs))
                                {
                                    break;
                                }

                                prefabData = _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs[selectedPrefab.GetValueOrDefault()];
                                if (prefabData.prefab == null)
                                {
                                    selectedPrefab = (selectedPrefab + 1) % _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count;
                                    continue;
                                }
                                _lastCreatedPrefab = RecycleManager.Spawn(prefabData.prefab, tempStartPosition, prefabData.prefab.transform.rotation);
                                tempStartPosition = updateLastOuterPrefab(tempStartPosition, prefabData.OffsetDistance, prefabData.rotation,
                                                                        prefabData.initialRotation, prefabData.localOffset);
                                sectionNumber++;
                                loopCount++;
                                selectedPrefab = (selectedPrefab + 1) % _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count;
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count; k++)
                        {
                            if (isANullList(_tunnelData.OuterLayers[i].AllLists[j].AllPrefabs))
                            {
                                break;
                            }

                            prefabData = _tunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k];

                            if (prefabData.prefab == null)
                            {
                                continue;
                            }
                            _lastCreatedPrefab = RecycleManager.Spawn(prefabData.prefab, tempStartPosition,
                                                        prefabData.prefab.transform.rotation);
                            tempStartPosition = updateLastOuterPrefab(tempStartPosition, prefabData.OffsetDistance, prefabData.rotation,
                                                                            prefabData.initialRotation, prefabData.localOffset);
                            sectionNumber++;
                        }
                    }
                    // The piece counter is per list and is reset before the next list.
                    loopCount = 0;

                }
                // Each outer layer starts again at the origin.
                tempStartPosition = _absStartPosition;
                sectionNumber = 0;
            }
        }

        /// <summary>
        /// True when no entry has a prefab, which includes an empty list. The layer builders skip
        /// such lists.
        /// </summary>
        public bool isANullList(List<TunnelPrefabData> prefList)
        {
            for (int i = 0; i < prefList.Count; i++)
            {
                if (prefList[i].prefab != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// While the player's z is past _storyEndPosition, this switches to Loopable, which applies
        /// the loopable fog. With gameplay triggers it then returns false and leaves the disc flag
        /// to DoStateChange. Without them it raises the disc event once and returns true whenever
        /// the player is past the story end.
        /// </summary>
        public bool introStoryModeOver()
        {
            if (!_initialized)
            {
                return false;
            }

            // The test is strict: a player exactly at the story end z is still in Story mode.
            if (_storyEndPosition.z < _gameplayControllerRef.GetPlayerSystem().transform.position.z)
            {
                switchMode(GenerationMode.Loopable);

                if (_useTriggers)
                {
                    return false;
                }
                // The flag makes the event go out only once, even though this is called on
                // repeated frames.
                if (!_gameplayEvents.discActive)
                {
                    _gameplayEvents.discActive = true;
                    sendGameplayEvent();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Origin of this generation: the data's start, or the previous _finalPosition when
        /// tutorialSwitch was used.
        /// </summary>
        public Vector3 GetTunnelStartPosition()
        {
            return _absStartPosition;
        }

        /// <summary>
        /// Returns the culling end point that checkOutOfView compares piece ends against.
        /// </summary>
        public GameObject GetTunnelDestructionObject()
        {
            return _tunnelGenEndPoint;
        }

        public TunnelDataNew GetTunnelData()
        {
            return _tunnelData;
        }

        /// <summary>
        /// Returns 0 while no tunnel data has been assigned, that is, before the first
        /// InitializeTunnel.
        /// </summary>
        public float GetStarMotionBlur()
        {
            if (_tunnelData != null)
            {
                return _tunnelData.StarModeMotionBlurIntensity;
            }
            else
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Falls back to 0 in the same way as GetStarMotionBlur.
        /// </summary>
        public float GetNormalMotionBlur()
        {
            if (_tunnelData != null)
            {
                return _tunnelData.GeneralMotionBlurIntensity;
            }
            else
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Chains the story prefabs end to end from _absStartPosition and records the chain's end
        /// as both the loopable start and the story end. It then lays the story layers, which may
        /// push both farther. With neither story prefabs nor story layers it returns early, leaving
        /// both at the positions InitializeTunnel set.
        /// </summary>
        private void generateStorySection()
        {
            Vector3 tempStartPosition = _absStartPosition;

            if (_tunnelData.storyPrefabs.Count == 0 && _tunnelData.StoryLayers.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _tunnelData.storyPrefabs.Count; i++)
            {
                _lastCreatedPrefab = RecycleManager.Spawn(_tunnelData.storyPrefabs[i].prefab, tempStartPosition, _tunnelData.storyPrefabs[i].prefab.transform.rotation);
                tempStartPosition = updateLastPrefab(tempStartPosition, _tunnelData.storyPrefabs[i].OffsetDistance,
                                                   _tunnelData.storyPrefabs[i].rotation, _tunnelData.storyPrefabs[i].initialRotation, _tunnelData.storyPrefabs[i].localOffset);
            }

            // With no story prefabs but some story layers, this is still _absStartPosition and the
            // layers alone decide the end.
            _startPosition = tempStartPosition;
            _storyEndPosition = _startPosition;
            generateStoryLayers();
        }

        //will only be ran in the story section
        private void generateStoryLayers()
        {
            // Each story layer starts at the origin, like outer layers, but the farthest layer end
            // is tracked so the loopable section begins after it.
            Vector3 tempStartPosition = _absStartPosition;
            Vector3 minimumEndPosition = _absStartPosition;

            if (_tunnelData.StoryLayers.Count == 0)
            {
                return;
            }

            TunnelPrefabData prefabData;
            int sectionNumber = 1;
            int? selectedPrefab = 0;
            int loopCount = 0;

            for (int i = 0; i < _tunnelData.StoryLayers.Count; i++)
            {
                for (int j = 0; j < _tunnelData.StoryLayers[i].AllLists.Count; j++)
                {
                    // Lists are handled as in generateOuterLayers: LoopNumber pieces by random or
                    // cyclic choice, or else each entry once.
                    if (_tunnelData.StoryLayers[i].AllLists[j].Loopable && _tunnelData.StoryLayers[i].AllLists[j].LoopNumber > 0)
                    {
                        if (_tunnelData.StoryLayers[i].AllLists[j].RandomLoop)
                        {
                            selectedPrefab = UnityEngine.Random.Range(0, _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count);

                            while (loopCount < _tunnelData.StoryLayers[i].AllLists[j].LoopNumber)
                            {
                                if (isANullList(_tunnelData.StoryLayers[i].AllLists[j].AllPrefabs))
                                {
                                    break;
                                }

                                prefabData = _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs[selectedPrefab.GetValueOrDefault()];

                                if (prefabData.prefab == null)
                                {
                                    selectedPrefab = UnityEngine.Random.Range(0, _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count);
                                    continue;
                                }
                                _lastCreatedPrefab = RecycleManager.Spawn(prefabData.prefab, tempStartPosition, prefabData.prefab.transform.rotation);
                                tempStartPosition = updateLastOuterPrefab(tempStartPosition, prefabData.OffsetDistance, prefabData.rotation,
                                                                             prefabData.initialRotation, prefabData.localOffset);
                                sectionNumber++;
                                loopCount++;
                                selectedPrefab = UnityEngine.Random.Range(0, _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count);
                            }
                        }
                        else
                        {
                            selectedPrefab = 0;
                            while (loopCount < _tunnelData.StoryLayers[i].AllLists[j].LoopNumber)
                            {
                                if (isANullList(_tunnelData.StoryLayers[i].AllLists[j].AllPrefabs))
                                {
                                    break;
                                }

                                prefabData = _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs[selectedPrefab.GetValueOrDefault()];
                                if (prefabData.prefab == null)
                                {
                                    selectedPrefab = (selectedPrefab + 1) % _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count;
                                    continue;
                                }
                                _lastCreatedPrefab = RecycleManager.Spawn(prefabData.prefab, tempStartPosition, prefabData.prefab.transform.rotation);
                                tempStartPosition = updateLastOuterPrefab(tempStartPosition, prefabData.OffsetDistance, prefabData.rotation,
                                                                     prefabData.initialRotation, prefabData.localOffset);
                                sectionNumber++;
                                loopCount++;
                                selectedPrefab = (selectedPrefab + 1) % _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count;
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count; k++)
                        {
                            if (isANullList(_tunnelData.StoryLayers[i].AllLists[j].AllPrefabs))
                            {
                                break;
                            }

                            prefabData = _tunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k];

                            if (prefabData.prefab == null)
                            {
                                continue;
                            }

                            _lastCreatedPrefab = RecycleManager.Spawn(prefabData.prefab, tempStartPosition,
                                                        prefabData.prefab.transform.rotation);
                            tempStartPosition = updateLastOuterPrefab(tempStartPosition, prefabData.OffsetDistance, prefabData.rotation,
                                                                             prefabData.initialRotation, prefabData.localOffset);
                            sectionNumber++;
                        }
                    }

                    loopCount = 0;
                }

                // Only the farthest end across all layers is kept.
                if (tempStartPosition.z > minimumEndPosition.z)
                {
                    minimumEndPosition = tempStartPosition;
                }

                tempStartPosition = _absStartPosition;
                sectionNumber = 0;
            }

            // If the story tunnel ends at z 400 and the longest layer at 450, the loopable section
            // starts at 450; a layer ending before 400 leaves the start at 400.
            if (minimumEndPosition.z > _startPosition.z)
            {
                _startPosition = minimumEndPosition;
            }

            _storyEndPosition = _startPosition;
        }

        /// <summary>
        /// Lays the loopable part after _startPosition: an optional start piece, then for each
        /// layer an optional start piece and a run of preview pieces, then end pieces for layers
        /// that stop looping. Layers run in parallel from the same point unless marked sequential.
        /// The farthest end reached becomes _finalPosition.
        /// </summary>
        private void generateLoopableSection()
        {
            Vector3 tempStartPosition = _startPosition;
            Vector3 minimumEndPosition = _startPosition;

            // The end of this start piece is where every layer begins.
            if (_tunnelData.StartLoopableTunnel != null)
            {
                _lastCreatedPrefab = RecycleManager.Spawn(_tunnelData.StartLoopableTunnel.prefab, tempStartPosition, _tunnelData.StartLoopableTunnel.prefab.transform.rotation);
                tempStartPosition = updateLastPrefab(tempStartPosition, _tunnelData.StartLoopableTunnel.OffsetDistance,
                                                   _tunnelData.StartLoopableTunnel.rotation, _tunnelData.StartLoopableTunnel.initialRotation,
                                                   _tunnelData.StartLoopableTunnel.localOffset);
            }

            int index = 0;
            int internalIndex;
            int preview = _tunnelData.LoopableLayers.Count > 0 ? _tunnelData.PreviewNumber : 0;

            // Adds one start position and one empty piece list per layer, all at the same point,
            // before any layer is built, so index i is valid for every layer below.
            for (int i = 0; i < _tunnelData.LoopableLayers.Count; i++)
            {
                _loopableLayersStartPositions.Add(tempStartPosition);
                _loopableLayerPrefabs.Add(new List<GameObject>());
            }

            for (int i = 0; i < _tunnelData.LoopableLayers.Count; i++)
            {
                _loopable.Add(true);
                index = 0;
                // A sequential layer continues where the previous layer's pieces ended, since that
                // layer is fully built by now. It also stops the previous layer from looping, so
                // only the last layer of a sequential chain keeps refilling.
                if(i != 0 && _tunnelData.LoopableLayers[i].IsSequential)
                {
                    if (i - 1 >= 0)
                    {
                        _loopable[i - 1] = false;
                    }
                    _loopableLayersStartPositions[i] = _loopableLayersStartPositions[i - 1];
                }

                // A layer's StartPrefab entry must exist; only its prefab may be null, in which
                // case no start piece is placed.
                if (_tunnelData.LoopableLayers[i].StartPrefab.prefab != null)
                {
                    _lastCreatedPrefab = RecycleManager.Spawn(_tunnelData.LoopableLayers[i].StartPrefab.prefab, _loopableLayersStartPositions[i],
                                                                                _tunnelData.LoopableLayers[i].StartPrefab.prefab.transform.rotation);
                    _loopableLayersStartPositions[i] = updateLastLoopablePrefab(_loopableLayersStartPositions[i],
                                                            _tunnelData.LoopableLayers[i].StartPrefab.OffsetDistance,
                                                            _tunnelData.LoopableLayers[i].StartPrefab.rotation, _tunnelData.LoopableLayers[i].StartPrefab.initialRotation, i,
                                                            _tunnelData.LoopableLayers[i].StartPrefab.localOffset);
                }

                // LimitedLoop layers place SecondsToRepeatFor pieces, truncated to an integer (7.9
                // gives 7); other layers place PreviewNumber pieces.
                if (_tunnelData.LoopableLayers[i].LimitedLoop)
                {
                    preview = (int)_tunnelData.LoopableLayers[i].SecondsToRepeatFor;
                }
                else
                {
                    preview = _tunnelData.PreviewNumber;
                }
                for (int j = 0; j < preview; j++)
                {
                    // Lists are taken in turn, and a random entry is drawn from each: with 3 lists
                    // and 5 pieces, the lists used are 0,1,2,0,1. A null draw is skipped without
                    // advancing the list, but it still uses up one of the pieces.
                    internalIndex = UnityEngine.Random.Range(0, _tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs.Count);
                    if (_tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].prefab == null)
                    {
                        continue;
                    }
                    _lastCreatedPrefab = RecycleManager.Spawn(_tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].prefab, _loopableLayersStartPositions[i],
                                                                    _tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].prefab.transform.rotation);
                    _loopableLayersStartPositions[i] = updateLastLoopablePrefab(_loopableLayersStartPositions[i], _tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].OffsetDistance,
                                                                                                          _tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].rotation, _tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].initialRotation, i,
                                                                                                          _tunnelData.LoopableLayers[i].AllLists[index].AllPrefabs[internalIndex].localOffset);
                    index = (index + 1) % _tunnelData.LoopableLayers[i].AllLists.Count;
                    // Tracks the farthest end reached by any layer, for _finalPosition.
                    if (_loopableLayersStartPositions[i].z > minimumEndPosition.z)
                    {
                        minimumEndPosition = _loopableLayersStartPositions[i];
                    }
                }

                index = 0;
            }

            // Once all layers are built, end pieces go on layers whose _loopable is false, at the
            // end of their run.
            for (int i = 0; i < _tunnelData.LoopableLayers.Count; i++)
            {
                if(_loopable[i] == false)
                {
                    if (_tunnelData.LoopableLayers[i].EndPrefab.prefab != null)
                    {
                        _lastCreatedPrefab = RecycleManager.Spawn(_tunnelData.LoopableLayers[i].EndPrefab.prefab, _loopableLayersStartPositions[i],
                                                                                    _tunnelData.LoopableLayers[i].EndPrefab.prefab.transform.rotation);
                        _loopableLayersStartPositions[i] = updateLastLoopablePrefab(_loopableLayersStartPositions[i],
                                                                 _tunnelData.LoopableLayers[i].EndPrefab.OffsetDistance,
                                                                _tunnelData.LoopableLayers[i].EndPrefab.rotation, _tunnelData.LoopableLayers[i].EndPrefab.initialRotation, i,
                                                                _tunnelData.LoopableLayers[i].EndPrefab.localOffset);
                        if (_loopableLayersStartPositions[i].z > minimumEndPosition.z)
                        {
                            minimumEndPosition = _loopableLayersStartPositions[i];
                        }
                    }
                }
            }
            // This is the starting point for the next generation when InitializeTunnel is called
            // with tutorialSwitch.
            _finalPosition = minimumEndPosition;
        }

        /// <summary>
        /// Spawns the skybox as a child of the player system, at its origin with no local rotation,
        /// and adds DisableRotations; skipped when the data has no skybox prefab.
        /// </summary>
        private void generateSkyBox()
        {
            //generate the skybox
            if (_tunnelData.SkyBoxPrefab.prefab != null)
            {
                _skybox = RecycleManager.Spawn(_tunnelData.SkyBoxPrefab.prefab, Vector3.zero, _tunnelData.SkyBoxPrefab.prefab.transform.rotation);
                _skybox.transform.parent = _gameplayControllerRef.GetPlayerSystem().transform;
                _skybox.transform.localPosition = Vector3.zero;
                _skybox.transform.localRotation = Quaternion.identity;
                _skybox.AddComponent<DisableRotations>();
            }
        }

        //pool the tunnel objects
        private void checkOutOfView()
        {
            // Story, outer and start pieces behind the end point are despawned and dropped from
            // both lists.
            for (int i = 0; i < _currentTunnel.Count; i++)
            {
                if (cylinderOutOfView(_currentTunnel[i]))
                {
                    GameObject tObj = _currentTunnel[i];
                    _currentTunnel.Remove(tObj);
                    _allTunnelObjects.Remove(tObj);
                    RecycleManager.Despawn(tObj);
                }
            }

            // Loopable-layer pieces are culled by the same test.
            for (int i = 0; i < _loopableLayerPrefabs.Count; i++)
            {
                for (int j = 0; j < _loopableLayerPrefabs[i].Count; j++)
                {
                    if (cylinderOutOfView(_loopableLayerPrefabs[i][j]))
                    {
                        GameObject tObj = _loopableLayerPrefabs[i][j];
                        _loopableLayerPrefabs[i].Remove(tObj);
                        _allTunnelObjects.Remove(tObj);
                        RecycleManager.Despawn(tObj);

                        // In Loopable mode, a culled piece of a still-looping layer is replaced by
                        // one new piece at that layer's end. In Story mode, and for layers that
                        // stopped looping, culled pieces are not replaced.
                        if (_loopable[i] && CurrentMode == GenerationMode.Loopable)
                        {
                            addPrefabToTheEnd(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fades the vignette out over 0.8 s if it exists and is active, using the UITweenAlpha
        /// added in InitializeGeneralPrefabs.
        /// </summary>
        public void DeactivateTunnelVignette()
        {
            if (_tunnelVignette != null && _tunnelVignette.activeSelf)
            {
                _tunnelVignette.GetComponent<UITweenAlpha>().TweenOut(0.8f);
            }
        }

        /// <summary>
        /// A piece counts as out of view once its end z is below the end point's world z. The piece
        /// needs a DrawBoundsUsingRenderer, which the updateLast* helpers ensure.
        /// </summary>
        private bool cylinderOutOfView(GameObject cylinder)
        {
            if (cylinder.GetComponent<DrawBoundsUsingRenderer>().GetEndPosition().z < _tunnelGenEndPoint.transform.position.z)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finishes placing _lastCreatedPrefab: gets or adds its bounds component, sets its start,
        /// and configures its rotation script. It then applies the fixed roll and offsets, files
        /// the piece under the tunnel root and in _currentTunnel and _allTunnelObjects, and
        /// initialises its triggers. It returns the end position from the bounds.
        /// </summary>
        private Vector3 updateLastPrefab(Vector3 startPosition, float offsetPosition, float angRot, float initialRot, Vector2 localOffset)
        {
            DrawBoundsUsingRenderer cDB = _lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>();
            if (cDB == null)
            {
                cDB = _lastCreatedPrefab.AddComponent<DrawBoundsUsingRenderer>();
            }
            // The running chain position is recorded as this piece's start.
            cDB.SetStartPosition(startPosition);
            cDB.RotationalScriptCached.angleOfRot = angRot;
            cDB.RotationalScriptCached.noInitialRotate = true;
            cDB.RotationalScriptCached.enableFreeRot = true;
            // Rolls the piece in place about its own forward axis by initialRot degrees.
            _lastCreatedPrefab.transform.RotateAround(_lastCreatedPrefab.transform.position, _lastCreatedPrefab.transform.forward, initialRot);       
            // The local offset shifts x and y, and OffsetDistance pulls the piece back along z: an
            // offset of 2 makes it overlap the previous piece by 2 units.
            tempPosition.x = localOffset.x;
            tempPosition.y = localOffset.y;
            tempPosition.z = -offsetPosition;
            _lastCreatedPrefab.transform.position += tempPosition;
            _currentTunnel.Add(_lastCreatedPrefab);
            // Setting the parent keeps the world position, so it does not undo the placement
            // above.
            _lastCreatedPrefab.transform.parent = _tunnelRoot.transform;
            UpdateGameplayTriggers(_lastCreatedPrefab);
            _allTunnelObjects.Add(_lastCreatedPrefab);
            // The end position read here becomes the next piece's start, which chains the pieces
            // along z.
            return cDB.GetEndPosition();
        }

        /// <summary>
        /// Performs the same placement steps and bookkeeping as updateLastPrefab; outer-layer and
        /// story-layer pieces use it.
        /// </summary>
        private Vector3 updateLastOuterPrefab(Vector3 startPosition, float offsetPosition, float angRot, float initialRot, Vector2 localOffset)
        {
            DrawBoundsUsingRenderer cDB = _lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>();
            if (cDB == null)
            {
                cDB = _lastCreatedPrefab.AddComponent<DrawBoundsUsingRenderer>();
            }
            cDB.SetStartPosition(startPosition);
            cDB.RotationalScriptCached.angleOfRot = angRot;
            cDB.RotationalScriptCached.noInitialRotate = true;
            cDB.RotationalScriptCached.enableFreeRot = true;
            _lastCreatedPrefab.transform.RotateAround(_lastCreatedPrefab.transform.position, _lastCreatedPrefab.transform.forward, initialRot);
            tempPosition.x = localOffset.x;
            tempPosition.y = localOffset.y;
            tempPosition.z = -offsetPosition;
            _lastCreatedPrefab.transform.position += tempPosition;
            _currentTunnel.Add(_lastCreatedPrefab);
            _lastCreatedPrefab.transform.parent = _tunnelRoot.transform;
            UpdateGameplayTriggers(_lastCreatedPrefab);
            _allTunnelObjects.Add(_lastCreatedPrefab);
            return cDB.GetEndPosition();
        }

        /// <summary>
        /// Places the piece as updateLastPrefab does, but files it in the given layer's list rather
        /// than _currentTunnel, so checkOutOfView can replace it within that layer. layerIndex must
        /// already have a list.
        /// </summary>
        private Vector3 updateLastLoopablePrefab(Vector3 startPosition, float offsetPosition, float angRot, float initialRot, int layerIndex, Vector2 localOffset)
        {
            DrawBoundsUsingRenderer cDB = _lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>();
            if (cDB == null)
            {
                cDB = _lastCreatedPrefab.AddComponent<DrawBoundsUsingRenderer>();
            }
            cDB.SetStartPosition(startPosition);
            cDB.RotationalScriptCached.angleOfRot = angRot;
            cDB.RotationalScriptCached.noInitialRotate = true;
            cDB.RotationalScriptCached.enableFreeRot = true;
            _lastCreatedPrefab.transform.RotateAround(_lastCreatedPrefab.transform.position, _lastCreatedPrefab.transform.forward, initialRot);
            tempPosition.x = localOffset.x;
            tempPosition.y = localOffset.y;
            tempPosition.z = -offsetPosition;
            _lastCreatedPrefab.transform.position += tempPosition;

            // Both defined modes pass this check.
            if (CurrentMode == GenerationMode.Loopable || CurrentMode == GenerationMode.Story)
            {
                _loopableLayerPrefabs[layerIndex].Add(_lastCreatedPrefab);
            }


            _lastCreatedPrefab.transform.parent = _tunnelRoot.transform;
            UpdateGameplayTriggers(_lastCreatedPrefab);
            _allTunnelObjects.Add(_lastCreatedPrefab);
            return cDB.GetEndPosition();
        }

        /// <summary>
        /// Initialises each TriggerController found on the piece or its children with this
        /// generator and the player system; returns early when there are none.
        /// </summary>
        private void UpdateGameplayTriggers(GameObject tunnel)
        {
            TriggerController[] tCList = tunnel.GetComponentsInChildren<TriggerController>();
            if (tCList.GetLength(0) == 0)
            {
                return;
            }

            for (int i = 0; i < tCList.GetLength(0); i++)
            {
                TriggerController.TriggerType type = tCList[i].Type;
                tCList[i].Initialize(this, _gameplayControllerRef.GetPlayerSystem());
            }
        }

        /// <summary>
        /// Does nothing before initialisation. In Story mode it polls introStoryModeOver each
        /// frame, and that call performs the switch to Loopable.
        /// </summary>
        private void handleGenerationMode()
        {
            if (!_initialized)
            {
                return;
            }

            if (CurrentMode == GenerationMode.Story)
            {
                introStoryModeOver();
            }
        }
        /// <summary>
        /// Appends one random piece to a loopable layer: a random list, then a random entry within
        /// it, placed at the layer's current end. Does nothing outside Loopable mode.
        /// </summary>
        private void addPrefabToTheEnd(int layerIndex)
        {
            int tempList = 0;
            int tempPrefab = 0;
            int internalLayerIndex = layerIndex;
            if (CurrentMode == GenerationMode.Loopable)
            {
                tempList = UnityEngine.Random.Range(0, _tunnelData.LoopableLayers[internalLayerIndex].AllLists.Count);
                tempPrefab = UnityEngine.Random.Range(0, _tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs.Count);
                _lastCreatedPrefab = RecycleManager.Spawn(_tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs[tempPrefab].prefab, _loopableLayersStartPositions[internalLayerIndex],
                                                                                      _tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs[tempPrefab].prefab.transform.rotation);
                _loopableLayersStartPositions[internalLayerIndex] = updateLastLoopablePrefab(_loopableLayersStartPositions[internalLayerIndex],
                                                                                                     _tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs[tempPrefab].OffsetDistance,
                                                                                                      _tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs[tempPrefab].rotation, _tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs[tempPrefab].initialRotation, internalLayerIndex,
                                                                                                      _tunnelData.LoopableLayers[internalLayerIndex].AllLists[tempList].AllPrefabs[tempPrefab].localOffset);
                // Keeps _finalPosition at the farthest end of any loopable layer as the tunnel
                // grows.
                if (_loopableLayersStartPositions[internalLayerIndex].z > _finalPosition.z)
                {
                    _finalPosition = _loopableLayersStartPositions[internalLayerIndex];
                }
                return;
            }
        }

        //camera effects
        private void handleFog(GenerationMode mode)
        {
            // When the data uses fog triggers, the mode does not change the fog at all. Story fog
            // is applied at once. Loopable fog becomes a target to ease toward, or is turned off
            // if it is disabled.
            if (_tunnelData.useFogTriggers)
            {
                return;
            }

            switch (mode)
            {
                case GenerationMode.Story:
                    applyFogDirect(_tunnelData.StoryTunnelFog);
                    break;
                case GenerationMode.Loopable:
                    applyFog(_tunnelData.LoopableTunnelFog);
                    break;
            }
        }

        /// <summary>
        /// Pushes the current inverse fade distance to the global shader property, so every shader
        /// reading _InvFadeDistance sees it.
        /// </summary>
        private void SetInvFadeDistance()
        {
            Shader.SetGlobalFloat("_InvFadeDistance", _InvFadeDistance);
        }

        /// <summary>
        /// Stores the inverse of a fade distance: 50 gives 0.02. Distances of 0.01 or less,
        /// including 0 and negative values, give 100, which also avoids dividing by zero.
        /// </summary>
        public void applyFadeDistance(int distance)
        {
            if (distance > 0.01f)
            {
                _InvFadeDistance = 1f / distance;
            }
            else
            {
                _InvFadeDistance = 100f;
            }
            SetInvFadeDistance();
        }

        /// <summary>
        /// Float version of the same conversion.
        /// </summary>
        public void applyFadeDistance(float distance)
        {
            if (distance > 0.01f)
            {
                _InvFadeDistance = 1f / distance;
            }
            else
            {
                _InvFadeDistance = 100f;
            }
            SetInvFadeDistance();
        }
        /// <summary>
        /// Restores the data's CameraFadeDistance as both the current value and the target. For 20,
        /// the target becomes 0.05, applySoftClipFadeDirect converts it back to 20, and
        /// _InvFadeDistance ends at 0.05.
        /// </summary>
        private void ResetFadeDistance()
        {
            _InvFadeDistance = 1f / _tunnelData.CameraFadeDistance;
            applySoftClipFadeDirect(1f / _tunnelData.CameraFadeDistance);
            SetInvFadeDistance();
        }
        /// <summary>
        /// Sets the inverse to 100, the same value applyFadeDistance uses for distances of 0.01 or
        /// less.
        /// </summary>
        private void TurnOffFadeDistance()
        {
            _InvFadeDistance = 100f;
            SetInvFadeDistance();
        }

        /// <summary>
        /// Writes fog colour, density and start to the global shader properties.
        /// </summary>
        private void SetFogGlobalVariable()
        {
            Shader.SetGlobalColor("_FogColor", _FogColor);
            Shader.SetGlobalFloat("_FogDensity", _FogDensity);
            Shader.SetGlobalFloat("_FogStart", _FogStart);
        }
        /// <summary>
        /// Eases the inverse fade toward its target each frame. With a deltaTime of 0.02 it closes
        /// 2% of the remaining gap, so it approaches the target without a fixed end time.
        /// </summary>
        private void lerpToTargetSoftClipFade()
        {
            _InvFadeDistance = Mathf.Lerp(_InvFadeDistance, _softClipFadeTarget, 1.0f * Time.deltaTime);
            SetInvFadeDistance();
        }
        /// <summary>
        /// Sets the target and the current value together, so no easing follows. It takes an
        /// inverse distance: 0.05 sets the target to 0.05 and calls applyFadeDistance(20).
        /// </summary>
        private void applySoftClipFadeDirect(float fadeVal)
        {
            _softClipFadeTarget = fadeVal;
            applyFadeDistance(1f / fadeVal);
        }
        /// <summary>
        /// Takes an inverse distance, the unit _InvFadeDistance uses; Update eases toward it.
        /// </summary>
        public void SetTargetSoftClipFade(float fadeVal)
        {
            _softClipFadeTarget = fadeVal;
        }

        /// <summary>
        /// Eases the art camera's background colour toward its target by a fraction of deltaTime
        /// each frame.
        /// </summary>
        private void lerpToTargetCameraBackgroundColor()
        {
            _artCameraRef.backgroundColor = Color.Lerp(_artCameraRef.backgroundColor, _cameraBackgroundColorTarget, 1.0f * Time.deltaTime);
        }
        /// <summary>
        /// Sets the colour and its target together, so no easing follows.
        /// </summary>
        private void applyCameraBackgroundColorDirect(Color target)
        {
            _cameraBackgroundColorTarget = target;
            _artCameraRef.backgroundColor = target;
        }
        /// <summary>
        /// Only stores the target; Update applies it gradually.
        /// </summary>
        public void SetTargetCameraBackgroundColor(Color target)
        {
            _cameraBackgroundColorTarget = target;
        }

        /// <summary>
        /// Eases fog colour, density and start toward _fogTarget and pushes them to the shaders
        /// each frame; does nothing without a target.
        /// </summary>
        private void lerpToTargetFog()
        {
            if (_fogTarget != null)
            {
                _FogColor = Color.Lerp(_FogColor, _fogTarget.FogColor, 1.0f * Time.deltaTime);
                _FogDensity = Mathf.Lerp(_FogDensity, _fogTarget.FogDensity, 1.0f * Time.deltaTime);
                _FogStart = Mathf.Lerp(_FogStart, _fogTarget.FogStart, 1.0f * Time.deltaTime);

                SetFogGlobalVariable();
            }
        }
        /// <summary>
        /// Copies enabled fog values straight to the shader globals. Disabled fog leaves the
        /// current values untouched.
        /// </summary>
        private void applyFogDirect(TunnelFogData fogData)
        {
            if (fogData.FogEnabled)
            {
                _FogColor = fogData.FogColor;
                _FogDensity = fogData.FogDensity;
                _FogStart = fogData.FogStart;
                SetFogGlobalVariable();
            }
        }
        /// <summary>
        /// Enabled fog becomes the lerp target, so the change is gradual. Disabled fog is reset to
        /// defaults and its density zeroed at once.
        /// </summary>
        public void applyFog(TunnelFogData fogData)
        {
            if (fogData.FogEnabled)
            {
                //set target var
                _fogTarget = fogData;
            }
            else
            {
                ResetFog();
                TurnOffFog();
            }
        }
        /// <summary>
        /// Default fog: white with zero alpha, density 0.01 and start 0, written straight to the
        /// shaders.
        /// </summary>
        private void ResetFog()
        {
            _FogColor.r = _FogColor.g = _FogColor.b = 1.0f;
            _FogColor.a = 0.0f;
            _FogDensity = 0.01f;
            _FogStart = 0f;

            SetFogGlobalVariable();
        }
        /// <summary>
        /// Zeroes only the density and keeps colour and start; callers pair it with ResetFog.
        /// </summary>
        private void TurnOffFog()
        {
            _FogDensity = 0f;
            SetFogGlobalVariable();
        }

        /// <summary>
        /// Per-frame variant: eases the far plane toward its target at _lerpSpeed times deltaTime,
        /// scaled by the curve sampled at current divided by target. Easing from 500 toward 250
        /// reads the curve at 2.
        /// </summary>
        private void lerpToTargetArtCameraDD()
        {
            if (_doDrawDistance)
            {
                _artCameraRef.farClipPlane = Mathf.Lerp(_artCameraRef.farClipPlane, _artCameraDrawDistanceTarget,
                      _lerpSpeed * Time.deltaTime * _curveTarget.Evaluate(_artCameraRef.farClipPlane / _artCameraDrawDistanceTarget));
            }
        }

        /// <summary>
        /// Starts a timed change of the art camera's far clip plane. It resets any running change,
        /// records the current plane as the start, and runs _drawDistanceGT for timeToLerp. The
        /// timer gets finishLerpToTargetArtCameraDD and the timer-taking lerpToTargetArtCameraDD as
        /// callbacks. It needs the art camera that InitializeTunnel sets.
        /// </summary>
        public void SetTargetArtCameraDD(float distance, float timeToLerp, AnimationCurve curve, float lerpSpeed = 1f)
        {
            _drawDistanceGT.Reset();
            _doDrawDistance = true;
            _artCameraDrawDistanceTarget = distance;
            _curveTarget = curve;
            _lerpSpeed = lerpSpeed;
            // Captured after the timer reset, so the timed lerp starts from the plane as it is
            // now.
            _startDrawDistance = _artCameraRef.farClipPlane;
            _drawDistanceGT.Start(timeToLerp, finishLerpToTargetArtCameraDD, lerpToTargetArtCameraDD, null, null);
        }
        /// <summary>
        /// Timer callback: places the far plane between the start and the target by the curve
        /// sampled at the timer's Rate.
        /// </summary>
        private void lerpToTargetArtCameraDD(GeneralTimer obj)
        {
            if (_doDrawDistance)
            {
                // The curve value moves the far plane from the starting plane towards the target:
                // with a start of 500, a target of 200 and a curve at 1, it becomes 200.
                _artCameraRef.farClipPlane = _startDrawDistance +  _curveTarget.Evaluate(obj.Rate) * (_artCameraDrawDistanceTarget - _startDrawDistance);
            }
        }
        /// <summary>
        /// Ends the transition by stopping both draw-distance lerps and resetting the timer; the
        /// far plane keeps its last value.
        /// </summary>
        private void finishLerpToTargetArtCameraDD(GeneralTimer obj)
        {
            _doDrawDistance = false;
            _drawDistanceGT.Reset();
        }

        /// <summary>
        /// Eases vignette intensity toward the target; skipped while _vignetteRef is null.
        /// </summary>
        private void lerpToTargetVignette()
        {
            //vignetting
            if (_vignetteRef != null)
            {
                _vignetteRef.intensity = Mathf.Lerp(_vignetteRef.intensity, _vignetteTarget.VignetteIntensity, 1.0f * Time.deltaTime);
            }
        }

        /// <summary>
        /// Replaces the target wrapper with the one given.
        /// </summary>
        public void SetTargetVignette(VignetteWrapper target)
        {
            _vignetteTarget = target;
        }

        /// <summary>
        /// Copies only the intensity of the given component into the current target.
        /// </summary>
        public void SetTargetVignette(Vignetting target)
        {
            _vignetteTarget.VignetteIntensity = target.intensity;
        }


        /// <summary>
        /// Eases bloom intensity, threshold and blur size toward the target. Blur iterations is an
        /// integer, so it is copied directly; nothing happens while _bloomRef is null.
        /// </summary>
        private void lerpToTargetBloom()
        {
            //bloom
            if (_bloomRef != null)
            {
                _bloomRef.intensity = Mathf.Lerp(_bloomRef.intensity, _bloomTarget.BloomIntensity, 1.0f * Time.deltaTime);
                _bloomRef.threshhold = Mathf.Lerp(_bloomRef.threshhold, _bloomTarget.BloomThreshold, 1.0f * Time.deltaTime);
                _bloomRef.blurSize = Mathf.Lerp(_bloomRef.blurSize, _bloomTarget.BlurSize, 1.0f * Time.deltaTime);

                _bloomRef.blurIterations = _bloomTarget.BlurIterations;
            }
        }

        /// <summary>
        /// Replaces the target wrapper with the one given.
        /// </summary>
        public void SetTargetBloom(BloomWrapper target)
        {
            _bloomTarget = target;
        }

        /// <summary>
        /// Copies all four bloom values from the component into the current target.
        /// </summary>
        private void SetTargetBloom(FastBloom bloom)
        {
            _bloomTarget.BloomIntensity = bloom.intensity;
            _bloomTarget.BloomThreshold = bloom.threshhold;
            _bloomTarget.BlurSize = bloom.blurSize;
            _bloomTarget.BlurIterations = bloom.blurIterations;
        }

        /// <summary>
        /// Fades the vignette in over 0.5 s. It needs the vignette spawned by
        /// InitializeGeneralPrefabs.
        /// </summary>
        public void ActivateTunnelVignette()
        {
            _tunnelVignette.GetComponent<UITweenAlpha>().TweenIn(0.5f);
        }

        /// <summary>
        /// Shows or hides the followed particle system; ignored when there is none.
        /// </summary>
        public void ActivateDeactivateGP(bool status)
        {
            if (_generalParticles != null)
            {
                _generalParticles.SetActive(status);
            }
        }

        public GameObject GetCurrentTarget()
        {
            return _gameplayControllerRef.GetPlayerSystem();
        }

        /// <summary>
        /// Searches pieces in placement order and returns the approximate radius of the first one
        /// whose z span contains the position. It returns 0 when none does, or before InitOnce.
        /// </summary>
        public float GetTheRadiusOfCurrentTunnel(Vector3 currentPosition)
        {
            if (_allTunnelObjects == null)
            {
                return 0f;
            }

            for (int i = 0; i < _allTunnelObjects.Count; i++)
            {
                if (IsInTunnel(_allTunnelObjects[i], currentPosition))
                {
                    return GetApproximateRadius(_allTunnelObjects[i]);
                }
            }
            return 0f;
        }
        /// <summary>
        /// Runs the same search and returns the approximate length instead;
        /// updateTunnelGenEndPosition calls it with the camera position.
        /// </summary>
        public float GetTheLengthOfCurrentTunnel(Vector3 currentPosition)
        {
            if (_allTunnelObjects == null)
            {
                return 0f;
            }

            for (int i = 0; i < _allTunnelObjects.Count; i++)
            {
                if (IsInTunnel(_allTunnelObjects[i], currentPosition))
                {
                    return GetApproximateLength(_allTunnelObjects[i]);
                }
            }
            return 0f;
        }

        /// <summary>
        /// Returns 0 for an object without a bounds component.
        /// </summary>
        public float GetApproximateRadius(GameObject tunnel)
        {
            DrawBoundsUsingRenderer dBUR = tunnel.GetComponent<DrawBoundsUsingRenderer>();
            if (dBUR == null)
            {
                return 0f;
            }

            return dBUR.GetApproximateRadius();

        }

        /// <summary>
        /// Returns 0 for an object without a bounds component.
        /// </summary>
        public float GetApproximateLength(GameObject tunnel)
        {
            DrawBoundsUsingRenderer dBUR = tunnel.GetComponent<DrawBoundsUsingRenderer>();
            if (dBUR == null)
            {
                return 0f;
            }

            return dBUR.GetApproximateLength();

        }

        /// <summary>
        /// True when position.z lies strictly between the piece's start z and end z. x and y are
        /// ignored, and a position exactly on a boundary counts as outside.
        /// </summary>
        public bool IsInTunnel(GameObject tunnel, Vector3 position)
        {
            DrawBoundsUsingRenderer dBUR = tunnel.GetComponent<DrawBoundsUsingRenderer>();
            if (dBUR == null)
            {
                return false;
            }

            if (position.z < dBUR.GetEndPosition().z)
            {
                if (position.z > dBUR.GetStartPosition().z)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Performs the same teardown as Reset, but neither checks nor clears _initialized and
        /// leaves the draw-distance timer alone.
        /// </summary>
        private void nonInitializeReset()
        {
            GameObject tempRemove;

            for (int i = 0; i < _currentTunnel.Count; i++)
            {
                tempRemove = _currentTunnel[i];
                RecycleManager.Despawn(tempRemove);
            }
            _currentTunnel.RemoveRange(0, _currentTunnel.Count);

            for (int i = 0; i < _loopableLayerPrefabs.Count; i++)
            {
                for (int j = 0; j < _loopableLayerPrefabs[i].Count; j++)
                {
                    tempRemove = _loopableLayerPrefabs[i][j];
                    RecycleManager.Despawn(tempRemove);
                }
                _loopableLayerPrefabs[i].RemoveRange(0, _loopableLayerPrefabs[i].Count);
            }
            _loopableLayerPrefabs.RemoveRange(0, _loopableLayerPrefabs.Count);

            if (_generalLight != null)
            {
                _generalLight.transform.parent = null;
                RecycleManager.Despawn(_generalLight);
            }
            if (_generalParticles != null)
            {
                _generalParticles.transform.parent = null;
                RecycleManager.Despawn(_generalParticles);
            }
            if (_cookieLights != null)
            {
                _cookieLights.transform.parent = null;
                RecycleManager.Despawn(_cookieLights);
            }
            if (_skybox != null)
            {
                _skybox.transform.parent = null;
                RecycleManager.Despawn(_skybox);
            }
            if (_tunnelVignette != null)
            {
                _tunnelVignette.transform.parent = null;
                RecycleManager.Despawn(_tunnelVignette);
            }

            switchMode(GenerationMode.Story);
            clearArraysAndLists();

            _lastCreatedPrefab = null;
            _cookieLights = null;
            _generalParticles = null;

            _useTriggers = false;
            _gameplayEvents.CleanUp();

            ResetFog();
            TurnOffFog();
            ResetFadeDistance();
        }

        /// <summary>
        /// Destroys each pool created for the tutorial tunnel data, drops the prefab references and
        /// unloads the TutorialTunnel bundle. It reads the data stored by DoAsyncLoadTutorial, so
        /// that call must have run first.
        /// </summary>
        public void DestroyTutorialTunnelPools()
        {
            if (_tutorialTunnelData.GeneralLights != null && _tutorialTunnelData.GeneralLights.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.GeneralLights.prefab.name);
                _tutorialTunnelData.GeneralLights.prefab = null;
            }
            if (_tutorialTunnelData.GeneralParticles != null && _tutorialTunnelData.GeneralParticles.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.GeneralParticles.prefab.name);
                _tutorialTunnelData.GeneralParticles.prefab = null;
            }
            if (_tutorialTunnelData.SkyBoxPrefab.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.SkyBoxPrefab.prefab.name);
                _tutorialTunnelData.SkyBoxPrefab.prefab = null;
            }
            if (_tutorialTunnelData.CookieLights != null && _tutorialTunnelData.CookieLights.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.CookieLights.prefab.name);
                _tutorialTunnelData.CookieLights.prefab = null;
            }
            if (_tutorialTunnelData.TunnelVignette.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.TunnelVignette.prefab.name);
                _tutorialTunnelData.TunnelVignette.prefab = null;
            }

            //OuterLayers - Loadable
            for (int i = 0; i < _tutorialTunnelData.OuterLayers.Count; i++)
            {
                for (int j = 0; j < _tutorialTunnelData.OuterLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _tutorialTunnelData.OuterLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        if (_tutorialTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].prefab != null)
                        {
                            RecycleManager.DestroyPool(_tutorialTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].prefab.name);
                            _tutorialTunnelData.OuterLayers[i].AllLists[j].AllPrefabs[k].prefab = null;
                        }
                    }
                }
            }

            //StoryTunnel Itself - Loadable

            //Regular Speed Version 
            for (int i = 0; i < _tutorialTunnelData.storyPrefabs.Count; i++)
            {
                if (_tutorialTunnelData.storyPrefabs[i].prefab != null)
                {
                    RecycleManager.DestroyPool(_tutorialTunnelData.storyPrefabs[i].prefab.name);
                    _tutorialTunnelData.storyPrefabs[i].prefab = null;
                }
            }

            //Story Layers - Loadable
            for (int i = 0; i < _tutorialTunnelData.StoryLayers.Count; i++)
            {
                for (int j = 0; j < _tutorialTunnelData.StoryLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _tutorialTunnelData.StoryLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        if (_tutorialTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].prefab != null)
                        {
                            RecycleManager.DestroyPool(_tutorialTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].prefab.name);
                            _tutorialTunnelData.StoryLayers[i].AllLists[j].AllPrefabs[k].prefab = null;
                        }
                    }
                }
            }

            //LoopableLayers - Loadable
            if (_tutorialTunnelData.StartLoopableTunnel != null && _tutorialTunnelData.StartLoopableTunnel.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.StartLoopableTunnel.prefab.name);
                _tutorialTunnelData.StartLoopableTunnel.prefab = null;
            }

            for (int i = 0; i < _tutorialTunnelData.LoopableLayers.Count; i++)
            {
                if (_tutorialTunnelData.LoopableLayers[i].StartPrefab != null && _tutorialTunnelData.LoopableLayers[i].StartPrefab.prefab != null)
                {
                    RecycleManager.DestroyPool(_tutorialTunnelData.LoopableLayers[i].StartPrefab.prefab.name);
                    _tutorialTunnelData.LoopableLayers[i].StartPrefab.prefab = null;
                }

                for (int j = 0; j < _tutorialTunnelData.LoopableLayers[i].AllLists.Count; j++)
                {
                    for (int k = 0; k < _tutorialTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs.Count; k++)
                    {
                        if (_tutorialTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].prefab != null)
                        {
                            RecycleManager.DestroyPool(_tutorialTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].prefab.name);
                            _tutorialTunnelData.LoopableLayers[i].AllLists[j].AllPrefabs[k].prefab = null;
                        }
                    }
                }

                if (_tutorialTunnelData.LoopableLayers[i].EndPrefab != null && _tutorialTunnelData.LoopableLayers[i].EndPrefab.prefab != null)
                {
                    RecycleManager.DestroyPool(_tutorialTunnelData.LoopableLayers[i].EndPrefab.prefab.name);
                    _tutorialTunnelData.LoopableLayers[i].EndPrefab.prefab = null;
                }
            }

            if (_tutorialTunnelData.EndLoopableTunnel != null && _tutorialTunnelData.EndLoopableTunnel.prefab != null)
            {
                RecycleManager.DestroyPool(_tutorialTunnelData.EndLoopableTunnel.prefab.name);
                _tutorialTunnelData.EndLoopableTunnel.prefab = null;
            }

            // The bundle name is fixed here, matching the one DoAsyncLoadTutorial sets.
            if (SingletonMonoBase<ResourceManager>.Instance != null)
            {
                SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle("TutorialTunnel", true);
            }
        }

        /// <summary>
        /// Despawns all tracked pieces and followers, returns to Story mode, clears the
        /// bookkeeping, and sets fog and fade back to defaults. Does nothing before
        /// InitializeTunnel has finished. Pools and bundles stay loaded, so InitializeTunnel can
        /// run again straight away.
        /// </summary>
        public void Reset()
        {

            if (!_initialized)
            {
                return;
            }

            // Cleared first, so Update stops culling and refilling during teardown.
            _initialized = false;

            GameObject tempRemove;

            // Pieces are despawned through the lists that track them; _allTunnelObjects holds the
            // same objects and is only cleared.
            for (int i = 0; i < _currentTunnel.Count; i++)
            {
                tempRemove = _currentTunnel[i];
                RecycleManager.Despawn(tempRemove);
            }
            _currentTunnel.RemoveRange(0, _currentTunnel.Count);

            for (int i = 0; i < _loopableLayerPrefabs.Count; i++)
            {
                for (int j = 0; j < _loopableLayerPrefabs[i].Count; j++)
                {
                    tempRemove = _loopableLayerPrefabs[i][j];
                    RecycleManager.Despawn(tempRemove);
                }
                _loopableLayerPrefabs[i].RemoveRange(0, _loopableLayerPrefabs[i].Count);
            }
            _loopableLayerPrefabs.RemoveRange(0, _loopableLayerPrefabs.Count);

            // Followers are detached from the player system before they go back to their pool.
            if (_generalLight != null)
            {
                _generalLight.transform.parent = null;
                RecycleManager.Despawn(_generalLight);
            }
            if (_generalParticles != null)
            {
                _generalParticles.transform.parent = null;
                RecycleManager.Despawn(_generalParticles);
            }
            if (_cookieLights != null)
            {
                _cookieLights.transform.parent = null;
                RecycleManager.Despawn(_cookieLights);
            }
            if (_skybox != null)
            {
                _skybox.transform.parent = null;
                RecycleManager.Despawn(_skybox);
            }
            if (_tunnelVignette != null)
            {
                _tunnelVignette.transform.parent = null;
                RecycleManager.Despawn(_tunnelVignette);
            }

            // Switching back to Story may apply the story fog, but ResetFog and TurnOffFog below
            // leave the density at 0.
            switchMode(GenerationMode.Story);
            clearArraysAndLists();

            _lastCreatedPrefab = null;
            _cookieLights = null;
            _generalParticles = null;

            _useTriggers = false;
            _gameplayEvents.CleanUp();

            ResetFog();
            TurnOffFog();
            ResetFadeDistance();

            // Stops any running draw-distance transition.
            _drawDistanceGT.Reset();
        }

        /// <summary>
        /// Full teardown, skipped when not initialised. Reset runs first, then the pools and bundle
        /// are destroyed (the tutorial ones as well in the tutorial). Unused resources are
        /// unloaded, and the base cleanup runs last.
        /// </summary>
        public override void Cleanup()
        {
            //check if initialized
            if (!_initialized)
            {
                return;
            }

            // Must come before UnloadPrefabs: Reset despawns objects into the pools that
            // UnloadPrefabs then destroys.
            Reset();

            UnloadPrefabs();

            if (_gameplayControllerRef.isTutorial())
            {
                DestroyTutorialTunnelPools();
            }

            SingletonMonoBase<ResourceManager>.Instance.UnloadUnusedResources();
            //always call the base.Cleanup() at the end of your function
            base.Cleanup();
        }

        protected override void Awake()
        {
            //always referr to the base funtion, as this is a singleton
            base.Awake();
        }

        protected override void Start()
        {
            //always referr to the base funtion, as this is a singleton
            base.Start();
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            // Nothing runs until InitializeTunnel finishes, or after Reset.
            if (!_initialized)
            {
                return;
            }
            //update things that need to be updated
            checkOutOfView();
            // Culling runs before the mode check, so pieces culled in the frame the player passes
            // the story end are not replaced.
            handleGenerationMode();

            // Eases fog, background colour and soft clip fade each frame; vignette, bloom and draw
            // distance are not eased here.
            handleEffectsLerp();
        }

        private void handleEffectsLerp()
        {
            lerpToTargetFog();
            lerpToTargetCameraBackgroundColor();
            lerpToTargetSoftClipFade();
        }

        /// <summary>
        /// Event args carrying whether the disc is active. One instance is shared and sent every
        /// time, so handlers see its current value; CleanUp clears it on Reset.
        /// </summary>
        public class GameplayEvents : EventArgs
        {
            public bool discActive;

            public GameplayEvents()
            {
                discActive = false;
            }

            public void CleanUp()
            {
                discActive = false;
            }
        }

        /// <summary>
        /// Handles trigger state changes; ignored unless the data enables gameplay triggers.
        /// DiscStart and DiscStop set the flag and notify subscribers; other trigger types do
        /// nothing.
        /// </summary>
        public void DoStateChange(TriggerController.TriggerType type)
        {
            if (!_useTriggers)
            {
                return;
            }

            switch (type)
            {
                case TriggerController.TriggerType.DiscStart:
                    _gameplayEvents.discActive = true;
                    sendGameplayEvent();
                    break;
                case TriggerController.TriggerType.DiscStop:
                    _gameplayEvents.discActive = false;
                    sendGameplayEvent();
                    break;
            }
        }

        /// <summary>
        /// Static, so subscriptions are shared across instances and outlive a tunnel. The event
        /// keeps each handler's target reachable until it is unsubscribed.
        /// </summary>
        private static event EventHandler<GameplayEvents> gameplayEventsHandler;
        public static void subscribeToGameplayEvents(EventHandler<GameplayEvents> handler)
        {
            gameplayEventsHandler += handler;
        }
        public static void unsubscribeToGameplayEvents(EventHandler<GameplayEvents> handler)
        {
            gameplayEventsHandler -= handler;
        }
        /// <summary>
        /// Copies the delegate to a local before the null test, so it cannot change between the
        /// test and the call.
        /// </summary>
        private void sendGameplayEvent()
        {
            EventHandler<GameplayEvents> handler = gameplayEventsHandler;
            if (handler != null)
            {
                handler(this, _gameplayEvents);
            }
        }
    }
}
