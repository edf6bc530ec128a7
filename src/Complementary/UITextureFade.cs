/*
 * Crossfades a material between two textures through the shader properties _FromTex, _ToTex and
 * _Ratio. Set shows one texture fully. Fade points _ToTex at the new texture, then a GeneralTimer
 * drives _Ratio to 1 with a QuadIn ease and pins it at 1 when done. InitOnce only stores the
 * material, which OnDestroy destroys.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UITextureFade
    {
        protected bool isInitOnceDone = false;

        protected Material backgroundMat;
        protected Texture2D currentBackgroundFrameTex;
        protected float startRatio;

        protected GeneralTimer backgroundFadeTimer = new GeneralTimer(true);

        public Material BackgroundMat
        {
            get
            {
                return backgroundMat;
            }
        }


        public void InitOnce(Material backgroundMat, Shader mixShader, int width, int height)
        {
            if (!isInitOnceDone)
            {
                this.backgroundMat = backgroundMat;
                isInitOnceDone = true;
            }
        }

        public void Init()
        {
        }

        public void Set(Texture2D currentTex)
        {
            currentBackgroundFrameTex = currentTex;
            backgroundMat.SetTexture("_FromTex", currentBackgroundFrameTex);
            backgroundMat.SetTexture("_ToTex", currentBackgroundFrameTex);

            backgroundMat.SetFloat("_Ratio", 1f);
            backgroundMat.SetFloat("_FlipTo", 0f);
        }

        public void Fade(Texture2D targetTex, float time)
        {
            // Above 0.5, the previous target counts as reached: it becomes _FromTex and the ratio
            // restarts at 0. Otherwise _FromTex is kept and the blend continues from its current
            // ratio. For example, a new fade starting at 0.3 runs from 0.3 to 1 toward the new
            // texture.
            if (backgroundMat.GetFloat("_Ratio") > 0.5f)
            {
                backgroundMat.SetTexture("_FromTex", currentBackgroundFrameTex);
                backgroundMat.SetFloat("_Ratio", 0f);
                startRatio = 0f;
            }
            else
            {
                startRatio = backgroundMat.GetFloat("_Ratio");
            }
            currentBackgroundFrameTex = targetTex;
            backgroundMat.SetTexture("_ToTex", currentBackgroundFrameTex);


            backgroundFadeTimer.Start(time, OnUpdateBackgroundFinish, OnUpdateBackgroundProcess);
        }

        void OnUpdateBackgroundFinish(GeneralTimer timer)
        {
            backgroundMat.SetFloat("_Ratio", 1f);
        }

        void OnUpdateBackgroundProcess(GeneralTimer timer)
        {
            // For example, startRatio 0.3 with an eased rate of 0.5 gives 0.3 + 0.7 * 0.5 = 0.65.
            backgroundMat.SetFloat("_Ratio", Mathf.Lerp(startRatio, 1f, timer.GetEaseRate(TweenType.QuadIn)));
        }

        public void Cleanup()
        {
            backgroundFadeTimer.Reset();
        }

        public void OnDestroy()
        {
            if (backgroundMat != null)
            {
                Object.DestroyImmediate(backgroundMat);
            }
        }
    }
}
