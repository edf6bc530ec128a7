/*
 * Vertical list of buttons for choosing a mode. Init focuses the first button, Up and Down
 * navigation move the focus within the list, and focus set from elsewhere is synced back into the
 * selected index. OnModeSelect stores the chosen button's widget name and dismisses the screen.
 * When the dismiss finishes, OnDismissEnd hands that name to modeSelectEndCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenModeSelect : UIScreen
    {
        public List<UIButton> buttons = new List<UIButton>();

        /// <summary>
        /// Called from OnDismissEnd with the stored button name. It may be left null.
        /// </summary>
        public Action<string> modeSelectEndCallback;

        public Renderer backgroundVisual;

        /// <summary>
        /// Index into buttons of the focused button, kept in step with currentUIWidget by
        /// UpdateFocus and OnWidgetSetFocus.
        /// </summary>
        int selected;
        string selectedButtonName;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
            }

            base.InitOnce();
        }

        public override void Init()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Init();
            }

            selected = 0;

            // Index 0 is read directly here, so the list needs at least one button.
            currentUIWidget = buttons[selected];
            currentUIWidget.SetFocus(true);

            base.Init();
        }

        public override void Cleanup()
        {
            if (currentUIWidget != null)
            {
                currentUIWidget.SetFocus(false);
            }

            currentUIWidget = null;

            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Cleanup();
            }

            base.Cleanup();
        }

        protected override void OnNavigationInterval(NavigationType navigationType)
        {
            switch (navigationType)
            {
                case NavigationType.Up:
                    // Clamps rather than wraps. With 3 buttons, Up at index 0 stays at 0 and Down
                    // at index 2 stays at 2, yet focus is reapplied and the move sound still
                    // plays.
                    selected = Mathf.Clamp(--selected, 0, buttons.Count - 1);
                    UpdateFocus();
                    AudioManager.PlayMenuMoveSound();
                    break;

                case NavigationType.Down:
                    selected = Mathf.Clamp(++selected, 0, buttons.Count - 1);
                    UpdateFocus();
                    AudioManager.PlayMenuMoveSound();
                    break;
            }
            
            base.OnNavigationInterval(navigationType);
        }

        public override void BringIn(Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
            base.BringIn(onBringInEndCallback);
        }

        public override void OnDismissEnd()
        {
            if (modeSelectEndCallback != null)
            {
                modeSelectEndCallback(selectedButtonName);
            }

            base.OnDismissEnd();
        }

        public override void OnWidgetSetFocus(UIWidget widget)
        {
            var button = widget as UIButton;

            if (button != null)
            {
                // A widget that is not in the list gives -1 and leaves the selection unchanged.
                var index = buttons.IndexOf(button);
                if (index >= 0)
                {
                    selected = index;
                }
            }

            base.OnWidgetSetFocus(widget);
        }

        void UpdateFocus()
        {
            if (currentUIWidget != null)
            {
                currentUIWidget.SetFocus(false);
            }

            currentUIWidget = buttons[selected];
            currentUIWidget.SetFocus(true);
        }

        void OnModeSelect()
        {
            // The name stays stored until the next selection. A dismiss without a new selection
            // passes the previous name, or null if none was ever chosen.
            selectedButtonName = buttons[selected].widgetName;
            Dismiss();
        }
    }
}
