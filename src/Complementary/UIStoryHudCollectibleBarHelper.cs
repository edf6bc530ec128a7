/*
 * Drives a HUD collectible bar whose look comes from its own material's shader parameters. An icon
 * slides between start and end points, and two scale tweens track star progress. TweenBarRatio
 * starts barUpdateTimer, whose update and finish callbacks write the fill ratio to _Ratio. Update
 * watches that ratio, starting the icon blink when it reaches exactly 1. When the ratio leaves 1,
 * Update punches the icon, unless a red flash is still running. InitDragon fills the bar in
 * reverse and drains it over twice the normal time, while dragonUpdateTimer eases softness back
 * and then re-enables blinking.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIStoryHudCollectibleBarHelper : MonoBehaviourBase
    {
        public Renderer barRend;
        public UITweenScale barTweenScale;
        public UITweenScale barTweenScaleSnd;
        public UITweenLocalPosition iconTweenLocalPos;
        public CollectibleCircle icon;
        public Color normalColor;
        public Color greenColor;
        public Texture2D greenTex;
        public Texture2D normalTex;
        public Texture2D backgroundTex;
        public float normalSoftness;
        public float greenSoftness;
        public Vector3 minScale;
        public Vector3 maxScale;
        public Vector3 sndMinScale;
        public Vector3 sndMaxScale;
        public Transform startPoint;
        public Transform endPoint;

        public float normalTweenTime;
        public float starTweenTime;
        public float normalOffsetBack;
        public float dragonOffsetBack;

        private GeneralTimer barUpdateTimer = new GeneralTimer();
        private GeneralTimer redTimer = new GeneralTimer();
        private GeneralTimer dragonUpdateTimer = new GeneralTimer();
        /// <summary>
        /// The fill currently shown, in 0..1. It is written by the bar timer callbacks, SetRatio
        /// and InitDragon.
        /// </summary>
        private float ratio;
        private bool isBlinking;

        private Material barMat;
        private float barTweenRatioStart;
        private float barTweenRatioEnd;
        private TweenType barTweenRatioType;

        private Vector3 targetScale;
        private Vector3 targetLocalPos;
        private Vector3 startPointLocalPos;
        private Vector3 endPointLocalPos;
        private Vector3 endPointPos;

        /// <summary>
        /// Suppresses the full-bar blink. SetGreen and InitDragon set it, and the dragon timer's
        /// finish callback and Init clear it.
        /// </summary>
        private bool noBlink;
        private bool isPaintStart;
        private bool isInPaint;

        public Vector3 IconPos
        {
            get { return iconTweenLocalPos.transform.position; }
        }

        public Vector3 EndPointPos
        {
            get { return endPointPos; }
        }

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                icon.InitOnce();
                icon.Init(normalColor, greenColor);

                barTweenScale.InitOnce();
                barTweenScaleSnd.InitOnce();
                iconTweenLocalPos.InitOnce();

                // Renderer.material returns a per-renderer instance, which OnDestroy destroys. The
                // point positions are captured once, so later moves of the point transforms are
                // not picked up.
                barMat = barRend.material;
                startPointLocalPos = startPoint.localPosition;
                endPointLocalPos = endPoint.localPosition;
                endPointPos = endPoint.position;
            }
            base.InitOnce();
        }

        public override void Init()
        {
            icon.Init();
            ratio = 0;
            isBlinking = false;
            noBlink = false;
            isPaintStart = false;
            isInPaint = false;
            barMat.SetFloat("_Softness", normalSoftness);
            barMat.SetFloat("_Direction", 1);
            barMat.SetTexture("_BgTex", backgroundTex);
            barMat.SetTexture("_FgTex", normalTex);
            barMat.SetFloat("_Ratio", 0);
            barMat.SetFloat("_OffsetBack", normalOffsetBack);
            barUpdateTimer.Reset();
            redTimer.Reset();
            dragonUpdateTimer.Reset();
            base.Init();
        }

        public virtual void Update()
        {
            // The exact comparison works because OnBarTimerFinish assigns the end value exactly,
            // and UpdateRatio clamps targets to at most 1.
            if (!noBlink && ratio == 1)
            {
                if (!isBlinking)
                {
                    icon.StartBlink(0.3f);
                    isBlinking = true;
                }
            }
            else
            {
                if (isBlinking)
                {
                    // The white punch is skipped while the red timer runs, so it does not override
                    // the red flash.
                    if (!redTimer.IsStarted)
                    {
                        icon.PunchAndFlashWhite(0.3f);
                    }
                    isBlinking = false;
                }
            }
        }

        public void NormalReset()
        {
            Init();
            // Zero-duration tweens snap the bar scales and the icon back to their start state.
            barTweenScale.Tween(minScale, 0, TweenType.Linear);
            barTweenScaleSnd.Tween(sndMaxScale, 0, TweenType.Linear);
            iconTweenLocalPos.Tween(ref startPointLocalPos, 0, TweenType.Linear);
            icon.Reset();
        }

        public void StarReset()
        {
            barTweenScale.Tween(minScale, starTweenTime, TweenType.QuadOut);
            iconTweenLocalPos.Tween(ref endPointLocalPos, starTweenTime, TweenType.QuadOut);
        }

        public void SetGreen()
        {
            // A full drain gets twice the normal tween time.
            float fullScaleTweenTime = normalTweenTime * 2;
            noBlink = true;
            isBlinking = false;
            icon.SetGreen(fullScaleTweenTime);
            barMat.SetFloat("_Softness", greenSoftness);
            barMat.SetTexture("_BgTex", greenTex);
            TweenBarRatio(0, fullScaleTweenTime, TweenType.QuadOut);
        }

        public void InitDragon()
        {
            float fullScaleTweenTime = normalTweenTime * 2;
            barTweenScale.Tween(maxScale, 0, TweenType.Linear);
            targetLocalPos = endPointLocalPos;
            // The icon's x is scaled by the bar's x scale so it stays on the scaled bar's end. For
            // example, with end x 100 and maxScale.x 1.5, the icon x is 150.
            targetLocalPos.x *= maxScale.x;
            iconTweenLocalPos.Tween(ref targetLocalPos, 0, TweenType.Linear);
            icon.SetGreen();
            // A direction of -1 reverses the fill direction for the dragon drain.
            // TriggerPaint(false) sets it back to 1.
            barMat.SetFloat("_Direction", -1);
            barMat.SetTexture("_BgTex", backgroundTex);
            barMat.SetTexture("_FgTex", greenTex);
            barMat.SetFloat("_Ratio", 1);
            ratio = 1;
            isPaintStart = false;
            isInPaint = false;
            TweenBarRatio(0, fullScaleTweenTime, TweenType.QuadOut);
            barTweenScaleSnd.Tween(sndMinScale, fullScaleTweenTime, TweenType.QuadOut);
            // Over the same time as the drain, softness eases from the green value to the normal
            // one.
            dragonUpdateTimer.Start(fullScaleTweenTime, OnDragonTimerFinish, OnDragonTimerUpdate);
        }

        public void TriggerPaint(bool isStart)
        {
            isPaintStart = isStart;
            if (!isStart)
            {
                barMat.SetFloat("_Direction", 1);
                // When painting stops, the fill direction returns to normal and the icon fades to
                // grey.
                icon.SetGrey(normalTweenTime);
            }
        }

        public void SetPaintState(bool isInPaint)
        {
            this.isInPaint = isInPaint;
            if (isInPaint)
            {
                icon.DragonTweenWhite(normalTweenTime);
            }
            else
            {
                icon.DragonTweenBack(normalTweenTime);
            }
        }

        /// <summary>
        /// The comparison is against the displayed ratio, not the current tween target, so an equal
        /// value still restarts the tween while one is running. The icon moves in unscaled point
        /// space: a newRatio of 0.4 puts it 40% of the way from start to end.
        /// </summary>
        public void UpdateRatio(float newRatio)
        {
            newRatio = Mathf.Clamp01(newRatio);
            if (ratio != newRatio)
            {
                TweenBarRatio(newRatio, normalTweenTime, TweenType.QuadOut);
                MathUtil.RefLerp(ref targetLocalPos, ref startPointLocalPos, ref endPointLocalPos, newRatio);
                iconTweenLocalPos.Tween(ref targetLocalPos, normalTweenTime, TweenType.QuadOut);
            }
        }

        /// <summary>
        /// Applies immediately with no tween, no clamping and no icon move.
        /// </summary>
        public void SetRatio(float newRatio)
        {
            if (ratio != newRatio)
            {
                ratio = newRatio;
                barMat.SetFloat("_Ratio", ratio);
            }
        }

        public void UpdateStarStep(float starRatio)
        {
            // For example, with a starRatio of 0.5, minScale.x 1 and maxScale.x 2, the bar x scale
            // is 1.5, and the icon goes to the end point's x times 1.5.
            MathUtil.RefLerp(ref targetScale, ref minScale, ref maxScale, starRatio);
            targetLocalPos = endPointLocalPos;
            targetLocalPos.x *= targetScale.x;

            barTweenScale.Tween(targetScale, starTweenTime, TweenType.QuadOut);
            iconTweenLocalPos.Tween(ref targetLocalPos, starTweenTime, TweenType.QuadOut);
        }

        public void GainCollectible(float rate)
        {
            // A white punch plays only when the new rate is not below the displayed ratio, no
            // blink is active, and no red flash is running.
            if (rate >= ratio && !isBlinking && !redTimer.IsStarted)
            {
                icon.PunchAndFlashWhite(0.8f);
            }
            UpdateRatio(rate);
        }

        public void GainDragonCollectible(float rate)
        {
            // Only the bar fill changes; the icon stays where it is.
            rate = Mathf.Clamp01(rate);
            if (ratio != rate)
            {
                TweenBarRatio(rate, normalTweenTime, TweenType.QuadOut);
            }
        }

        public void LoseCollectible(float rate)
        {
            UpdateRatio(rate);
            if (ratio <= ratio)
            {
                // The red flash also starts a one-second red timer, during which Update and
                // GainCollectible hold back white punches.
                icon.PunchAndFlashRed(0.8f);
                redTimer.Start(1, null);
            }
        }

        public void SetInjury(bool isInjured)
        {
            if (isInjured)
            {
                // The red blink leaves isBlinking untouched.
                icon.StartRedBlink(0.3f);
            }
            else
            {
                // With isBlinking set, Update's next pass with a ratio below 1, or with noBlink
                // on, punches the icon and clears the flag, unless the red timer is running.
                isBlinking = true;
                icon.StartBlink(0.3f);
            }
        }

        public void ForceBlink()
        {
            isBlinking = true;
            icon.StartBlink(0.3f);
        }

        public override void Cleanup()
        {
            icon.Cleanup();
            barUpdateTimer.Reset();
            redTimer.Reset();
            dragonUpdateTimer.Reset();
            base.Cleanup();
        }

        protected override void OnDestroy()
        {
            // Frees the material instance created by Renderer.material in InitOnce.
            DestroyImmediate(barMat);
            base.OnDestroy();
        }

        private void TweenBarRatio(float target, float time, TweenType tweenType)
        {
            // The tween starts from the displayed ratio, so interrupting a running tween continues
            // from what is visible.
            barTweenRatioStart = ratio;
            barTweenRatioEnd = target;
            barTweenRatioType = tweenType;
            barUpdateTimer.Start(time, OnBarTimerFinish, OnBarTimerUpdate);
        }

        private void OnBarTimerUpdate(GeneralTimer timer)
        {
            ratio = TweenUtil.Tween(barTweenRatioStart, barTweenRatioEnd, timer.Rate, barTweenRatioType);
            barMat.SetFloat("_Ratio", ratio);
        }

        private void OnBarTimerFinish(GeneralTimer timer)
        {
            // Assigns the exact end value so that Update's check for ratio equal to 1 can match.
            ratio = barTweenRatioEnd;
            barMat.SetFloat("_Ratio", ratio);
        }

        private void OnDragonTimerUpdate(GeneralTimer timer)
        {
            barMat.SetFloat("_Softness", Mathf.Lerp(greenSoftness, normalSoftness, timer.Rate));
        }

        private void OnDragonTimerFinish(GeneralTimer timer)
        {
            // The end of the dragon drain restores normal softness, switches to the dragon offset
            // and allows the full-bar blink again.
            barMat.SetFloat("_Softness", normalSoftness);
            barMat.SetFloat("_OffsetBack", dragonOffsetBack);
            noBlink = false;
        }
    }
}
