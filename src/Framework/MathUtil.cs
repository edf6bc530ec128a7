/*
 * Static numeric helpers: they wrap and ping-pong values within a range, map ratios to integers,
 * give point-to-line distance and projection ratio, run ref-based lerps and cubic Bézier
 * evaluation, read decimal digits and pick a weighted random index. The ref overloads write into
 * caller-supplied storage instead of returning new structs, and TweenUtil builds its blends on the
 * RefLerp overloads. Both Bézier paths use the same Bernstein weights, and the ref tangent folds
 * its two sample points into one set of coefficient differences.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TelmeLor.Framework
{
    /// <summary>
    /// 数学算法库
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// value周期性地在min与max之间浮动，超出则从min重新开始,[min, max)
        /// </summary>
        public static float Repeat(float value, float min, float max)
        {
            // Shifts the range to start at zero, wraps by the span, then shifts back: Repeat(7, 2,
            // 5) = Mathf.Repeat(5, 3) + 2 = 4.
            return Mathf.Repeat(value - min, max - min) + min;
        }

        /// <summary>
        /// value周期性地在min与max之间摆动，到达边界再反向摆动,[min, max]
        /// </summary>
        public static float PingPong(float value, float min, float max)
        { 
            // Same shift as Repeat, but the value bounces between the ends: PingPong(7, 2, 5) =
            // Mathf.PingPong(5, 3) + 2 = 1 + 2 = 3.
            return Mathf.PingPong(value - min, max - min) + min;
        }

        /// <summary>
        /// value周期性地在0与length-1之间浮动，超出则从0重新开始,[0, length - 1]
        /// 不能用%除法运算，负数取反，值为负取周期
        /// </summary>
        public static int Repeat(int value, int length)
        {
            // In C#, % keeps the sign of value, so -1 % 5 is -1, and adding length maps it to 4;
            // length must not be zero.
            int result = value % length;
            return result < 0 ? (result + length) : result;
        }

        /// <summary>
        /// 周期性地在length中回绕，求从from到to的距离
        /// </summary>
        public static int RepeatDistance(int from, int to, int length)
        {
            // Counts forward steps with wraparound, assuming both inputs lie in [0, length): from
            // 4 to 1 with length 6 gives 1 + 6 - 4 = 3, and equal inputs give 0.
            if (to >= from)
            {
                return to - from;
            }

            return (to + length) - from;
        }

        /// <summary>
        /// 将给定比例映射到给定范围内
        /// </summary>
        public static int GetNumberFromRatio(int min, int max, float ratio)
        {
            // The cast truncates toward zero: (10, 20, 0.55) gives 10 + (int)5.5 = 15.
            return min + (int)(ratio * (max - min));
        }

        /// <summary>
        /// 将给定比例映射到给定范围内，按给定的步进进行量化
        /// </summary>
        public static int GetNumberFromRatio(int min, int max, float ratio, int step)
        {
            // Truncates to whole steps: (10, 20, 0.55, 2) gives 5.5 / 2 = 2.75, truncated to 2,
            // times 2, for a result of 14.
            return min + ((int)(ratio * (max - min) / step) * step);
        }
        
        /// <summary>
        /// 求点在线段上的投影，计算点到给定线段的距离平方
        /// </summary>
        /// <param name="position"> 给定点 </param>
        /// <param name="point1"> 线段端点 </param>
        /// <param name="point2"> 线段端点 </param>
        public static float SqrDistanceToSegment(Vector2 position, 
                                                 Vector2 point1, 
                                                 Vector2 point2, 
                                                 out float ratio)
        {
            var a = position - point1;
            var b = point2 - point1;
            //求点到线段的有向距离
            var aProj = Vector2.Dot(a, b.normalized);
            // ratio is the foot's position along point1→point2 and is not clamped, so values below
            // 0 or above 1 lie beyond an endpoint. The return value is |a|² − proj², the squared
            // distance to the line through both points. For example, position (1,1) with points
            // (0,0) and (2,0) gives proj 1, ratio 0.5 and result 1. When point1 equals point2,
            // ratio is 0/0.
            ratio = aProj/b.magnitude;
            return a.sqrMagnitude - aProj*aProj;
        }

        public static float SqrDistanceToSegment(Vector3 position, 
                                                 Vector3 point1, 
                                                 Vector3 point2, 
                                                 out float ratio)
        {
            var a = position - point1;
            var b = point2 - point1;
            //求点到线段的有向距离
            var aProj = Vector3.Dot(a, b.normalized);
            // Same computation as the Vector2 overload, in 3D.
            ratio = aProj/b.magnitude;
            return a.sqrMagnitude - aProj*aProj;
        }

        /// <summary>
        /// 求给定点的投影在以从point1指向point2的向量的比率
        /// </summary>
        public static float GetClampedRatio(Vector3 position, Vector3 point1, Vector3 point2)
        {
            var a = position - point1;
            var b = point2 - point1;
            //求点到线段的有向距离
            var aProj = Vector3.Dot(a, b.normalized);
            // Same projection as SqrDistanceToSegment, but clamped, so feet beyond point1 give 0
            // and feet beyond point2 give 1.
            return Mathf.Clamp01(aProj/b.magnitude);
        }

        /// <summary>
        /// 求给定值在给定的区间内的比率
        /// </summary>
        public static float GetClampedRatio(float value, float min, float max)
        {
            // (7, 5, 9) gives 0.5; values outside the range clamp to 0 or 1.
            return Mathf.Clamp01((value - min) / (max - min));
        }

        /// <summary>
        /// vector3 * a
        /// </summary>
        private static void Vector3MulScale(ref Vector3 vec, float scale)
        {
            vec.x *= scale;
            vec.y *= scale;
            vec.z *= scale;
        }

        /// <summary>
        /// v1 = v1 + v2 + v3 + v4;
        /// </summary>
        private static void Vector3Add4(ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4)
        {
            v1.x = v1.x + v2.x + v3.x + v4.x;
            v1.y = v1.y + v2.y + v3.y + v4.y;
            v1.z = v1.z + v2.z + v3.z + v4.z;
        }
        
        /// <summary>
        /// (v1 - v2).magnitude
        /// </summary>
        public static float Vector3Distance(ref Vector3 v1, ref Vector3 v2)
        {
            return Mathf.Sqrt((v1.x - v2.x) * (v1.x - v2.x) + (v1.y - v2.y) * (v1.y - v2.y) + (v1.z - v2.z) * (v1.z - v2.z));
        }

        /// <summary>
        /// Vector3.Lerp
        /// </summary>
        public static void RefLerp(ref Vector3 result, ref Vector3 from, ref Vector3 to, float t)
        {
            // t is not clamped, so values outside [0, 1] extrapolate; each component is written
            // into result.
            float f = 1.0f - t;
            result.x = ((from.x * f) + (to.x * t));
            result.y = ((from.y * f) + (to.y * t));
            result.z = ((from.z * f) + (to.z * t));
        }

        /// <summary>
        /// Vector2.Lerp
        /// </summary>
        public static void RefLerp(ref Vector2 result, ref Vector2 from, ref Vector2 to, float t)
        {
            float f = 1.0f - t;
            result.x = ((from.x * f) + (to.x * t));
            result.y = ((from.y * f) + (to.y * t));
        }

        /// <summary>
        /// Color.Lerp
        /// </summary>
        public static void RefLerp(ref Color result, ref Color from, ref Color to, float t)
        {
            float f = 1.0f - t;
            result.r = ((from.r * f) + (to.r * t));
            result.g = ((from.g * f) + (to.g * t));
            result.b = ((from.b * f) + (to.b * t));
            result.a = ((from.a * f) + (to.a * t));
        }

        /// <summary>
        /// Quaternion.Lerp
        /// </summary>
        public static void RefLerp(ref Quaternion result, ref Quaternion from, ref Quaternion to, float t)
        {
            // The four components are blended linearly and the result is not renormalized.
            float f = 1.0f - t;
            result.x = ((from.x * f) + (to.x * t));
            result.y = ((from.y * f) + (to.y * t));
            result.z = ((from.z * f) + (to.z * t));
            result.w = ((from.w * f) + (to.w * t));
        }

        public static Vector3 CubicBezier(Vector3 s, Vector3 st, Vector3 e, Vector3 et, float t)
        {
            // Bernstein weights: rt³ for s, 3rt²t for st, 3rt·t² for et and t³ for e, so st is the
            // control point next to s and et the one next to e. At t = 0.5 the weights are 0.125,
            // 0.375, 0.375 and 0.125.
            float rt = 1 - t;
            float rtt = rt * t;

            // s, st, e and et are struct copies passed by value, so scaling them in place leaves
            // the caller's vectors unchanged.
            Vector3MulScale(ref s, rt * rt * rt);
            Vector3MulScale(ref st, 3 * rt * rtt);
            Vector3MulScale(ref et, 3 * rtt * t);
            Vector3MulScale(ref e, t * t * t);

            Vector3Add4(ref s, ref st, ref et, ref e);

            return s;
        }

        /// <summary>
        /// step 取 0.0001f
        /// </summary>
        public static Vector3 CubicBezierTangent(Vector3 s, Vector3 st, Vector3 e, Vector3 et, float t, float step)
        {
            // Central difference around t, with both samples clamped to the curve, then
            // normalized; at t = 0 it becomes the chord from 0 to step.
            float smallT = Mathf.Clamp01(t - step);
            float largeT = Mathf.Clamp01(t + step);
            return (CubicBezier(s, st, e, et, largeT) - CubicBezier(s, st, e, et, smallT)).normalized;
        }

        public static void RefCubicBezier(ref Vector3 result, ref Vector3 s, ref Vector3 st, ref Vector3 e, ref Vector3 et, float t)
        {
            float rt = 1 - t;
            float rtt = rt * t;

            // Same weights as CubicBezier, written straight into result without temporaries.
            float m1 = rt * rt * rt;
            float m2 = 3 * rt * rtt;
            float m3 = 3 * rtt * t;
            float m4 = t * t * t;
            result.x = ((s.x * m1) + (st.x * m2) + (et.x * m3) + e.x * m4);
            result.y = ((s.y * m1) + (st.y * m2) + (et.y * m3) + e.y * m4);
            result.z = ((s.z * m1) + (st.z * m2) + (et.z * m3) + e.z * m4);
        }

        public static void RefCubicBezierTangent(ref Vector3 result, ref Vector3 s, ref Vector3 st, ref Vector3 e, ref Vector3 et, float t, float step)
        {
            float smallT = Mathf.Clamp01(t - step);
            float largeT = Mathf.Clamp01(t + step);

            float rst = 1 - smallT;
            float a = rst * smallT;

            float rlt = 1 - largeT;
            float c = rlt * largeT;

            float rlt2 = rlt * rlt;
            float rst2 = rst * rst;

            // Each coefficient is a Bernstein weight at largeT minus the same weight at smallT, so
            // the sum equals CubicBezier(largeT) − CubicBezier(smallT) computed in one pass, as in
            // CubicBezierTangent.
            float m1 = rlt2 * rlt - rst2 * rst;
            float m2 = 3 * rlt * c - 3 * rst * a;
            float m3 = 3 * c * largeT - 3 * a * smallT;
            float m4 = largeT * largeT * largeT - smallT * smallT * smallT;

            result.x = s.x * m1 + st.x * m2 + et.x * m3 + e.x * m4;
            result.y = s.y * m1 + st.y * m2 + et.y * m3 + e.y * m4;
            result.z = s.z * m1 + st.z * m2 + et.z * m3 + e.z * m4;

            result.Normalize();
        }

        /// <summary>
        /// Returns the digit from the right of "number" at the requested position.
        /// e.g. getDigit( 754, 1 ) returns 4
        /// </summary>
        public static int getDigit(int number, int digit)
        {
            // Integer division drops the lowest digit − 1 digits and % 10 keeps the next one:
            // getDigit(754, 2) = 75 % 10 = 5. A negative number gives a negative digit.
            return (number / (int)Mathf.Pow(10, digit - 1)) % 10;
        }

        public static int getNumberOfDigits(int number)
        {
            // log10(754) ≈ 2.88, plus 1, floored, gives 3; number must be positive, because Log10
            // has no finite value at zero or below.
            return Mathf.FloorToInt(Mathf.Log10(number) + 1);
        }
        // 根据概率表随机一个元素
        public static int GetRandomIndex(float[] probabilityArray)
        {
            // The weights need not sum to 1; the draw is scaled to their total.
            var totalArea = 0.0f;
            for (var i = 0; i < probabilityArray.Length; ++i)
            {
                totalArea += probabilityArray[i];
            }

            // Random.Range with floats can return either end, so rand lies in [0, totalArea].
            var rand = Random.Range(0.0f, totalArea);
            var first = true;
            var currentArea = 0.0f;
            for (var i = 0; i < probabilityArray.Length; i++)
            {
                var item = probabilityArray[i];
                // Zero weights are skipped, so they are never chosen, even when rand falls exactly
                // on their boundary.
                if (item == 0)
                {
                    continue;
                }
                // The first nonzero interval is closed at both ends so that rand = 0 is caught;
                // later intervals are (start, end], so a boundary value goes to the earlier entry.
                // With weights {1, 0, 3} and rand 2.5, index 0's [0, 1] misses, index 1 is
                // skipped, and (1, 4] returns 2.
                if (first)
                {
                    first = false;
                    if (rand >= currentArea && rand <= currentArea + item)
                    {
                        return i;
                    }
                }
                else if ((rand > currentArea && rand <= currentArea + item))
                {
                    return i;
                }
                currentArea += item;
            }
            // Reached when nothing matched, for example with an empty or all-zero table.
            return -1;
        }

    }
}
