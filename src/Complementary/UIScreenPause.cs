/*
 * Pause menu whose actions all hide the screen and then resume play, restart, open the options or
 * quit to the difficulty select. isFromResume, set by each action before hiding, decides how the
 * dismiss ends. A resume keeps the background and, once the hide ends, plays a 1.2 second line
 * sweep and countdown pop, then unpauses the game and finishes the base dismiss. The other paths
 * fade the background out and finish at once. Restart and quit run as HideUI callbacks, after the
 * hide completes.
 */
using UnityEngine;
using TelmeLor.Framework;
using System;
using TelmeLor;

namespace TelmeLor.Complementary
{
    public class UIScreenPause : UIScreenWidgetList
    {
        public UIWidget resumeWidget;

        /// <summary>
        /// Set through Init(bool) before the screen is shown, and handed on to the options screen
        /// so it can come back with the same value.
        /// </summary>
        bool isFromStory;

        public UITweenAlpha bgTweenAlpha;

        public UITweenScale countdownTweenScale;
        public UITweenAlpha countdownTweenAlpha;

        public UITweenLocalPosition lineTweenLocPos;
        public UITweenAlpha lineTweenAlpha;

        /// <summary>
        /// The countdown scale grows from 3 to 9 at the midpoint and then to 15, each half taking
        /// countdownTime, which is 0.6 s.
        /// </summary>
        Vector3 countdownScaleStart = new Vector3(3f, 3f, 1f);
        Vector3 countdownScaleMid = new Vector3(9f, 9f, 1f);
        Vector3 countdownScaleEnd = new Vector3(15f, 15f, 1f);
        float countdownTime = 0.6f;

        /// <summary>
        /// The line enters from x = -1600, reaches 0 at the midpoint and leaves towards x = 1600,
        /// keeping y at -20 and z at -1.
        /// </summary>
        Vector3 lineTweenInPos = new Vector3(-1600f, -20f, -1f);
        Vector3 lineTweenMidPos = new Vector3(0f, -20f, -1f);
        Vector3 lineTweenOutPos = new Vector3(1600f, -20f, -1f);

        GeneralTimer dismissTimer = new GeneralTimer(true);

        bool isFromResume;

        public void Init(bool isFromStory)
        {
            this.isFromStory = isFromStory;
        }

        public override void InitOnce()
        {
            base.InitOnce();
        }

        public override void Init()
        {
            // The countdown and the line start invisible each time the screen is set up, so they
            // appear only during the resume sequence.
            countdownTweenAlpha.Set(0f);

            lineTweenAlpha.Set(0f);

            base.Init();
        }

        public override void Cleanup()
        {
            dismissTimer.Reset();
            base.Cleanup();
        }

        protected override void OnBack()
        {
            OnResume();
        }

        public void OnResume()
        {
            isFromResume = true;
            SingletonBase<UIManagerGame>.Instance.HideUI(this);            
        }

        public void OnRestart()
        {
            isFromResume = false;
            SingletonBase<UIManagerGame>.Instance.HideUI(this, Restart);
        }

        public void OnOption()
        {
            isFromResume = false;
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
            SingletonBase<UIManagerGame>.Instance.ShowUI( UIScreenType.OptionScreen,
                                                          obj =>
                                                          {
                                                              var optionUI = obj as UIScreenOption;
                                                              optionUI.Init(OptionSourceType.Pause, isFromStory);
                                                          });
        }

        public void OnQuit()
        {
            isFromResume = false;
            SingletonBase<UIManagerGame>.Instance.HideUI(this, SwitchToMenu);
        }

        protected override bool OnCancel()
        {
            // Focuses the resume widget and reports it to the list before resuming, so the resume
            // entry is the focused one while the screen hides.
            resumeWidget.SetFocus(true);
            OnWidgetSetFocus(resumeWidget);
            OnResume();

            return base.OnCancel();
        }

        void SwitchToMenu(UIScreenBase<UIScreenType> screen)
        {
            // When RegisterScoreAndCheckUnlock(false) returns true, audio is unpaused and the
            // challenge ends at once. Otherwise the level UI is cleaned up first, and OnUILoadEnd
            // finishes the quit.
            if (ChallengeModeController.Instance.RegisterScoreAndCheckUnlock(false))
            {
                AudioManager.Unpause();
                ChallengeModeController.Instance.EndProcessImmediate(true);
            }
            else
            {
                SingletonMonoBase<StageController>.Instance.GameplayControllerRef.EndLevelUICleanup(OnUILoadEnd);
            }
        }

        void OnUILoadEnd()
        {
            // Runs after the level UI cleanup reports that it is done. The game data is saved
            // before the switch to difficulty select.
            SaveUtility.SaveGameData();
            
            SingletonMonoBase<MainController>.Instance.UnPauseGame(false);
            AudioManager.InitPlay();
            AudioManager.PlayStarModeFail();
            AudioManager.StopAmbience();

            SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.DifficultySelect);
        }

        void Restart(UIScreenBase<UIScreenType> screen)
        {
            SingletonMonoBase<MainController>.Instance.UnPauseGame(false);
            AudioManager.InitPlay();
            AudioManager.PlayLoadMusic();
            ChallengeModeController.Instance.ResetGameplay();
        }

        public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            if (!isFromResume)
            {
                // Only exits that are not a resume fade the background, over 0.15 s. A resume
                // leaves the background as it is during the countdown.
                bgTweenAlpha.Tween(0f, 0.15f, TweenType.QuadOut);
            }

            base.Dismiss(onDismissEndCallback);
        }

        public override void OnDismissEnd()
        {
            if (isFromResume)
            {
                // The base dismiss flag is cleared here, while the base dismiss end is deferred to
                // the timer callback below.
                isInDismissProcess = false;

                lineTweenLocPos.Punch(lineTweenInPos, lineTweenOutPos, lineTweenMidPos,
                                      countdownTime, countdownTime,
                                      TweenType.QuadOut, TweenType.QuadIn);
                lineTweenAlpha.Punch(0f, 0f, 1f,
                                      countdownTime, countdownTime,
                                      TweenType.QuadOut, TweenType.QuadIn);

                countdownTweenScale.Punch(countdownScaleStart, countdownScaleEnd, countdownScaleMid,
                                          countdownTime, countdownTime,
                                          TweenType.QuadOut, TweenType.QuadIn);
                countdownTweenAlpha.Punch(0f, 0f, 1f,
                                          countdownTime, countdownTime,
                                          TweenType.QuadOut, TweenType.QuadIn);

                // countdownTime * 2 = 1.2 s covers both halves of each punch tween, so the game
                // unpauses just as they finish.
                dismissTimer.Start(countdownTime * 2, (obj) =>
                {
                    SingletonMonoBase<MainController>.Instance.UnPauseGame();
                    base.OnDismissEnd();
                },
                null,
                null,
                null);
            }
            else
            {
                base.OnDismissEnd();
            }
        }
    }
}
