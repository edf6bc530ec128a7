/*
 * Drives the level loading screen: Initialize frees memory and shows the loading UI, then
 * LoadLevel or LoadLevelPartial asks several subsystems to start async loads and counts how many
 * completion callbacks it must wait for. Each subsystem reports completion through
 * updateLoadStatus, and Update averages their progress and calls loadCheck every frame. When all
 * expected callbacks have arrived, the stored final callback runs, memory is collected again, and
 * Cleanup hides the loading screen. Update does nothing until Initialize has run, and Cleanup
 * clears that flag, so each load needs a fresh Initialize.
 */
using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary {
	public class LevelLoader : SingletonMonoBase<LevelLoader> {

		#region Members

		/// <summary>
		/// True between the first LoadLevel or LoadLevelPartial call and completion in loadCheck;
		/// gates the progress averaging in Update.
		/// </summary>
		private bool _isLoading;
		/// <summary>
		/// Set by Initialize and cleared by Cleanup; while false, Update skips the completion check
		/// entirely and IsLoading reports false.
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// Number of completion callbacks received so far; completion is reached when it equals
		/// maxLoadCount.
		/// </summary>
		private int loadCount;
		/// <summary>
		/// Number of loads registered through addRequestHolder, counting each call even when the
		/// returned holder is null.
		/// </summary>
		private int maxLoadCount;
		/// <summary>
		/// Kept across calls: a null callback argument leaves the previously stored one in place.
		/// </summary>
		private Action FinalCallback;

		private UIScreenLoading _loadingScreen;
		private List<FCRequestHolder> _requestHolders;
		private float _averageProgress;
		/// <summary>
		/// False while loads are being registered so loadCheck cannot finish early; set true once
		/// every holder has been added.
		/// </summary>
		private bool _active;

		#endregion

		#region Public Init

		/// <summary>
		/// The holder list is created only on the first InitOnce, so later calls keep the same
		/// list.
		/// </summary>
		public override void InitOnce() {
			if (!isInitOnceDone) {
				_requestHolders = new List<FCRequestHolder>();
			}
			base.InitOnce();
		}

		/// <summary>
		/// Prepares a load: pausing is disabled, counters reset, the menu unloaded and unused
		/// assets released before the loading screen is shown.
		/// </summary>
		public void Initialize() {
			SingletonMonoBase<MainController>.Instance.canPause = false;

			_isLoading = false;

			loadCount = 0;
			maxLoadCount = 0;

			_initialized = true;
			_averageProgress = 0f;
			_active = false;

			SingletonBase<UIManagerGame>.Instance.UnloadMenu();

			System.GC.Collect();
			System.GC.Collect();
			UnityEngine.Resources.UnloadUnusedAssets();

			AudioManager.PlayLoadMusic();
			// The loading screen is initialised through the ShowUI callback with Init(true).
			_loadingScreen = (UIScreenLoading)SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.LoadingScreen, (obj) => {
				var loadingScreen = obj as UIScreenLoading;
				loadingScreen.Init(true);
			}, null);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Registers the full set of level loaders; with tutorialLoad true two extra loads are
		/// added, so maxLoadCount rises by 8 instead of 6.
		/// </summary>
		public void LoadLevel(ChapterData data, Action finalCallback, bool tutorialLoad = false) {
			if (finalCallback != null) {
				FinalCallback = finalCallback;
			}

			if (!_isLoading) {
				_isLoading = true;
			}

			// Cleared first so a loader that reports completion during registration cannot make
			// loadCount match a partial maxLoadCount and trigger completion before all loaders are
			// added.
			_active = false;

			// add generalLoader for asyncLoading
			addRequestHolder(SingletonMonoBase<GeneralLoader>.Instance.DoAsyncLoad(data, updateLoadStatus));

			// add obstacleGenerator-register for asyncLoading
			addRequestHolder(SingletonMonoBase<StageController>.Instance.ObstacleGenerator.DoAsyncLoad(data, updateLoadStatus));

			// add obstacleGenerator-prefabLoad for asyncLoading
			addRequestHolder(SingletonMonoBase<StageController>.Instance.ObstacleGenerator.DoAsyncLoadPrefabs(data, updateLoadStatus));

			// add character loader
			addRequestHolder(SingletonMonoBase<CharacterLoader>.Instance.DoAsyncLoad(data, updateLoadStatus));

			// add ui loader
			addRequestHolder(SingletonBase<UIManagerGame>.Instance.DoLevelAsyncLoad(updateLoadStatus));

			// add tutorial loader
			if (tutorialLoad) {
				addRequestHolder(SingletonBase<UIManagerGame>.Instance.DoTutorialAsyncLoad(updateLoadStatus));
				addRequestHolder(SingletonMonoBase<TunnelGeneratorGame>.Instance.DoAsyncLoadTutorial(updateLoadStatus));
			}

			// add tunnel loader
			addRequestHolder(SingletonMonoBase<TunnelGeneratorGame>.Instance.DoAsyncLoad(data, updateLoadStatus));

			_active = true;
		}

		/// <summary>
		/// Reloads only the tunnel and obstacle content, registering three loads; it shares the
		/// counters with LoadLevel, so completion waits for every load registered since Initialize.
		/// </summary>
		public void LoadLevelPartial(ChapterData data, Action finalCallback) {
			if (finalCallback != null) {
				FinalCallback = finalCallback;
			}

			if (!_isLoading) {
				_isLoading = true;
			}

			_active = false;

			// add tunnel loader
			addRequestHolder(SingletonMonoBase<TunnelGeneratorGame>.Instance.DoAsyncLoad(data, updateLoadStatus));

			// add obstacleGenerator-register for asyncLoading
			addRequestHolder(SingletonMonoBase<StageController>.Instance.ObstacleGenerator.DoAsyncLoad(data, updateLoadStatus));

			// add obstacleGenerator-prefabLoad for asyncLoading
			addRequestHolder(SingletonMonoBase<StageController>.Instance.ObstacleGenerator.DoAsyncLoadPrefabs(data, updateLoadStatus));

			_active = true;

		}

		#endregion

		#region Private Methods

		/// <summary>
		/// maxLoadCount increases even for a null holder, so each call here still expects one
		/// updateLoadStatus callback before completion.
		/// </summary>
		private void addRequestHolder(FCRequestHolder holder) {
			if (holder != null) {
				_requestHolders.Add(holder);
			}
			maxLoadCount++;
		}

		private void updateLoadStatus() {
			loadCount++;
		}

		/// <summary>
		/// Example: after LoadLevel without tutorial, maxLoadCount is 6, so the final callback runs
		/// on the frame where the sixth callback has arrived and _active is true.
		/// </summary>
		private void loadCheck() {
			if (_active && loadCount == maxLoadCount) {

				//-----------
				// Finish up

				if (FinalCallback != null) {
					FinalCallback();
				}

				_isLoading = false;
				_active = false;

				System.GC.Collect();
				System.GC.Collect();
				UnityEngine.Resources.UnloadUnusedAssets();

				Cleanup();
			}
		}

		#endregion

		/// <summary>
		/// Runs progress averaging and the completion check each frame once Initialize has been
		/// called.
		/// </summary>
		protected virtual void Update() {
			//Init Check
			if (!_initialized) {
				return;
			}

			//----------
			//loading check
			if (_isLoading) {
				// Averages PrintProgress over the non-null holders; with an empty list the
				// previous average is kept.
				if (_requestHolders.Count > 0) {
					_averageProgress = 0;
					for (int i = 0; i < _requestHolders.Count; i ++ ){
						_averageProgress += _requestHolders[i].PrintProgress();
					}
					_averageProgress /= _requestHolders.Count;
				}
			}

			//----------
			loadCheck();
		}

		/// <summary>
		/// Releases the holder list, marks the loader uninitialised so Update stops, and hides the
		/// loading screen.
		/// </summary>
		public override void Cleanup() {
			_requestHolders.Clear();
			_requestHolders.TrimExcess();
			_initialized = false;

			SingletonBase<UIManagerGame>.Instance.HideUI(_loadingScreen, null);
		}

		public bool IsLoading() {
			if (!_initialized)
				return false;
			return _isLoading;
		}
	}
}
