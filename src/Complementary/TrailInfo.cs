/*
 * Plain data holder for one trail renderer with its tint, material and initial time.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class TrailInfo
    {
        public TrailRenderer trailRenderer;
        public Color tintColor;
        public Material material;
        public float initialTime;
    }
}
