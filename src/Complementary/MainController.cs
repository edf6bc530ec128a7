/*
 * Singleton MonoBehaviour that starts the game, owns the top-level state machine, sizes the camera
 * viewport and counts nested pauses. InitOnce starts AndroidInitProcess, which waits for the
 * expansion and main OBB paths, runs the first setup step and loads the UI. The UI callback then
 * builds the machine in the Boot state and sets isInit, after which Update ticks the machine and
 * the notification handlers. StepInit_1 to StepInit_3 run the later setup steps (game data, audio,
 * stage and service managers) when called. The app is saved on quit and when sent to the
 * background.
 */
using UnityEngine;
using System.Collections;
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;
using TelmeLor.Framework.Networking;

namespace TelmeLor.Complementary
{
	public class MainController : SingletonMonoBase<MainController> 
	{
		public enum MainControllerStates
		{
			Credit,
			Boot,
			LoadSave,
			TagLine,
			Intro,
			MainScreen,
			ModeSelect,
			ChapterSelect,
			DifficultySelect,
			ChallengeMode,
			TutorialMode,
			Outro,
		}

		/// <summary>
		/// Null until initFSM runs; Update checks isInit so it is not touched before then.
		/// </summary>
		public FSM<MainController, MainControllerStates> _mainControllerFSM;
		/// <summary>
		/// Depth of nested PauseGame calls: only the call from 0 pauses, and only the UnPauseGame
		/// that brings it back to 0 resumes.
		/// </summary>
		private int _pauseCount;
		/// <summary>
		/// Separate depth for FullPauseGame, which sets Time.timeScale directly; UnPauseGame also
		/// lowers it.
		/// </summary>
		private int _fullPauseCount;
        /// <summary>
        /// One wait object is reused for every poll of the download paths.
        /// </summary>
        WaitForSeconds androidDelay = new WaitForSeconds(0.1f);

		[HideInInspector]
		public string ChapterName;

		public bool isTagLineBegin;
        public bool isEndCredit;

        /// <summary>
        /// 16/9 and 4/3 bound the allowed aspect ratio; ratioEps lets screens within 0.001 of a
        /// bound skip boxing.
        /// </summary>
        private const float maxRatio = 1.7777778f;
        private const float minRatio = 1.3333334f;
        private const float ratioEps = 0.001f;

		/// <summary>
		/// PauseGameplay does nothing while this is false.
		/// </summary>
		public bool canPause;

		/// <summary>
		/// Normalized viewport set by SetCameraRect; full screen (0, 0, 1, 1) unless the ratio is
		/// out of bounds.
		/// </summary>
		public Rect cameraRect;

		#region State Declaration
			Boot _bootState;
			LoadSave _loadSaveState;
			TagLine _tagLineState;
			Intro _introState;
			MainScreen _mainScreenState;
			ModeSelect _modeSelectState;
			ChapterSelect _chapterSelectState;
			DifficultySelect _difficultySelectState;
			ChallengeMode _challengeModeState;
			Outro _outroState;
            Credit _creditState;
		#endregion

        /// <summary>
        /// Optional; StepInitInternal_2 skips it when null.
        /// </summary>
        public AkGlobalSoundEngineInitializer wwise;
        public bool isAudioInit;

		public ChallengeModeController _challengeModeController;

        SystemNotificationHandler systenNotificationHandler;

        /// <summary>
        /// Set only after the machine is built; until then Update returns at once.
        /// </summary>
        public bool isInit;
        /// <summary>
        /// Pixel size of the area left after boxing, and its clamped ratio.
        /// </summary>
        public float gameScreenWidth;
        public float gameScreenHeight;
        public float screenRatio;

		public override void InitOnce()
		{
			// The setup coroutine is started only while isInitOnceDone is false.
			if (!isInitOnceDone)
			{
				Application.targetFrameRate = 60;
                Screen.fullScreen = true;
                DebugConsole.isDebugLogEnabled = false;
                StartCoroutine(AndroidInitProcess());
			}
            base.InitOnce();
		}

