/*
 * A fading chapter button that plays the menu select sound for each matching touch action and can
 * switch between a normal look and a complete look.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		public class UIButtonStoryChapter : UIButtonFade
		{
				public Texture2D normalFromTex;
				public Texture2D completeFromTex;
				public Texture2D normalGlowTex;
				public Texture2D completeGlowTex;

				public override void InitOnce ()
				{ 
						if (!isInitOnceDone) {
								
						}
		
						base.InitOnce ();
				}

				protected override void ProcessTouchEvent (TouchEventType type)
				{
						for (int i = 0; i < actions.Length; i++) {
								if (actions [i].touchEventType == type) {
										AudioManager.PlayMenuSelectSound ();
								}
						}
			
						base.ProcessTouchEvent (type);
				}

				/// <summary>
				/// Swaps the base normal texture and the material's glow texture as a pair, then
				/// refreshes the background with zero time so the change shows at once.
				/// </summary>
				public void SetComplete(bool isComplete)
				{
						if (!isComplete)
						{
								normalTex = normalFromTex;
								_mat.SetTexture ("_GlowTex", normalGlowTex);
						}
						else
						{
								normalTex = completeFromTex;
								_mat.SetTexture ("_GlowTex", completeGlowTex);
						}

						UpdateBackgroundTex (0f);
				}
		}
}
