using System;
using System.Linq;
using TelmeLor.Complementary;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PauseTests
	{
		[Fact]
		public void NestedPausesHoldEveryGameTimeScaleAtZeroUntilTheLastUnpause()
		{
			MainController main = Engine.Boot();
			AkSoundEngine.postedEvents.Clear();
			main.PauseGame();
			main.PauseGame();
			// All four TimeScales stay at 0 while any pause is still open.
			Assert.Equal(new[] { 0f, 0f, 0f, 0f }, TimeScalesNow());
			main.UnPauseGame();
			Assert.Equal(new[] { 0f, 0f, 0f, 0f }, TimeScalesNow());
			// Two pauses post only one PAUSE. UNPAUSE is posted only when the last pause is
			// undone.
			Assert.Equal(new[] { AK.EVENTS.PAUSE }, PauseEvents());
			main.UnPauseGame();
			Assert.Equal(new[] { 1f, 1f, 1f, 1f }, TimeScalesNow());
			Assert.Equal(new[] { AK.EVENTS.PAUSE, AK.EVENTS.UNPAUSE }, PauseEvents());
			Assert.False(main.IsPaused());

			// An unpause with nothing paused is not banked against the next pause.
			main.UnPauseGame();
			main.PauseGame();
			Assert.True(main.IsPaused());
			main.UnPauseGame();
			Assert.False(main.IsPaused());
		}

		[Fact]
		public void NestedFullPausesStopEngineTimeAndEachUnpauseUndoesOneOfThem()
		{
			MainController main = Engine.Boot();
			Time.timeScale = 1f;
			main.FullPauseGame();
			main.FullPauseGame();
			Assert.Equal(0f, Time.timeScale);
			// A full pause stops only the engine's Time.timeScale. It does not count as IsPaused
			// and leaves the game's own time scales at 1.
			Assert.False(main.IsPaused());
			Assert.Equal(1f, TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Character));
			main.UnPauseGame();
			Assert.Equal(0f, Time.timeScale);
			main.UnPauseGame();
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void GameplayPausesOnlyInAChallengeRunThatAllowsIt()
		{
			MainController main = Engine.Boot();
			string chapterBefore = main.ChapterName;
			bool canPauseBefore = main.canPause;
			main.canPause = true;
			Assert.NotEqual(MainController.MainControllerStates.ChallengeMode, main.GetFSMRef().GetCurrentStateID());
			// Outside ChallengeMode, PauseGameplay refuses even when canPause is true.
			Assert.False(main.PauseGameplay());

			// With no chapter set, entering ChallengeMode starts no run.
			main.ChapterName = string.Empty;
			main.GetFSMRef().SwitchState(MainController.MainControllerStates.ChallengeMode);
			try
			{
				main.canPause = false;
				Assert.False(main.PauseGameplay());
				Assert.False(main.IsPaused());

				main.canPause = true;
				Assert.True(main.PauseGameplay());
				Assert.True(main.IsPaused());
				Assert.Equal(0f, TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Obstacle));
				// A second PauseGameplay while already paused returns false, so one UnPauseGame is
				// enough to resume.
				Assert.False(main.PauseGameplay());
				main.UnPauseGame();
				Assert.False(main.IsPaused());
			}
			finally
			{
				MainStates.Return(main);
				main.ChapterName = chapterBefore;
				main.canPause = canPauseBefore;
			}
		}

		static float[] TimeScalesNow()
		{
			return Enum.GetValues(typeof(TimeScales)).Cast<TimeScales>().Select(t => TimeScaleComplimentary.Instance.GetTimeScale(t)).ToArray();
		}

		static uint[] PauseEvents()
		{
			return AkSoundEngine.postedEvents.Select(e => e.eventId).Where(id => id == AK.EVENTS.PAUSE || id == AK.EVENTS.UNPAUSE).ToArray();
		}
	}
}
