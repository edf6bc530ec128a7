/*
 * Control options screen. Init reads sensitivity, dragon Y inversion and vibration from
 * UserSettings into a slider and two arrow lists, and the update callbacks write each change
 * straight back. Init(sourceType, isPauseFromStory) picks the pause or main-menu background, and
 * OnBack reopens the option screen with the matching source. BringIn and Dismiss run the panel's
 * move tween and lock every widget, and IsBringInEnd and IsDismissEnd report completion once that
 * tween stops.
 */
using System;
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenControlSettings : UIScreenWidgetList
    {
        private OptionSourceType sourceType;
        private bool isPauseFromStory;

        //!PUBLIC REFERENCES
        public UISlider controlSensitivitySlider;
        public UIListArrowText dragonInvertList;
        public UIListArrowText vibrationList;
        public UIMoveHelperPan moveHelper;
        public GameObject pauseBackground;
        public GameObject mainMenuBackground;

        /// <summary>
        /// Index 0 means off and index 1 means on, matching how Init and the update callbacks
        /// convert between list index and bool.
        /// </summary>
        private string[] dragonInvertTextNames = new string[]{"GLOBAL_OFF", "GLOBAL_ON"};
        private string[] vibrationTextNames = new string[]{"GLOBAL_OFF", "GLOBAL_ON"};

        //!PRIVATE VARIABLES
        protected override bool IsBringInEnd { get { return !moveHelper.IsInTween; } }
        protected override bool IsDismissEnd { get { return !moveHelper.IsInTween; } }

        /// <summary>
        /// Both pause sources count as pause; for example, PauseSettings shows pauseBackground and
        /// OnBack reopens the option screen as Pause.
        /// </summary>
        protected bool IsFromPause { get { return sourceType == OptionSourceType.PauseSettings || sourceType == OptionSourceType.Pause; } }

        #region INIT
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                //Init the listify lists
                dragonInvertList.SetCount(dragonInvertTextNames.Length);

                // vibrationList may be left unassigned, in which case InitOnce and Init skip it.
                if (vibrationList != null)
                {
                    vibrationList.SetCount(vibrationTextNames.Length);
                }

            }

            base.InitOnce();
        }

        public override void Init()
        {
            //Init the sliders positions
            controlSensitivitySlider.SetRatio(SingletonBase<UserSettings>.Instance.controlSettings.sensitivity);

            //Init the listify lists
            dragonInvertList.SetIndex(SingletonBase<UserSettings>.Instance.controlSettings.isDragonInverseY ? 1 : 0);
            // The option label follows the index just set; for example, isDragonInverseY true
            // gives index 1 and GLOBAL_ON.
            dragonInvertList.SetOptionText(dragonInvertTextNames[dragonInvertList.Index]);

            if (vibrationList != null)
            {
                vibrationList.SetIndex(SingletonBase<UserSettings>.Instance.controlSettings.useVibration ? 1 : 0);
                vibrationList.SetOptionText(vibrationTextNames[vibrationList.Index]);
            }
            
            base.Init();
        }


        public void Init(OptionSourceType sourceType, bool isPauseFromStory)
        {
            this.sourceType = sourceType;
            this.isPauseFromStory = isPauseFromStory;

            pauseBackground.SetActive(IsFromPause);
            mainMenuBackground.SetActive(!IsFromPause);
        }

        #endregion

        public override void Cleanup()
        {
            controlSensitivitySlider.Cleanup();

            base.Cleanup();
        }

        public void OnControlSensitivityUpdate(UISlider slider)
        {
            SingletonBase<UserSettings>.Instance.controlSettings.sensitivity = slider.Ratio;
        }

        public void OnDragonInvertUpdate()
        {
            SingletonBase<UserSettings>.Instance.controlSettings.isDragonInverseY = dragonInvertList.Index == 0 ? false : true;
            dragonInvertList.SetOptionText(dragonInvertTextNames[dragonInvertList.Index]);
        }

        public void OnVibrationUpdate()
        {
            SingletonBase<UserSettings>.Instance.controlSettings.useVibration = vibrationList.Index == 0 ? false : true;
            vibrationList.SetOptionText(vibrationTextNames[vibrationList.Index]);
        }

        private void OnBack()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this, null);

            SingletonBase<UIManagerGame>.Instance.ShowUI(UIScreenType.OptionScreen, delegate (UIScreenBase<UIScreenType> obj)
            {
                UIScreenOption optionScreen = obj as UIScreenOption;
                // Returns to the option screen with focus index 3 and passes isPauseFromStory
                // through unchanged.
                optionScreen.Init(IsFromPause ? OptionSourceType.Pause : OptionSourceType.MainMenu, isPauseFromStory);
                optionScreen.InitSetFocusIndex(3);
            });
        }

        #region SHOW/HIDE
        public override void BringIn(Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
            // Does not call the base BringIn: it sets the flag and callback itself and leaves
            // completion to IsBringInEnd.
            isInBringInProcess = true;
            this.onBringInEndCallback = onBringInEndCallback;

            moveHelper.TweenIn();

            //Lock all widgets
            for (int i = 0; i < uiWidgetList.Count; ++i)
            {
                uiWidgetList[i].SetInteractive(false);
            }

        }

        public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            // Mirrors BringIn, so widgets stay locked for the whole exit tween.
            isInDismissProcess = true;
            this.onDismissEndCallback = onDismissEndCallback;

            moveHelper.TweenOut();

            //Lock all widgets
            for (int i = 0; i < uiWidgetList.Count; ++i)
            {
                uiWidgetList[i].SetInteractive(false);
            }
        }
        #endregion
    }
} // namespace TelmeLor
