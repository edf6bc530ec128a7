/*
 * Shows the gallery of unlockables on unlockableBoard. Choosing a button either opens
 * UnlockableDisplayScreen for a texture or plays a video in place. isToMenu records whether the
 * current dismissal returns to the menu. Only then does OnDismissEnd unload the gallery and load
 * the menu UI, after which OnUILoadEnd starts menu music and shows ChallengeMenuScreen. SetTopLine
 * lets the display screen restore the board's top line on return.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// An entry is picked by a button's unlockableGroupIndex; isTex chooses the texture path over
	/// videoName.
	/// </summary>
	[System.Serializable]
	public class UnlockableInfo
	{
		public bool isTex;
		public Texture2D tex;
		public int width;
		public int height;
		public string texTitle;
		public string videoName;
	}

	public class UIScreenUnlockable : UIScreen
	{
		public UITweenAlpha baseTweenAlpha;
		public UIScrollViewLineUnlockable unlockableBoard;

		public Texture2D[] lockTexs;
		public Texture2D[] unlockTexs;
		public Texture2D[] glowTexs;
		public UnlockableInfo[] unlockableInfos;

		private bool isToMenu;
		private bool isInVideo;

		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				// The board becomes the screen's current widget, and both components run their
				// one-time setup only on the first InitOnce.
				currentUIWidget = unlockableBoard;
				baseTweenAlpha.InitOnce ();

				unlockableBoard.InitOnce ();
			}

			base.InitOnce ();
		}

		public override void Init()
		{
			isToMenu = false;

			base.Init ();
		}

		public void SetTopLine(int index)
		{
			unlockableBoard.TopLineIndex = index;
		}

		protected override void OnBack ()
		{
			SingletonBase<UIManagerGame>.Instance.HideUI (this);
			// isToMenu is set just after HideUI requests dismissal; OnDismissEnd reads it when the
			// dismissal ends.
			isToMenu = true;
			base.OnBack ();
		}

		public override void OnDismissEnd()
		{
			if (isToMenu) 
			{
				SingletonBase<UIManagerGame>.Instance.UnloadUnlockable ();
				SingletonBase<UIManagerGame>.Instance.LoadMenuUI (OnUILoadEnd);
			}

			base.OnDismissEnd ();
		}

		private void OnUILoadEnd()
		{
			if (isToMenu) 
			{
				AudioManager.PlayMenuMusic ();
				SingletonBase<UIManagerGame>.Instance.ShowUI (UIScreenType.ChallengeMenuScreen, (obj) =>
				{
					UIScreenChallengeMenu screen = obj as UIScreenChallengeMenu;
					screen.Init (false);
				});			
			}
		}

		public void OnUnlockable(UIWidget widget)
		{
			if (!isInDismissProcess && !isInVideo) 
			{
				UIButtonUnlockable unlockButton = widget as UIButtonUnlockable;

				if (unlockButton != null) 
				{
					StatusManager.ViewItem (unlockButton.chapterName, unlockButton.unlockableChapterIndex);

					// Indexed by group index; an index outside unlockableInfos throws.
					UnlockableInfo unlockableInfo = unlockableInfos [unlockButton.unlockableGroupIndex];

					if (unlockableInfo.isTex) 
					{
						// Cleared so that OnDismissEnd does not load the menu while the gallery
						// hides for the display screen.
						isToMenu = false;
						SingletonBase<UIManagerGame>.Instance.HideUI (this);
						SingletonBase<UIManagerGame>.Instance.ShowUI (UIScreenType.UnlockableDisplayScreen, (obj) =>
						{
							UIScreenUnlockableDisplay screen = obj as UIScreenUnlockableDisplay;
							// A width or height of zero or less falls back to the texture's own
							// size; for example, width 0 with a 2048-wide texture passes 2048.
							// TopLineIndex is passed along so the display can restore the scroll
							// line.
							screen.Init (unlockableInfo.tex,
								unlockableInfo.width > 0 ? unlockableInfo.width : unlockableInfo.tex.width,
								unlockableInfo.height > 0 ? unlockableInfo.height : unlockableInfo.tex.height,
								unlockableBoard.TopLineIndex,
								unlockableInfo.texTitle);
						});	
					}
					else
					{
						// The button is refreshed before the video plays.
						unlockableBoard.RefreshButton (unlockButton.unlockableLineIndex, unlockButton.unlockableChapterIndex, unlockButton.unlockableGroupIndex);

						// isInVideo is true only while the Play call runs.
						isInVideo = true;
						SingletonMonoBase<VideoManager>.Instance.Play (unlockableInfo.videoName);
						isInVideo = false;
					}
				}
			}
		}

		protected override void OnDestroy ()
		{
			lockTexs = null;
			unlockTexs = null;
			glowTexs = null;
			unlockableInfos = null;
			// The arrays are cleared first, so the unload can release textures they held.
			Resources.UnloadUnusedAssets ();
			base.OnDestroy ();
		}
	}
}
