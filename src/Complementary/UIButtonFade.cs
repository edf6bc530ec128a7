/*
 * A button that cross-fades its background between textures as its enabled and focus states
 * change, and can also tween its scale. It sends touch input into its inherited actions. Every
 * state hook recomputes both the texture target and the scale target from isEnabled and isFocus.
 * Init hooks pass a time of 0, and change hooks pass fadeTime or tweenScaleTime. The fade runs on
 * texFadeTimer, and its update and finish callbacks write the shader's _Ratio from startRatio and
 * endRatio, so UpdateBackgroundTex and those callbacks share _mat and both ratio fields.
 */
using UnityEngine;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIButtonFade : UIButton
	{
		public Renderer background;
		public Texture2D normalTex;
		public Texture2D focusTex;
		public Texture2D inactiveTex;
		public Texture2D inactiveFocusTex;
		
		public float fadeTime;
		public TweenType fadeTweenType;
		
		protected Material _mat;
		protected GeneralTimer texFadeTimer = new GeneralTimer ();
		
		protected float startRatio; // When Tween is stopped, Tween begins from this point
		protected float endRatio;
		
		public bool useFocusScale;
		public Vector3 focusScale;
		public Vector3 normalScale;
		
		public float tweenScaleTime;
		public UITweenScale tweenScale;
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				if (background != null) {
					// Renderer.material gives this renderer its own material instance, which
					// OnDestroy destroys. Without a background, _mat stays null and every texture
					// fade is skipped.
					_mat = background.material;
				}
				
				UpdateBackgroundTex (0);

				if (useFocusScale) {
					if (tweenScale == null) {
						// Created only when scale tweening is on, and its InitOnce runs before the
						// first Tween call below.
						tweenScale = this.GetOrAddComponent<UITweenScale> ();
					}
					
					tweenScale.InitOnce ();
					
					UpdateScale (0);
				}
			}
			
			base.InitOnce ();
		}
		
		public override void Init ()
		{
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			texFadeTimer.Reset ();
			
			base.Cleanup ();
		}

		protected override void Awake ()
		{
			base.Awake ();
		}
		
		protected override void Start ()
		{
			base.Start ();
		}
		
		public override void OnEnabledChange (bool value)
		{
			UpdateBackgroundTex (fadeTime);
			
			UpdateScale (tweenScaleTime);
			
			base.OnEnabledChange (value);
		}
		
		public override void OnInitEnabled (bool value)
		{
			UpdateBackgroundTex (0);

			UpdateScale (0);
			
			base.OnInitEnabled (value);
		}
		
		public override void OnFocusChange (bool value)
		{
			UpdateBackgroundTex (fadeTime);
			
			UpdateScale (tweenScaleTime);
			
			base.OnFocusChange (value);
		}
		
		public override void OnInitFocus (bool value)
		{
			UpdateBackgroundTex (0);
			
			UpdateScale (0);
			
			base.OnInitFocus (value);
		}
		
		protected void UpdateBackgroundTex (float time)
		{
			if (_mat != null) {
				// Reading the live ratio lets a new fade start where the last one stood. For
				// example, losing focus at ratio 0.4 fades from 0.4 to 0 rather than from 1.
				startRatio = _mat.GetFloat ("_Ratio");
				
				if (isEnabled) {
					_mat.SetTexture ("_FromTex", normalTex);
					_mat.SetTexture ("_ToTex", focusTex);
					
					// endRatio 1 pairs with _ToTex (focusTex) and 0 pairs with _FromTex
					// (normalTex).
					if (isFocus) {
						endRatio = 1.0f;
					} else {
						endRatio = 0.0f;
					}
				} else {
					// With no inactiveTex, the textures and endRatio keep their previous values,
					// so the fade runs toward the last target. With inactiveTex but no
					// inactiveFocusTex, _ToTex is left unchanged and endRatio stays 0.
					if (inactiveTex != null) {
						_mat.SetTexture ("_FromTex", inactiveTex);
						endRatio = 0.0f;
					
						if (inactiveFocusTex != null) {
							_mat.SetTexture ("_ToTex", inactiveFocusTex);
							
							if (isFocus) {
								endRatio = 1.0f;
							} else {
								endRatio = 0.0f;
							}
						}
					}
				}
				
				texFadeTimer.Start (time, OnTextFadeFinish, OnTexFadeUpdate, null, null);
			}
		}

		private void OnTexFadeUpdate (GeneralTimer timer)
		{
			// Interpolates from startRatio to endRatio by timer.Rate, shaped by fadeTweenType.
			_mat.SetFloat ("_Ratio", TweenUtil.Tween (startRatio, endRatio, timer.Rate, fadeTweenType));		
		}
		
		private void OnTextFadeFinish (GeneralTimer timer)
		{
			// Writes the exact end value, so the final ratio does not depend on the rate seen by
			// the last update.
			_mat.SetFloat ("_Ratio", endRatio);
		}
		
		private void UpdateScale (float time)
		{
			if (useFocusScale && tweenScale != null) {
				if (isEnabled) {
					if (isFocus) {
						tweenScale.Tween (focusScale, time, TweenType.QuadOut);
					} else if (!isFocus) {
						tweenScale.Tween (normalScale, time, TweenType.QuadOut);
					}
				} else {
					// Only when supportInactiveFocus is set does a disabled button follow focus;
					// otherwise it goes to normalScale.
					if (supportInactiveFocus) {
						if (isFocus) {
							// An inactive but focused button grows to focusScale, the same as
							// an enabled focused button.
							tweenScale.Tween (focusScale, time, TweenType.QuadOut);
						} else if (!isFocus) {
							tweenScale.Tween (normalScale, time, TweenType.QuadOut);
						}
					} else {
						tweenScale.Tween (normalScale, time, TweenType.QuadOut);
					}
				}
			}
		}
		
		protected override void OnDestroy ()
		{
			if (_mat != null) {
				DestroyImmediate (_mat);
			}
			
			base.OnDestroy ();
		}

		private bool isDisableTap;

		/// <summary>
		/// Unlike the base, the exclusive-focus message is sent on touch down. A disabled button
		/// still sends it when supportInactiveFocus and isInteractive are both set.
		/// </summary>
		public override void OnTouchDown (UniTouch touch)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnTouchDown);
				
				if (isExclusiveFocus) {
					eventListener.SendMessage (widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
			} else if (supportInactiveFocus && isInteractive && isExclusiveFocus) {
				eventListener.SendMessage (widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public override void OnTouchUp (UniTouch touch)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnTouchUp);
			}
		}
		
		public override void OnTouchIn (UniTouch touch)
		{
			if (IsControlActive) {
				SetFocus (true);
				
				ProcessTouchEvent (TouchEventType.OnTouchIn);
			} else if (supportInactiveFocus) {
				SetFocus (true);
			}
		}
		
		/// <summary>
		/// Focus is cleared on touch out even when isExclusiveFocus is set, whereas the base class
		/// keeps focus in that case.
		/// </summary>
		public override void OnTouchOut (UniTouch touch)
		{
			if (IsControlActive) {
				SetFocus (false);
				
				ProcessTouchEvent (TouchEventType.OnTouchOut);
			} else {
				if (supportInactiveFocus) {
					SetFocus (false);
				}
			}
		}
		
		public override void OnTap (UniTouch touch)
		{
			if (IsControlActive && !isDisableTap) {
				ProcessTouchEvent (TouchEventType.OnTap);
			}
		}
	}
}
