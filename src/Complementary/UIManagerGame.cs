using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	//=========================================

	//=========================================
	/// <summary>
	/// 설  명: UI Screen 들의 Init, Activation을 관리한다.
	/// </summary>
	public class UIManagerGame : UIManagerBase<UIScreenType>
	{
		public static UIManagerGame Instance { get { return SingletonBase<UIManagerGame>.Instance; } }
		#region |||||||||||||||||||| FIELDS ||||||||||||||||||||||


		//대행사 요청으로 인해 적용된 폰트입니다.
		public Font amFont;
		public Font jaFont;
		public Font amLightFont;
		public Font jaLightFont;

		// 아래 리스트에 들어가지 않는 UI들은 Inspector에서 사용할 수 없다. 별도로 BaseScreenType에 추가해야한다.

		/// <summary>
		/// AssetBundleAsset 경로가 아니라, Hard Reference로 load하는 경우의 경로. 혹은, Resources.Load인 경우의 경로.
		/// </summary>
		private string uiPathTemplate = "Assets/Prefabs/UI/Mobile/{0}/{1}.prefab";
		private string uiFontPathTemplate = "AssetBundleAsset/UI/Mobile/Font/{0}";

		//prefab이 담긴 AssetBundle의 이름들
		private string levelBundleName = "UILevelBundle";			//stage story, stage free, 엔딩 story용
		private string tutorialBundleName = "UITutorialBundle";		//tutorial용
		private string menuBundleName = "UIMenuBundle";				//menu용. title 이후 내내 쓰일 ui들
		private string initBundleName = "UIInitBundle";
		private string initGlobalBundleName = "UIInitGlobalBundle";			//for all scenes, level-up
		private string globalBundleName = "UIGlobalBundle";
		private string leaderboardBunldeName = "UILeaderboardBundle";
		private string challengeExtraBundleName = "UIChallengeExtraBundle";
		private string unlockableBundleName = "UIUnlockableBundle";

		private string fontBundleName = "UIFontBundle";
		private string amFontName = "Ubuntu-Regular";
		private string jaFontName = "SCE-UDShingoNTR";
		private string amLightFontName = "Ubuntu-Light";
		private string jaLightFontName = "SCE-UDShingoNTL";

		//각 AssetBundle에 담긴 prefab 들의 리스트 (스크래치에서 인스펙터로 읽어왔던 레거시 cs파일 복사)
		//ScriptableObject 같은 Data는 복사해서 들고 있는다. Texture, Mesh 같은 덩치 큰 것은 copy instance를 만들다가 메모리가 너무 커질 수 있다.
		//scratch에서 미리 ui 씬을 만들어놓고 instantiate를 패러랠하게(잽싸게) 일으키면 ui 하나당 50ms 이상 걸릴 수 있다.
		//우리는 인게임 도중에는 instantiate 하지 않는 식으로 쓴다.
		private UIScreenType[] globalUIArray = new UIScreenType[] {
		   UIScreenType.OptionScreen,
			UIScreenType.LeaderboardScreen
		};

		//이 리스트들의 이름이나 compositions을 바꾸지 않는 한 수정할 필요가 없다. 전부 prefab 이름이다.
		private UIScreenType[] initGlobalUIArray = new UIScreenType[] { 
			UIScreenType.LoadingScreen,
			UIScreenType.DialogOKScreen,
			UIScreenType.DialogYesNoScreen
		};
		private UIScreenType[] initUIArray = new UIScreenType[] {
			UIScreenType.BootScreen,
			UIScreenType.TitleScreen
		};
		private UIScreenType[] levelUIArray = new UIScreenType[] { 
			UIScreenType.StatusDebugScreen,
			UIScreenType.ChallengeHudScreen,
			UIScreenType.PauseScreen,
			UIScreenType.ChallengeRetryScreen
		};
		private UIScreenType[] menuUIArray = new UIScreenType[] {
		   UIScreenType.ChallengeMenuScreen,
			UIScreenType.CreditScreen
		};
		private UIScreenType[] tutorialUIArray = new UIScreenType[] {
		   UIScreenType.TutorialScreenMobile
		};
		private UIScreenType[] unlockableUIArray = new UIScreenType[] {
		   UIScreenType.UnlockableScreen
		   ,UIScreenType.UnlockableDisplayScreen
		};


		private bool isLoading = false;
		private int targetLoadCount = 0;
		private int currentLoadCount = 0;
		private Action finishCallback = null;
		private UIScreenLoading loadingScreen = null;

		#endregion // FIELDS




		#region |||||||||||||||||||| BASE ||||||||||||||||||||||

		//=========================================
		/// <summary>
		/// 초기화
		/// scene 단위로 한번씩 호출된다.
		/// </summary>
		public override void InitOnce()
		{
			// Runs the base setup before overriding the camera rects and width values below.
			base.InitOnce();

			//Init 과정의 일부로 서비스 지역에 맞는 sce 카메라 랜더 설정을 넘겨준다.
			UIManagerBase.uiCamera2D.rect = MainController.Instance.cameraRect;
			UIManagerBase.uiCamera3D.rect = MainController.Instance.cameraRect;
			// Width of the UI for a 1080-high screen. For example, a screenRatio of 1.5 gives
			// 1620, a ratio of 1620/1920 = 0.84375 and an offset of (1920 - 1620) * 0.5 = 150.
			UIManagerBase.screenWidth = 1080 * MainController.Instance.screenRatio;
			UIManagerBase.screenWidthRatio = UIManagerBase.screenWidth / 1920;
			// This is half the leftover width, so a narrower screen is centred. It is negative
			// when screenWidth is over 1920.
			UIManagerBase.screenWidthOffset = (1920 - UIManagerBase.screenWidth) * 0.5f;
		}

		#endregion // BASE




		#region |||||||||||||||||||| LOADER ||||||||||||||||||||||



		/// <summary>
		/// story에 필요한 UI들을 미리 로드한다.
		/// </summary>
		public void LoadGlobalAndMenuUI(Action callback)
		{
			// Shows the loading screen and resets the counters only if no load is running. Calling
			// this during a load adds to the running batch instead.
			PrepareLoadUI();

			LoadUI(globalBundleName, globalUIArray);
			LoadUI(tutorialBundleName, tutorialUIArray);
			// Only the last call takes the callback, and it fires once all three groups have
			// reported back.
			LoadUI(menuBundleName, menuUIArray, callback);
		}
		/// <summary>
		/// 메뉴에서 다시 로드하는 경우
		/// </summary>
		public void LoadMenuUI(Action callback)
		{
			PrepareLoadUI();

			LoadUI(menuBundleName, menuUIArray, callback);
		}
		public void LoadUnlockable(Action callback)
		{
			// Skips the load music but still shows the loading screen.
			PrepareLoadUI(false);

			LoadUI(unlockableBundleName, unlockableUIArray, callback);
		}
		private void PrepareLoadUI()
		{
			PrepareLoadUI(true);
		}
		private void PrepareLoadUI(bool isPlayLoadMusic)
		{
			if (!isLoading)
			{
				if (isPlayLoadMusic)
				{
					AudioManager.PlayLoadMusic();
				}
				// The loading screen must already be in uiPrefabDic, which LoadInit provides
				// through initGlobalUIArray.
				loadingScreen = ShowUI(UIScreenType.LoadingScreen, 
					delegate (UIScreenBase<UIScreenType> obj) { (obj as UIScreenLoading).Init(false); } ) as UIScreenLoading;
				targetLoadCount = 0;
				currentLoadCount = 0;
				finishCallback = null;
				isLoading = true;
			}
		}
		/// <summary>
		/// Replaces any earlier callback. Only the last one set in a batch is called.
		/// </summary>
		private void LoadUI(string bundleName, UIScreenType[] uiTypeArray, Action callback)
		{
			this.finishCallback = callback;
			// Counted before DoAsyncLoad, because DoAsyncLoad can call back at once when asset
			// bundles are off.
			targetLoadCount++;
			DoAsyncLoad(bundleName, uiTypeArray, UILoadCallback);
		}
		private void LoadUI(string bundleName, UIScreenType[] uiTypeArray)
		{
			targetLoadCount++;
			DoAsyncLoad(bundleName, uiTypeArray, UILoadCallback);
		}
		/// <summary>
		/// Each finished bundle group adds one. The batch ends when every counted group has come
		/// back.
		/// </summary>
		private void UILoadCallback()
		{
			// The check is >=, not ==, so a stray extra callback still ends the batch.
			currentLoadCount++;
			if (currentLoadCount >= targetLoadCount)
			{
				// Cleared before the callback runs, so the callback can start a new batch.
				isLoading = false;
				if (loadingScreen != null)
				{
					HideUI(loadingScreen);
					loadingScreen = null;
				}
				if (finishCallback != null)
				{
					// The field is cleared before the callback runs, so a new LoadUI inside the
					// callback keeps its own callback.
					Action callback = finishCallback;
					finishCallback = null;
					callback();
				}
			}
		}

		/// <summary>
		/// Bundle, Font, Global UI를 미리 로드한다.
		/// Sync로 Init에서만 쓰이는 Font를 처리하고, 로드가 끝날 때 글로벌 UI들을 컨트롤러에게 보낸다.
		/// </summary>
		public void LoadInit(Action callback)
		{
			//네트워크가 안 되는 sds 환경에서 폰트를 불러와 출력하여 boot 이후 검은색 배경만 나온다.
			//폰트 로드를 async에서 sync로 바꾼다.
			DoSyncLoadFont(this.fontBundleName);
			// PrepareLoadUI is not called here, so no loading screen is shown. These counts add to
			// whatever the counters hold at this point.
			LoadUI(initBundleName, initUIArray);
			LoadUI(initGlobalBundleName, initGlobalUIArray, callback);
		}

		#endregion // LOADER


		#region |||||||||||||||||||| UNLOADER ||||||||||||||||||||||

		public void UnloadInit()
		{
			UnloadUI(initBundleName, initUIArray);
		}
		public void UnloadLevel(bool isStory)
		{
			UnloadUI(levelBundleName, levelUIArray);
		}
		public void UnloadTutorial()
		{
			UnloadUI(tutorialBundleName, tutorialUIArray);
		}
		public void UnloadMenu()
		{
			UnloadUI(menuBundleName, menuUIArray);
		}
		public void UnloadUnlockable()
		{
			UnloadUI(unlockableBundleName, unlockableUIArray);
		}
		public void UnloadLeaderboard()
		{
		}

		private void UnloadUI(string bundleName, UIScreenType[] uiTypeArray)
		{
			// Drops the cached prefab references first, so the bundle unload and
			// Resources.UnloadUnusedAssets can free them.
			for (int i = 0; i < uiTypeArray.Length; i++)
			{
				uiPrefabDic.Remove(uiTypeArray[i]);
			}

			SingletonMonoBase<ResourceManager>.Instance.UnloadAssetBundle(bundleName, true);
			// Unloading the bundle with true also destroys any objects loaded from it, including
			// live instances that use them.
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		//=========================================
		/// <summary>
		/// 프레임렉 방지를 위한 패러랠 로딩.
		/// </summary>
		public FCRequestHolder DoChallengeLevelAsyncLoad(Action callBack)
		{
			return null;
		}

		/// <summary>
		/// 프레임렉 방지를 위한 패러랠 로딩.
		/// </summary>
		public FCRequestHolder DoLevelAsyncLoad(Action callBack)
		{
			return DoAsyncLoad(this.levelBundleName, this.levelUIArray, callBack);
		}

		/// <summary>
		/// 프레임렉 방지를 위한 패러랠 로딩.
		/// </summary>
		public FCRequestHolder DoTutorialAsyncLoad(Action callBack)
		{
			return DoAsyncLoad(this.tutorialBundleName, this.tutorialUIArray, callBack);
		}

		#endregion // UNLOADER








		#region |||||||||||||||||||| PRIVATE |||||||||||||||||||||

		private void DoSyncLoad(string bundleName, UIScreenType[] uiTypeArray)
		{
			for (int i = 0; i < uiTypeArray.Length; i++)
			{
				this.LoadPrefabSync(bundleName, uiTypeArray[i].ToString());
			}
		}

		private void DoSyncLoadFont(string bundleName)
		{
			this.LoadFontSync(bundleName, amFontName, out amFont);
			this.LoadFontSync(bundleName, amLightFontName, out amLightFont);
		}

		/// <summary>
		/// Returns null when asset bundles are off or no holder was made. Callers must handle null.
		/// </summary>
		private FCRequestHolder DoAsyncLoad(string bundleName, UIScreenType[] uiTypeArray, Action callBack)
		{
			FCRequestHolder requestHolder = null;

			// The holder exists only in bundle mode. Otherwise each prefab loads synchronously
			// inside the loop below.
			if (SingletonMonoBase<ResourceManager>.Instance.useAssetBundle)
			{
				requestHolder = SingletonMonoBase<ResourceManager>.Instance.CreateARequestHolder(bundleName, callBack);
			}

			for (int i = 0; i < uiTypeArray.Length; i++)
			{
				this.LoadPrefabAsync(bundleName, uiTypeArray[i].ToString(), requestHolder);
			}

			// Without bundles the callback fires here, before returning. A null callback falls
			// through and returns the null holder.
			if (!SingletonMonoBase<ResourceManager>.Instance.useAssetBundle && callBack != null)
			{
				callBack();
				return null;
			}

			// Activate comes after every DoRequest, so the holder starts with its full request
			// list.
			if (requestHolder != null)
			{
				requestHolder.Activate();
			}

			//리턴된 request holder가 직접 무언가 하고 싶다면 데이터를 평하지 않고 받아가게 한다.
			return requestHolder;
		}

		/// <summary>
		/// 캐싱을 Sync-Async 패턴과 별도로 호출한다.
		/// </summary>
		public void LoadPrefabAsync(string bundleName, string resourceID, FCRequestHolder holder, bool forceResourceLoad = false)
		{
			if (!SingletonMonoBase<ResourceManager>.Instance.useAssetBundle || forceResourceLoad)
			{
				DoManualLoad(bundleName, resourceID);
			}
			else
			{
				// With no holder in bundle mode, the request is silently skipped and the prefab is
				// never cached.
				if (holder != null)
				{
					holder.DoRequest(resourceID, typeof(GameObject), SetPrefab);
				}
			}
		}

		/// <summary>
		/// 캐싱을 Sync-Async 패턴과 별도로 호출한다.
		/// </summary>
		public void LoadFontSync(string bundleName, string resourceID, out Font font, bool forceResourceLoad = false)
		{
			// bundleName and forceResourceLoad are ignored. Fonts always come from Resources. A
			// missing font gives null.
			font = Resources.Load(string.Format(this.uiFontPathTemplate, resourceID), typeof(Font)) as Font;
		}

		/// <summary>
		/// AssetBundle에 담기지 않은 prefab을 로딩한다.
		/// </summary>
		public void LoadPrefabSync(string bundleName, string resourceID, bool forceResourceLoad = false)
		{
			DoManualLoad(bundleName, resourceID);
		}

		private void DoManualLoad(string bundleName, string resourceID)
		{
			// resourceID must match a UIScreenType name exactly, otherwise Enum.Parse throws.
			UIScreenType prefabType = (UIScreenType)(Enum.Parse(typeof(UIScreenType), resourceID));
			// Prefabs already cached are not reloaded, so repeat loads of a group do nothing.
			if (!uiPrefabDic.ContainsKey(prefabType))
			{
				// Resources.LoadAssetAtPath works only in the editor. The path is built from the
				// bundle name as the folder and the type name as the file.
				GameObject prefab = Resources.LoadAssetAtPath(string.Format(this.uiPathTemplate, bundleName, resourceID),
				typeof(GameObject)) as GameObject;

				// A null prefab throws here. A prefab without a UIScreenBase component is dropped
				// and never cached.
				UIScreenBase<UIScreenType> screenBase = prefab.GetComponent<UIScreenBase<UIScreenType>>();
				if (screenBase != null)
				{
					//scene에서 사용할 UIScreenType을 현재 prefab 리스트에 넣어준다.
					//키값 prefabType은 UIScreenType
					uiPrefabDic[prefabType] = prefab;
				}
			}
		}

		private void SetPrefab(UnityEngine.Object obj, string resourceID)
		{
			// resourceID must be a UIScreenType name, otherwise Enum.Parse throws.
			UIScreenType prefabType = (UIScreenType)(Enum.Parse(typeof(UIScreenType), resourceID));
			if (!uiPrefabDic.ContainsKey(prefabType))
			{
				GameObject prefab = obj as GameObject;

				UIScreenBase<UIScreenType> screenBase = prefab.GetComponent<UIScreenBase<UIScreenType>>();
				if (screenBase != null)
				{
					//scene에서 사용할 UIScreenType을 현재 prefab 리스트에 넣어준다.
					//키값 prefabType은 UIScreenType
					uiPrefabDic[prefabType] = prefab;
				}
			}
		}

		#endregion // PRIVATE
	}
}
