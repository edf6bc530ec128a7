/*
 * Menu screen holding an ordered list of widgets, one of which has focus at a time. Navigation
 * events, and optionally touch flicks, step the focus index forward or back, either wrapping
 * around or clamping at the ends, and can skip disabled widgets. Each successful move updates the
 * current widget, calls the OnFocusChange hook and plays a menu sound. Init and Cleanup manage the
 * widgets and the touch listener, while BringIn and Dismiss attach and detach the flick handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenWidgetList : UIScreen
    {
        /// <summary>
        /// An extra pair of navigation inputs, treated the same way as positiveNavigation and
        /// negativeNavigation.
        /// </summary>
        [Serializable]
        public class NavigationBlock
        {
            public NavigationType positiveNavigation;
            public NavigationType negativeNavigation;
        }

        public bool isLoop;
        public NavigationType positiveNavigation;
        public NavigationType negativeNavigation;
        
        public List<UIWidget> widgets = new List<UIWidget>();

        public NavigationBlock[] alternativeNavigationMethods;

		public bool useFlick;
        public Vector2 positiveFlickDirection;
		/// <summary>
		/// The smallest absolute dot product between a flick and positiveFlickDirection that still
		/// counts as a flick.
		/// </summary>
		public float flickDirectionThreshould = 0.2f;

        public bool skipInactiveWidigets;

        protected int focusIndex;
        protected TouchEventDispatcher touchDispatcher;

        /// <summary>
        /// Init resets focusIndex to 0, so this must be called after Init to take effect;
        /// OnInitFocusChange runs before the current widget is switched.
        /// </summary>
        public void InitSetFocusIndex(int focusIndex)
        {
            this.focusIndex = focusIndex;
            OnInitFocusChange();
            currentUIWidget = widgets[focusIndex];
        }

        public override void InitOnce ()
        {
            if (!isInitOnceDone)
            {
				touchDispatcher = new TouchEventDispatcher();
                // Normalised once so that the dot product in OnFlick compares against a
                // unit-length axis.
                positiveFlickDirection.Normalize();
            }

            base.InitOnce();
        }

        public override void Init ()
        {
            for (int i = 0; i < widgets.Count; i++)
                widgets[i].Init();

            focusIndex = 0;

            if (currentUIWidget != null) // 이미 SetFocus를 한 widget이 있는 경우
            {
                currentUIWidget.SetFocus(false, true);
            }
            
            currentUIWidget = widgets[focusIndex];

			// Registered on each Init and removed in Cleanup; flicks reach OnFlick only between
			// BringIn and Dismiss.
			UniInput.RegisterTouchListener(touchDispatcher, true);

            base.Init();
        }

        public override void Cleanup ()
        {
            if (currentUIWidget != null)
            {
                currentUIWidget.SetFocus(false);
            }
            
            currentUIWidget = null;

            for (int i = 0; i < widgets.Count; i++)
                widgets[i].Cleanup();

			UniInput.UnregisterTouchListener(touchDispatcher);

            base.Cleanup();
        }

        public override void BringIn(Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
			touchDispatcher.onFlickEvent += OnFlick;
            base.BringIn(onBringInEndCallback);
        }

        public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
			touchDispatcher.onFlickEvent -= OnFlick;
            base.Dismiss(onDismissEndCallback);
        }

        protected override void OnNavigationInterval (NavigationType navigationType)
        {
            if (navigationType == negativeNavigation)
            {
                UpdateFocusIndex(-1);
            }

            if (navigationType == positiveNavigation)
            {
                UpdateFocusIndex(1);
            }

            // Every matching pair moves the focus, so an input listed both as primary and in an
            // alternative block moves two steps.
            for (int i = 0; i < alternativeNavigationMethods.Length; i++)
            {
                if (navigationType == alternativeNavigationMethods[i].negativeNavigation)
                {
                    UpdateFocusIndex(-1);
                }

                if (navigationType == alternativeNavigationMethods[i].positiveNavigation)
                {
                    UpdateFocusIndex(1);
                }
            }
            
            base.OnNavigationInterval (navigationType);
        }

        /// <summary>
        /// Tries up to widgets.Count steps of delta from the current index. Without isLoop the
        /// index is clamped, so at an end the candidate equals focusIndex and nothing happens; with
        /// isLoop the index comes from MathUtil.Repeat over the count. With skipInactiveWidigets,
        /// disabled candidates are passed over: with 4 widgets, focus 1, widget 2 disabled and
        /// delta +1, candidate 2 is skipped and focus becomes 3. If no candidate qualifies, the
        /// index stays the same and no sound plays.
        /// </summary>
        protected virtual void UpdateFocusIndex(int delta)
        {
            int focusIndexPrev = focusIndex;

            for (int i = 0; i < widgets.Count; i++)
            {
                if (isLoop)
                {
                    focusIndexPrev = MathUtil.Repeat(focusIndexPrev + delta, widgets.Count);
                }
                else
                {
                    focusIndexPrev = Mathf.Clamp(focusIndexPrev + delta, 0, widgets.Count - 1);
                }

                if (focusIndexPrev == focusIndex)
                    break;

                if (!skipInactiveWidigets || widgets[focusIndexPrev].IsEnabled)
                {
                    focusIndex = focusIndexPrev;
                    UpdateFocus();
                    OnFocusChange();
                    AudioManager.PlayMenuMoveSound();
                    break;
                }
            }
        }

        protected override bool OnConfirm ()
        {
            bool result = base.OnConfirm();

            if (result)
            {
                AudioManager.PlayMenuSelectSound();
            }

            return result;
        }

        public override void OnWidgetSetFocus (UIWidget widget)
        {
            base.OnWidgetSetFocus (widget);

            if (widget != null)
            {
                int newFocusIndex = widgets.IndexOf (widget);

                // Widgets not in the list (IndexOf gives -1) and refocusing the same widget are
                // ignored; this path plays no sound.
                if (newFocusIndex >= 0 && newFocusIndex != focusIndex)
                {
                    focusIndex = newFocusIndex;
                    OnFocusChange ();
                }
            }
        }

        public virtual void OnFocusChange()
        {
        }

        public virtual void OnInitFocusChange()
        {
        }

        void UpdateFocus()
        {
            currentUIWidget = widgets[focusIndex];
        }

        protected virtual void OnFlick(FlickInfo flickInfo)
		{
			if (useFlick)
			{
				// Rear touches, and controller touches from any controller other than 0, are
				// ignored.
				if (flickInfo.type == UniTouchType.RearTouch)
					return;

				if (flickInfo.type == UniTouchType.ControllerTouch && flickInfo.controllerNum != 0)
					return;

			    float dot = Vector2.Dot(flickInfo.direction, positiveFlickDirection);

				// For example, with positiveFlickDirection (0,1), a flick of (0,1) gives 1 and
				// moves +1, (0,-1) gives -1 and moves -1, and (1,0) gives 0, which is ignored at
				// the default threshold of 0.2.
				if (Mathf.Abs(dot) > flickDirectionThreshould)
				{
					if (dot > 0)
					{
                        UpdateFocusIndex(1);
                    }
                    else
                    {
                        UpdateFocusIndex(-1);
                    }
                }
            }
        }
    }
}
