using System;
using UnityEngine;

namespace TelmeLor.Framework
{
	/// <summary>
	/// Static face of UniInputManager's back-ends. Calls without a controller number use
	/// currentControllerID. With several buttons, GetButton/Down/Up need all of them and the Any
	/// variants need one.
	/// </summary>
	public static class UniInput
	{
		public static int currentControllerID;

		/// <summary>
		/// Read on every call, so UniInputManager.Instance must exist before any UniInput method
		/// runs.
		/// </summary>
		static ButtonAxisInputManager ButtonAxisInput { get { return UniInputManager.Instance.ButtonAxisInput; } }
		static TouchInputManager TouchInput { get { return UniInputManager.Instance.TouchInput; } }

		public static bool GetButton(params UniButtonCode[] buttons) { return All(currentControllerID, buttons, ButtonAxisInput.GetButton); }
		public static bool GetButton(int controllerNum, params UniButtonCode[] buttons) { return All(controllerNum, buttons, ButtonAxisInput.GetButton); }
		public static bool GetButtonDown(params UniButtonCode[] buttons) { return All(currentControllerID, buttons, ButtonAxisInput.GetButtonDown); }
		public static bool GetButtonDown(int controllerNum, params UniButtonCode[] buttons) { return All(controllerNum, buttons, ButtonAxisInput.GetButtonDown); }
		public static bool GetButtonUp(params UniButtonCode[] buttons) { return All(currentControllerID, buttons, ButtonAxisInput.GetButtonUp); }
		public static bool GetButtonUp(int controllerNum, params UniButtonCode[] buttons) { return All(controllerNum, buttons, ButtonAxisInput.GetButtonUp); }

		public static bool GetButtonAny(params UniButtonCode[] buttons) { return Any(currentControllerID, buttons, ButtonAxisInput.GetButton); }
		public static bool GetButtonAny(int controllerNum, params UniButtonCode[] buttons) { return Any(controllerNum, buttons, ButtonAxisInput.GetButton); }
		public static bool GetButtonDownAny(params UniButtonCode[] buttons) { return Any(currentControllerID, buttons, ButtonAxisInput.GetButtonDown); }
		public static bool GetButtonDownAny(int controllerNum, params UniButtonCode[] buttons) { return Any(controllerNum, buttons, ButtonAxisInput.GetButtonDown); }
		public static bool GetButtonUpAny(params UniButtonCode[] buttons) { return Any(currentControllerID, buttons, ButtonAxisInput.GetButtonUp); }
		public static bool GetButtonUpAny(int controllerNum, params UniButtonCode[] buttons) { return Any(controllerNum, buttons, ButtonAxisInput.GetButtonUp); }

		/// <summary>
		/// With no buttons, All is true and Any is false, so GetButton() with no arguments returns
		/// true. Each stops at the first button that settles the result.
		/// </summary>
		static bool All(int controllerNum, UniButtonCode[] buttons, Func<UniButtonCode, int, bool> test)
		{
			foreach (UniButtonCode b in buttons)
				if (!test(b, controllerNum))
					return false;
			return true;
		}

		static bool Any(int controllerNum, UniButtonCode[] buttons, Func<UniButtonCode, int, bool> test)
		{
			foreach (UniButtonCode b in buttons)
				if (test(b, controllerNum))
					return true;
			return false;
		}

		/// <summary>
		/// These are the raw axis values; no dead zone or clamping is applied here.
		/// </summary>
		public static Vector2 GetLStick(int controllerNum)
		{
			return new Vector2(ButtonAxisInput.GetAxis(UniAxisCode.LStickX, controllerNum), ButtonAxisInput.GetAxis(UniAxisCode.LStickY, controllerNum));
		}

		public static Vector2 GetRStick(int controllerNum)
		{
			return new Vector2(ButtonAxisInput.GetAxis(UniAxisCode.RStickX, controllerNum), ButtonAxisInput.GetAxis(UniAxisCode.RStickY, controllerNum));
		}

		public static int TouchCount { get { return TouchInput.Touches.count; } }
		public static LazyList<UniTouch> Touches { get { return TouchInput.Touches; } }

		/// <summary>
		/// A finger not down this frame gives an invalid touch, whose IsOnScreen is false.
		/// </summary>
		public static UniTouch GetTouchFromFingerId(int fingerId)
		{
			// Passes -1, not currentControllerID, so a touch from any controller matches.
			return FindTouch(fingerId, -1);
		}

		public static UniTouch GetTouchFromFingerId(int fingerId, int controllerNum)
		{
			return FindTouch(fingerId, controllerNum);
		}

		/// <summary>
		/// A controllerNum below zero matches any controller. Only the first count entries of
		/// buffer are read, and the first match wins.
		/// </summary>
		static UniTouch FindTouch(int fingerId, int controllerNum)
		{
			LazyList<UniTouch> touches = TouchInput.Touches;
			for (int i = 0; i < touches.count; i++)
				if (touches.buffer[i].fingerId == fingerId && (controllerNum < 0 || touches.buffer[i].controllerNum == controllerNum))
					return touches.buffer[i];
			return UniTouch.GetInvalidTouch();
		}

		/// <summary>
		/// Global listeners default to the foreground list, where UnregisterTouchListener(listener) looks.
		/// </summary>
		public static bool RegisterTouchListener(ITouchable listener, bool isForeground = true, int order = 0, bool consume = false)
		{
			return TouchInput.Register(listener, isForeground, order, consume);
		}

		public static bool RegisterTouchListener(ITouchable listener, Collider collider, Camera camera, float raycastRange, bool consume)
		{
			return TouchInput.Register(listener, collider, camera, raycastRange, consume);
		}

		public static bool RegisterTouchListener(ITouchable listener, Collider2D collider, Camera camera, bool consume)
		{
			return TouchInput.Register(listener, collider, camera, consume);
		}

		public static bool UnregisterTouchListener(ITouchable listener, bool isForeground = true, bool isImmediate = false)
		{
			return TouchInput.Unregister(listener, isForeground, isImmediate);
		}

		public static bool UnregisterTouchListener(ITouchable listener, Collider collider, Camera camera)
		{
			return TouchInput.Unregister(listener, collider, camera);
		}

		public static bool UnregisterTouchListener(ITouchable listener, Collider2D collider, Camera camera)
		{
			return TouchInput.Unregister(listener, collider, camera);
		}

		/// <summary>
		/// The phone has one motor and no strength or stop, so the motor arguments are not used.
		/// </summary>
		public static void SetVibration(int controllerNum, bool smallMotor, float bigMotor)
		{
			Handheld.Vibrate();
		}

		public static void StopVibration(int controllerNum)
		{
		}
	}
}
