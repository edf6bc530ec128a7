using System.Collections.Generic;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Touches go in through the engine stand-in's Input and are read back through GameInput, as the game reads them.
	/// </summary>
	public class InputTests
	{
		public InputTests()
		{
			// GameInput's steering values read the game area size when they are made.
			MainController main = Engine.Boot();
			main.gameScreenWidth = Screen.width;
			main.gameScreenHeight = Screen.height;
			GameInput.ResetValue(InputValueType.LeftTargetDirection);
			GameInput.ResetValue(InputValueType.RightTargetDirection);
			Release();
		}

		static bool Frame(int finger, float x, float y, TouchPhase phase)
		{
			Input.simulatedTouches.Clear();
			Input.simulatedTouches.Add(new Touch { fingerId = finger, position = new Vector2(x, y), phase = phase });
			PlayerLoop.RunFrame();
			return GameInput.GetActionOn(InputActionType.Start);
		}

		static bool Release()
		{
			Input.simulatedTouches.Clear();
			PlayerLoop.RunFrame();
			bool start = GameInput.GetActionOn(InputActionType.Start);
			PlayerLoop.RunFrame();
			return start || GameInput.GetActionOn(InputActionType.Start);
		}

		[Fact]
		public void LeftHalfDragSteersTheFishOnly()
		{
			Frame(1, 400, 540, TouchPhase.Began);
			for (float y = 540; y >= 240; y -= 50)
				Frame(1, 400, y, TouchPhase.Moved);
			Frame(1, 400, 240, TouchPhase.Stationary);
			Vector2 down = GameInput.GetLeftTargetDirection();
			Assert.True(down.y < -0.5f && down.x <= 0f, down.ToString());
			Assert.Equal(1f, GameInput.GetRightTargetDirection().x);

			for (float y = 240; y <= 840; y += 50)
				Frame(1, 400, y, TouchPhase.Moved);
			Frame(1, 400, 840, TouchPhase.Stationary);
			Assert.True(GameInput.GetLeftTargetDirection().y > 0.5f);
			Frame(1, 400, 840, TouchPhase.Ended);
			Release();
		}

		[Fact]
		public void ShortTouchReleasedInPlaceGivesStart()
		{
			bool early = Frame(2, 960, 500, TouchPhase.Began);
			early |= Frame(2, 960, 500, TouchPhase.Stationary);
			Assert.False(early);
			Assert.True(Frame(2, 960, 500, TouchPhase.Ended) | Release());
			Assert.False(Release());
		}

		[Fact]
		public void FlickIsToldFromTapBySpeed()
		{
			TouchEventDispatcher listener = new TouchEventDispatcher();
			List<FlickInfo> flicks = new List<FlickInfo>();
			listener.onFlickEvent += flicks.Add;
			UniInput.RegisterTouchListener(listener);
			Release();

			// 20 px in 11 frames: about 110 px/s, under the flick speed (0.9 inch/s at the default 221 dpi).
			Frame(3, 900, 500, TouchPhase.Began);
			for (int i = 1; i <= 10; i++)
				Frame(3, 900 + 2 * i, 500, TouchPhase.Moved);
			Assert.True(Frame(3, 920, 500, TouchPhase.Ended) | Release());
			Assert.Empty(flicks);

			// 300 px in 4 frames: a flick, and too far to be a tap.
			Frame(4, 600, 500, TouchPhase.Began);
			for (int i = 1; i <= 3; i++)
				Frame(4, 600 + 100 * i, 500, TouchPhase.Moved);
			Assert.False(Frame(4, 900, 500, TouchPhase.Ended) | Release());
			Assert.Single(flicks);
			Assert.True(flicks[0].speed > 0.9f * 221f && flicks[0].direction.x > 0.99f);

			UniInput.UnregisterTouchListener(listener);
		}
	}
}
