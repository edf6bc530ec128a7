/*
 * Settings screen that loads vibration, control sensitivity, music volume and sound volume from
 * the UserSettings singleton into its widgets. It writes changes straight back and applies volume
 * changes to the audio manager at once. Init records where the screen was opened from. A pause
 * source shows the pause background and hides the credits and link buttons, while the main menu
 * source shows them. Going back saves the game data and returns to the pause screen or to the
 * challenge menu, depending on that source.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;
using TelmeLor;

namespace TelmeLor.Complementary
{
    public class UIScreenOption : UIScreenWidgetList
    {
        /// <summary>
        /// Localization keys for the vibration list. Index 0 means off and index 1 means on,
        /// matching how useVibration is mapped in Init and in OnVibrationUpdate.
        /// </summary>
        string[] vibrationListTextNames = { "GLOBAL_OFF", "GLOBAL_ON" };

        OptionSourceType sourceType;
        /// <summary>
        /// Passed on to the pause screen in OnBack, so the pause screen is re-initialised with the
        /// same story flag it had before.
        /// </summary>
        bool isPauseFromStory;

        public UIListArrowText vibrationList;
        public UISlider controlSensitivitySlider;
        public UISlider musicSlider, soundSlider;
        
        public UITweenScale widgetsTweenScale;

        public GameObject creditButton;

        public GameObject pauseBackground;
        public GameObject mainMenuBackground;

        public GameObject vibrationArrowLeft;
        public GameObject vibrationArrowRight;

        public GameObject[] linkButtons;

        /// <summary>
        /// Reset in Cleanup only; nothing shown here starts it.
        /// </summary>
        GeneralTimer dismissTimer = new GeneralTimer();

        protected override bool IsBringInEnd { get { return base.IsBringInEnd; } }
        protected override bool IsDismissEnd { get { return base.IsDismissEnd; } }
        /// <summary>
        /// Both pause sources count as "from pause" for the backgrounds, the buttons, back
        /// navigation and the dismiss tween. BringIn, however, tweens the widgets in only for
        /// PauseSettings.
        /// </summary>
        protected bool IsFromPause { get { return sourceType == OptionSourceType.PauseSettings || sourceType == OptionSourceType.Pause; } }

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // The list's entry count comes from the key array, so each added key adds a list
                // entry.
                vibrationList.SetCount(vibrationListTextNames.Length);
                widgetsTweenScale.InitOnce();
            }

            base.InitOnce();
        }

        public void Init(OptionSourceType sourceType, bool isPauseFromStory)
        {
            this.sourceType = sourceType;
            this.isPauseFromStory = isPauseFromStory;

            pauseBackground.SetActive(IsFromPause);
            mainMenuBackground.SetActive(!IsFromPause);
            if (IsFromPause)
            {
                creditButton.SetActive(false);

                for(int i = 0; i < linkButtons.Length; ++i)
                {
                    linkButtons[i].SetActive(false);
                }
            }
            else
            {
                creditButton.SetActive(true);

                for (int i = 0; i < linkButtons.Length; ++i)
                {
                    linkButtons[i].SetActive(true);
                }
            }

            // On devices without vibration the setting is forced off and the arrows are hidden, so
            // the list then shows index 0.
            if (!SystemInfo.supportsVibration)
            {
                SingletonBase<UserSettings>.Instance.controlSettings.useVibration = false;
                vibrationArrowLeft.SetActive(false);
                vibrationArrowRight.SetActive(false);
            }

            // true maps to index 1 and false to index 0, and the option text is looked up by the
            // index just set.
            vibrationList.SetIndex(SingletonBase<UserSettings>.Instance.controlSettings.useVibration ? 1 : 0);
            vibrationList.SetOptionText(vibrationListTextNames[vibrationList.Index]);

            // The stored sensitivity and volumes are handed to the sliders unchanged, as ratios.
            controlSensitivitySlider.SetRatio(SingletonBase<UserSettings>.Instance.controlSettings.sensitivity);

            musicSlider.SetRatio(SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume);
            soundSlider.SetRatio(SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume);
        }

        public override void Cleanup()
        {
            dismissTimer.Reset();
            base.Cleanup();
        }

        public void OnVibrationUpdate()
        {
            if(SystemInfo.supportsVibration)
            {
                // Any index other than 0 turns vibration on. When vibration is unsupported the
                // change is ignored and the setting stays off.
                SingletonBase<UserSettings>.Instance.controlSettings.useVibration = vibrationList.Index == 0 ? false : true;
                vibrationList.SetOptionText(vibrationListTextNames[vibrationList.Index]);
            }
        }

        public void OnControlSensitivityUpdate(UISlider slider)
        {
            SingletonBase<UserSettings>.Instance.controlSettings.sensitivity = slider.Ratio;
        }

        public void OnMusicUpdate(UISlider slider)
        {
            SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume = slider.Ratio;
            // The volume is stored and applied in the same step, so the new level takes effect
            // while the slider moves.
            AudioManager.SetMusicVolume(slider.Ratio);
        }

        public void OnSoundUpdate(UISlider slider)
        {
            SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume = slider.Ratio;
            AudioManager.SetSoundVolume(slider.Ratio);
        }

        public void OnCredits()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);

            MainController.Instance.isEndCredit = false;
            MainController.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.Credit);
        }

        protected override void OnBack()
        {
            if (IsFromPause)
            {
                // The pause screen is shown again with the story flag it passed in, and focus
                // index 2 is set on it.
                SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.PauseScreen,
                                                             obj =>
                                                             {
                                                                 var pauseUI = obj as UIScreenPause;
                                                                 pauseUI.Init(isPauseFromStory);
                                                                 pauseUI.InitSetFocusIndex(2);
                                                             });
            }
            else
            {
                SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.ChallengeMenuScreen,
                                                             obj =>
                                                             {
                                                                 var challengeMenuUI = obj as UIScreenChallengeMenu;
                                                                 challengeMenuUI.Init(false);
                                                             });
            }

            // Settings are saved on every back navigation, before this screen is hidden.
            SaveUtility.SaveGameData();
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
        }

        public void OnPrivacy()
        {
            // The three link handlers only open external pages in the system browser. Init shows
            // their buttons only when the screen was not opened from a pause.
            Application.OpenURL("http://publisher.example/support/privacypolicy/mobile.htm");
        }

        public void OnLicense()
        {
            Application.OpenURL("http://publisher.example/support/terms/mobile.htm");
        }

        public void OnTwitter()
        {
            Application.OpenURL("https://twitter.com/ExampleStudio");
        }

        public override void BringIn(Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
            if (sourceType == OptionSourceType.PauseSettings)
            {
                widgetsTweenScale.TweenIn();
            }

            base.BringIn(onBringInEndCallback);
        }

        public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            if (IsFromPause)
            {
                widgetsTweenScale.TweenOut();
            }

            base.Dismiss(onDismissEndCallback);
        }
    }
}
