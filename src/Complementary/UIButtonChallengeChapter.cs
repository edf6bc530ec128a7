/*
 * A fading chapter button that plays the menu select sound once for each action bound to the
 * incoming touch event type, then passes the event on.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		public class UIButtonChallengeChapter : UIButtonFade
		{
				protected override void ProcessTouchEvent (TouchEventType type)
				{
						for (int i = 0; i < actions.Length; i++) {
								if (actions [i].touchEventType == type) {
										AudioManager.PlayMenuSelectSound ();
								}
						}
			
						base.ProcessTouchEvent (type);
				}
		}
}
