/*
 * Runs one gameplay session. It loads a chapter's level through LevelLoader, spawns the player
 * system, bird, fish and camera system from prefabs supplied beforehand, and wires them to the
 * tunnel, stage, audio, effects and UI singletons. It also supports a full restart, a partial
 * restart, chapter switching and teardown. The expected order is the prefab setters, then
 * InitOnce, then Initialize, whose loader callback runs intializeGameElements, sometimes after the
 * tutorial. The initial, full-reset and partial-reset paths end by pausing and setting
 * isIntialized; the owner's per-frame Update call then starts a coroutine that loads level audio
 * and unpauses. CleanUp despawns everything and nulls the controller references.
 */
using UnityEngine;
using System.Collections;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// Plain class with a protected constructor, so only subclasses are created. In this base class
    /// StatusUI returns null and the UI and speed hooks are empty. initializeCameraSystem,
    /// PartialResetGameplay, EvolveFB and DevolveFB call members on StatusUI, so any subclass that
    /// reaches those paths must override it to return a HUD.
    /// </summary>
    public class GameplayController
    {
        /// <summary>
        /// Set by InitOnce so that the misc data lookup and the three timers are created only once
        /// per instance.
        /// </summary>
        protected bool _isInitOnceDone;
        private bool _isTutorial;
        /// <summary>
        /// Set only through SetTutorialStatus; it is what GetTutorialStatus reports.
        /// </summary>
        private bool _tutorialActive;

        // settings
        protected float _playerMoveSpeed = 20f;

        /// <summary>
        /// Live instances spawned from the prefabs below. resetPlayerSystem parents _bird and _fish
        /// under _playerSystem, so moving the player system carries both characters.
        /// </summary>
        protected GameObject _playerSystem;
        protected GameObject _bird;
        protected GameObject _fish;

        /// <summary>
        /// Assigned through the Set*Prefab methods and read by initializeCharacters and
        /// initializeCameraSystem, so they must be set before Initialize. CleanUp nulls them.
        /// </summary>
        protected GameObject _playerSystemPrefab;
        protected GameObject _fishPrefab;
        protected GameObject _birdPrefab;

        protected GameObject _cameraSystemPrefab;

        protected BirdController _birdController;
        protected FishController _fishController;
        protected PlayerSystemController _playerSystemController;

        /// <summary>
        /// The camera system is spawned once per Initialize and reused by later resets. Its two
        /// cameras are re-read from CameraSystemController after every Init call.
        /// </summary>
        private GameObject _cameraSystem;
        private CameraSystemController _cameraReferences;
        private Camera _artCamera;
        private Camera _gameplayCamera;

        /// <summary>
        /// Built from the art and gameplay cameras in initializeCameraSystem and re-applied to the
        /// current cameras by AssignSettings on every camera init or reset.
        /// </summary>
        private CameraSettings _gameplayCameraSettings;
        private CameraSettings _artCameraSettings;

        protected ChapterData _chapterData;
        /// <summary>
        /// Null when no chapter was loaded before the latest SetChapter call, so no bank is
        /// unloaded in that case.
        /// </summary>
        protected string _prevChapterName;
        public ChapterData ChapterData
        {
            get { return _chapterData; }
        }

        protected float _lives;

        protected bool _inReset;
        
        // data
        protected UIScreenStatusDebug _uiScreenStatusDebug;
        public UIScreenStatusDebug StatusDebugUI
        {
            get { return _uiScreenStatusDebug; }
        }
        /// <summary>
        /// Base implementation has no HUD; see the class note on overriding it.
        /// </summary>
        public virtual UIScreenHud StatusUI
        {
            get { return null; }
        }

        /// <summary>
        /// Filled once in InitOnce from the "GeneralData" entry of the misc data storage and
        /// exposed through GetMiscData.
        /// </summary>
        private MiscData _miscDataRef;

        /// <summary>
        /// characterFadeValue holds the value last written to the global shader float
        /// _CharacterFade. characterFadeStart captures it when a fade begins, so each fade
        /// interpolates from wherever the previous one stopped.
        /// </summary>
        private GeneralTimer _characterFadeTimer;
        float characterFadeTarget;
        float characterFadeValue;
        float characterFadeStart;

        /// <summary>
        /// Delays re-enabling bird and fish input after a chapter switch; see resetGameElements.
        /// </summary>
        private GeneralTimer _characterControlTimer;

        /// <summary>
        /// Defers InitTrails briefly after ResetLocalEffects re-registers the trails.
        /// </summary>
        private GeneralTimer _trailResetTimer;

        protected GameplayController()
        {
        }

        /// <summary>
        /// Idempotent. Repeat calls do nothing, which keeps the timers created here alive across
        /// sessions. CleanUp only resets these timers and never recreates them.
        /// </summary>
        public virtual void InitOnce()
        {
            if (!_isInitOnceDone)
            {
                GameDataCenter.miscDataStorage.TryGetData("GeneralData", out _miscDataRef);

                _characterFadeTimer = new GeneralTimer();
                _characterControlTimer = new GeneralTimer();

                _trailResetTimer = new GeneralTimer();

                _isInitOnceDone = true;
            }
        }

        /// <summary>
        /// Together these drive Update. When isIntialized is true and hasMusicStarted is false,
        /// Update starts InitialUnpauseProcess exactly once and then sets hasMusicStarted.
        /// </summary>
        protected bool isIntialized = false;
        protected bool hasMusicStarted = false;

        /// <summary>
        /// Returns without any change if the chapter name is not in chapterDataStorage. Otherwise
        /// it loads the level asynchronously and hands control to the loader callback, so nothing
        /// is spawned when this method returns.
        /// </summary>
        public virtual void Initialize(string chapterName, bool tutorialMode = false)
        {
            ChapterData chapterData;
            if (!GameDataCenter.chapterDataStorage.TryGetData(chapterName, out chapterData))
                return;
            _chapterData = chapterData;

            // Cleared before loading, so Update cannot start the audio and unpause coroutine until
            // the loader callback marks the session ready again.
            isIntialized = false;
            hasMusicStarted = false;

            // LOAD AND DISPLAY LEVEL
            SingletonMonoBase<LevelLoader>.Instance.Initialize();
            // The chapter named "Water" runs the mobile tutorial before gameplay elements are
            // built, but only while the tutorial is not yet completed.
            if (_chapterData.name == "Water" && StatusManager.TutorialCompleted() == false)
            {

                SingletonMonoBase<LevelLoader>.Instance.LoadLevel(_chapterData, initializeTutorialAndStart);
            }
            else
            {
                SingletonMonoBase<LevelLoader>.Instance.LoadLevel(_chapterData, intializeGameElements);
            }
        }

        /// <summary>
        /// Loader callback for the tutorial route. The tutorial manager calls intializeGameElements
        /// when its sequence finishes.
        /// </summary>
        public void initializeTutorialAndStart()
        {
            SingletonMonoBase<TutorialManagerMobile>.Instance.Play(intializeGameElements);
        }
       

        /// <summary>
        /// Order matters here. Characters are spawned first because the camera system parents
        /// itself under _playerSystem and registers the bird and fish trails. Chapter settings also
        /// apply the move speed and HUD before the tunnel and stage receive this controller.
        /// </summary>
        protected virtual void intializeGameElements()
        {
            hasMusicStarted = false;
            

            StatusManager.InitializeScoreManager(_chapterData);
            StatusManager.ResetSessionData();

            initializeCharacters();

            initializeUI();
            initializeChapterSettings();
            
            initializeCameraSystem();

            SingletonMonoBase<TunnelGeneratorGame>.Instance.InitializeTunnel(this);

            // StageController receives this controller and the chapter data, and it is
            // re-initialized the same way on every reset path.
            SingletonMonoBase<StageController>.Instance.Initialize(this, GetChapterData());
            SingletonMonoBase<MainController>.Instance.canPause = true;

            ResetCharacterFade();

            // Marks the session ready and then pauses fully. On the next Update the unpause
            // coroutine loads level audio and resumes play.
            isIntialized = true;

            InitialPause();
            
        }

        /// <summary>
        /// The chapter name is used both as the audio bank name and as the music key, so the bank
        /// must be loaded before the music and creature sounds start.
        /// </summary>
        public void LoadLevelAudio()
        {
            AudioManager.LoadLevelBank(GetChapterData().name);
            AudioManager.StopAmbience();
            AudioManager.InitPlay();
            AudioManager.PlayLevelMusic(GetChapterData().name, LevelMusicState.Main);
            AudioManager.StartFishBirdSound();
        }

        /// <summary>
        /// Guards the case where no chapter was ever loaded, such as CleanUp after a failed
        /// Initialize.
        /// </summary>
        public void UnloadLevelAudio()
        {
            if (_chapterData != null)
            {
                AudioManager.UnloadLevelBank(_chapterData.name);
            }
        }

        public void RestartLevelAudioMusic()
        {
            RestartLevelAudioMusic(true);
        }

        /// <summary>
        /// With resetMusic false, InitPlay is skipped and only ambience is stopped before the main
        /// level music and creature sounds start again.
        /// </summary>
        public void RestartLevelAudioMusic(bool resetMusic)
        {
            AudioManager.PlayStarModeFail();
            AudioManager.StopAmbience();
            if (resetMusic)
            {
                AudioManager.InitPlay();
            }
            
            AudioManager.PlayLevelMusic(GetChapterData().name, LevelMusicState.Main);
            AudioManager.StartFishBirdSound();
        }

        /// <summary>
        /// Callback from LevelLoader.LoadLevelPartial after SetChapter. It reuses the spawned
        /// characters and camera and only repositions and reinitializes them. Unlike the other
        /// setup paths it does not pause or touch isIntialized or hasMusicStarted; it loads the
        /// level audio itself after unloading the previous chapter's bank.
        /// </summary>
        protected virtual void resetGameElements()
        {
            resetPlayerSystem();
            resetCameraSystem();

            SingletonMonoBase<TunnelGeneratorGame>.Instance.InitializeTunnel(this);

            GameInput.ResetValue(InputValueType.LeftTargetDirection);
            GameInput.ResetValue(InputValueType.RightTargetDirection);

            initializeScreenStatusUI();
            initializeChapterSettings();

            SingletonMonoBase<StageController>.Instance.Initialize(this, GetChapterData());

            if (_prevChapterName != null)
            {
                AudioManager.UnloadLevelBank(_prevChapterName);
            }
            LoadLevelAudio();

            SingletonMonoBase<MainController>.Instance.canPause = true;

            SingletonMonoBase<StageController>.Instance.StageEffectsManager.PlayEvolveEffect(4f);

            // Interpolates _CharacterFade from its current value to 0 over 5 seconds while a
            // 4-second evolve effect plays.
            FadeCharacter(0, 5f);

            // Input is disabled while positions reset, and the control timer re-enables both
            // characters 2.5 seconds later through OnControlTimerFinish.
            _fishController.TurnOffInput();
            _birdController.TurnOffInput();

            _fishController.ResetPosition();
            _birdController.ResetPosition();

            _characterControlTimer.Start(2.5f, OnControlTimerFinish);
        }

        void OnControlTimerFinish(GeneralTimer timer)
        {
            _fishController.TurnOnInput();
            _birdController.TurnOnInput();
        }

        /// <summary>
        /// Full restart of the current chapter without despawning. Effects, trails, evolutions,
        /// camera state and session data are cleared first. The characters are then re-activated
        /// and re-initialized, the stage and tunnel are reset, and everything is rebuilt in the
        /// same order used by first-time setup. The method ends with the same pause and ready flag
        /// as intializeGameElements.
        /// </summary>
        public virtual void ResetGameplay()
        {
            hasMusicStarted = false;

            GameInput.ResetValue(InputValueType.LeftTargetDirection);
            GameInput.ResetValue(InputValueType.RightTargetDirection);

            // LocalEffectsManager is cleared here. The trail collection is rebuilt later by
            // resetCameraSystem, which calls ResetLocalEffects.
            SingletonMonoBase<LocalEffectsManager>.Instance.Cleanup();
            
            _playerSystemController.Cleanup();
            _fishController.ClearTrail();
            _birdController.ClearTrail();

            _fishController.ResetEvolution();
            _birdController.ResetEvolution();
            _cameraReferences.Cleanup();
            StatusManager.ResetSessionData();

            _playerSystemController.gameObject.SetActive(true);
            _playerSystemController.SetAccFactor(8);

            ActivateBird();
            ActivateFish();
            _birdController.Init();
            _fishController.Init();

            // The camera is detached from the player system before the stage and tunnel reset.
            // resetCameraSystem below re-parents it at local z -12.
            _cameraSystem.transform.parent = null;
            _cameraSystem.gameObject.transform.rotation = Quaternion.identity;

            SingletonMonoBase<StageController>.Instance.Reset();
            SingletonMonoBase<TunnelGeneratorGame>.Instance.Reset();

            resetPlayerSystem();
            resetCameraSystem();

            // The score manager is torn down and rebuilt for the same chapter, and the final-mode
            // bonus set by EvolveFB is cleared.
            StatusManager.CleanupScoreManager();
            StatusManager.InitializeScoreManager(_chapterData);
            StatusManager.ResetFinalModeBonus();
            SingletonMonoBase<TunnelGeneratorGame>.Instance.InitializeTunnel(this);
            initializeUI();
            ResetStatusUI();

            SingletonMonoBase<StageController>.Instance.Initialize(this, GetChapterData());

            isIntialized = true;

            InitialPause();
        }





        public void PartialResetGameplay()
        {
            PartialResetGameplay(true);
        }

        /// <summary>
        /// Lighter restart. Characters, camera, tunnel and local effects stay in place, and only
        /// session and score data, the stage, input, the HUD and bird and fish Init are redone
        /// before the initial pause.
        /// </summary>
        public virtual void PartialResetGameplay(bool resetMusic)
        {
            hasMusicStarted = false;
            StatusManager.ResetSessionData();
            StatusManager.InitializeScoreManager(_chapterData);

            // Sets Unity's global time scale directly. This is separate from the
            // TimeScaleComplimentary scales that ChangeGameTimeScale sets.
            Time.timeScale = 1f;
            
            SingletonMonoBase<StageController>.Instance.Initialize(this, _chapterData);
            
            GameInput.ResetValue(InputValueType.LeftTargetDirection);
            GameInput.ResetValue(InputValueType.RightTargetDirection);

            initializeScreenStatusUI();
            // Same evolution animation anchor used in initializeCameraSystem: the gameplay camera,
            // zero offset and 0.6 uniform scale.
            StatusUI.InitializeEvolutionAnimation(_gameplayCamera.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0.6f, 0.6f, 0.6f));

            SingletonMonoBase<MainController>.Instance.canPause = true;

            _birdController.Init();
            _fishController.Init();

            isIntialized = true;

            InitialPause();
        }

        /// <summary>
        /// Both pause levels are applied. The matching UnPauseGame call comes from
        /// InitialUnpauseProcess once Update starts it.
        /// </summary>
        private void InitialPause()
        {
            MainController.Instance.PauseGame();
            MainController.Instance.FullPauseGame();
        }


        /// <summary>
        /// Runs on MainController because this class is not a MonoBehaviour and cannot host
        /// coroutines. It plays the load music, waits one frame, calls AkSoundEngine.RenderAudio to
        /// process queued Wwise commands, and waits three more frames. Only then does it load the
        /// level audio and unpause, about four frames after the first Update of a ready session.
        /// </summary>
        IEnumerator InitialUnpauseProcess()
        {
            AudioManager.PlayLoadMusic();
            yield return null;
            AkSoundEngine.RenderAudio();
            yield return null;
            yield return null;
            yield return null;

            LoadLevelAudio();

            MainController.Instance.UnPauseGame();
        }

        /// <summary>
        /// Each object comes from RecycleManager's pool and gets its one-time controller setup.
        /// resetPlayerSystem then places and links the objects.
        /// </summary>
        private void initializeCharacters()
        {
            _playerSystem = RecycleManager.Spawn(_playerSystemPrefab);
            _playerSystemController = _playerSystem.GetComponent<PlayerSystemController>();
            _playerSystemController.InitOnce();

            _bird = RecycleManager.Spawn(_birdPrefab);
            _birdController = _bird.GetComponent<BirdController>();
            _birdController.InitOnce();

            _fish = RecycleManager.Spawn(_fishPrefab);
            _fishController = _fish.GetComponent<FishController>();
            _fishController.InitOnce();

            resetPlayerSystem();
        }

        /// <summary>
        /// Shared by first-time setup and both reset paths. The player system, bird and fish are
        /// all placed at the world origin with identity rotation before the two characters are
        /// parented. Because parenting keeps the world pose, both end at local position zero under
        /// the player system.
        /// </summary>
        private void resetPlayerSystem()
        {
            if (!_playerSystem.activeSelf)
                _playerSystem.SetActive(true);

            _playerSystem.transform.position = Vector3.zero;
            _playerSystem.transform.rotation = Quaternion.identity;
            _playerSystemController.Init();

            _bird.transform.position = Vector3.zero;
            _bird.transform.rotation = Quaternion.identity;

            _fish.transform.position = Vector3.zero;
            _fish.transform.rotation = Quaternion.identity;

            _bird.transform.parent = _playerSystem.transform;
            _fish.transform.parent = _playerSystem.transform;

            // The target speed comes from the chapter's playerStorySpeed, so a chapter switch
            // picks up the new chapter's value.
            _playerSystemController.SetTargetSpeed(_chapterData.playerStorySpeed);

            _playerSystemController.SetFishAndBird(_fishController, _birdController);
            _playerSystemController.InitNormalMovement();
            
            // These checks are no-ops when the object is already active, so trails are only
            // re-enabled for a character that was hidden.
            ActivateBird();
            ActivateFish();
        }

        /// <summary>
        /// Leaving tutorial mode is the only chapter setting applied here. Through
        /// SetTutorialStatus(false) it restores time scale 1, the subclass move speed and the
        /// status HUD.
        /// </summary>
        private void initializeChapterSettings()
        {
            SetTutorialStatus(false);
        }

        /// <summary>
        /// true hides the status HUD and leaves time scale and speed unchanged. false resets all
        /// time scales to 1, re-applies the move speed and re-creates the HUD.
        /// </summary>
        public void SetTutorialStatus(bool status)
        {
            _tutorialActive = status;
            if (!status)
            {
                ChangeGameTimeScale(1f);

                SetPlayerSystemMoveSpeed();

                initializeScreenStatusUI();
            }
            else
            {
                HideStatusUI();
            }
        }

        public bool GetTutorialStatus()
        {
            return _tutorialActive;
        }

        /// <summary>
        /// Shows the debug screen lazily and keeps the first instance, so repeated calls do not
        /// open it again.
        /// </summary>
        private void initializeDebugUI()
        {
            if (_uiScreenStatusDebug == null)
                _uiScreenStatusDebug = SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.StatusDebugScreen) as UIScreenStatusDebug;
        }

        public virtual void initializeScreenStatusUI() { }

        private void initializeUI()
        {
            initializeScreenStatusUI();
        }

        /// <summary>
        /// Spawns the camera system and builds CameraSettings from the cameras it exposes. After
        /// Init, a camera reference is refreshed only when the controller returns a non-null
        /// camera; otherwise the earlier one is kept. Settings are then applied to whichever
        /// cameras are current. The rig is parented 12 units along negative z from the player
        /// system, so it follows the characters.
        /// </summary>
        private void initializeCameraSystem()
        {
            _cameraSystem = RecycleManager.Spawn(_cameraSystemPrefab);
            _cameraReferences = _cameraSystem.GetComponent<CameraSystemController>();

            _artCamera = _cameraReferences.ArtCamera;
            _gameplayCamera = _cameraReferences.GameplayCamera;
            _artCameraSettings = new CameraSettings(_artCamera);
            _gameplayCameraSettings = new CameraSettings(_gameplayCamera);

            _cameraSystem.transform.position = Vector3.zero;
            _cameraSystem.transform.rotation = Quaternion.identity;
            _cameraReferences.Init();

            if (_cameraReferences.ArtCamera != null)
            {
                _artCamera = _cameraReferences.ArtCamera;
                _artCameraSettings.AssignSettings(_artCamera);
            }


            if (_cameraReferences.GameplayCamera != null)
            {
                _gameplayCamera = _cameraReferences.GameplayCamera;
                _gameplayCameraSettings.AssignSettings(_gameplayCamera);
            }

            _artCameraSettings.AssignSettings(_artCamera);
            _gameplayCameraSettings.AssignSettings(_gameplayCamera);

            _cameraSystem.transform.parent = _playerSystem.transform;
            _cameraSystem.transform.localPosition = new Vector3(0f, 0f, -12f);
            _cameraSystem.transform.rotation = Quaternion.identity;

            StatusUI.InitializeEvolutionAnimation(_gameplayCamera.gameObject, new Vector3(0f, 0f, 0f), new Vector3(0.6f, 0.6f, 0.6f));

            InitializeLocalEffects();
        }

        
        /// <summary>
        /// Activates every evolution so all trail objects exist. It creates "TrailCollection" on
        /// the trail camera, registers each bird and fish trail at zero offset, and then sets the
        /// starting look: trail Level0, and model cleared to None before Level1. The collection
        /// root moves at the chapter's trailStorySpeed.
        /// </summary>
        private void InitializeLocalEffects()
        {
            _birdController.ActivateAllEvolutions();
            _fishController.ActivateAllEvolutions();

            SingletonMonoBase<LocalEffectsManager>.Instance.CreateLocalEffectCollection("TrailCollection", _cameraReferences.TrailCamera);
            SingletonMonoBase<LocalEffectsManager>.Instance.Initialize();

            for (int i = 0; i < _birdController.localTrail.GetLength(0); i++)
            {
                SingletonMonoBase<LocalEffectsManager>.Instance.AddEffectToCollection("TrailCollection", _birdController.localTrail[i], new Vector3(0f, 0f, 0f));
            }

            for (int i = 0; i < _fishController.localTrail.GetLength(0); i++)
            {
                SingletonMonoBase<LocalEffectsManager>.Instance.AddEffectToCollection("TrailCollection", _fishController.localTrail[i], new Vector3(0f, 0f, 0f));
            }


            _birdController.InitTrails();
            _fishController.InitTrails();

            _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level0, null);
            _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level0, null);

            _birdController.ChangeModelEvolution(PlayerController.ModelLevels.None, null);
            _fishController.ChangeModelEvolution(PlayerController.ModelLevels.None, null);

            _birdController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, null);
            _fishController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, null);

            // Only the bird carries end-of-evolution callbacks; the fish's evolution calls always
            // pass null. Passing null here registers no callback for this initial change.
            _birdController.DoEndEvolutionCallBack(null);

            SingletonMonoBase<LocalEffectsManager>.Instance.SetCollectionRootSpeed("TrailCollection", _chapterData.trailStorySpeed);
        }
        

        /// <summary>
        /// Rebuild of InitializeLocalEffects used on resets. Each trail's local position is zeroed
        /// before it is re-registered, and InitTrails is deferred 0.1 seconds through
        /// _trailResetTimer instead of being called at once.
        /// </summary>
        private void ResetLocalEffects()
        {
            _birdController.ActivateAllEvolutions();
            _fishController.ActivateAllEvolutions();

            SingletonMonoBase<LocalEffectsManager>.Instance.CreateLocalEffectCollection("TrailCollection", _cameraReferences.TrailCamera);
            SingletonMonoBase<LocalEffectsManager>.Instance.Initialize();
            for (int i = 0; i < _birdController.localTrail.GetLength(0); i++)
            {
                _birdController.localTrail[i].transform.localPosition = Vector3.zero;
                SingletonMonoBase<LocalEffectsManager>.Instance.AddEffectToCollection("TrailCollection", _birdController.localTrail[i], new Vector3(0f, 0f, 0f));
            }

            for (int i = 0; i < _fishController.localTrail.GetLength(0); i++)
            {
                _fishController.localTrail[i].transform.localPosition = Vector3.zero;
                SingletonMonoBase<LocalEffectsManager>.Instance.AddEffectToCollection("TrailCollection", _fishController.localTrail[i], new Vector3(0f, 0f, 0f));
            }

             _trailResetTimer.Start(0.1f, OnTrailReset);
            
            _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level0, null);
            _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level0, null);

            _birdController.ChangeModelEvolution(PlayerController.ModelLevels.None, null);
            _fishController.ChangeModelEvolution(PlayerController.ModelLevels.None, null);


            

            _birdController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, null);
            _fishController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, null);

            _birdController.DoEndEvolutionCallBack(null);

            SingletonMonoBase<LocalEffectsManager>.Instance.SetCollectionRootSpeed("TrailCollection", _chapterData.trailStorySpeed);
        }

        void OnTrailReset(GeneralTimer obj)
        {
            _birdController.InitTrails();
            _fishController.InitTrails();
        }

        public void PlayDevolutionEffectParticles()
        {
        }

        public void PlayDevolutionEffectRing()
        {
        }

        /// <summary>
        /// Resets the already spawned camera rig the same way initializeCameraSystem sets it up,
        /// reusing the existing CameraSettings. It ends by rebuilding the trail collection instead
        /// of setting up the evolution animation.
        /// </summary>
        private void resetCameraSystem()
        {
            _cameraSystem.transform.position = Vector3.zero;
            _cameraSystem.transform.rotation = Quaternion.identity;
            _cameraReferences.Init();

            if (_cameraReferences.ArtCamera != null)
            {
                _artCamera = _cameraReferences.ArtCamera;
                _artCameraSettings.AssignSettings(_artCamera);
            }

            if (_cameraReferences.GameplayCamera != null)
            {
                _gameplayCamera = _cameraReferences.GameplayCamera;
                _gameplayCameraSettings.AssignSettings(_gameplayCamera);
            }

            _artCameraSettings.AssignSettings(_artCamera);
            _gameplayCameraSettings.AssignSettings(_gameplayCamera);

            _cameraSystem.transform.parent = _playerSystem.transform;
            _cameraSystem.transform.localPosition = new Vector3(0f, 0f, -12f);
            _cameraSystem.transform.rotation = Quaternion.identity;

            ResetLocalEffects();
        }

        /// <summary>
        /// The previous chapter name is captured before the new chapter data is assigned to
        /// _chapterData. resetGameElements later unloads that bank before the new
        /// chapter's audio is loaded.
        /// </summary>
        public virtual void SetChapter(string chapterName)
        {
            // If the lookup below fails, _prevChapterName has already been updated while
            // _chapterData still holds the old chapter.
            _prevChapterName = null;
            if(_chapterData != null)
            {
                _prevChapterName = _chapterData.name;
            }

            ChapterData chapterData;
            if (!GameDataCenter.chapterDataStorage.TryGetData(chapterName, out chapterData))
                return;
            _chapterData = chapterData;

            // The old tunnel is cleared before the partial load. resetGameElements builds the new
            // one once the loader calls back.
            SingletonMonoBase<TunnelGeneratorGame>.Instance.Cleanup();

            initializeChapterSettings();


            SingletonMonoBase<LevelLoader>.Instance.Initialize();
            SingletonMonoBase<LevelLoader>.Instance.LoadLevelPartial(_chapterData, resetGameElements);
        }

        /// <summary>
        /// Blur targets come from the tunnel generator, so star mode and normal mode use the values
        /// it defines for the current tunnel.
        /// </summary>
        public void ActivateMotionBlur()
        {
            _cameraReferences.SetTargetBlur(SingletonMonoBase<TunnelGeneratorGame>.Instance.GetStarMotionBlur());
        }

        public void DeactivateMotionBlur()
        {
            _cameraReferences.SetTargetBlur(SingletonMonoBase<TunnelGeneratorGame>.Instance.GetNormalMotionBlur());
        }

        public void SetMotionBlur(float target)
        {
            _cameraReferences.SetTargetBlur(target);
        }

        /// <summary>
        /// Copies only the field of view from the given camera onto the gameplay camera.
        /// </summary>
        public void SetGamePlayCameraFOV(Camera camRef)
        {
            _gameplayCamera.fieldOfView = camRef.fieldOfView;
        }

        /// <summary>
        /// Each character gets the state as its base state and also switches to it immediately.
        /// </summary>
        public void ChangeBFBaseState(BirdController.BirdState bState, FishController.FishState fState)
        {
            _birdController.SetBaseState(bState);
            _fishController.SetBaseState(fState);

            _birdController.SwitchState(bState);
            _fishController.SwitchState(fState);
        }

        public void ChangeGameTimeScale(float factor)
        {
            TimeScaleComplimentary.Instance.SetAllTimeScales(factor);
        }

        /// <summary>
        /// Steps both characters up one model level. The enum is treated as contiguous integers
        /// from 0, so the highest allowed index is the member count minus 1. For example, with four
        /// members a bird at level 2 moves to 3 and then meets the final-level check below, while a
        /// bird at 3 returns at once.
        /// </summary>
        public void EvolveFB()
        {
            if ((int)_birdController.CurrentModelLevel >= Enum.GetValues(typeof(PlayerController.ModelLevels)).GetLength(0) - 1)
                return;

            PlayerController.ModelLevels modelLevel = (PlayerController.ModelLevels)(_birdController.CurrentModelLevel + 1);
            _birdController.ChangeModelEvolution(modelLevel, OnModelChange);
            _fishController.ChangeModelEvolution(modelLevel, null);

            // The unlock index is the model level minus 2. For example, reaching level value 2
            // asks StatusManager to unlock item 0 of this chapter, and the HUD pops up only when
            // that call returns true.
            if (StatusManager.UnlockItem(_chapterData.name, (int)modelLevel - 2))
            {
                StatusUI.UnlockablePopup();
            }

            // When the bird's reported level is the last enum member, the final mode turns on: HUD
            // glow, score bonus and circle effects on both characters.
            if ((int)_birdController.CurrentModelLevel == Enum.GetValues(typeof(PlayerController.ModelLevels)).GetLength(0)-1)
            {
                StatusUI.ActivateFishBirdGlow();

                StatusManager.SetFinalModeBonus();

                _birdController.PlayCircleEffect();
                _fishController.PlayCircleEffect();
            }
        }

        /// <summary>
        /// Drops straight to Level1 from any level and undoes every final-mode visual that EvolveFB
        /// turns on, with a power-down sound.
        /// </summary>
        public void DevolveFB()
        {
            _birdController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, OnModelChange);
            _fishController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, null);


            AudioManager.PlayPowerDownSound();

            StatusUI.DeactivateFishBirdGlow();

            _birdController.StopCircleEffect();
            _fishController.StopCircleEffect();
        }

        /// <summary>
        /// Maps phase.modelState 1 to 3 and phase.trailState 0 to 7 onto the matching levels; any
        /// other value leaves that part unchanged. finalEvolution takes priority: (true, true)
        /// registers OnFinalEvolution. doSoundCallback false with finalEvolution false registers no
        /// end callback.
        /// </summary>
        public void EvolveDevolveFB(PhaseDataBlock phase, bool doSoundCallback = true, bool finalEvolution = false)
        {
            bool hasModelChanged = true;
            bool hasTrailChanged = true;

            switch(phase.modelState)
            {
                case 1:
                    _birdController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, OnModelChange);
                    _fishController.ChangeModelEvolution(PlayerController.ModelLevels.Level1, null);
                    break;
                case 2:
                    _birdController.ChangeModelEvolution(PlayerController.ModelLevels.Level2, OnModelChange);
                    _fishController.ChangeModelEvolution(PlayerController.ModelLevels.Level2, null);
                    break;
                case 3:
                    _birdController.ChangeModelEvolution(PlayerController.ModelLevels.Level3, OnModelChange);
                    _fishController.ChangeModelEvolution(PlayerController.ModelLevels.Level3, null);
                    break;
                default:
                    hasModelChanged = false;
                    break;
            }

            switch (phase.trailState)
            {
                case 0:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level0, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level0, null);
                    break;
                case 1:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level1, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level1, null);
                    break;
                case 2:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level2, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level2, null);
                    break;
                case 3:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level3, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level3, null);
                    break;
                case 4:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level4, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level4, null);
                    break;
                case 5:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level5, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level5, null);
                    break;
                case 6:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level6, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level6, null);
                    break;
                case 7:
                    _birdController.ChangeTrailEvolution(PlayerController.TrailLevels.Level7, OnTrailChange);
                    _fishController.ChangeTrailEvolution(PlayerController.TrailLevels.Level7, null);
                    break;
                default:
                    hasTrailChanged = false;
                    break;
            }

            if (doSoundCallback && !finalEvolution)
            {
                _birdController.DoEndEvolutionCallBack(OnEndEvolution);
            }
            else if(finalEvolution)
            {
                _birdController.DoEndEvolutionCallBack(OnFinalEvolution);
            }
        }

        public void OnModelChange(int newModelLevel, int oldModelLevel)
        {
            if(newModelLevel > oldModelLevel)
            {
            }
            if (newModelLevel < oldModelLevel)
            {
            }
        }

        public void OnFinalEvolution(int newModelLevel, int oldModelLevel, int newTrailLevel, int oldTrailLevel)
        {

        }

        public void OnEndEvolution(int newModelLevel, int oldModelLevel, int newTrailLevel, int oldTrailLevel)
        {
            if (newModelLevel > oldModelLevel)
            {
                return;
            }
            if (newModelLevel < oldModelLevel)
            {
                return;
            }

            if(newTrailLevel > oldTrailLevel)
            {
                return;
            }
            if (newTrailLevel < oldTrailLevel)
            {
                return;
            }
        }

        public void OnTrailChange(int newTrailLevel, int oldTrailLevel)
        {
            if (newTrailLevel > oldTrailLevel)
            {
            }
            if (newTrailLevel < oldTrailLevel)
            {
            }
        }

        /// <summary>
        /// Sets the fade immediately with no timer. intializeGameElements uses it so a new session
        /// starts at 0.
        /// </summary>
        public void ResetCharacterFade()
        {
             characterFadeValue = 0;
            Shader.SetGlobalFloat("_CharacterFade", characterFadeValue);
        }

        /// <summary>
        /// Starts from the value currently applied. For example, at 0.2 with target 1, a timer rate
        /// of 0.5 gives 0.6. The finish callback then writes the exact target.
        /// </summary>
        public void FadeCharacter(float target, float time)
        {
            characterFadeTarget = target;
            characterFadeStart = characterFadeValue;
            _characterFadeTimer.Start(time, OnCharacterFadeFinish, OnCharacterFadeUpdate);
        }

        /// <summary>
        /// Called while the timer runs; timer.Rate is the interpolation factor between the captured
        /// start and the target.
        /// </summary>
        private void OnCharacterFadeUpdate(GeneralTimer timer)
        {
            characterFadeValue = Mathf.Lerp(characterFadeStart, characterFadeTarget, timer.Rate);
            Shader.SetGlobalFloat("_CharacterFade", characterFadeValue);
        }

        private void OnCharacterFadeFinish(GeneralTimer timer)
        {
            characterFadeValue = characterFadeTarget;
            Shader.SetGlobalFloat("_CharacterFade", characterFadeValue);
        }

        /// <summary>
        /// These four methods only act on a state change, keeping the GameObject's active flag and
        /// its trails in step.
        /// </summary>
        public void ActivateFish()
        {
            if (_fish.activeSelf)
                return;

            _fish.SetActive(true);
            _fishController.ActivateAllTrails();
        }

        public void DeactivateFish()
        {
            if (!_fish.activeSelf)
                return;

            _fish.SetActive(false);
            _fishController.DeactivateAllTrails();
        }

        public void ActivateBird()
        {
            if (_bird.activeSelf)
                return;

            _bird.SetActive(true);
            _birdController.ActivateAllTrails();
        }

        public void DeactivateBird()
        {
            if (!_bird.activeSelf)
                return;

            _bird.SetActive(false);
            _birdController.DeactivateAllTrails();
        }

        /// <summary>
        /// These accessors return the current references. After CleanUp the controller and
        /// camera-controller accessors return null, while the GameObject accessors still hold the
        /// despawned objects.
        /// </summary>
        public Camera GetArtCamera()
        {
            return _artCamera;
        }

        public Camera GetGameplayCamera()
        {
            return _gameplayCamera;
        }

        public GameObject GetBirdRef()
        {
            return _bird;
        }

        public BirdController GetBirdController()
        {
            return _birdController;
        }

        public GameObject GetPlayerSystem()
        {
            return _playerSystem;
        }

        public PlayerSystemController GetPlayerSystemController()
        {
            return _playerSystemController;
        }

        /// <summary>
        /// Each setter must be called before Initialize, because spawning reads these prefabs;
        /// CleanUp clears them again.
        /// </summary>
        public void SetBirdPrefab(GameObject prefab)
        {
            _birdPrefab = prefab;
        }

        public void SetFishPrefab(GameObject prefab)
        {
            _fishPrefab = prefab;
        }

        public void SetPlayerSystemPrefab(GameObject prefab)
        {
            _playerSystemPrefab = prefab;
        }

        public void SetCameraSystemPrefab(GameObject prefab)
        {
            _cameraSystemPrefab = prefab;
        }
        
        public GameObject GetFishRef()
        {
            return _fish;
        }

        public MiscData GetMiscData()
        {
            return _miscDataRef;
        }

        public FishController GetFishController()
        {
            return _fishController;
        }
        
        public GameObject GetCameraRef()
        {
            return _cameraSystem;
        }

        public CameraSystemController GetCameraControllerRef()
        {
            return _cameraReferences;
        }

        /// <summary>
        /// Returns 20 unless a subclass assigns _playerMoveSpeed.
        /// </summary>
        public float GetPlayerSystemMoveSpeed()
        {
            return _playerMoveSpeed;
        }

        /// <summary>
        /// Hook called by SetTutorialStatus(false); the base version does nothing.
        /// </summary>
        public virtual void SetPlayerSystemMoveSpeed()
        {
        }

        public virtual void SetPlayerSystemMoveSpeed(float updatedVal)
        {
        }

        /// <summary>
        /// Base class supplies no curve, so callers get null unless a subclass overrides this.
        /// </summary>
        public virtual BrokenLine2DFunction GetObstacleSpeedCurve()
        {
            return null;
        }

        /// <summary>
        /// Must be called every frame by the owner. The flag pair makes the unpause coroutine start
        /// once per ready session.
        /// </summary>
        public virtual void Update()
        {
            if(isIntialized && !hasMusicStarted)
            {
                MainController.Instance.StartCoroutine(InitialUnpauseProcess());
                hasMusicStarted = true;
            }
        }

        public ChapterData GetChapterData()
        {
            return _chapterData;
        }

        /// <summary>
        /// Reads _isTutorial, a separate flag from the _tutorialActive returned by
        /// GetTutorialStatus.
        /// </summary>
        public bool isTutorial()
        {
            return _isTutorial;
        }

        public virtual void HideStatusUI()
        {
        }

        public virtual void ResetStatusUI()
        {
        }

        /// <summary>
        /// Releases everything Initialize created. Audio and the singletons are cleared first, then
        /// the camera is detached and the controllers are cleaned. Bird and fish are unparented
        /// before despawn so each returns to the pool on its own rather than under _playerSystem.
        /// </summary>
        public virtual void CleanUp()
        {
            UnloadLevelAudio();
            SingletonMonoBase<LocalEffectsManager>.Instance.Cleanup();
            SingletonMonoBase<TunnelGeneratorGame>.Instance.Cleanup();
            SingletonMonoBase<StageController>.Instance.Cleanup();
            SingletonMonoBase<StageController>.Instance.CleanupObstacles();

            _cameraSystem.transform.parent = null;
            _cameraSystem.gameObject.transform.rotation = Quaternion.identity;


            _playerSystemController.Cleanup();
            _fishController.ClearTrail();
            _birdController.ClearTrail();
            _birdController.Cleanup();
            _fishController.Cleanup();            

            _bird.transform.parent = null;
            RecycleManager.Despawn(_bird);

            _fish.transform.parent = null;
            RecycleManager.Despawn(_fish);

            RecycleManager.Despawn(_playerSystem);              
            _cameraReferences.Cleanup();            

            RecycleManager.Despawn(_cameraSystem);

            SingletonMonoBase<TutorialManagerMobile>.Instance.Cleanup();

            CleanupGameplayUI();

            SingletonMonoBase<CharacterLoader>.Instance.Cleanup();
            SingletonMonoBase<GeneralLoader>.Instance.Cleanup();

            // The timers are reset before the controller references are nulled, because the
            // control and trail-reset callbacks call into the bird and fish controllers.
            _characterFadeTimer.Reset();
            _characterControlTimer.Reset();
            _trailResetTimer.Reset();

            _fishPrefab = null;
            _birdPrefab = null;
            _birdController = null;
            _fishController = null;
            _cameraSystemPrefab = null;
            _playerSystemPrefab = null;
            _playerSystemController = null;
            _cameraReferences = null;

            // The prefab references were just cleared, so Unity can free assets that are no longer
            // referenced.
            Resources.UnloadUnusedAssets();
        }

        public virtual void CleanupGameplayUI()
        {
            HideStatusUI();
        }

        /// <summary>
        /// Hides the gameplay HUD and unloads the level UI, passing whether this chapter is a Story
        /// chapter. It then loads the menu UI, which receives the callback.
        /// </summary>
        public void EndLevelUICleanup(Action callback)
        {
            CleanupGameplayUI();

            bool isStory = ( _chapterData.chapterType == ChapterType.Story ) ? true : false;
            SingletonBase<UIManagerGame>.Instance.UnloadLevel(isStory);
            SingletonBase<UIManagerGame>.Instance.LoadMenuUI(callback);
        }
    }
}