        private void OnUIInitLoadEnd()
        {
            initFSM();
            isInit = true;
        }

        /// <summary>
        /// Polls every 0.1 s until the expansion path is known; if the main OBB path is missing it
        /// asks for the OBB, then polls until the path appears. The UI load runs only after
        /// StepInitInternal_0 has set up the managers it uses.
        /// </summary>
        IEnumerator AndroidInitProcess()
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            
            while (expPath == null)
            {
                yield return androidDelay;
                expPath = GooglePlayDownloader.GetExpansionFilePath();
            }

            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            
            if (mainPath == null)
            {
                GooglePlayDownloader.FetchOBB();

                while (mainPath == null)
                {
                    yield return androidDelay;
                    mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                }
            }

            StepInitInternal_0();
            UIManagerGame.Instance.LoadInit(OnUIInitLoadEnd);
        }

        /// <summary>
        /// Runs the same setup as StepInitInternal_0, one stage per frame, then waits each frame
        /// until NpdrmChecker.isValid before building the machine.
        /// </summary>
        IEnumerator DRMCheckProcess()
        {
            yield return null;
            
            SetCameraRect();

            SystemMessageCenter.Init();
            initSystemNotifications();
            yield return null;

            TimeScaleComplimentary.Instance.Initialize();
            LocalizationManager.Init();
            yield return null;

            UIManagerGame.Instance.InitOnce();
            yield return null;
            
            SaveUtility.Instance.InitOnce();
            yield return null;
            

            NpdrmChecker.Init();
            while (!NpdrmChecker.isValid)
            {
                yield return null;
            }
            
            
            initFSM();
            isInit = true;
        }

        public void StepInit_1()
        {
            StepInitInternal_1();
        }
        
        public void StepInit_2()
        {
            StepInitInternal_2();
        }
        
        public void StepInit_3()
        {
            StepInitInternal_3();
        }

        /// <summary>
        /// The camera rect is set before the UI manager starts, and the message center before the
        /// notification handler is created.
        /// </summary>
        void StepInitInternal_0()
        {
            SetCameraRect();

            SystemMessageCenter.Init();
            initSystemNotifications();

            TimeScaleComplimentary.Instance.Initialize();
            LocalizationManager.Init();

            UIManagerGame.Instance.InitOnce();

            SaveUtility.Instance.InitOnce();
        }

        void StepInitInternal_1()
        {
            initGameData();
        }

        void StepInitInternal_2()
        {
            if (wwise != null)
            {
                wwise.InitOnce();
            }
            // isAudioInit is set here; pause, unpause and background handling only touch
            // AudioManager once it is true.
            AudioManager.Init();
            isAudioInit = true;

            CreditsManager.Init();
        }

        void StepInitInternal_3()
        {
            StageController.Instance.InitOnce();

            StatusManager.Instance.InitOnce();

            VideoManager.Instance.InitOnce();

            ChallengeModeController.Instance.InitOnce();

            FCFacebook.Instance.InitOnce();

            LeaderboardManager.Instance.InitOnce();
        }

        private void PrintSystemMemorySize(string name)
        {
        }

		/// <summary>
		/// InitOnce runs before LoadAll.
		/// </summary>
		void initGameData()
		{
			GameDataCenter.InitOnce();
			GameDataCenter.LoadAll();
		}

        void initSystemNotifications()
        {
            systenNotificationHandler = new SystemNotificationHandler();
            systenNotificationHandler.Init();
        }

