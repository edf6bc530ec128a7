using System.Collections.Generic;
using JalveZo;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// An AnimatedTexture (the PackableAnimatedTexture the game's screens use) stepping its atlas
	/// frames as the player loop runs.
	/// </summary>
	public class AnimationTests
	{
		[Fact]
		public void FramesStepAtFpsAndNonLoopingAnimationStopsAtLastFrame()
		{
			PlayerLoop.frameTime = 1f / 60f;
			Time.timeScale = 1f;

			AtlasAnimation blink = new AtlasAnimation { name = "Blink", fps = 10f, selectedStartFrame = 2, selectedEndFrame = 5 };
			GameObject go = new GameObject("AnimatedTextureTest");
			// The object stays inactive until animations is assigned, so the component starts up
			// on activation with the Blink clip already in place.
			go.SetActive(false);
			AnimatedTexture anim = go.AddComponent<AnimatedTexture>();
			anim.animations = new AtlasAnimation[] { blink };
			PackableWidgetQuadAtlas atlas = go.GetComponent<PackableWidgetQuadAtlas>();
			go.SetActive(true);
			PlayerLoop.RunFrame();
			// The first frame shows selectedStartFrame, 2, before Play is called.
			Assert.Equal(2, atlas.CurrentFrame);

			List<int> shown = new List<int>();
			List<float> times = new List<float>();
			for (int f = 2; f <= 5; f++)
			{
				int frame = f;
				anim.SetFrameCallback("Blink", frame, () => { shown.Add(frame); times.Add(Time.time); });
			}

			anim.Play("Blink");
			// 120 frames at 1/60 s is 2 s, far past the 4 frames × 0.1 s a non-looping 10 fps clip
			// needs, so it must have stopped on 5.
			for (int i = 0; i < 120; i++)
				PlayerLoop.RunFrame();

			Assert.Equal(new[] { 2, 3, 4, 5 }, shown);
			for (int i = 1; i < times.Count; i++)
				Assert.InRange(times[i] - times[i - 1], 0.1f - PlayerLoop.frameTime, 0.1f + PlayerLoop.frameTime);
			Assert.Equal(5, atlas.CurrentFrame);
			Assert.False(blink.isPlaying);
		}
	}
}
