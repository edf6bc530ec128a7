using System;
using System.IO;
using System.Reflection;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;
using States = TelmeLor.Complementary.MainController.MainControllerStates;

namespace Game.Tests
{
	public class MenuTests
	{
		[Fact]
		public void TitleLoadsTheMenuUiGroupsThenOpensTheChallengeMenu()
		{
			var fsm = Engine.Boot().GetFSMRef();
			States start = fsm.GetCurrentStateID();
			bool firstTime = StatusManager.IsFirstTimeGame();
			fsm.SwitchState(States.Intro);
			// Inactive, so the fields its prefab would fill are never touched.
			GameObject go = new GameObject("TitleScreen");
			go.SetActive(false);
			UIScreenTitle title = go.AddComponent<UIScreenTitle>();
			title.uiManager = UIManagerGame.Instance;
			StringWriter log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);

			title.OnDismissEnd();
			Assert.Equal(States.Intro, fsm.GetCurrentStateID());
			Assert.Equal(AK.STATES.MENU.STATE.LOAD, AkSoundEngine.states[AK.STATES.MENU.GROUP]);
			for (int i = 0; i < 120 && fsm.GetCurrentStateID() == States.Intro; i++)
				Engine.Frames(1);
			Console.SetOut(stdout);

			Assert.Equal(States.DifficultySelect, fsm.GetCurrentStateID());
			Assert.Equal(AK.STATES.MENU.STATE.MENU, AkSoundEngine.states[AK.STATES.MENU.GROUP]);
			foreach (string bundle in new[] { "UIGlobalBundle", "UITutorialBundle", "UIMenuBundle" })
				Assert.Contains(bundle + ".unity3d", log.ToString());
			Assert.False(StatusManager.IsFirstTimeGame());
			StatusManager.SetIsFirstTimeGame(firstTime);
			fsm.SwitchState(start);
		}

		[Fact]
		public void CreditsOpenFromTheMenuWithTheirMusicAndReturn()
		{
			var fsm = Engine.Boot().GetFSMRef();
			States start = fsm.GetCurrentStateID();
			fsm.SwitchState(States.DifficultySelect);

			fsm.SwitchState(States.Credit);
			Assert.Equal(States.Credit, fsm.GetCurrentStateID());
			Assert.Equal(AK.STATES.CREDITS.STATE.CREDITS_START, AkSoundEngine.states[AK.STATES.CREDITS.GROUP]);
			Assert.Equal(AK.STATES.MENU.STATE.CREDITS, AkSoundEngine.states[AK.STATES.MENU.GROUP]);

			fsm.SwitchState(States.DifficultySelect);
			Assert.Equal(States.Credit, fsm.GetPreviousStateID());
			Assert.Equal(AK.STATES.MENU.STATE.MENU, AkSoundEngine.states[AK.STATES.MENU.GROUP]);
			fsm.SwitchState(start);
		}

		[Fact]
		public void FirstWaterRunWaitsOnTheTutorialAndALaterRunStartsPlay()
		{
			MainController main = Engine.Boot();
			bool canPause = main.canPause;
			bool completed = StatusManager.TutorialCompleted();
			int plays = StatusManager.GetNumberOfTimesLevelPlayed();
			StatusManager.ResetTutorialCompleted();

			// ChallengeMode.Enter's own call; the state itself is not entered, since its Exit cleans up characters that
			// are missing prefabs here.
			ChallengeModeController.Instance.Initialize("Water");
			Engine.Frames(30);
			// The tutorial screen is a missing prefab, so TutorialManagerMobile.Play stops at it (TutorialManagerMobile.cs:28)
			// before marking the tutorial done, and the game elements keep waiting for the tutorial's end.
			Assert.False(StatusManager.TutorialCompleted());
			Assert.Equal(plays, StatusManager.GetNumberOfTimesLevelPlayed());

			StatusManager.SetTutorialCompleted();
			ChallengeModeController.Instance.Initialize("Water");
			Engine.Frames(30);
			Assert.True(StatusManager.GetNumberOfTimesLevelPlayed() > plays);

			// Stops the loader retrying its end; it then hides the loading screen, a missing prefab.
			Record.Exception(LevelLoader.Instance.Cleanup);
			StatusManager.CleanupScoreManager();
			if (!completed)
				StatusManager.ResetTutorialCompleted();
			main.canPause = canPause;
		}

		[Fact]
		public void SystemMenuPausesEverythingUntilClosedAndAnExitRequestQuits()
		{
			MainController main = Engine.Boot();
			float timeScale = Time.timeScale;
			Time.timeScale = 1f;
			Assert.False(main.IsPaused());

			RaiseSystemNotification("onSystemMenuOpen");
			Assert.True(main.IsPaused());
			Assert.Equal(0f, Time.timeScale);
			RaiseSystemNotification("onSystemMenuClosed");
			Assert.False(main.IsPaused());
			Assert.Equal(1f, Time.timeScale);

			RaiseSystemNotification("onExitGameRequest");
			Assert.True(PlayerLoop.quitRequested);
			PlayerLoop.quitRequested = false;
			Time.timeScale = timeScale;
		}

		[Fact]
		public void ATabScreenShownAgainStartsOnTheFirstTabWithItsBackground()
		{
			GameObject go = new GameObject("TabScreen");
			go.SetActive(false);
			UIScreenTabBackgroundFade screen = go.AddComponent<UIScreenTabBackgroundFade>();
			screen.backgroundRend = go.AddComponent<MeshRenderer>();
			screen.backgroundRend.material = new Material(Shader.Find("Mix"));
			screen.backgroundTexs = new[] { new Texture2D(4, 4), new Texture2D(4, 4) };
			go.SetActive(true);
			screen.Init();
			screen.InitSetFocusIndex(1);
			screen.Cleanup();

			screen.Init();
			Assert.Same(screen.backgroundTexs[0], screen.backgroundRend.material.GetTexture("_FromTex"));
			screen.Cleanup();
			UnityEngine.Object.Destroy(go);
		}

		/// <summary>
		/// Plays the platform: SystemNotificationCenter's Init and Update are empty, and C# lets only the declaring class
		/// raise its events, so the handler MainController subscribed at start-up is reached through the event's field.
		/// </summary>
		static void RaiseSystemNotification(string name)
		{
			((Action)typeof(SystemNotificationCenter).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))();
		}
	}
}
