/*
 * Base class for screens with a single focus index, moved by navigation intervals, two mapped
 * buttons and flicks along a set axis. UpdateFocusIndex wraps or clamps the index against
 * TotalCount. It calls OnFocusChange and plays the move sound only when the index actually
 * changes. InitSetFocusIndex sets the index directly and calls OnInitFocusChange instead, with no
 * sound. The touch dispatcher is registered in Init and unregistered in Cleanup, and the flick
 * handler is attached in BringIn and detached in Dismiss.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenTab : UIScreen
	{
        public bool isLoop;
        public NavigationType positiveNavigation;
        public NavigationType negativeNavigation;
        public UniButtonCode positiveButton;
        public UniButtonCode negativeButton;
        public bool useFlick;
        public Vector2 positiveFlickDirection;
        public float flickDirectionThreshould = 0.2f;

        protected int focusIndex;
        /// <summary>
        /// Subclasses override this to supply the number of focusable entries, which is the range
        /// for wrapping and clamping.
        /// </summary>
        protected virtual int TotalCount
        {
            get { return 0; }
        }
        protected TouchEventDispatcher touchDispatcher;
        /// <summary>
        /// When false, UpdateFocusIndex returns before doing anything.
        /// </summary>
        protected bool canUpdateFocusIndex = true;

        public void InitSetFocusIndex(int focusIndex)
        {
            this.focusIndex = focusIndex;
            OnInitFocusChange();
        }

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                touchDispatcher = new TouchEventDispatcher();
                // Normalized once so the dot product in OnFlick is not scaled by the axis length.
                positiveFlickDirection.Normalize();
            }
            base.InitOnce();
        }

		public override void Init()
		{
			// Init resets the focus to 0, so subclasses that restore a different focus must do so
			// after calling base.Init.
			focusIndex = 0;
            UniInput.RegisterTouchListener(touchDispatcher);
            base.Init();
		}

        public override void Cleanup()
        {
            UniInput.UnregisterTouchListener(touchDispatcher);
            base.Cleanup();
        }

        public override void BringIn(System.Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
        {
            touchDispatcher.onFlickEvent += OnFlick;
            base.BringIn(onBringInEndCallback);
        }

        public override void Dismiss(System.Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            touchDispatcher.onFlickEvent -= OnFlick;
            base.Dismiss(onDismissEndCallback);
        }

        #region Interval
        protected override void OnNavigationInterval(NavigationType navigationType)
        {
            // The two checks are independent rather than else-if, and each may call
            // UpdateFocusIndex.
            if (navigationType == negativeNavigation)
            {
                UpdateFocusIndex(-1);
            }

            if (navigationType == positiveNavigation)
            {
                UpdateFocusIndex(1);
            }
            base.OnNavigationInterval(navigationType);
        }

        protected override void Update()
        {
            // The buttons are read only while the screen is not being dismissed, is not locked,
            // and has control.
            if (!isInDismissProcess && !isLockControl && isControlActive)
            {
                if (UniInput.GetButtonDown(UniInput.currentControllerID, positiveButton))
                {
                    UpdateFocusIndex(1);
                }

                if (UniInput.GetButtonDown(UniInput.currentControllerID, negativeButton))
                {
                    UpdateFocusIndex(-1);
                }
            }
            base.Update();
        }
        #endregion
        /// <summary>
        /// For example, with TotalCount 4, focus 3 and delta +1, looping gives 0. Without looping
        /// the value clamps back to 3, so neither OnFocusChange nor the sound fires.
        /// </summary>
        protected virtual void UpdateFocusIndex(int delta)
        {
            if (!canUpdateFocusIndex)
            {
                return;
            }

            int newFocusIndex = focusIndex;
            if (isLoop)
            {
                newFocusIndex = MathUtil.Repeat(newFocusIndex + delta, TotalCount);
            }
            else
            {
                newFocusIndex = Mathf.Clamp(newFocusIndex + delta, 0, TotalCount - 1);
            }
            if (newFocusIndex != focusIndex)
            {
                focusIndex = newFocusIndex;
                OnFocusChange();
                AudioManager.PlayMenuMoveSound();
            }
        }

        public virtual void OnFocusChange()
		{

		}

		public virtual void OnInitFocusChange()
		{

		}

        #region UICallback
        private void OnFlick(FlickInfo flickInfo)
        {
            if (useFlick && flickInfo.type != UniTouchType.RearTouch)
            {
                if (flickInfo.type != UniTouchType.ControllerTouch
                    || flickInfo.controllerNum == 0)
                {
                    // The flick is projected onto the positive axis. Its magnitude must pass the
                    // threshold, and its sign picks the direction. With the default threshold of
                    // 0.2, a flick perpendicular to the axis is ignored.
                    float dotResult = Vector2.Dot(flickInfo.direction, positiveFlickDirection);
                    if (Mathf.Abs(dotResult) > flickDirectionThreshould)
                    {
                        if (dotResult > 0)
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
        #endregion
    }
}
