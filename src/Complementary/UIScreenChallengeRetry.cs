/*
 * Results screen shown after a challenge run. Init stores the score, the previous high score and
 * the record and unlock flags, sets the starting numbers, fills the unlock labels and picks
 * textures by chapter. After BringIn ends, one effectTimer chains the effects: the score counts up
 * from 0 and punches, then on a new record the high score counts from its old value and punches,
 * then, if a chapter was unlocked, the score panels pan out and the unlock panels pan in. A tap
 * retries, back quits to difficulty select, and Dismiss stops the chain and pans out whichever
 * panels are showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// Pairs a chapter name with its background and next-level textures, and is serializable so the
    /// texBlocks array can be filled in the inspector.
    /// </summary>
    [Serializable]
    public class RetryTexBlock
    {
        public string chapterName;
        public Texture2D bgTex;
        public Texture2D nextLevelTex;
    }

    public class UIScreenChallengeRetry : UIScreen
    {
        //!REFERENCES
        public Renderer backgroundRend;
        public Renderer nextLevelRend;
        public TextMesh nextLevelText;
        public string nextLevelTextName;
        public UIRetryTextHelper scoreTextHelper;    
        public UIRetryScoreHelper scoreScoreHelper;
        public UIRetryTextHelper highScoreTextHelper;
        public UIRetryScoreHelper highScoreScoreHelper;
        public RetryTexBlock[] texBlocks;
        public UIMoveHelperPan moveHelperLeft;
        public UIMoveHelperPan moveHelperRight;
        public UIMoveHelperPan moveHelperLeftUnlock;
        public UIMoveHelperPan moveHelperRightUnlock;
        public TextMesh unlockTextLeft;
        public TextMesh unlockTextRight;
        public GameObject nextLevelGroup;


        public float scoreTweenTime; //How much time to tween the score
        public float waitHighScoreTime; //How much time to wait for punching high score
        public float highScoreTweenTime; //How much time to tween the high score
        public float waitUnlockTime; //How much time to wait to do the unlock effect and dismiss the screen


        //!PRIVATE PUBLIC REFERENCES


        public UITweenScale tweenScale;
        public Vector3 normalScale;
        public Vector3 focusScale;
        public float blinkOutTime;
        public float blinkInTime;
        public Vector3 endScale;


        //!PRIVATE VARIABLES
        private Dictionary<string, RetryTexBlock> texDic = new Dictionary<string, RetryTexBlock>();
        private GeneralTimer effectTimer = new GeneralTimer(true);
        private TouchEventDispatcher toucheDispatcher = new TouchEventDispatcher();
        private int score;
        private int prevHighScore;
        private bool isNewRecord;
        private bool isUnlock;

        private string levelName;

        /// <summary>
        /// Set once the unlock panels have panned in, so Dismiss knows which pair to pan out and
        /// the unlock swap runs only once per Init.
        /// </summary>
        private bool isScoreTweenOut;

        #region INIT

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                //Making a dic of the texture blocks for easy access
                for (int i = 0; i < texBlocks.Length; i++)
                {
                    texDic[texBlocks[i].chapterName] = texBlocks[i];
                }
            }

            base.InitOnce();
        }

        public void Init(string levelName, int score, int prevHighScore, bool isNewRecord, bool isUnlock)
        {
            this.score = score;
            this.prevHighScore = prevHighScore;
            this.isNewRecord = isNewRecord;
            this.isUnlock = isUnlock;
            this.levelName = levelName;
            
            // Starts the score display at 0 so the OnBringInEnd tween counts up to the run score.
            // The high score shows its old value until a new-record tween replaces it.
            scoreScoreHelper.SetScore(0);
            highScoreScoreHelper.SetScore(prevHighScore);

            ChapterData chapterData = GameDataCenter.chapterDataStorage[levelName];
            int unlockScore = chapterData.unlockScore;
            string unlockLevel = chapterData.unlockChapterName;

            // The unlock labels and the next-level hint need both a positive unlockScore and a
            // non-empty target chapter; otherwise the hint group is hidden.
            if (unlockScore > 0 &&
                unlockLevel != null &&
                unlockLevel != string.Empty)
            {
                string unlockText = LocalizationManager.GetText(chapterData.displayName);
                // Splits on the first ASCII or full-width space only; a display name with no space
                // leaves split with one element and the right label empty.
                string[] split = unlockText.Split(new char[] { ' ', '　' }, 2);
                // The labels show the current chapter's localized display name, not the unlock
                // target's name.
                unlockTextLeft.text = split[0];
                unlockTextRight.text = split.Length > 1 ? split[1] : string.Empty;

                // The hint appears only while the target chapter is still locked and this run did
                // not unlock it. nextLevelText fills argument 0 of the localized template with
                // unlockScore, for example 5000.
                if (StatusManager.IsChapterLocked(unlockLevel) && !isUnlock)
                {
                    nextLevelGroup.SetActive(true);
                    nextLevelText.text = string.Format(LocalizationManager.GetText(nextLevelTextName), unlockScore);
                }
                else
                {
                    nextLevelGroup.SetActive(false);
                }
            }
            else
            {
                nextLevelGroup.SetActive(false);
            }

            //If the level is unlocked
            if (isUnlock)
            {
                // Records the unlock target as the last challenge chapter; unlockLevel is read
                // from chapterData regardless of which branch above ran.
                StatusManager.lastChallengeChapterName = unlockLevel;
            }

            RetryTexBlock tex = null;

            //Setting the texture according to the chapter name
            if (texDic.TryGetValue(levelName, out tex))
            {
                backgroundRend.material.mainTexture = tex.bgTex;
                nextLevelRend.material.mainTexture = tex.nextLevelTex;
            }

            // Touch listening starts here and is unregistered in Cleanup. Taps reach OnTap only
            // after BringIn subscribes it to onTapEvent.
            UniInput.RegisterTouchListener(toucheDispatcher, false, 0, false);

        }

        private void OnTap(UniTouch touch)
        {
            // Taps are ignored during dismissal, while controls are locked, and while the
            // leaderboard has set isControlActive to false.
            if (isInDismissProcess == false &&
                isLockControl == false &&
                isControlActive == true)
            {
                AudioManager.PlayMenuSelectSound();
                OnRetry();
            }
        }


        #endregion
        protected override void OnDestroy()
        {
            //Destroying the materials to be safe
            GameObject.DestroyImmediate(backgroundRend.material);            
            GameObject.DestroyImmediate(nextLevelRend.material);

            //Cleaning garbage up
            texDic.Clear();
            texBlocks = null;
            
            effectTimer.Reset();
            effectTimer = null;
            backgroundRend = null;
            nextLevelRend = null;
            nextLevelText = null;

            scoreTextHelper = null;
            scoreScoreHelper = null;
            highScoreTextHelper = null;
            highScoreScoreHelper = null;
            nextLevelGroup = null;
            tweenScale = null;
            
            base.OnDestroy();
        }

        public override void Init()
        {
            isScoreTweenOut = false;
            base.Init();
        }
        public override void Cleanup()
        {
            AudioManager.StopHighScoreSound();

            UniInput.UnregisterTouchListener(toucheDispatcher, false, false);

            base.Cleanup();
        }
        
        protected override void Awake()
        {
            base.Awake();
        }
        protected override void Start()
        {
            base.Start();
        }

        public override void BringIn(Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
            //Blink the backbutton
            tweenScale.Blink(normalScale, focusScale, blinkOutTime, blinkInTime, TweenType.QuadOut, TweenType.QuadIn);
            // Paired with the unsubscribe in Dismiss.
            toucheDispatcher.onTapEvent += OnTap;
            base.BringIn(onBringInEndCallback);
        }

        public override void OnBringInEnd()
        {
            // All three tweens use scoreTweenTime, so the count, its color and the label color
            // finish together just as effectTimer calls PunchScore.
            scoreScoreHelper.TweenScore(score, scoreTweenTime);
            scoreScoreHelper.TweenColor(scoreTweenTime);
            scoreTextHelper.TweenColor(scoreTweenTime);

            effectTimer.Start(scoreTweenTime, PunchScore); //Wait for the score tween to complete then punch the score

            AudioManager.PlayHighScoreSound();

            base.OnBringInEnd();
        }

        private void PunchScore(GeneralTimer timer)
        {
            AudioManager.StopHighScoreSound();
            scoreScoreHelper.Punch();
            scoreTextHelper.Punch();

            // Reuses the same timer for the next step. Without a new record the chain ends here,
            // so the unlock pan in PunchHighScore is never reached either.
            if (isNewRecord == true)
            {
                timer.Start(waitHighScoreTime, OnPunchScoreEnd);
            }
        }

        private void OnPunchScoreEnd(GeneralTimer timer)
        {
            //Tween only if (punch score started and) its a new highscore 
            highScoreScoreHelper.TweenScore(score, highScoreTweenTime);
            highScoreScoreHelper.TweenColor(highScoreTweenTime);
            highScoreTextHelper.TweenColor(highScoreTweenTime); //Tween color separately because the override labels wont let them
            timer.Start(highScoreTweenTime, PunchHighScore); //Wait for the score tween to complete then punch the score

            AudioManager.PlayHighScoreSound();
        }

        private void PunchHighScore(GeneralTimer timer)
        {
            AudioManager.StopHighScoreSound();
            highScoreScoreHelper.Punch();
            highScoreTextHelper.Punch();

            //If level is unlocked
            if (isUnlock)
            {
                timer.Start(waitUnlockTime, OnPunchHighScoreEnd);
            }
        }

        //Called when end of the high score punch
        private void OnPunchHighScoreEnd(GeneralTimer timer)
        {
            // The guard stops a repeated call from running the pan again before Init clears the
            // flag.
            if (isScoreTweenOut == false)
            {
                moveHelperLeftUnlock.TweenIn();
                moveHelperRightUnlock.TweenIn();
                moveHelperLeft.TweenOut();
                moveHelperRight.TweenOut();

                isScoreTweenOut = true;
            }
        }

        public void OnRetry()
        {
            // HideUI is given Retry as its callback, while the scale tween to endScale runs
            // alongside using blinkOutTime.
            SingletonBase<UIManagerGame>.Instance.HideUI(this, Retry);
            tweenScale.Tween(endScale, blinkOutTime, TweenType.QuadOut);
        }


        protected override void OnBack()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this, Quit);
        }

        public void OnLeaderboard()
        {
            // Turns off this screen's input and every widget while the leaderboard is open. The
            // leaderboard receives this screen and levelName, and OnLeaderboardReturn turns both
            // back on.
            isControlActive = false;

            for (int i = 0; i < uiWidgetList.Count; ++i)
            {
                uiWidgetList[i].SetInteractive(false);
            }

            SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.LeaderboardScreen, delegate (UIScreenBase<UIScreenType> obj)
            {
                UIScreenLeaderboard leaderboardScreen = obj as UIScreenLeaderboard;
                leaderboardScreen.Init(levelName, this);
            });

        }

        public void OnLeaderboardReturn()
        {
            isControlActive = true;

            for (int i = 0; i < uiWidgetList.Count; ++i)
            {
                uiWidgetList[i].SetInteractive(true);
            }
        }

        private void Retry(UIScreenBase<UIScreenType> screen)
        {
            // Unpauses and partially resets challenge gameplay so another run starts from the
            // retry.
            SingletonMonoBase<MainController>.Instance.UnPauseGame(false);
            ChallengeModeController.Instance.PartialResetGameplay(false);
        }

        private void Quit(UIScreenBase<UIScreenType> obj)
        {
            // Cleans up the level UI first; OnUILoadEnd then saves game data, unpauses and
            // switches the main state machine to DifficultySelect.
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.EndLevelUICleanup(OnUILoadEnd);

        }

		private void OnUILoadEnd()
        {
            SaveUtility.SaveGameData();
            SingletonMonoBase<MainController>.Instance.UnPauseGame(false);
            SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.DifficultySelect);
        }

        public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            // Resetting effectTimer cancels any pending step of the punch chain, so no punch or
            // pan fires while the screen leaves.
            effectTimer.Reset();
            AudioManager.StopHighScoreSound();

            //If score tween panned out, both pan out
            if (isUnlock && isScoreTweenOut)
            {
                moveHelperLeftUnlock.TweenOut();
                moveHelperRightUnlock.TweenOut();
            }
            //Else only "point scored" pans out
            else
            {
                isScoreTweenOut = false;

                moveHelperLeft.TweenOut();
                moveHelperRight.TweenOut();
            }

            toucheDispatcher.onTapEvent -= OnTap;

            base.Dismiss(onDismissEndCallback);
        }

    }
}
