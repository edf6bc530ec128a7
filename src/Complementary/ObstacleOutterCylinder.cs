/*
 * Colours a renderer's material with one of three inspector colours, chosen by sector type, and
 * destroys that material when the object is destroyed.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class ObstacleOutterCylinder : MonoBehaviourBase
    {
        #region Variables
        public Color blueColor;
        public Color orangeColor;
        public Color greenColor;
        public Renderer visual;

        private Material mat;
        #endregion
        #region Functions
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // Reading renderer.material gives this object its own material copy, which is why
                // OnDestroy destroys it.
                mat = visual.renderer.material;
            }
             base.InitOnce();
        }

        /// <summary>
        /// Needs InitOnce to have run first so that mat is set.
        /// </summary>
        public void SetColor(SectorType type)
        {
            switch (type)
            {
                case SectorType.Blue:
                    mat.color = blueColor;
                    break;
                case SectorType.Orange:
                    mat.color = orangeColor;
                    break;
                case SectorType.Green:
                    mat.color = greenColor;
                    break;
            }
        }
        protected override void OnDestroy()
        {            
            if (mat != null)
            {                
                DestroyImmediate(mat);
            }
            base.OnDestroy();
        }
        #endregion
    }
}
