/*
 * Base screen that turns per-frame game input into navigation, confirm, cancel and back calls,
 * forwarding most to the focused widget. Subclasses override the virtual handlers to change what
 * each input does.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreen : UIScreenBase<UIScreenType>
	{
		#region |||||||||||||||||||| BASE ||||||||||||||||||||||
		//=========================================
		//=========================================
		protected override void Update()
		{
			// Input is ignored while dismissing, while locked, or when control is inactive, but
			// the base update below still runs every frame.
			if (isInDismissProcess == false && isLockControl == false && isControlActive == true)
			{
				// Hold and interval checks are both tested each frame, so one held direction can
				// call both handlers in the same frame.
				if (GameInput.GetActionHold(InputActionType.NavigationUp))
				{
					OnNavigationHold(NavigationType.Up);
				}
				if (GameInput.GetActionHold(InputActionType.NavigationDown))
				{
					OnNavigationHold(NavigationType.Down);
				}
				if (GameInput.GetActionHold(InputActionType.NavigationLeft))
				{
					OnNavigationHold(NavigationType.Left);
				}
				if (GameInput.GetActionHold(InputActionType.NavigationRight))
				{
					OnNavigationHold(NavigationType.Right);
				}
				if (GameInput.GetActionIntervalHold(InputActionType.NavigationUp))
				{
					OnNavigationInterval(NavigationType.Up);
				}
				if (GameInput.GetActionIntervalHold(InputActionType.NavigationDown))
				{
					OnNavigationInterval(NavigationType.Down);
				}
				if (GameInput.GetActionIntervalHold(InputActionType.NavigationLeft))
				{
					OnNavigationInterval(NavigationType.Left);
				}
				if (GameInput.GetActionIntervalHold(InputActionType.NavigationRight))
				{
					OnNavigationInterval(NavigationType.Right);
				}
				if (GameInput.GetActionOn(InputActionType.Confirm))
				{
					OnConfirm();
				}
				if (GameInput.GetActionOn(InputActionType.Cancel))
				{
					OnCancel();
				}

				// Escape is read from Unity's Input directly rather than through GameInput. It
				// drives OnBack, which does nothing by default.
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					OnBack();
				}
			}
			base.Update();
		}
		#endregion // BASE


		#region |||||||||||||||||||| INPUT ||||||||||||||||||||||
		protected virtual void OnBack() { }
		/// <summary>
		/// Returns the widget's result, or false when no widget has focus.
		/// </summary>
		protected virtual bool OnConfirm()
		{
			if (currentUIWidget != null)
			{
				return currentUIWidget.Confirm();
			}
			return false;
		}
		protected virtual bool OnCancel()
		{
			if (currentUIWidget != null)
			{
				return currentUIWidget.Cancel();
			}
			return false;
		}
		protected virtual void OnNavigationInterval(NavigationType navigationType)
		{
			if (currentUIWidget != null)
			{
				currentUIWidget.NavigateInterval(navigationType);
			}
		}
		protected virtual void OnNavigationHold(NavigationType navigationType)
		{
			if (currentUIWidget != null)
			{
				currentUIWidget.NavigateHold(navigationType);
			}
		}
		#endregion // INPUT
	}
}
