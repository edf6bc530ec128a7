/*
 * Volume settings screen with music and sound sliders. Init loads the slider ratios from the saved
 * user settings, and each slider update writes its ratio back to the settings and applies it
 * through AudioManager. Init(sourceType, isPauseFromStory) records whether the screen was opened
 * from the pause menu, which picks the background and decides what OnBack passes on. BringIn and
 * Dismiss run a pan tween, and IsBringInEnd and IsDismissEnd report completion once that tween
 * stops.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenVolumeSettings : UIScreenWidgetList
    {
        public UISlider musicSlider;
        public UISlider soundSlider;
        
        public UIMoveHelperPan moveHelper;

        public GameObject pauseBackground;
        public GameObject mainMenuBackground;

        OptionSourceType sourceType;
        bool isPauseFromStory;

        /// <summary>
        /// Both transitions count as finished as soon as the pan helper is no longer tweening.
        /// </summary>
        protected override bool IsBringInEnd
        {
            get { return !moveHelper.IsInTween; }
        }

        protected override bool IsDismissEnd
        {
            get { return !moveHelper.IsInTween; }
        }

        protected bool IsFromPause
        {
            get
            {
                // Either pause source counts as coming from pause; every other source uses the
                // main menu background.
                return sourceType == OptionSourceType.PauseSettings || sourceType == OptionSourceType.Pause;
            }
        }

        public override void InitOnce ()
        {
            if (!isInitOnceDone)
            {
            }

            base.InitOnce();
        }

        public override void Init ()
        {
            musicSlider.SetRatio(SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume);
            soundSlider.SetRatio(SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume);
            
            base.Init();
        }

        public void Init(OptionSourceType sourceType, bool isPauseFromStory)
        {
            this.sourceType = sourceType;
            this.isPauseFromStory = isPauseFromStory;

            pauseBackground.SetActive(IsFromPause);
            mainMenuBackground.SetActive(!IsFromPause);
        }

        public override void Cleanup ()
        {
            musicSlider.Cleanup();
            soundSlider.Cleanup();
            
            base.Cleanup();
        }

        public void OnMusicUpdate(UISlider slider)
        {
            // Stores the ratio in the user settings and applies it at once through AudioManager.
            SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume = slider.Ratio;
            AudioManager.SetMusicVolume(slider.Ratio);
        }

        public void OnSoundUpdate(UISlider slider)
        {
            SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume = slider.Ratio;
            AudioManager.SetSoundVolume(slider.Ratio);
        }

        void OnBack()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
            // Returns to the option screen: PauseSettings collapses to Pause, any non-pause source
            // becomes MainMenu, and focus is placed on widget index 2.
            SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.OptionScreen, obj =>
            {
                UIScreenOption screen = obj as UIScreenOption;
                screen.Init(
                    IsFromPause ? OptionSourceType.Pause : OptionSourceType.MainMenu, 
                    isPauseFromStory);
                screen.InitSetFocusIndex(2);
            });
        }

        /// <summary>
        /// Does not call the base BringIn, so the widget list's flick subscription is not made for
        /// this screen; every widget is made non-interactive for the transition.
        /// </summary>
        public override void BringIn (System.Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
            isInBringInProcess = true;
            this.onBringInEndCallback = onBringInEndCallback;
            moveHelper.TweenIn ();
            for(int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive (false);
			}
        }

        public override void Dismiss (System.Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            isInDismissProcess = true;
            this.onDismissEndCallback = onDismissEndCallback;
            moveHelper.TweenOut ();
            for(int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive (false);
			}
        }
    }
}
