/*
 * Presents a left/right option selector whose count is set from outside, with arrows, a glow and a
 * light background that fade with focus and enablement. Every focus or enable change re-runs
 * UpdateScale and UpdateArrowAndBg, animated on a change and instant in the OnInit variants, so
 * the visuals follow isFocus and isEnabled. When focused, the glow's fade-in chains into a
 * continuous blink. BringIn and Dismiss fade the whole group and start a timer that keeps
 * IsBringInEnd and IsDismissEnd false until the fade time has passed.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIListArrowText : UIList
	{
		protected int count;
		public override int Count { get { return count; } }
		
		public LocalizedText optionText;

		public UITweenAlpha arrowTweenAlpha;
		public UITweenAlpha arrowGlowTweenAlpha;
		public UITweenAlpha lightBgTweenAlpha;
		public float tweenAlphaTime;

		public Vector3 focusScale;
		public Vector3 normalScale;
		public float tweenScaleTime;
		public UITweenScale textTweenScale;

		public UITweenAlpha baseTweenAlpha;
		public UIButtonAuxArrow leftArrow;
		public UIButtonAuxArrow rightArrow;
		public float bringInTime;
		public float dismissTime;
		
		protected GeneralTimer bringInDismissTimer = new GeneralTimer(true);
		/// <summary>
		/// Both properties also require the base list to report done, so neither becomes true while
		/// the fade timer is still running.
		/// </summary>
		public override bool IsBringInEnd { get { return !bringInDismissTimer.IsStarted && base.IsBringInEnd; } }
		public override bool IsDismissEnd { get { return !bringInDismissTimer.IsStarted && base.IsDismissEnd; } }
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone)
			{
				textTweenScale.InitOnce();
				arrowTweenAlpha.InitOnce();
				arrowGlowTweenAlpha.InitOnce();
				lightBgTweenAlpha.InitOnce();
				baseTweenAlpha.InitOnce();
				
				// Applying the states with zero time sets the starting visuals at once instead of
				// animating from whatever the prefab held.
				UpdateScale(0.0f);
				UpdateArrowAndBg(0.0f);
			}
			
			base.InitOnce();
		}

		public override void Init()
		{
			leftArrow.SetFocus(false, true);
			rightArrow.SetFocus(false, true);

			base.Init();
		}
		
		public override void OnEnabledChange(bool value)
		{
			UpdateScale(tweenScaleTime);
			UpdateArrowAndBg(tweenAlphaTime);
			base.OnEnabledChange(value);
		}

		public override void OnInitEnabled(bool value)
		{
			UpdateScale(0.0f);
			UpdateArrowAndBg(0.0f);
			base.OnInitEnabled(value);
		}

		public override void OnFocusChange(bool value)
		{
			UpdateScale(tweenScaleTime);
			UpdateArrowAndBg(tweenAlphaTime);
			rightArrow.SetArrowBlink(value);
			leftArrow.SetArrowBlink(value);
			base.OnFocusChange(value);
		}

		public override void OnInitFocus(bool value)
		{
			UpdateScale(0.0f);
			UpdateArrowAndBg(0.0f);
			rightArrow.SetArrowBlink(value);
			leftArrow.SetArrowBlink(value);
			base.OnInitFocus(value);
		}

		public override void NavigateInterval(NavigationType direction)
		{
			if(IsControlActive)
			{
				// Only the arrow on the matching side punches and plays the move sound; the base
				// call below runs whether or not the control is active.
				if (direction == positiveDirection)
				{
					rightArrow.PunchFocus();
					AudioManager.PlayMenuMoveSound();
				}
				
				if (direction == negativeDirection)
				{
					leftArrow.PunchFocus();
					AudioManager.PlayMenuMoveSound();
				}
			}

			base.NavigateInterval(direction);
		}

		public void OnArrowLeft()
		{
			// The arrow buttons step the selection by one in either direction through UIList's
			// UpdateIndex.
			UpdateIndex(-1);
			AudioManager.PlayMenuMoveSound();
		}
		
		public void OnArrowRight()
		{
			UpdateIndex(1);
			AudioManager.PlayMenuMoveSound();
		}
		
		public void SetOptionText(string textName)
		{
			optionText.SetAndRefreshText(textName);
		}
		
		public void SetCount(int count)
		{
			this.count = count;
		}
		
		private void UpdateScale(float time)
		{
			if (textTweenScale != null)
			{
				if (isEnabled)
				{
					if (isFocus)
					{
						textTweenScale.Tween(focusScale, time);
					}
					else if (!isFocus)
					{
						textTweenScale.Tween(normalScale, time);
					}
				}
				else
				{
					textTweenScale.Tween(normalScale, time);
				}
			}
		}
		
		private void UpdateArrowAndBg(float time)
		{
			if (isEnabled)
			{
				if (isFocus)
				{
					arrowTweenAlpha.Tween(1.0f, time);
					// Only the glow tween carries StartBlink, so both blinks begin once the glow
					// reaches full alpha.
					arrowGlowTweenAlpha.Tween(1.0f, time, TelmeLor.Framework.TweenType.QuadOut, StartBlink);
					lightBgTweenAlpha.Tween(1.0f, time);
				}
				else if (!isFocus)
				{
					arrowTweenAlpha.Tween(0.0f, time);
					arrowGlowTweenAlpha.Tween(0.0f, time);
					lightBgTweenAlpha.Tween(0.0f, time);
				}
			}
			else
			{
				arrowTweenAlpha.Tween(0.0f, time);
				arrowGlowTweenAlpha.Tween(0.0f, time);
				lightBgTweenAlpha.Tween(0.0f, time);
			}
		}
		
		private void StartBlink(UITweenBase tween)
		{
			arrowGlowTweenAlpha.Blink(1.0f, 0.3f, 1.8f, 1.0f);
			lightBgTweenAlpha.Blink(1.0f, 0.8f, 1.8f, 1.0f);
		}
		
		public override void BringIn()
		{
			baseTweenAlpha.Tween(0.0f, 1.0f, bringInTime);
			
			if (isFocus)
			{
				arrowTweenAlpha.Tween(0.0f, 1.0f, bringInTime);
				arrowGlowTweenAlpha.Tween(0.0f, 1.0f, bringInTime, TelmeLor.Framework.TweenType.QuadOut, StartBlink);
				lightBgTweenAlpha.Tween(0.0f, 1.0f, bringInTime);
			}
			else
			{
				// An unfocused list snaps its focus visuals to transparent at once, while the base
				// still fades in over bringInTime.
				arrowTweenAlpha.Tween(0.0f, 0.0f);
				arrowGlowTweenAlpha.Tween(0.0f, 0.0f);
				lightBgTweenAlpha.Tween(0.0f, 0.0f);
			}
			
			// The timer has the same length as the fades, so IsBringInEnd cannot become true
			// before their nominal end.
			bringInDismissTimer.Start(bringInTime);
			
			base.BringIn();
		}
		
		public override void Dismiss()
		{
			arrowTweenAlpha.Tween(0.0f, dismissTime);
			arrowGlowTweenAlpha.Tween(0.0f, dismissTime);
			baseTweenAlpha.Tween(0.0f, dismissTime);
			lightBgTweenAlpha.Tween(0.0f, dismissTime);
			
			bringInDismissTimer.Start(dismissTime);
			
			base.Dismiss();
		}
	}
}
