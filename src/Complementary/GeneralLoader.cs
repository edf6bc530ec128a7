/*
 * Loads three burst particle prefabs and three sector textures from the global bundle and passes
 * them to StageController and its ObstacleGenerator. DoAsyncLoad has a synchronous path, taken
 * only when asset bundles are off and a callback is given, where doManualLoad reads each asset by
 * path and calls assignPrefabs directly. Its other path is asynchronous: six typed requests go to
 * a ResourceManager request holder whose callback is assignPrefabs, while requestDone stores each
 * result by ID. InitOnce builds the paths the synchronous path needs, and Cleanup destroys the
 * particle pools and unloads the bundle.
 */
using TelmeLor.Framework;

using UnityEngine;

namespace TelmeLor.Complementary {
public class GeneralLoader : SingletonMonoBase<GeneralLoader>
{
	//=============================================================================
	// FIELD
	//=============================================================================
	private string basePath = "Assets/Prefabs/GlobalBundle/Mobile/";
	
    private GameObject _blueBurstParticlePrefab;
	private GameObject _orangeBurstParticlePrefab;
	private GameObject _greenBurstParticlePrefab;

	private Texture2D _sectorTexBlue;
	private Texture2D _sectorTexOrange;
	private Texture2D _sectorTexGreen;

	private string blueBurstParticlePath;
    private string orangeBurstParticlePath;
    private string greenBurstParticlePath;
    
	private string sectorTexBluePath;
	private string sectorTexOrangePath;
	private string sectorTexGreenPath;
    
	private string _assetBundleName;
	private ChapterData _dataRef;

	private System.Action _finalCallback;

	//=============================================================================
	// INIT
	//=============================================================================
	public override void InitOnce()
	{
        // Runs only while isInitOnceDone is false; both path groups must exist before doManualLoad
        // reads them.
        if(!isInitOnceDone)
        {
            blueBurstParticlePath = basePath + "PassDiskParticleBlue.prefab";
            orangeBurstParticlePath = basePath + "PassDiskParticleOrange.prefab";
            greenBurstParticlePath = basePath + "PassDiskParticleGreen.prefab";

			sectorTexBluePath = basePath + "sectorTexBlue.png";
			sectorTexOrangePath = basePath + "sectorTexOrange.png";
			sectorTexGreenPath = basePath + "sectorTexGreen.png";
        }
		base.InitOnce();
	}

	//=============================================================================
	// PUBLIC METHOD
	//=============================================================================

	public FCRequestHolder DoAsyncLoad(ChapterData data, System.Action callBack)
	{
		
		// Passing null keeps the previously stored callback, which assignPrefabs will then run.
		if (callBack != null) 
		{
			_finalCallback = callBack;
		}
		_dataRef = data;
		_assetBundleName = "GlobalBundle";

		FCRequestHolder holder = ResourceManager.Instance.CreateARequestHolder(_assetBundleName, assignPrefabs);
		// With bundles off but no callback, the synchronous path is skipped and the holder
		// requests are issued instead.
		if (!ResourceManager.Instance.useAssetBundle && callBack != null)
		{
			doManualLoad();
			return null;
		}
		if(holder != null)
		{
            // Particle requests ask for GameObject and texture requests ask for Texture2D; each ID
            // must match a case in requestDone.
            holder.DoRequest("PassDiskParticleBlue", typeof(GameObject), requestDone);
			holder.DoRequest("PassDiskParticleOrange", typeof(GameObject), requestDone);
			holder.DoRequest("PassDiskParticleGreen", typeof(GameObject), requestDone);

			holder.DoRequest("sectorTexBlue", typeof(Texture2D), requestDone);
			holder.DoRequest("sectorTexOrange", typeof(Texture2D), requestDone);
			holder.DoRequest("sectorTexGreen", typeof(Texture2D), requestDone);

			holder.Activate();
		}
	
		return holder;
		
	}

