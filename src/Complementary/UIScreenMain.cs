/*
 * Main menu screen whose handlers hide the menu and then move to another game state or screen
 * through the main controller's state machine and the UI manager. The challenge, credits and
 * cancel handlers switch state right after HideUI. The how-to-play handler only sets a flag, and
 * OnDismissEnd switches to tutorial mode once the hide has finished. Init clears that flag each
 * time the menu is set up.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenMain : UIScreenWidgetListBackgroundFade
    {
        /// <summary>
        /// Set only by OnHowToPlay. OnDismissEnd reads it to decide whether the finished hide leads
        /// into tutorial mode.
        /// </summary>
        bool isToTutorial;

        public override void Init()
        {
            isToTutorial = false;

            base.Init();
        }

        public void OnStory()
        {
        }

        public void OnChallenge()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
            SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.DifficultySelect);
        }

        public void OnOption()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
            // The callback receives the screen that was shown, casts it to the option screen and
            // sets it up as opened from the main menu rather than from a pause.
            SingletonBase<UIManagerGame>.Instance.ShowUI( UIScreenType.OptionScreen,
                                                          obj =>
                                                          {
                                                              var optionUI = obj as UIScreenOption;
                                                              optionUI.Init(OptionSourceType.MainMenu, false);
                                                          });
        }

        public void OnHowToPlay()
        {
            isToTutorial = true;

            SingletonBase<UIManagerGame>.Instance.HideUI(this);
        }

        public void OnCredits()
        {
            SingletonBase<UIManagerGame>.Instance.HideUI(this);

            MainController.Instance.isEndCredit = false;
            MainController.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.Credit);
        }

        protected override bool OnCancel()
        {
            // Clears focus from the current widget before the menu goes away. The cancel path then
            // returns to the intro state and still passes back the base result.
            currentUIWidget.SetFocus(false);
            SingletonBase<UIManagerGame>.Instance.HideUI(this);
            SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.Intro);

            return base.OnCancel();
        }

        public override void OnDismissEnd()
        {
            if (isToTutorial)
            {
                SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.TutorialMode);
            }

            base.OnDismissEnd();
        }
    }
}
