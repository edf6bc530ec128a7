/*
 * An unlockable entry button whose look shows one of three states. Locked is disabled with the
 * lock background and no glow or new marker. New is enabled with the lock background, glow and new
 * marker. Unlocked is enabled with the normal background. Init stores its indices and glow
 * texture, then calls Refresh. TweenIn and TweenOut move the button to a given local position and
 * fade it, and the show flag keeps each fade from repeating.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		public class UIButtonUnlockable : UIButtonDirect
		{
				public string chapterName;
				public int unlockableLineIndex;
				public int unlockableChapterIndex;
				public int unlockableGroupIndex;
			
				public float posOffset;

				//unlockable bump
				public Renderer bgRend;
				public Renderer glowRend;
				public GameObject glowObj;
				public GameObject newObj;

				//tween
				public UITweenAlpha tweenAlpha;
				public UITweenLocalPosition tweenLocalPos;

				/// <summary>
				/// Starts true, so a first TweenIn only moves the button and does not fade it.
				/// </summary>
				private bool show = true;

				public void Init (int lineIndex, string chapterName, int chapterIndex, int groupIndex, bool isLock, bool isNew, Texture2D bgTex, Texture2D lockBgTex, Texture2D glowTex)
				{
						this.chapterName = chapterName;
						unlockableChapterIndex = chapterIndex;
						unlockableGroupIndex = groupIndex;
						unlockableLineIndex = lineIndex;
			
						glowRend.material.mainTexture = glowTex;
			
						Refresh (isLock , isNew , bgTex , lockBgTex);
				}

				public void Refresh (bool isLock, bool isNew, Texture2D bgTex, Texture2D lockBgTex)
				{
						if (isLock) {
								glowObj.SetActive (false);
								newObj.SetActive (false);

								isEnabled = false;
								bgRend.material.mainTexture = lockBgTex;
						} else if (isNew) {
								glowObj.SetActive (true);
								newObj.SetActive (true);

								isEnabled = true;
								bgRend.material.mainTexture = lockBgTex;				
						} else {	
								glowObj.SetActive (false);
								newObj.SetActive (false);
				
								isEnabled = true;
								bgRend.material.mainTexture = bgTex;
						}
				}

				protected override void OnDestroy ()
				{
						// Reading renderer.material gives instanced materials, so they are
						// destroyed here along with the button.
						Object.DestroyImmediate (bgRend.material);
						Object.DestroyImmediate (glowRend.material);
						base.OnDestroy ();
				}

				public void TweenOut (Vector3 localPos, float time)
				{
						// localPos is a by-value copy, so passing it by ref leaves the caller's
						// vector untouched.
						tweenLocalPos.Tween (ref localPos, time, TweenType.QuadOut);
			
						if (show) {
								show = false;
								tweenAlpha.TweenActiveOut (0f, time, TweenType.QuadOut);
						}
				}

				public void TweenIn (Vector3 localPos, float time)
				{
						tweenLocalPos.Tween (ref localPos, time, TweenType.QuadOut);
			
						if (!show) {
								show = true;
								tweenAlpha.TweenActiveIn (1f, time, TweenType.QuadOut);
						}
				}
		}
}