	/// <summary>
	/// Casts with as, so an object of the wrong type stores null; unrecognised IDs fall to default
	/// and are dropped.
	/// </summary>
	private void requestDone(Object obj, string id)
	{
		switch(id)
		{
			case "PassDiskParticleBlue":
                _blueBurstParticlePrefab = obj as GameObject;
				break;
			case "PassDiskParticleOrange":
				_orangeBurstParticlePrefab = obj as GameObject;
				break;
			case "PassDiskParticleGreen":
				_greenBurstParticlePrefab = obj as GameObject;
            	break;
			case "sectorTexBlue":
				_sectorTexBlue = obj as Texture2D;
				break;
			case "sectorTexOrange":
				_sectorTexOrange = obj as Texture2D;
				break;
			case "sectorTexGreen":
				_sectorTexGreen = obj as Texture2D;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Each LoadResource result is cast to the requested type, so a missing asset leaves its field
	/// null, and assignPrefabs still runs afterwards.
	/// </summary>
	private void doManualLoad()
	{
		_blueBurstParticlePrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(blueBurstParticlePath, typeof(GameObject)) as GameObject;
		_orangeBurstParticlePrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(orangeBurstParticlePath, typeof(GameObject)) as GameObject;
		_greenBurstParticlePrefab = SingletonMonoBase<ResourceManager>.Instance.LoadResource(greenBurstParticlePath, typeof(GameObject)) as GameObject;

		_sectorTexBlue = SingletonMonoBase<ResourceManager>.Instance.LoadResource(sectorTexBluePath, typeof(Texture2D)) as Texture2D;
		_sectorTexOrange = SingletonMonoBase<ResourceManager>.Instance.LoadResource(sectorTexOrangePath, typeof(Texture2D)) as Texture2D;
		_sectorTexGreen = SingletonMonoBase<ResourceManager>.Instance.LoadResource(sectorTexGreenPath, typeof(Texture2D)) as Texture2D;

		assignPrefabs();
	}

	private void assignPrefabs()
	{
		// SetPassParticles receives blue, green, orange in that order, which differs from the
		// field order.
		SingletonMonoBase<StageController>.Instance.SetPassParticles(_blueBurstParticlePrefab, _greenBurstParticlePrefab, _orangeBurstParticlePrefab);
		// Textures go straight onto ObstacleGenerator fields; unlike CharacterLoader there is no
		// chapter-type check, so every chapter gets them.
		SingletonMonoBase<StageController>.Instance.ObstacleGenerator.sectorTexBlue = _sectorTexBlue;
		SingletonMonoBase<StageController>.Instance.ObstacleGenerator.sectorTexOrange = _sectorTexOrange;
		SingletonMonoBase<StageController>.Instance.ObstacleGenerator.sectorTexGreen = _sectorTexGreen;

		// The callback runs only after all six assignments are made.
		if (_finalCallback != null) 
		{
			_finalCallback();
		}
	}
    
	//=============================================================================
	// MAIN METHOD
	//=============================================================================

	public override void Cleanup()
	{
		// Only the particle prefabs have pools; each must be non-null here because its name is
		// read.
		TelmeLor.Framework.RecycleManager.DestroyPool(_blueBurstParticlePrefab.name);
		TelmeLor.Framework.RecycleManager.DestroyPool(_orangeBurstParticlePrefab.name);
		TelmeLor.Framework.RecycleManager.DestroyPool(_greenBurstParticlePrefab.name);

		_blueBurstParticlePrefab = null;
		_orangeBurstParticlePrefab = null;
		_greenBurstParticlePrefab = null;
		
		// Clearing the texture references before UnloadUnusedAssets means this component no longer
		// keeps them loaded when unused assets are released.
		_sectorTexBlue = null;
		_sectorTexOrange = null;
		_sectorTexGreen = null;

		UnityEngine.Resources.UnloadUnusedAssets();

		// The bundle unload is skipped when no ResourceManager instance exists.
		if (SingletonMonoBase<ResourceManager>.Instance != null)
		{
			SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle(_assetBundleName, true);
		}
		base.Cleanup();
	}
}
}
