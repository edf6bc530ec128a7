/*
 * Adds one background texture per focus index, cross-faded through a UITextureFade on the
 * background renderer's material. Focus changes fade over backgroundSwitchTime, while Init and
 * initial focus set the texture instantly. backgroundTexs needs an entry for every index the focus
 * can reach.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenTabBackgroundFade : UIScreenTab
	{
		public Texture2D[] backgroundTexs;
		public Renderer backgroundRend;
		public float backgroundSwitchTime;
        public Shader mixShader;

        protected UITextureFade textureFade = new UITextureFade();

		public override void InitOnce()
		{
            if (!isInitOnceDone)
            {
                // The fade is set up once on the renderer's material with the mix shader at
                // 1024×512.
                textureFade.InitOnce(backgroundRend.material, mixShader, 1024, 512);
            }
			base.InitOnce();
		}

		public override void Init()
		{
            textureFade.Init();
			base.Init();
            // Runs after base.Init resets focusIndex to 0, so the background matches the focus.
            textureFade.Set(backgroundTexs[focusIndex]);
		}

        public override void Cleanup()
        {
            textureFade.Cleanup();
            base.Cleanup();
        }

		public override void OnFocusChange()
		{
            // A regular focus change cross-fades, whereas OnInitFocusChange switches instantly.
            textureFade.Fade(backgroundTexs[focusIndex], backgroundSwitchTime);
			base.OnFocusChange();
		}

		public override void OnInitFocusChange()
		{
            textureFade.Set(backgroundTexs[focusIndex]);
			base.OnInitFocusChange();
		}

        protected override void OnDestroy()
        {
            textureFade.OnDestroy();
            base.OnDestroy();
        }
    }
}
