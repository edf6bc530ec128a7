/*
 * Easing for tweens: Tween(value, type) clamps progress to [0, 1] and reshapes it with one of four
 * base curves (quad, sine, bounce or shake), and the typed overloads feed that eased factor into a
 * linear blend. Each base curve is written as an in curve f. GetInOutParam picks its argument and
 * InOutValue wraps its result, giving f(v) for In, 1 − f(1 − v) for Out, and for InOut f(2v)/2
 * below the midpoint and 1 − f(2 − 2v)/2 above it. Both helpers must receive the same InOutType.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
    public static class TweenUtil
    {
        private enum InOutType
        {
            In, Out, InOut
        }

        public static Quaternion Tween(ref Quaternion from, ref Quaternion to, float value, TweenType type)
        {
            Quaternion result = new Quaternion(0,0,0,0);
            // The eased factor, not the raw value, drives the component-wise blend.
            MathUtil.RefLerp(ref result, ref from, ref to, Tween(value, type));
            return result;
        }
        
        public static Color Tween(ref Color from, ref Color to, float value, TweenType type)
        {
            Color result = new Color(0, 0, 0, 0);
            MathUtil.RefLerp(ref result, ref from, ref to, Tween(value, type));
            return result;
        }

        public static Vector3 Tween(ref Vector3 from, ref Vector3 to, float value, TweenType type)
        {
            Vector3 result = new Vector3(0.0f, 0.0f, 0.0f);
            MathUtil.RefLerp(ref result, ref from, ref to, Tween(value, type));
            return result;
        }

        public static Vector2 Tween(ref Vector2 from, ref Vector2 to, float value, TweenType type)
        {
            Vector2 result = new Vector2(0.0f, 0.0f);
            MathUtil.RefLerp(ref result, ref from, ref to, Tween(value, type));
            return result;
        }

        public static float Tween(float from, float to, float value, TweenType type)
        {
            return Mathf.Lerp(from, to, Tween(value, type));
        }

        public static float Tween(float value, TweenType type)
        {
            // Out-of-range progress is clamped, so a value of 1.3 behaves like 1.
            value = Mathf.Clamp01(value);
            switch (type)
            {
                case TweenType.Linear:
                    return value;
                case TweenType.QuadIn:
                    return InOutValue(value, InOutType.In, TweenQuad(GetInOutParam(value, InOutType.In)));
                case TweenType.QuadOut:
                    return InOutValue(value, InOutType.Out, TweenQuad(GetInOutParam(value, InOutType.Out)));
                case TweenType.QuadInOut:
                    // QuadInOut at 0.25: parameter 0.5, quad 0.25, halved to 0.125. At 0.75:
                    // parameter 0.5, so 1 − 0.125 = 0.875.
                    return InOutValue(value, InOutType.InOut, TweenQuad(GetInOutParam(value, InOutType.InOut)));
                case TweenType.SineIn:
                    return InOutValue(value, InOutType.In, TweenSine(GetInOutParam(value, InOutType.In)));
                case TweenType.SineOut:
                    return InOutValue(value, InOutType.Out, TweenSine(GetInOutParam(value, InOutType.Out)));
                case TweenType.SineInOut:
                    return InOutValue(value, InOutType.InOut, TweenSine(GetInOutParam(value, InOutType.InOut)));
                case TweenType.BounceIn:
                    return InOutValue(value, InOutType.In, TweenBounce(GetInOutParam(value, InOutType.In)));
                case TweenType.BounceOut:
                    return InOutValue(value, InOutType.Out, TweenBounce(GetInOutParam(value, InOutType.Out)));
                case TweenType.BounceInOut:
                    return InOutValue(value, InOutType.InOut, TweenBounce(GetInOutParam(value, InOutType.InOut)));
                case TweenType.ShakeIn:
                    return InOutValue(value, InOutType.In, TweenShake(GetInOutParam(value, InOutType.In)));
                case TweenType.ShakeOut:
                    return InOutValue(value, InOutType.Out, TweenShake(GetInOutParam(value, InOutType.Out)));
                case TweenType.ShakeInOut:
                    return InOutValue(value, InOutType.InOut, TweenShake(GetInOutParam(value, InOutType.InOut)));
            }
            // Any type not listed here falls back to 0.
            return 0.0f;
        }

        private static float GetInOutParam(float value, InOutType type)
        {
            switch (type)
            {
                case InOutType.In:
                    return value;
                case InOutType.Out:
                    return 1 - value;
                case InOutType.InOut:
                    // Maps each half of InOut onto a full 0→1 run, mirrored in the second half:
                    // 0.25 becomes 0.5, and 0.75 becomes 1 − 0.5 = 0.5.
                    if (value < 0.5f)
                    {
                        return value * 2;
                    }
                    return 1 - (value * 2 - 1);
            }
            return 0.0f;
        }

        private static float InOutValue(float value, InOutType type, float inFuncValue)
        {
            switch (type)
            {
                case InOutType.In:
                    return inFuncValue;
                case InOutType.Out:
                    return 1 - inFuncValue;
                case InOutType.InOut:
                    // Uses the original value to pick the half, matching the 0.5 split in
                    // GetInOutParam.
                    if (value < 0.5f)
                    {
                        return inFuncValue * 0.5f;
                    }
                    return 1 - (0.5f * inFuncValue);
            }
            return 0.0f;
        }

        private static float TweenQuad(float value)
        {
            return value * value;
        }

        private static float TweenSine(float value)
        {
            // Quarter cosine: 0 gives 0, and 1 gives 1 − cos(π/2) = 1.
            return 1 - Mathf.Cos(value * Mathf.PI * 0.5f);
        }

        private static float TweenBounce(float value)
        {
            // Four parabolic arcs split at 4/11, 8/11 and 10/11; 121/16 equals the 7.5625 used in
            // the later arcs. The first arc rises from 0, and every arc equals 1 at its ends. At
            // 1, the last arc gives 7.5625 · (1/22)² + 0.984375 = 1.
            if (value < 4f / 11f)
            {
                return (121f * value * value) / 16f;
            }

            if (value < 8f / 11f)
            {
                value = value - 0.545454526f;
                return (7.5625f * value * value) + .75f;
            }

            if (value < 10f / 11f)
            {
                value = value - 0.8181818f;
                return (7.5625f * value * value) + .9375f;
            }
            value = value - 0.954545438f;
            return (7.5625f * value * value) + .984375f;
        }

        private static float TweenShake(float value)
        {
            // Five parabolas on 0.2-wide pieces, peaking at 0.1, 0.3, 0.5, 0.7 and 0.9 with
            // heights 1, −0.5, 0.25, −0.125 and 0.0625, so each swing halves and flips sign. Every
            // piece is 0 at its edges, so the curve is 0 at 0, at each 0.2 step and at 1.
            if (value < 0.2f)
            {
                value = value - .1f;
                return -100 * value * value + 1;
            }
            if (value < .4f)
            {
                value = value - .3f;
                return 50 * value * value - 0.5f;
            }
            if (value < .6f)
            {
                value = value - .5f;
                return -25 * value * value + 0.25f;
            }
            if (value < .8f)
            {
                value = value - .7f;
                return 12.5f * value * value - .125f;
            }

            value = value - .9f;
            return -6.25f * value * value + .0625f;
        }
    }
}
