/*
 * Loads the four character prefabs (bird, fish, player system, camera system) and hands them to
 * ChallengeModeController for challenge chapters. DoAsyncLoad takes one of two paths. If asset
 * bundles are off and a callback is given, doManualLoad reads each prefab by its path and calls
 * assignCharacterPrefabs at once. Otherwise four requests go to a ResourceManager request holder,
 * getPrefab stores each result by its ID, and assignCharacterPrefabs is the holder's callback.
 * InitOnce must run first because the manual path reads the paths it builds, and Cleanup expects
 * all four prefabs to have been loaded.
 */
using TelmeLor.Framework;

using UnityEngine;

namespace TelmeLor.Complementary {
public class CharacterLoader : SingletonMonoBase<CharacterLoader> {
	
	//=============================================================================
	// FIELD
	//=============================================================================
	private string basePath = "Assets/Prefabs/CharacterBundle/Mobile/";

    private GameObject _birdPrefab;
    private GameObject _fishPrefab;
    private GameObject _dragonPrefab;
    private GameObject _playerSystemPrefab;
    private GameObject _cameraSystemPrefab;

    private string _assetBundleName;
    
	private ChapterData _dataRef;
	
	private string BirdPrefabPath;
	private string FishPrefabPath;
	private string PlayerSystemPrefabPath;
	private string CameraSystemPrefabPath;
	
	private System.Action _finalCallback;

	//=============================================================================
	// INIT
	//=============================================================================
	public override void InitOnce ()
	{
        // Paths are built only while isInitOnceDone is false, before base.InitOnce runs.
        if(!isInitOnceDone)
		{
            BirdPrefabPath = basePath + "BirdOptimizedBL.prefab";
			FishPrefabPath = basePath + "FishOptimizedBL.prefab";
			PlayerSystemPrefabPath = basePath + "PlayerSystem.prefab";
			CameraSystemPrefabPath = basePath + "CameraSystem_v1.prefab";
		}
		base.InitOnce();
	}


	//=============================================================================
	// PUBLIC METHOD
	//=============================================================================

	public FCRequestHolder DoAsyncLoad(ChapterData data, System.Action callBack) {
		
		// A null callback leaves any earlier stored callback in place, so assignCharacterPrefabs
		// would then run that one.
		if (callBack != null) {
			_finalCallback = callBack;
		}
		_dataRef = data;
		_assetBundleName = "PlayerBundle";
			
		// The holder is created before the mode check, so it exists even on the manual path, where
		// it gets no requests and null is returned instead.
		FCRequestHolder holder = ResourceManager.Instance.CreateARequestHolder(_assetBundleName, assignCharacterPrefabs);
		// The manual path needs both bundles off and a callback; with a null callback the code
		// falls through to the holder requests even when bundles are off.
		if (!ResourceManager.Instance.useAssetBundle && callBack != null)
		{
			doManualLoad();
			return null;
		}
		if(holder != null)
		{
            // Each ID must match a case in getPrefab exactly, or the loaded object is dropped.
            holder.DoRequest("BirdOptimizedBL", typeof(GameObject), getPrefab);
            holder.DoRequest("FishOptimizedBL", typeof(GameObject), getPrefab);
			holder.DoRequest("PlayerSystem", typeof(GameObject), getPrefab);
			holder.DoRequest("CameraSystem_v1", typeof(GameObject), getPrefab);
			holder.Activate();
		}
		return holder;
		
	}

	/// <summary>
	/// Loads synchronously through LoadResource; a missing asset or wrong type leaves the field
	/// null through the as cast, and assignCharacterPrefabs still runs.
	/// </summary>
	private void doManualLoad()
	{
		_birdPrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(BirdPrefabPath, typeof(GameObject)) as GameObject;
		_fishPrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(FishPrefabPath, typeof(GameObject)) as GameObject;
		_playerSystemPrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(PlayerSystemPrefabPath, typeof(GameObject)) as GameObject;
		_cameraSystemPrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(CameraSystemPrefabPath, typeof(GameObject)) as GameObject;
		assignCharacterPrefabs();
	}

	/// <summary>
	/// Stores a loaded object as the bird prefab; anything that is not a GameObject gives null.
	/// </summary>
	private void getBirdPrefab(Object obj)
	{
		_birdPrefab = obj as GameObject;
	}
	
	private void getFishPrefab(Object obj)
	{
        _fishPrefab =  obj as GameObject;
    }

	/// <summary>
	/// Routes a holder result to its field by the request ID; unknown IDs are ignored and a
	/// non-GameObject result stores null.
	/// </summary>
	private void getPrefab(Object obj, string resourceID)
	{
		switch(resourceID)
        {
            case "BirdOptimizedBL":
                _birdPrefab = obj as GameObject;
				break;
			case "FishOptimizedBL":
				_fishPrefab = obj as GameObject;
				break;
			case "PlayerSystem":
				_playerSystemPrefab = obj as GameObject;
				break;
			case "CameraSystem_v1":
				_cameraSystemPrefab = obj as GameObject;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Needs _dataRef from DoAsyncLoad; only Challenge chapters hand the prefabs over, but the
	/// stored callback runs for every chapter type.
	/// </summary>
	private void assignCharacterPrefabs()
	{
		ChapterType chapterType = _dataRef.chapterType;
		switch(chapterType)
		{
            case ChapterType.Challenge:
                ChallengeModeController.Instance.SetBirdPrefab(_birdPrefab);
                ChallengeModeController.Instance.SetFishPrefab(_fishPrefab);
				ChallengeModeController.Instance.SetCameraSystemPrefab(_cameraSystemPrefab);
				ChallengeModeController.Instance.SetPlayerSystemPrefab(_playerSystemPrefab);
				break;
		}
        if(_finalCallback != null)
        {
            _finalCallback();
        }
	}


	
	//=============================================================================
	// MAIN METHOD
	//=============================================================================
	
	public override void Init ()
	{
		base.Init ();
	}
	
	public override void Cleanup ()
	{
		// Pools are keyed by prefab name, so each prefab field must be non-null here or reading
		// .name throws before the bundle is unloaded.
		TelmeLor.Framework.RecycleManager.DestroyPool(_birdPrefab.name);
		TelmeLor.Framework.RecycleManager.DestroyPool(_fishPrefab.name);
		TelmeLor.Framework.RecycleManager.DestroyPool(_playerSystemPrefab.name);
		TelmeLor.Framework.RecycleManager.DestroyPool(_cameraSystemPrefab.name);
		_birdPrefab = null;
        _fishPrefab = null;
        _playerSystemPrefab = null;
		_cameraSystemPrefab = null;
		
		// Unloading is skipped when no ResourceManager instance is available; the prefab
		// references are cleared either way.
		if (SingletonMonoBase<ResourceManager>.Instance != null)
		{
			SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle(_assetBundleName, true);
		}
		base.Cleanup ();
	}

}
}
