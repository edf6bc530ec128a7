/*
 * Drives the challenge game mode as a lazily created singleton that layers a small state machine
 * over the shared gameplay controller. Initialize builds the machine once with None, Normal and
 * Star states and starts it in Normal; later calls only restart it in Normal. The current state
 * picks the player speed and obstacle speed curve, while HUD handling and score updating hook into
 * the base class overrides. A run ends through EndProcess, which first slows time, or
 * EndProcessImmediate; both finish in ShowRetryUI, which reads the high score and record flag left
 * by RegisterScoreAndCheckUnlock.
 */
using UnityEngine;
using TelmeLor.Complementary;
using TelmeLor.Framework.FSM;
using TelmeLor.Framework;

namespace TelmeLor
{
    public class ChallengeModeController : GameplayController
    {
        public enum ChallengeControllerStates
        {
            None,
            Normal,
            Star
        }

        /// <summary>
        /// Backing field for Instance, created on first access; nothing in this class clears it.
        /// </summary>
        static ChallengeModeController _instance;

        FSM<ChallengeModeController, ChallengeControllerStates> _challengeModeFSM;

        NoneChallengeMode _noneState;
        NormalChallengeMode _normalState;
        StarChallengeMode _starState;

        /// <summary>
        /// Drives the end-of-run slowdown started in EndProcess; CleanUp resets it.
        /// </summary>
        GeneralTimer slowDownTimer = new GeneralTimer(true);
        /// <summary>
        /// _prevHighScore and _isNewRecord are written by RegisterScoreAndCheckUnlock and read when
        /// ShowRetryUI fills the retry screen.
        /// </summary>
        int _prevHighScore;
        bool _isNewRecord;

        protected UIScreenChallengeHud _uiScreenChallengHud;
        /// <summary>
        /// Gates Update: set once the state machine is ready and cleared by CleanUp, so Update does
        /// nothing between CleanUp and the next Initialize.
        /// </summary>
        bool _intialized;

        /// <summary>
        /// Private, so instances come only through Instance.
        /// </summary>
        ChallengeModeController() : base()
        {}

