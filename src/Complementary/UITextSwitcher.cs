/*
 * Gives the TextMesh a font from the game UI manager, light or regular depending on isLight. It
 * copies the font's atlas texture onto the renderer's material, optionally overrides that
 * material's render queue, and destroys the material on destroy.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class UITextSwitcher : MonoBehaviourBase
    {
        public bool isLight;
        TextMesh textMesh;
        public int renderQueue;
        public bool useRenderQueue;


        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                textMesh = GetComponent<TextMesh>();
                
                textMesh.font = (isLight ? SingletonBase<UIManagerGame>.Instance.amLightFont : SingletonBase<UIManagerGame>.Instance.amFont);
                textMesh.characterSize = 1f;
                
                textMesh.font = (isLight ? SingletonBase<UIManagerGame>.Instance.amLightFont : SingletonBase<UIManagerGame>.Instance.amFont);
                textMesh.characterSize = 1f;

                // The material's texture is replaced with the chosen font's atlas, so the glyphs
                // draw from that font.
                textMesh.renderer.material.mainTexture = textMesh.font.material.mainTexture;

                if (useRenderQueue)
                {
                    textMesh.renderer.material.renderQueue = renderQueue;
                }
            }

            base.InitOnce();
        }

        protected override void OnDestroy()
        {
            // textMesh is only assigned in InitOnce, so an object destroyed before that has no
            // material to free.
            if (textMesh != null)
            {
                DestroyImmediate(textMesh.renderer.material);
            }

            base.OnDestroy();
        }
    }
}
