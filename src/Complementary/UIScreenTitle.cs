/*
 * Shows the title screen. Init waits 0.08 s and then plays a background image fade. When that fade
 * finishes, the title fades in, the enter fade plays, and the real background appears while the
 * fade layer fades out. isBgFadeDone decides what Start does. While the fade runs, Start skips to
 * that finished state; otherwise it plays a sound and hides the screen. Dismiss scales the title
 * out. OnDismissEnd then swaps the init UI for the global and menu UI and switches to
 * DifficultySelect once loading ends.
 */
using UnityEngine;
using TelmeLor.Framework;


namespace TelmeLor.Complementary
{
	public class UIScreenTitle : UIScreen
	{
		public UITweenScale tweenScale;
		public UITweenAlpha tweenAlpha;
		public Vector3 normalScale;
		public Vector3 focusScale;
		public float blinkOutTime;
		public float blinkInTime;
		public Vector3 endScale;
		public UIImageFade bgFade;
		public UIImageFade enterFade;

		public UITweenAlpha bgFadeTweenAlpha;

		public GameObject bgRealObj;

		private bool isBgFadeDone;

		private GeneralTimer baseFadeDelayTimer = new GeneralTimer();

		private bool isSwitchToMainScreen;

		public override void InitOnce()
		{
			base.InitOnce ();
		}

		public override void Init()
		{
			bgRealObj.SetActive (false);

			// isBgFadeDone is true until the 0.08 s delay fires, so a Start press in that window
			// hides the screen directly.
			isBgFadeDone = true;
			tweenAlpha.Set (0);

			baseFadeDelayTimer.Start (0.08f, OnBgFadeBegin);

			base.Init ();
		}

		private void OnBgFadeBegin(GeneralTimer timer)
		{
			isBgFadeDone = false;
			bgFade.Play (OnBgFadeEnd);
		}

		private void OnBgFadeEnd()
		{
			// The guard keeps the finish steps from running a second time when OnBgFadeSkipEnd
			// already ran and bgFade later completes.
			if(!isBgFadeDone)
			{
				isBgFadeDone = true;
				tweenAlpha.Tween (1, 0.4f, TweenType.Linear);

				enterFade.Play ();
				bgRealObj.SetActive (true);
				bgFadeTweenAlpha.TweenActiveOut (0,0.4f, TweenType.Linear);
			}
		}

		private void OnBgFadeSkipEnd()
		{
			isBgFadeDone = true;
			// The skip runs the same steps as OnBgFadeEnd, except that the title fades in with
			// QuadOut instead of Linear.
			tweenAlpha.Tween (1, 0.4f, TweenType.QuadOut);
			enterFade.Play ();
			bgRealObj.SetActive (true);
			bgFadeTweenAlpha.TweenActiveOut (0,0.4f, TweenType.Linear);
		}

		public override void BringIn(System.Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
		{
			base.BringIn(onBringInEndCallback);
		}

		public override void Dismiss(System.Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
		{
			tweenScale.Tween (endScale, blinkOutTime, TweenType.QuadOut);

			base.Dismiss(onDismissEndCallback);
		}

		protected override void OnDestroy ()
		{
			bgFade.infoArray = null;
			enterFade.infoArray = null;
			base.OnDestroy ();
		}

		protected override void Update()
		{
			if (!isInDismissProcess)
			{
				if (GameInput.GetActionOn (InputActionType.Start)) 
				{
					if(isBgFadeDone)
					{
						AudioManager.PlayMenuSelectSound ();
						isSwitchToMainScreen = true;
						SingletonBase<UIManagerGame>.Instance.HideUI (this);
					}
					else
					{
						// Resetting the delay timer stops OnBgFadeBegin from firing after the
						// skip, in case the fade has not started yet.
						baseFadeDelayTimer.Reset ();
						OnBgFadeSkipEnd ();
					}
				} 
			}
			base.Update ();
		}

		public override void OnDismissEnd()
		{
			SingletonBase<UIManagerGame>.Instance.UnloadInit ();
			// SwitchMainScreen runs as the load callback, so the state switch waits until the menu
			// UI is loaded.
			SingletonBase<UIManagerGame>.Instance.LoadGlobalAndMenuUI (SwitchMainScreen);
			StatusManager.SetIsFirstTimeGame(false);
			base.OnDismissEnd ();
		}

		public void SwitchMainScreen()
		{
			SingletonMonoBase<MainController>.Instance.GetFSMRef ().SwitchState (MainController.MainControllerStates.DifficultySelect);
		}

		private void HandleAnalytics()
		{
			
		}

		public override void Cleanup ()
		{
			baseFadeDelayTimer.Reset ();

			base.Cleanup ();
		}

	}
}
