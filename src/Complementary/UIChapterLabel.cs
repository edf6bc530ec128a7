/*
 * Drives one chapter label. The chapter name goes to both the visible text and the button's widget
 * name, and a texture can be swapped onto the visual renderer. Three tween components are fetched
 * on the first InitOnce, and the renderer's material is destroyed together with the object.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIChapterLabel : MonoBehaviourBase
    {
        public TextMesh chapterText;
        public UIButton button;

        public Renderer visual;

        public UITweenPosition uiTweenPosition;
        public UITweenRotation uiTweenRotation;
        public UITweenScale uiTweenScale;
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // These are assigned only on the first call, guarded by isInitOnceDone, before
                // base.InitOnce runs.
                uiTweenPosition = this.GetOrAddComponent<UITweenPosition>();
                uiTweenRotation = this.GetOrAddComponent<UITweenRotation>();
                uiTweenScale = this.GetOrAddComponent<UITweenScale>();
            }

            base.InitOnce();
        }

        public void SetChapter(string chapterName)
        {
            chapterText.text = chapterName;
            button.widgetName = chapterName;
        }

        public void SetVisualTexture(Texture2D tex)
        {
            visual.material.mainTexture = tex;
        }

        protected override void OnDestroy()
        {
            // In Unity, reading Renderer.material gives an instance copy of the material, so it is
            // destroyed explicitly here.
            DestroyImmediate(visual.material);

            base.OnDestroy();
        }
    }
}