        /// <summary>
        /// Declared with new, so it hides rather than overrides the base Instance; code that
        /// reaches the property through the base class type gets the base property, not this one.
        /// </summary>
        public new static ChallengeModeController Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ChallengeModeController();
                return _instance;
            }
        }

        public override UIScreenHud StatusUI
        {
            get
            {
                return _uiScreenChallengHud;
            }
        }

        //Initialization Section
        public override void Initialize(string ID, bool tutorialMode = false)
        {
            base.Initialize(ID, tutorialMode);
            // The state machine is built after base initialization; NormalChallengeMode reads
            // chapter data from the owner in its constructor.
            initFSM();
        }
        
        private void initFSM()
        {
            // On re-initialization the existing machine and state objects are reused and just
            // restarted in Normal.
            if (_challengeModeFSM != null)
            {
                _challengeModeFSM.InitializeFSM(_normalState);
                _intialized = true;
                return;
            }

            _challengeModeFSM = new FSM<ChallengeModeController, ChallengeControllerStates>(this);
            _noneState = new NoneChallengeMode(this, ChallengeControllerStates.None);
            _normalState = new NormalChallengeMode(this, ChallengeControllerStates.Normal);
            _starState = new StarChallengeMode(this, ChallengeControllerStates.Star);

            _challengeModeFSM.AddState(_noneState);
            _challengeModeFSM.AddState(_normalState);
            _challengeModeFSM.AddState(_starState);

            // Normal is the starting state of every run.
            _challengeModeFSM.InitializeFSM(_normalState);
            _intialized = true;
        }

        public FSM<ChallengeModeController, ChallengeControllerStates> GetFSMRef()
        { return _challengeModeFSM; }

        public override void Update()
        {
            if (!_intialized)
            { return; }

            base.Update();
            // Base logic runs before the current state's Update each frame.
            _challengeModeFSM.Update();
        }

        public override void CleanUp()
        {
            slowDownTimer.Reset();
            base.CleanUp();
            _intialized = false;
        }

        public ChallengeControllerStates GetChallengeControllerState()
        {
            return _challengeModeFSM.GetCurrentStateID();
        }

        public override void initializeScreenStatusUI()
        {
            if (_uiScreenChallengHud == null)
            {
                _uiScreenChallengHud = SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.ChallengeHudScreen, 
                                delegate(UIScreenBase<UIScreenType> obj) 
                                {
                                    UIScreenChallengeHud challengeHud = obj as UIScreenChallengeHud;
                                    challengeHud.Init(_chapterData);
                                },
                                null) as UIScreenChallengeHud;
            }       
            else
            {
                _uiScreenChallengHud.Reset();
                _uiScreenChallengHud.Init(_chapterData);
            }

            base.initializeScreenStatusUI();
        }

        public override void HideStatusUI()
        {
            if (_uiScreenChallengHud != null)
            {
                SingletonBase<UIManagerGame>.Instance.OnRecycleUI(_uiScreenChallengHud);
                _uiScreenChallengHud = null;
            }
            base.HideStatusUI();
        }

        public override void ResetStatusUI()
        {
            if (_uiScreenChallengHud != null)
            {
                _uiScreenChallengHud.Reset();
            }

            base.ResetStatusUI();
        }

        public override void SetPlayerSystemMoveSpeed()
        {
            // In the None state neither case matches, so the previous _playerMoveSpeed is applied
            // again unchanged.
            switch (_challengeModeFSM.GetCurrentStateID())
            {
                case ChallengeControllerStates.Normal:
                    _playerMoveSpeed = _chapterData.playerNormalSpeed;
                    break;

                case ChallengeControllerStates.Star:
                    _playerMoveSpeed = _chapterData.playerStarSpeed;
                    break;
            }

            _playerSystemController.SetTargetSpeed(_playerMoveSpeed);
        }

        public override BrokenLine2DFunction GetObstacleSpeedCurve()
        {
            switch (_challengeModeFSM.GetCurrentStateID())
            {
                case ChallengeControllerStates.Normal:
                    return _chapterData.speedCurveNormal;

                case ChallengeControllerStates.Star:
                    return _chapterData.speedCurveStar;
            }

            // Any other state, such as None, falls back to the normal curve.
            return _chapterData.speedCurveNormal;
        }

        protected override void intializeGameElements()
        {
            // Stores the chapter as the last challenge played before base setup, then starts score
            // counting once the elements exist.
            StatusManager.lastChallengeChapterName = _chapterData.name;

            base.intializeGameElements();
            StatusManager.StartUpdateScore();
        }

        public override void ResetGameplay()
        {
            base.ResetGameplay();
            // Score updating is restarted after every full or partial reset.
            StatusManager.StartUpdateScore();
        }

        public override void PartialResetGameplay(bool restartMusic)
        {
            base.PartialResetGameplay(restartMusic);
            StatusManager.StartUpdateScore();
        }

        //Gameplay Section
        public void EndProcess()
        {
            // Disables pausing, resets the stage, stops scoring and hides the HUD before the
            // slowdown; EndProcessImmediate takes the same steps without slowing time.
            SingletonMonoBase<MainController>.Instance.canPause = false;
            SingletonMonoBase<StageController>.Instance.Reset();
            StatusManager.StopUpdateScore();
            HideStatusUI();
            // SlowDownUpdate lowers Time.timeScale on each tick for 1.5 timer units, then
            // SlowDownFinish saves the score with a pause and shows the retry screen.
            slowDownTimer.Start(1.5f, SlowDownFinish, SlowDownUpdate, null, null);
        }

        public void EndProcessImmediate(bool isUnlock)
        {
            SingletonMonoBase<MainController>.Instance.canPause = false;
            SingletonMonoBase<StageController>.Instance.Reset();
            StatusManager.StopUpdateScore();
            HideStatusUI();

            // The caller supplies the unlock result, while the retry screen takes _prevHighScore
            // and _isNewRecord from the last RegisterScoreAndCheckUnlock call, so that call has to
            // come first for current values.
            ShowRetryUI(isUnlock);
        }

        private void SlowDownUpdate(GeneralTimer timer)
        {
            // A Rate of 0.25 gives a timeScale of 0.75 and a Rate of 1 gives 0; Clamp01 keeps the
            // result within 0..1 if Rate leaves that range.
            Time.timeScale = Mathf.Clamp01(1 - timer.Rate);
        }

        private void SlowDownFinish(GeneralTimer timer)
        {
            bool isUnlocked = RegisterScoreAndCheckUnlock(true);
            ShowRetryUI(isUnlocked);
        }

        public bool RegisterScoreAndCheckUnlock(bool doPause)
        {
            // UIElement is not resuming system timestep at these timestamp, so need to issue it manually before other internal logic
            SingletonMonoBase<MainController>.Instance.FullPauseGame();
            if (doPause)
            {
                SingletonMonoBase<MainController>.Instance.PauseGame(false);
            }

            // The old high score has to be read before CheckHighScoreAndSave can overwrite it. For
            // example, an old best of 1200 and a score of 1500 saves 1500, so 1500 > 1200 marks a
            // new record and posts it. A score of 900 leaves 1200 in place and sets no record.
            _prevHighScore = StatusManager.GetHighScoreCurrentChapter();
            StatusManager.CheckHighScoreAndSave(StatusManager.Score);
            int newHighScore = StatusManager.GetHighScoreCurrentChapter();
            _isNewRecord = (newHighScore > _prevHighScore);

            if (_isNewRecord)
            {
                SingletonMonoBase<LeaderboardManager>.Instance.PostScore(Instance.ChapterData.name, newHighScore);
            }

            bool isNewUnlocked = false;
            
            // Unlocking needs a new record that also meets unlockScore, and the target chapter
            // must still be locked with the lock bypass off. For example, an unlockScore of 1000
            // and a new best of 1500 unlock a locked chapter and return true, while an already
            // open chapter returns false.
            if (_isNewRecord && newHighScore >= _chapterData.unlockScore)
            {
                if (StatusManager.IsChapterLocked(_chapterData.unlockChapterName) && !StatusManager.BypassChapterLock)
                {
                    StatusManager.UnlockChapter(_chapterData.unlockChapterName);
                    isNewUnlocked = true;
                }
            }

            return isNewUnlocked;
        }

        public void ShowRetryUI(bool isUnlock)
        {
            AudioManager.StopFishBirdSound();
            AudioManager.PlayLoadMusic();
            SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.ChallengeRetryScreen,
            delegate(UIScreenBase<UIScreenType> obj)
            {
                UIScreenChallengeRetry retry = obj as UIScreenChallengeRetry;
                // Score is cast to int for display, and the screen gets the best score from before
                // this run alongside the record and unlock flags.
                retry.Init(_chapterData.name, (int)StatusManager.Score, _prevHighScore, _isNewRecord, isUnlock);
            },
            null);

            StatusManager.CleanupScoreManager();
        }
    }


    /// <summary>
    /// Placeholder state with no behavior.
    /// </summary>
    public class NoneChallengeMode : State<ChallengeModeController, ChallengeModeController.ChallengeControllerStates>
    {
        public NoneChallengeMode(ChallengeModeController owner, ChallengeModeController.ChallengeControllerStates state) :
            base(owner, state)
        {}

        public override void Enter()
        {}

        public override void Exit()
        {}

        public override void Update()
        {}
    }

    public class NormalChallengeMode : State<ChallengeModeController, ChallengeModeController.ChallengeControllerStates>
    {
        ChapterData _chapterData;

        public NormalChallengeMode(ChallengeModeController owner, ChallengeModeController.ChallengeControllerStates state) :
            base(owner, state)
        { _chapterData = _owner.GetChapterData(); }

        public override void Enter()
        {

        }

        public override void Exit()
        {}

        public override void Update()
        {}
    }

    public class StarChallengeMode : State<ChallengeModeController, ChallengeModeController.ChallengeControllerStates>
    {
        public StarChallengeMode(ChallengeModeController owner, ChallengeModeController.ChallengeControllerStates state) :
            base(owner, state)
        {}

        public override void Enter()
        {
            // Entering Star re-applies the player speed, which now resolves to the star speed, and
            // switches to the chapter's star music.
            _owner.SetPlayerSystemMoveSpeed();
            AudioManager.PlayLevelMusic(_owner.GetChapterData().name, LevelMusicState.Star);
        }

        public override void Exit()
        {}

        public override void Update()
        {}
    }
}
