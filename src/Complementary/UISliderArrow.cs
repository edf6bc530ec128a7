/*
 * An integer slider with left and right arrows and a number label that shows baseNum scaled by
 * Ratio. Enabled and focus state drive a scale tween on the text and alpha tweens on the arrow,
 * glow and light background; the Init callbacks apply these instantly and the change callbacks
 * apply them over time. Reaching full alpha while focused starts Blink on the glow and background.
 * A tap steps the value once and starts a hold helper, hold callbacks repeat steps through it, and
 * release stops it, while soundTimer throttles the repeated move sounds. BringIn and Dismiss fade
 * the whole widget and run bringInDismissTimer so the end checks wait for the fade.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UISliderArrow : UISliderIntBasic
    {
        public UITweenAlpha arrowTweenAlpha;


        public UITweenAlpha arrowGlowTweenAlpha;
        public UITweenAlpha lightBgTweenAlpha;

        public float tweenAlphaTime;

        public Vector3 focusScale;
        public Vector3 normalScale;
        public float tweenScaleTime;

        public UITweenScale textTweenScale;

        // 用以拉进拉出整体物体
        public UITweenAlpha baseTweenAlpha;

        public UIButtonAuxArrow leftArrow;
        public UIButtonAuxArrow rightArrow;

        public float bringInTime;
        public float dismissTime;

        public TextMesh numText;
        public int baseNum;

        protected int count;

        /// <summary>
        /// Each arrow has its own helper, so holding one side shares no state with the other.
        /// </summary>
        HoldTimerHelper leftHoldTimerHelper = new HoldTimerHelper(0.4f, 0.03f);
        HoldTimerHelper rightHoldTimerHelper = new HoldTimerHelper(0.4f, 0.03f);

        /// <summary>
        /// While this timer is running, PlaySoundWithCooldown plays nothing.
        /// </summary>
        GeneralTimer soundTimer = new GeneralTimer(true);

        protected GeneralTimer bringInDismissTimer = new GeneralTimer(true);

        /// <summary>
        /// Bring-in counts as finished only once this class's fade timer has stopped and the base
        /// also reports the end.
        /// </summary>
        public override bool IsBringInEnd
        {
            get
            {
                return !bringInDismissTimer.IsStarted && base.IsBringInEnd;
            }
        }

        public override bool IsDismissEnd
        {
            get
            {
                return !bringInDismissTimer.IsStarted && base.IsDismissEnd;
            }
        }

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                textTweenScale.InitOnce();
                arrowTweenAlpha.InitOnce();
                arrowGlowTweenAlpha.InitOnce();

                lightBgTweenAlpha.InitOnce();

                baseTweenAlpha.InitOnce();

                // The tween components are initialized first because these calls tween them. A
                // duration of 0 sets the starting look at once.
                UpdateScale(0f);
                UpdateArrowAndBg(0f);
                UpdateBlockPos();
            }

            base.InitOnce();
        }

        public override void Init()
        {
            leftArrow.SetFocus(false, true);
            rightArrow.SetFocus(false, true);

            // The cast truncates: baseNum 100 with Ratio 0.999 shows "99".
            numText.text = ((int)(baseNum * Ratio)).ToString();

            base.Init();

           
        }

        public override void OnEnabledChange(bool value)
        {
            UpdateScale(tweenScaleTime);
            UpdateArrowAndBg(tweenAlphaTime);

            base.OnEnabledChange(value);
        }

        public override void OnInitEnabled(bool value)
        {
            UpdateScale(0f);
            UpdateArrowAndBg(0f);

            base.OnInitEnabled(value);
        }

        public override void OnFocusChange(bool value)
        {
            UpdateScale(tweenScaleTime);
            UpdateArrowAndBg(tweenAlphaTime);

            rightArrow.SetArrowBlink(value);
            leftArrow.SetArrowBlink(value);

            base.OnFocusChange(value);
        }

        public override void OnInitFocus(bool value)
        {
            UpdateScale(0f);
            UpdateArrowAndBg(0f);

            rightArrow.SetArrowBlink(value);
            leftArrow.SetArrowBlink(value);

            base.OnInitFocus(value);
        }

        public override void OnValueChange()
        {
            numText.text = ((int)(baseNum * Ratio)).ToString();

            base.OnValueChange();
        }

        public override void NavigateInterval(NavigationType direction)
        {
            // The whole body is gated, so while control is inactive base navigation is skipped
            // too.
            if (IsControlActive)
            {
                if (direction == positiveDirection)
                {
                    rightArrow.PunchFocus();

                    AudioManager.PlayMenuMoveSound();
                }
                if (direction == negativeDirection)
                {
                    leftArrow.PunchFocus();

                    AudioManager.PlayMenuMoveSound();
                }

                base.NavigateInterval(direction);
            }
        }

        #region UI操作响应
        /// <summary>
        /// A tap steps once and plays its sound without the cooldown. Repeats while held come only
        /// through the helper's Update callback.
        /// </summary>
        public void OnArrowLeft()
        {
            SetValue(false);
            AudioManager.PlayMenuMoveSound();

            leftHoldTimerHelper.Start();
        }

        public void OnArrowRight()
        {
            SetValue(true);
            AudioManager.PlayMenuMoveSound();

            rightHoldTimerHelper.Start();
        }

        public void OnArrowLeftHold()
        {
            // The helper decides when the callback fires. Each firing steps the value and plays a
            // sound throttled to 0.2s.
            leftHoldTimerHelper.Update(() =>
            {
                SetValue(false);
                PlaySoundWithCooldown(0.2f);
            });
        }

        public void OnArrowRightHold()
        {
            rightHoldTimerHelper.Update(() =>
            {
                SetValue(true);
                PlaySoundWithCooldown(0.2f);
            });
        }

        void PlaySoundWithCooldown(float time)
        {
            // For example, with a 0.2s cooldown, calls at 0s, 0.1s and 0.25s play sound at 0s and
            // at 0.25s, once the timer has run its time.
            if (!soundTimer.IsStarted)
            {
                soundTimer.Start(time);
                AudioManager.PlayMenuMoveSound();
            }
        }

        public void OnArrowLeftOut()
        {
            leftHoldTimerHelper.Stop();
        }

        public void OnArrowRightOut()
        {
            rightHoldTimerHelper.Stop();
        }

        public override void SetValue(Vector3 touchWorldPos)
        {
            // Value is compared before and after, so the sound plays only when a touch actually
            // changes it.
            int o = Value;

            base.SetValue(touchWorldPos);

            if (o != Value)
            {
                PlaySoundWithCooldown(0.3f);
            }
        }


        #endregion

        void UpdateScale(float time)
        {
            // 缩放文本几何中心
            if (textTweenScale != null)
            {
                // A disabled slider always uses normalScale; focusScale applies only when the
                // slider is enabled and focused.
                if (isEnabled)
                {
                    if (isFocus)
                    {
                        textTweenScale.Tween(focusScale, time, TweenType.QuadOut);
                    }
                    else if (!isFocus)
                    {
                        textTweenScale.Tween(normalScale, time, TweenType.QuadOut);
                    }
                }
                else
                {
                    textTweenScale.Tween(normalScale, time, TweenType.QuadOut);
                }
            }
        }

        void UpdateArrowAndBg(float time)
        {
            // Alpha rises to 1 only when enabled and focused, and only that path passes StartBlink
            // as the completion callback.
            if (isEnabled)
            {
                if (isFocus)
                {
                    arrowTweenAlpha.Tween(1f, time, TweenType.QuadOut);
                    arrowGlowTweenAlpha.Tween(1f, time, TweenType.QuadOut, StartBlink);
                    lightBgTweenAlpha.Tween(1f, time, TweenType.QuadOut);
                }
                else if (!isFocus)
                {
                    arrowTweenAlpha.Tween(0f, time, TweenType.QuadOut);
                    arrowGlowTweenAlpha.Tween(0f, time, TweenType.QuadOut);
                    lightBgTweenAlpha.Tween(0f, time, TweenType.QuadOut);
                }
            }
            else
            {
                arrowTweenAlpha.Tween(0f, time, TweenType.QuadOut);
                arrowGlowTweenAlpha.Tween(0f, time, TweenType.QuadOut);
                lightBgTweenAlpha.Tween(0f, time, TweenType.QuadOut);
            }
        }

        /// <summary>
        /// This runs after the glow's fade-in completes and switches the glow and background from a
        /// fixed alpha to blinking.
        /// </summary>
        void StartBlink(UITweenBase tween)
        {
            arrowGlowTweenAlpha.Blink(1f, 0.3f, 1.8f, 1f, TweenType.Linear, TweenType.Linear);
            lightBgTweenAlpha.Blink(1f, 0.8f, 1.8f, 1f, TweenType.Linear, TweenType.Linear);
        }

        #region 拉近拉远

        public override void BringIn()
        {
            // The whole widget fades from 0 to 1 over bringInTime.
            baseTweenAlpha.Tween(0f, 1f, bringInTime, TweenType.QuadOut);

            if (isFocus)
            {
                arrowTweenAlpha.Tween(0f, 1f, bringInTime, TweenType.QuadOut);
                arrowGlowTweenAlpha.Tween(0f, 1f, bringInTime, TweenType.QuadOut, StartBlink);
                lightBgTweenAlpha.Tween(0f, 1f, bringInTime, TweenType.QuadOut);
            }
            else
            {
                // When unfocused, the arrows, glow and background are snapped to 0 with zero
                // duration, so they stay hidden during the fade-in.
                arrowTweenAlpha.Tween(0f, 0f, TweenType.QuadOut);
                arrowGlowTweenAlpha.Tween(0f, 0f, TweenType.QuadOut);
                lightBgTweenAlpha.Tween(0f, 0f, TweenType.QuadOut);
            }

            // Until this timer ends, IsBringInEnd stays false.
            bringInDismissTimer.Start(bringInTime);

            base.BringIn();
        }

        public override void Dismiss()
        {
            arrowTweenAlpha.Tween(0f, dismissTime, TweenType.QuadOut);
            arrowGlowTweenAlpha.Tween(0f, dismissTime, TweenType.QuadOut);
            baseTweenAlpha.Tween(0f, dismissTime, TweenType.QuadOut);
            lightBgTweenAlpha.Tween(0f, dismissTime, TweenType.QuadOut);

            // Until this timer ends, IsDismissEnd stays false.
            bringInDismissTimer.Start(dismissTime);

            base.Dismiss();
        }

        #endregion
    }
}