		/// <summary>
		/// Every state is built with this controller as owner and its own enum ID, registered, and
		/// the machine starts in Boot.
		/// </summary>
		void initFSM()
		{
            _mainControllerFSM = new FSM<MainController, MainControllerStates>(this);


            #region State Declaration
            _bootState = new Boot(this, MainControllerStates.Boot);
            _loadSaveState = new LoadSave(this, MainControllerStates.LoadSave);
            _tagLineState = new TagLine(this, MainControllerStates.TagLine);
            _introState = new Intro(this, MainControllerStates.Intro);
            _mainScreenState = new MainScreen(this, MainControllerStates.MainScreen);
            _modeSelectState = new ModeSelect(this, MainControllerStates.ModeSelect);
            _chapterSelectState = new ChapterSelect(this, MainControllerStates.ChapterSelect);
            _difficultySelectState = new DifficultySelect(this, MainControllerStates.DifficultySelect);
            _challengeModeState = new ChallengeMode(this, MainControllerStates.ChallengeMode);
            _outroState = new Outro(this, MainControllerStates.Outro);
            _creditState = new Credit(this, MainControllerStates.Credit);



            #endregion

			_mainControllerFSM.AddState(_bootState);
			_mainControllerFSM.AddState(_loadSaveState);
			_mainControllerFSM.AddState(_tagLineState);
			_mainControllerFSM.AddState(_introState);
			_mainControllerFSM.AddState(_mainScreenState);
			_mainControllerFSM.AddState(_modeSelectState);
			_mainControllerFSM.AddState(_chapterSelectState);
			_mainControllerFSM.AddState(_difficultySelectState);
			_mainControllerFSM.AddState(_challengeModeState);
			_mainControllerFSM.AddState(_outroState);
            _mainControllerFSM.AddState(_creditState);

			_mainControllerFSM.InitializeFSM(_bootState);
		}

        /// <summary>
        /// Example: a 2560x1080 screen has ratio 2.37, above 1.7788, so normW = 1080 * 1.7777778 /
        /// 2560 = 0.75, gameScreenWidth becomes 1920 and the rect is (0.125, 0, 0.75, 1). A
        /// 1024x1024 screen has ratio 1.0, so normH = 1024 / 1.3333334 / 1024 = 0.75, height 768,
        /// rect (0, 0.125, 1, 0.75).
        /// </summary>
        void SetCameraRect()
        {
            cameraRect = new Rect(0, 0, 1, 1);
            float gameWidth = Screen.width;
            float gameHeight = Screen.height;
            

            screenRatio = gameWidth / gameHeight;
            gameScreenWidth = gameWidth;
            gameScreenHeight = gameHeight;


            if (screenRatio > (maxRatio + ratioEps))
            {
                // pillarbox

                screenRatio = maxRatio;
                float normW = (gameHeight * maxRatio / gameWidth);
                gameScreenWidth *= normW;
                cameraRect = new Rect((1f - normW) / 2f, 0f, normW, 1f);

            }
            else if (screenRatio < (minRatio - ratioEps))
            {
                // letterbox
                screenRatio = minRatio;
                float normH = gameWidth / minRatio / gameHeight;
                gameScreenHeight *= normH;
                cameraRect = new Rect(0f, (1f - normH) / 2f, 1f, normH);
            }
        }

		#region class methods
		public void PauseGame()
		{
			PauseGame(true);
		}
		/// <summary>
		/// Example: two calls raise _pauseCount to 2, and one UnPauseGame leaves it at 1, so the
		/// game stays paused. Audio is paused only when asked to and once audio is set up.
		/// </summary>
		public void PauseGame(bool isPauseAudio)
		{
			if (_pauseCount <= 0)
			{
                GameInput.PauseTargetDirection(true);

				TimeScaleComplimentary.Instance.SetAllTimeScales(0f);

				if (isPauseAudio && isAudioInit)
				{
					AudioManager.Pause();
				}

                ScoreManager.Instance.OnPause();
			}

			_pauseCount++;
		}

		public void UnPauseGame()
		{
			UnPauseGame(true);
		}
		/// <summary>
		/// Lowers the pause and full-pause counts independently; each restores its time scale only
		/// when its own count reaches 0, and a count already at 0 is left unchanged.
		/// </summary>
		public void UnPauseGame(bool isUnpauseAudio)
		{
			if (_pauseCount > 0)
			{
				_pauseCount--;

				if (_pauseCount <= 0)
				{
                    GameInput.PauseTargetDirection(false);

					TimeScaleComplimentary.Instance.SetAllTimeScales(1f);

                    if (isAudioInit)
					{
						AudioManager.Unpause();
					}

                    ScoreManager.Instance.OnUnPause();
				}
			}

            if (_fullPauseCount > 0)
            {
                _fullPauseCount--;
                if (_fullPauseCount <= 0)
                {
                    Time.timeScale = 1f;
                }
            }
			
		}

