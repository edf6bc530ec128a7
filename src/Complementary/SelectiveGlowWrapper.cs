/*
 * Serializable bundle of glow settings (threshold, intensity, blur size and iterations, power and
 * color) with no behavior of its own.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    [Serializable]
    public class SelectiveGlowWrapper
    {
        public float threshold;
        public float intensity;
        public float blurSize;
        public int blurIterations;
        public float power;
        public Color color;
    }
}
