/*
 * Animates an auxiliary arrow button. The arrow slides between its normal and focus local
 * positions as enabled and focus state change: it tweens over tweenTime on those changes and snaps
 * with zero time on the init events. A separate scale tween blinks the arrow on request,
 * PunchFocus gives a short jolt in position, and Cleanup stops both tweens before the base
 * cleanup.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		//aux button- pageup/ pagedown / right
		public class UIButtonAuxArrow : UIButton
		{
				//tween position local
				public Vector3 focusLocalPos;
				public Vector3 normalLocalPos;
				public UITweenLocalPosition arrowTweenLocalPos;

				//tween scale
				public Vector3 focusScale;
				public Vector3 normalScale;
				public UITweenScale arrowTweenScale;
	
				//tween
				public float tweenTime;

				public override void InitOnce ()
				{
						arrowTweenLocalPos.InitOnce ();
						arrowTweenScale.InitOnce ();
						base.InitOnce ();
				}

				public override void OnEnabledChange (bool value)
				{
						UpdateArrow (tweenTime);
						base.OnEnabledChange (value);
				}

				public override void OnInitEnabled (bool value)
				{
						UpdateArrow (0f);
						base.OnInitEnabled (value);
				}

				public override void OnFocusChange (bool value)
				{
						UpdateArrow (tweenTime);
						base.OnFocusChange (value);
				}

				public override void OnInitFocus (bool value)
				{
						UpdateArrow (0f);
						base.OnInitFocus (value);
				}

				/// <summary>
				/// A disabled button always rests at normalLocalPos, whatever its focus.
				/// </summary>
				private void UpdateArrow (float time)
				{
						if (isEnabled) {
								if (isFocus) {
										arrowTweenLocalPos.Tween (ref focusLocalPos, time, TweenType.QuadOut);
								} else if (!isFocus) {
										arrowTweenLocalPos.Tween (ref normalLocalPos, time, TweenType.QuadOut);
								}
						} else {
								arrowTweenLocalPos.Tween (ref normalLocalPos, time, TweenType.QuadOut);
						}
				}

				public void SetArrowBlink (bool isBlink)
				{
						if (isBlink) {
								arrowTweenScale.Blink (normalScale, focusScale, 0.8f, 1.6f, TweenType.QuadOut, TweenType.Linear);
						} else {
								// Turning blink off eases back to normalScale with a fixed 0.5
								// duration rather than tweenTime.
								arrowTweenScale.Tween (normalScale, 0.5f, TweenType.QuadOut);
						}
				}

				public void PunchFocus ()
				{
						// Only the position tween is used here; enabled and focus state are left
						// as they are.
						arrowTweenLocalPos.Punch (normalLocalPos, focusLocalPos, 0.2f, 0.4f, TweenType.QuadOut, TweenType.QuadOut);
				}

				public override void Cleanup ()
				{
						arrowTweenLocalPos.StopTween ();
						arrowTweenScale.StopTween ();
						base.Cleanup ();
				}
		}
}