        /// <summary>
        /// Stops Unity's global time on the first call only; only UnPauseGame undoes it.
        /// </summary>
        public void FullPauseGame()
        {
            if (_fullPauseCount <= 0)
            {
                Time.timeScale = 0f;
            }

            _fullPauseCount++;
           
        }

		public bool IsPaused()
		{
			return _pauseCount > 0;
		}
			
		public bool PauseGameplay()
		{
			return PauseGameplay(true);
		}
		/// <summary>
		/// Returns true only when pausing is allowed, nothing is paused yet and the machine is in
		/// ChallengeMode; then it pauses and opens the pause screen. Any other case returns false
		/// without pausing.
		/// </summary>
		public bool PauseGameplay(bool isPauseAudio)
		{
			if (canPause)
			{
				if (IsPaused() == false)
				{
					bool success = false;
					bool isFromStory = true;

					// games state to pause in
					MainControllerStates currentState = _mainControllerFSM.GetCurrentStateID();

					switch (currentState)
					{
						case MainControllerStates.ChallengeMode:
							PauseGame(isPauseAudio);
							success = true;
							isFromStory = false;
							break;
					}

					if (success)
					{
						// The pause screen is told through its init callback whether the pause
						// came from story play.
						UIManagerGame.Instance.ShowUI(UIScreenType.PauseScreen,
							(obj) =>
							{
								UIScreenPause param = obj as UIScreenPause;
								param.Init(isFromStory);
							}
						);
					}

					return success;
				}
			}



			return false;
		}

        public void LockFramerate30()
        {
            Application.targetFrameRate = 30;
            // With vSyncCount 2, Unity presents on every second vertical blank, which holds a 60
            // Hz display at 30 frames per second.
            QualitySettings.vSyncCount = 2;
        }

        public void LockFramerate60()
        {
            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 1;
        }

        #endregion

        #region class overrides
        public override void Init()
		{
			base.Init();
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}
		#endregion

		#region class methods
		public FSM<MainController, MainControllerStates> GetFSMRef()
		{
			return _mainControllerFSM;
		}
		#endregion

		#region general MonoBehaviour

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
		}

        protected override void OnApplicationQuit()
        {
            base.OnApplicationQuit();
            // Saves after the base quit handling runs.
            SaveUtility.SaveGameData();
        }
        protected virtual void Update()
        {
            if (!isInit)
            {
                return;
            }

		    _mainControllerFSM.Update();
            systenNotificationHandler.Update();
            SystemMessageCenter.Update();
        }
		#endregion

		#region OnApplicationPause
		/// <summary>
		/// Sent to the background: it saves first, then stops the high-score sound and calls
		/// RenderAudio so the sound engine runs the queued stop. If the game is already paused it
		/// returns, leaving master audio alone.
		/// </summary>
		void OnApplicationPause(bool isPause)
		{
            if (isPause)
            {
                SaveUtility.SaveGameData();
            }

            if (isAudioInit && isPause)
            {
                AudioManager.StopHighScoreSound();
                AkSoundEngine.RenderAudio();
            }

		    if (IsPaused() == true)
		    {
                return;
		    }


            if (isAudioInit)
            {
                if (isPause == false)
                {
                    AudioManager.MasterPause(false);
                }
                else if (isPause == true)
                {
                    AudioManager.MasterPause(true);
                }
                // RenderAudio makes the master pause or resume happen now rather than on a later
                // engine update.
                AkSoundEngine.RenderAudio();
            }

		    if (isPause == true)
		    {
	            // Passes false so the pause screen opens without AudioManager.Pause, since the
	            // master pause has already silenced audio.
	            PauseGameplay(false);
		    }
		}
		#endregion
	}
}
