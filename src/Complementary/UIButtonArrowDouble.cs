using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		/// <summary>
		/// Like UIButtonArrow but with a light background and a right arrow that slides back and
		/// forth while focused. Navigation right also fires the button.
		/// </summary>
		public class UIButtonArrowDouble : UIButton
		{
				//arrow alpha
				public UITweenAlpha arrowTweenAlpha;
				public UITweenAlpha arrowGlowTweenAlpha;
				public UITweenAlpha lightBgTweenAlpha;

				//tween
				public float tweenAlphaTime;

				//text scale
				public Vector3 focusScale;
				public Vector3 normalScale;
				public float tweenScaleTime;
				public UITweenScale textTweenScale;

				//bg
				public UITweenAlpha baseTweenAlpha;

				//right arrow
				public Vector3 focusLocalPos;
				public Vector3 normalLocalPos;
				public UITweenLocalPosition rightArrowTweenLocalPos;

				//summons
				public float bringInTime;
				public float dismissTime;
				protected GeneralTimer bringInDismissTimer = new GeneralTimer (true);

		#region state
				//check 
				public override bool IsBringInEnd
				{
						get { 
								return (!bringInDismissTimer.IsStarted && base.IsBringInEnd); 
						}
				}

				public override bool IsDismissEnd
				{
						get { 
								return (!bringInDismissTimer.IsStarted && base.IsDismissEnd); 
						}
				}
		#endregion

				/// <summary>
				/// Inits the button once.
				/// </summary>
				public override void InitOnce ()
				{
						//init the once
						if (!isInitOnceDone) {
								// These tween references are assigned in the inspector, not added
								// at runtime, so they must be set or InitOnce throws.
								textTweenScale.InitOnce ();

								arrowTweenAlpha.InitOnce ();
								arrowGlowTweenAlpha.InitOnce ();
								lightBgTweenAlpha.InitOnce ();

								baseTweenAlpha.InitOnce ();

								rightArrowTweenLocalPos.InitOnce ();

								UpdateScale (0f);
								UpdateArrowAndBg (0f);
						}

						base.InitOnce ();
				}

				/// <summary>
				/// Raises the button enabled event.
				/// </summary>
				/// <param name="value">If set to <c>true</c> value.</param>
				public override void OnEnabledChange (bool value)
				{
						//button is enabled.
						UpdateScale (tweenScaleTime);
						UpdateArrowAndBg (tweenAlphaTime);

						base.OnEnabledChange (value);
				}

				/// <summary>
				/// Raises the init enabled event.
				/// </summary>
				/// <param name="value">If set to <c>true</c> value.</param>
				public override void OnInitEnabled (bool value)
				{
						// button is initialized enabled.
						UpdateScale (0f);
						UpdateArrowAndBg (0f);
			
						base.OnInitEnabled (value);
				}

				/// <summary>
				/// Raises the button focus event.
				/// </summary>
				/// <param name="value">If set to <c>true</c> value.</param>
				public override void OnFocusChange (bool value)
				{
						// button is focued.
						UpdateScale (tweenScaleTime);
						UpdateArrowAndBg (tweenAlphaTime);
						
						BlinkDoubleArrow(value);

						base.OnFocusChange (value);
				}

				/// <summary>
				/// Raises the init focus event.
				/// </summary>
				/// <param name="value">If set to <c>true</c> value.</param>
				public override void OnInitFocus (bool value)
				{
						//button is initialized focued
						UpdateScale (0f);
						UpdateArrowAndBg (0f);

						BlinkDoubleArrow(value);

						base.OnInitFocus (value);
				}

				protected override void Update ()
				{
						// Navigation right sends every action while the button is enabled, focused
						// and interactive, in addition to the base input handling.
						if (isEnabled && isFocus && isInteractive)
						{
								if (GameInput.GetActionOn(InputActionType.NavigationRight))
								{
										for (int i = 0; i < actions.Length; i++) {
												SendActionMessage (actions [i]);
										}
								} 
						}
			
						base.Update ();
				}
		
				/// <summary>
				/// Blink the double arrows.
				/// </summary>
				/// <param name="isBlink">If set to <c>true</c> is blink.</param>
				private void BlinkDoubleArrow(bool isBlink)
				{
						if (isBlink)
						{
								//tweening
								rightArrowTweenLocalPos.Blink (normalLocalPos, focusLocalPos, 0.4f, 0.8f, TweenType.QuadOut, TweenType.QuadOut);	
						}
						else
						{
								// The ref argument passes this field itself rather than a copy.
								rightArrowTweenLocalPos.Tween (ref normalLocalPos, 0.2f, TweenType.QuadOut);
						}
				}
		
				/// <summary>
				/// Updates the scale of button.
				/// </summary>
				/// <param name="time">Tweening time.</param>
				private void UpdateScale (float time)
				{
						if (textTweenScale != null) {
								if (isEnabled) {
										//valid
										if (isFocus) {
												textTweenScale.Tween (focusScale, time, TweenType.QuadOut);	
										} else if (!isFocus) {
												textTweenScale.Tween (normalScale, time, TweenType.QuadOut);
										}
								} else {
										textTweenScale.Tween (normalScale, time, TweenType.QuadOut);
								}
						}
				}
		
				/// <summary>
				/// Updates the arrow alpha, glow arlpha, light bg alpha.
				/// </summary>
				/// <param name="time">Tweening time.</param>
				private void UpdateArrowAndBg (float time)
				{
						if (isEnabled) {
								if (isFocus) {
										//focus
										arrowTweenAlpha.Tween (1f, time, TweenType.QuadOut);
										// Both fades register StartBlink, so StartBlink runs
										// twice, once per completed fade; each call restarts both
										// blinks.
										arrowGlowTweenAlpha.Tween (1f, time, TweenType.QuadOut, StartBlink);
										lightBgTweenAlpha.Tween (1f, time, TweenType.QuadOut, StartBlink);
								} else if (!isFocus) {
										arrowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
										arrowGlowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
										lightBgTweenAlpha.Tween (0f, time, TweenType.QuadOut);
								}
						} else {
								//be invalid
								arrowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
								arrowGlowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
								lightBgTweenAlpha.Tween (0f, time, TweenType.QuadOut);
						}
				}
		
				/// <summary>
				/// When alpha tween done, starts the arrow and light bg glow lighting
				/// </summary>
				/// <param name="tween">UITween.</param>
				private void StartBlink (UITweenBase tween)
				{
						arrowGlowTweenAlpha.Blink (1f, 0.3f, 1.8f, 1f, TweenType.Linear, TweenType.Linear);
						// The background dims less than the arrow glow, going to 0.8 instead of
						// 0.3.
						lightBgTweenAlpha.Blink (1f, 0.8f, 1.8f, 1f, TweenType.Linear, TweenType.Linear);
				}

				public override void BringIn ()
				{
						baseTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut);
			
						//arrow ( only glow )
						if (isFocus) {
								//focus
								arrowTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut);
								arrowGlowTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut, StartBlink);
								lightBgTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut, StartBlink);
						} else {
								arrowTweenAlpha.Tween (0f, 0f, TweenType.QuadOut);
								arrowGlowTweenAlpha.Tween (0f, 0f, TweenType.QuadOut);
								lightBgTweenAlpha.Tween (0f, 0f, TweenType.QuadOut);
						}
			
						bringInDismissTimer.Start (bringInTime);
			
						base.BringIn ();
				}

				public override void Dismiss ()
				{
			
						arrowTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
						arrowGlowTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
						baseTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
						lightBgTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
			
						// Every dismiss fade uses dismissTime, so a single timer of the same
						// length covers them all.
						bringInDismissTimer.Start (dismissTime);
						base.Dismiss ();
				}
		
				/// <summary>
				/// Process the touch event.
				/// </summary>
				/// <param name="type">Touch event type.</param>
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
