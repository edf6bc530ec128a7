using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		//button arrow, back button
		public class UIButtonArrow : UIButton
		{
				//arrow alpha
				public UITweenAlpha arrowTweenAlpha;
				public UITweenAlpha arrowGlowTweenAlpha;

				//tween
				public float tweenAlphaTime;

				//text scale
				public Vector3 focusScale;
				public Vector3 normalScale;
				public float tweenScaleTime;

				public GameObject textGameObject;
	
				private UITweenScale textTweenScale;
				private UITweenAlpha textTweenAlpha;
	
				//summons
				public float bringInTime;
				public float dismissTime;
				protected GeneralTimer bringInDismissTimer = new GeneralTimer (true);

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

				/// <summary>
				/// Inits the button once.
				/// </summary>
				public override void InitOnce ()
				{
						//init the once
						if (!isInitOnceDone) {
								// The tweens are created on the text object on demand, so the
								// prefab does not need them attached.
								textTweenScale = textGameObject.GetOrAddComponent<UITweenScale> ();
								textTweenScale.InitOnce ();

								textTweenAlpha = textGameObject.GetOrAddComponent<UITweenAlpha> ();
								textTweenAlpha.InitOnce ();

								arrowTweenAlpha.InitOnce ();
								arrowGlowTweenAlpha.InitOnce ();

								// Zero time snaps the start values into place without animating.
								UpdateScale (0f);
								UpdateArrow (0f);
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
						UpdateArrow (tweenAlphaTime);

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
						UpdateArrow (0f);
			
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
						UpdateArrow (tweenAlphaTime);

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
						UpdateArrow (0f);

						base.OnInitFocus (value);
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
				/// Updates the arrow alpha & glow alhpa
				/// </summary>
				/// <param name="time">Tweening time.</param>
				private void UpdateArrow (float time)
				{
						if (isEnabled) {
								if (isFocus) {
										//focus
										arrowTweenAlpha.Tween (1f, time, TweenType.QuadOut);
										// The blink starts only after the fade to full alpha
										// completes, through the callback.
										arrowGlowTweenAlpha.Tween (1f, time, TweenType.QuadOut, ArrowStartBlink);
								} else if (!isFocus) {
										arrowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
										arrowGlowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
								}
						} else {
								//be invalid
								arrowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
								arrowGlowTweenAlpha.Tween (0f, time, TweenType.QuadOut);
						}
				}

				/// <summary>
				/// When alpha tween done, starts the arrow glow lighting
				/// </summary>
				/// <param name="tween">UITween.</param>
				private void ArrowStartBlink (UITweenBase tween)
				{
						// Blink values for the glow: alpha 1 to 0.3 over 1.8 s and 1 s, as passed
						// to Blink.
						arrowGlowTweenAlpha.Blink (1f, 0.3f, 1.8f, 1f, TweenType.Linear, TweenType.Linear);
				}

				public override void BringIn ()
				{
						// The text fades in from 0 to 1 whatever the focus state.
						textTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut);
			
						//arrow ( only glow )
						if (isFocus)
						{
							//focus
							arrowTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut);
							arrowGlowTweenAlpha.Tween (0f, 1f, bringInTime, TweenType.QuadOut, ArrowStartBlink);
						}
						else
						{
							// Unfocused arrows are snapped to 0 with zero time.
							arrowTweenAlpha.Tween (0f, 0f, TweenType.QuadOut);
							arrowGlowTweenAlpha.Tween (0f , 0f, TweenType.QuadOut); 
						}
			
						bringInDismissTimer.Start(bringInTime);		
							
						base.BringIn ();
				}
		
				public override void Dismiss ()
				{
						arrowTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
						arrowGlowTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
			
						if (isFocus) {
								// The focused text swells to 1.5 times focusScale while it fades,
								// over 1.2 times dismissTime; for example 0.5 s gives 0.6 s. The
								// timer uses the same length so IsDismissEnd waits for it.
								textTweenScale.Tween (focusScale * 1.5f, dismissTime * 1.2f, TweenType.QuadOut);
								textTweenAlpha.Tween (0f, dismissTime * 1.2f, TweenType.Linear);
								bringInDismissTimer.Start (dismissTime * 1.2f);
						} else {
								textTweenScale.Tween (normalScale * 0.5f, dismissTime, TweenType.QuadOut);
								textTweenAlpha.Tween (0f, dismissTime, TweenType.QuadOut);
								bringInDismissTimer.Start (dismissTime);
						}
						base.Dismiss ();
				}
		
				/// <summary>
				/// Process the touch event.
				/// </summary>
				/// <param name="type">Touch event type.</param>
				protected override void ProcessTouchEvent (TouchEventType type)
				{
						// One select sound plays for each action bound to this touch type, so two
						// matching actions play it twice.
						for (int i = 0; i < actions.Length; i++) {
								if (actions [i].touchEventType == type) {
										AudioManager.PlayMenuSelectSound ();
								}
						}
			
						base.ProcessTouchEvent (type);
				}
		}
}
