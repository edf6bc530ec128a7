/*
 * Chooses, for one chapter, between a high-score panel and a sliding unlock-requirement panel.
 * Init reads the lock state from the status manager, and the bypass flag overrides it. When the
 * chapter is locked, Init fills the requirement text from the previous chapter's unlock score and
 * snaps the panel to its hidden position. UnlockShow then slides the panel out, and a timer slides
 * it back after two seconds. Cleanup resets that timer so a pending hide cannot fire after
 * teardown.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIChallengeMenuBannerHelper : MonoBehaviourBase
	{
		public string chapterName;
		public string prevChapterName;
		
		public string unlockString;

		// high score group
		public GameObject highScoreGroup;
		public TextMesh highScoreText;

		public TelmeLor.Framework.UITweenLocalPosition unlockScoreGroup;
		public TextMesh unlockScoreText;
		
		public float unlockShowX;
		public float unlockHideX;
		private Vector3 unlockShowPos;
		private Vector3 unlockHidePos;
		
		private bool isLocked;
		
		private float unlockShowTime = 2.0f;
		private float unlockTransistTime = 0.4f;
		private GeneralTimer unlockShowTimer = new GeneralTimer();
		
		public override void InitOnce ()
		{
			unlockScoreGroup.InitOnce();

			base.InitOnce();
		}
		
		public override void Init ()
		{
			isLocked = !StatusManager.BypassChapterLock && StatusManager.IsChapterLocked(chapterName);
			if (isLocked)
			{
				highScoreGroup.SetActive(false);
				unlockScoreGroup.gameObject.SetActive(true);
				unlockScoreText.text = string.Format(LocalizationManager.GetText(unlockString), GameDataCenter.chapterDataStorage[prevChapterName].unlockScore);
				// Both positions start from the current local position, so only x differs between
				// show and hide and y and z stay as laid out.
				unlockShowPos = unlockScoreGroup.transform.localPosition;
				unlockHidePos = unlockScoreGroup.transform.localPosition;
				unlockShowPos.x = unlockShowX;
				unlockHidePos.x = unlockHideX;
				unlockScoreGroup.Tween(unlockHidePos, 0.0f, TweenType.Linear);
			}
			else
			{
				highScoreGroup.SetActive(true);
				unlockScoreGroup.gameObject.SetActive(false);
				highScoreText.text = StatusManager.GetHighScore(chapterName).ToString();
			}
		}
		
		public void UnlockShow()
		{
			if (isLocked)
			{
				unlockScoreGroup.Tween(unlockShowPos, unlockTransistTime);
				
				unlockShowTimer.Start(unlockShowTime, UnlockHide);
			}
		}
		
		public void UnlockHide(GeneralTimer timer)
		{
			unlockScoreGroup.Tween(unlockHidePos, unlockTransistTime);
		}

		public override void Cleanup ()
		{
			unlockShowTimer.Reset();
			base.Cleanup ();
		}
	}
}
