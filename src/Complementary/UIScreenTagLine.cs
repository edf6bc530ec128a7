/*
 * Plays one of two tagline sequences, picked by Init(isBegin): an opening one with white text on
 * black, or a closing one with black text on white that ends on a logo. BringIn fades the tagline
 * in. After that, one shared GeneralTimer chains every later step, each callback restarting it for
 * the next. The opening path holds the tagline, fades it out, hides the screen and switches
 * MainController to MainScreen. The closing path fades and slides the end taglines, shows the logo
 * fade, hides the screen and switches to Credit. Init must run before BringIn, because every
 * callback branches on isBegin.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenTagLine : UIScreen
	{
		public LocalizedText contentText;
		public Renderer backgroundRend;
		public Renderer textRend;
		public Renderer tagRend;

		public Texture2D beginTex;
		public Texture2D endTex;
		public Texture2D endTex2;

		public string beginTag;
		public string endTag;

		public float stayTime;

		public UITweenAlpha taglineTweenAlpha;
		public UIImageFade logoFade;
		public UITweenAlpha logoTweenAlpha;

		public UITweenAlpha tagline1TweenAlpha;
		public UITweenLocalPosition tagline1TweenLocalPos;

		public UITweenLocalPosition tagline2TweenLocalPos;

		public GameObject beginTagline;
		public GameObject endTagline1;
		public GameObject endTagline2;

		private Vector3 taglineCenter;

		private GeneralTimer timer = new GeneralTimer();

		private bool isBegin;

		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{

			}

			base.InitOnce();
		}
			
		public void Init(bool isBegin)
		{
			this.isBegin = isBegin;

			// Captured on both paths, even though beginTagline is deactivated when closing,
			// because OnFadeOffsetEnd slides both end taglines to this position.
			taglineCenter = beginTagline.transform.localPosition;

			if (isBegin) 
			{
				contentText.SetAndRefreshText (beginTag);
				// Opening colours are a black background with white text; the closing branch
				// inverts them.
				backgroundRend.material.color = backgroundRend.material.color.WithRGB (0, 0, 0);
				textRend.material.color = textRend.material.color.WithRGB (1, 1, 1);
				beginTagline.SetActive (true);
				endTagline1.SetActive (false);
				endTagline2.SetActive (false);
			} else {
				contentText.SetAndRefreshText (endTag);
				backgroundRend.material.color = backgroundRend.material.color.WithRGB (1, 1, 1);
				textRend.material.color = textRend.material.color.WithRGB (0, 0, 0);
				beginTagline.SetActive (false);
				endTagline1.SetActive (true);
				endTagline2.SetActive (true);
			}

			// The separate text renderer is hidden for both English variants and shown for every
			// other language.
			if (LocalizationManager.CurrentLanguage == LanguageOption.English_US || LocalizationManager.CurrentLanguage == LanguageOption.English_UK) 
			{
				textRend.gameObject.SetActive (false);
			} 
			else 
			{
				textRend.gameObject.SetActive (true);
			}
		}

		protected override void Update ()
		{
			base.Update ();
		}

		public override void BringIn(System.Action<UIScreenBase<UIScreenType>> onBringInEndCallback)
		{
			if (isBegin) 
			{
				// The fade-in lasts 1.2 s when opening and 1.4 s when closing; the sequence
				// continues in OnTaglineTweenInEnd.
				taglineTweenAlpha.Tween (0, 1, 1.2f, TweenType.Linear, OnTaglineTweenInEnd);
			} 
			else 
			{
				taglineTweenAlpha.Tween (0, 1, 1.4f, TweenType.Linear, OnTaglineTweenInEnd);
			}

			base.BringIn (onBringInEndCallback);
		}

		private void OnTaglineTweenInEnd(UITweenBase tween)
		{
			if (isBegin) 
			{
				// Hold time before the next step: 1.6 s when opening, 0.7 s when closing.
				timer.Start (1.6f, OnTimerEnd);
			} 
			else 
			{
				timer.Start (0.7f, OnTimerEnd);
			}
		}

		private void OnTimerEnd (GeneralTimer obj)
		{
			if (isBegin) 
			{
				// start
				timer.Start (1.2f, BeginEnd);
				// The fade-out runs as long as the 1.2 s timer above, so BeginEnd switches state
				// just as the tagline reaches alpha 0.
				taglineTweenAlpha.Tween (0, 1.2f, TweenType.Linear);
				SingletonBase<UIManagerGame>.Instance.HideUI (this);
			} 
			else 
			{
				// end
				tagline1TweenAlpha.Tween (0, 2, TweenType.QuadOut);
				// tagline1 starts a 2 s fade, and the slide begins 0.2 s later, so the two
				// overlap.
				timer.Start (0.2f, OnFadeOffsetEnd);
			}
		}

		private void OnFadeOffsetEnd(GeneralTimer obj)
		{
			float time = 2f;

			// Both taglines tween to the same point and converge on the opening tagline's position
			// over the same 2 s.
			tagline1TweenLocalPos.Tween (taglineCenter, time, TweenType.QuadInOut);
			tagline2TweenLocalPos.Tween (taglineCenter, time, TweenType.QuadInOut);

			// OnTaglineTweenOutUpdate is passed as the per-tick hook and does nothing.
			timer.Start (time, OnTaglineTweenOutEnd, OnTaglineTweenOutUpdate);
		}

		private void BeginEnd(GeneralTimer obj)
		{
			SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.MainScreen);
		}

		private void OnTaglineTweenOutUpdate(GeneralTimer t)
		{
		}

		private void OnTaglineTweenOutEnd(GeneralTimer t)
		{
			timer.Start (1.2f, OnTaglineEndStayEnd);
		}

		private void OnTaglineEndStayEnd(GeneralTimer t)
		{
			// A zero duration removes the tagline at once, before the logo fades in over 0.6 s.
			taglineTweenAlpha.Tween (0, 0, TweenType.QuadOut);

			logoTweenAlpha.Tween (1, 0.6f, TweenType.QuadOut, OnLogoTweenInEnd);
		}

		private void OnLogoTweenInEnd(UITweenBase tween)
		{
			logoFade.Play (OnLogoFadeEnd);
		}

		private void OnLogoFadeEnd()
		{
			logoTweenAlpha.Tween (0, 2, TweenType.Linear);
			// The 5 s wait starts together with the 2 s logo fade-out, so the screen stays blank
			// for about 3 s before it hides.
			timer.Start (5, EndFadeOutBackground);
		}

		private void EndFadeOutBackground(GeneralTimer obj)
		{
			// The 1 s timer starts before HideUI, so EndEnd fires about 1 s after the hide begins.
			timer.Start (1, EndEnd);
			SingletonBase<UIManagerGame>.Instance.HideUI (this);
		}

		private void EndEnd(GeneralTimer obj)
		{
			// The camera clear colour is set to black before the state switch, and isEndCredit is
			// set before the switch to Credit.
			UIManagerBase.uiCameraClear.backgroundColor = Color.black;

			SingletonMonoBase<MainController>.Instance.isEndCredit = true;
			SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.Credit);

		}

		protected override void OnDestroy ()
		{
			// Reading Renderer.material in Init created per-instance material copies; they are
			// destroyed here with the screen.
			DestroyImmediate (backgroundRend.material);
			DestroyImmediate (textRend.material);
			base.OnDestroy ();
		}
	}
}
