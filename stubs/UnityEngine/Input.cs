// Stand-in for the Unity engine's Input: reads a state that the start program or a test sets between frames (touches, keys, mouse, axes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> _pending = new HashSet<KeyCode>(), _current = new HashSet<KeyCode>(), _previous = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static bool _mousePending, _mouse, _mousePrevious;
		static Touch[] _touches = new Touch[0];

		/// <summary>The touches of the next frame; set by the start program or a test.</summary>
		public static List<Touch> simulatedTouches = new List<Touch>();
		public static Vector3 mousePosition { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				_pending.Add(key);
			else
				_pending.Remove(key);
		}

		public static void SetMouseButton(bool down)
		{
			_mousePending = down;
		}

		public static void SetAxis(string axisName, float value)
		{
			_axes[axisName] = value;
		}

		internal static void BeginFrame()
		{
			_previous = _current;
			_current = new HashSet<KeyCode>(_pending);
			_mousePrevious = _mouse;
			_mouse = _mousePending;
			_touches = simulatedTouches.ToArray();
		}

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }

		public static bool GetKey(KeyCode key) { return _current.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _current.Contains(key) && !_previous.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !_current.Contains(key) && _previous.Contains(key); }
		/// <summary>
		/// Only button 0 can ever read as pressed here, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && _mouse; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _mouse && !_mousePrevious; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !_mouse && _mousePrevious; }

		public static float GetAxis(string axisName)
		{
			float v;
			return _axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static string[] GetJoystickNames()
		{
			return new string[0];
		}
	}
}
