using System.IO;
using System.Reflection;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ProgressTests
	{
		/// <summary>
		/// The PlayerPrefs used here are kept as a JSON object of string keys and string values in
		/// this file.
		/// </summary>
		static string PrefsFile { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		// The save is the game's one PlayerPrefs entry, under the game's own key.
		static string SaveKey
		{
			get
			{
				// Returns the first key, which relies on the save being the only entry.
				foreach (string key in System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(PrefsFile)).Keys)
					return key;
				return null;
			}
		}

		static JSONNode SaveOnDisk()
		{
			// The path is assigned to itself only for the setter's effect on PlayerPrefs. The
			// value does not change.
			Application.persistentDataPath = Application.persistentDataPath;
			return JSON.Parse(PlayerPrefs.GetString(SaveKey));
		}

		static void Restore(string state)
		{
			StatusManager.UpdateState(JSON.Parse(state));
			// Restores the state both in memory and in the save, so later tests start from the
			// same data.
			SaveUtility.SaveGameData();
		}

		static bool EndRun(MainController main, float score)
		{
			// Scoring is switched on around one frame so that the score set here is taken in, as
			// at the end of a real run.
			StatusManager.StartUpdateScore();
			ScoreManager.Instance.Score = score;
			Engine.Frames(1);
			StatusManager.StopUpdateScore();
			bool unlocked = ChallengeModeController.Instance.RegisterScoreAndCheckUnlock(true);
			// Leaves the game unpaused after each run. The callers check IsPaused and
			// Time.timeScale afterwards.
			main.UnPauseGame(false);
			return unlocked;
		}

		/// <summary>
		/// Reads a private field by name. If it is renamed, GetField returns null and the SetValue
		/// in EnterRun throws.
		/// </summary>
		static readonly FieldInfo runChapter = typeof(GameplayController).GetField("_chapterData", BindingFlags.NonPublic | BindingFlags.Instance);

		// Initialize would also start a level load that ends in the missing tutorial prefab, so only its chapter is set.
		static ChapterData EnterRun(ChapterData chapter)
		{
			ChapterData old = ChallengeModeController.Instance.ChapterData;
			runChapter.SetValue(ChallengeModeController.Instance, chapter);
			// Called only for its side effect and its result is dropped. A null chapter passes an
			// empty name.
			StatusManager.GetChapterData(chapter == null ? "" : chapter.name);
			return old;
		}

		[Fact]
		public void LoadSaveWritesAMissingSaveAndRestoresAnExistingOne()
		{
			MainController main = Engine.Boot();
			string before = StatusManager.getJsonNode().ToString();
			string folder = Application.persistentDataPath;
			MainController.MainControllerStates state = main.GetFSMRef().GetCurrentStateID();
			bool tagLineBegin = main.isTagLineBegin;
			// A new folder named by a GUID holds no save file, so LoadSave must take the
			// missing-save path.
			Application.persistentDataPath = Path.Combine(folder, "fresh-" + System.Guid.NewGuid().ToString("N"));
			try
			{
				Assert.False(File.Exists(PrefsFile));
				// With no save present, LoadSave writes the current state to disk unchanged.
				main.GetFSMRef().SwitchState(MainController.MainControllerStates.LoadSave);
				Assert.Equal(before, SaveOnDisk().ToString());
				Engine.Frames(1);
				// One frame later the state machine has moved on to Intro.
				Assert.Equal(MainController.MainControllerStates.Intro, main.GetFSMRef().GetCurrentStateID());

				JSONNode save = SaveOnDisk();
				// Each value is set opposite to, or away from, the current one, so the checks
				// prove it came from the save and not from defaults.
				save["chapters"]["Wood"]["locked"].AsBool = !StatusManager.IsChapterLocked("Wood");
				save["chapters"]["Water"]["highscore"].AsInt = StatusManager.GetHighScore("Water") + 2345;
				save["ControlSettings"]["sensitivity"].AsFloat = 0.125f;
				save["ControlSettings"]["useVibration"].AsBool = !UserSettings.Instance.controlSettings.useVibration;
				save["AudioSettings"]["musicVolume"].AsFloat = 0.375f;
				save["AudioSettings"]["soundVolume"].AsFloat = 0.625f;
				PlayerPrefs.SetString(SaveKey, save.ToString());
				Application.persistentDataPath = Application.persistentDataPath;

				SaveUtility.LoadGameData();
				Assert.Equal(LoadSaveState.SUCCESS, SaveUtility.Instance.State);
				Assert.Equal(save["chapters"]["Wood"]["locked"].AsBool, StatusManager.IsChapterLocked("Wood"));
				Assert.Equal(save["chapters"]["Water"]["highscore"].AsInt, StatusManager.GetHighScore("Water"));
				Assert.Equal(0.125f, UserSettings.Instance.controlSettings.sensitivity);
				Assert.Equal(save["ControlSettings"]["useVibration"].AsBool, UserSettings.Instance.controlSettings.useVibration);
				Assert.Equal(0.375f, UserSettings.Instance.audioSettiings.musicVolume);
				Assert.Equal(0.625f, UserSettings.Instance.audioSettiings.soundVolume);
			}
			finally
			{
				Application.persistentDataPath = folder;
				main.GetFSMRef().SwitchState(state);
				main.isTagLineBegin = tagLineBegin;
				Restore(before);
			}
		}

		[Fact]
		public void ChallengeMenuLocksFollowTheSaveAndAnUnlockScoreOpensTheNextChapter()
		{
			MainController main = Engine.Boot();
			string before = StatusManager.getJsonNode().ToString();
			ChapterData water = GameDataCenter.chapterDataStorage["Water"];
			ChapterData old = null;
			try
			{
				// After ResetAndSave, Water and Chapter 1 are open and Wood is locked, both in
				// memory and on disk.
				StatusManager.Instance.ResetAndSave();
				Assert.False(StatusManager.IsChapterLocked("Water"));
				Assert.False(StatusManager.IsChapterLocked("Chapter 1"));
				Assert.True(StatusManager.IsChapterLocked("Wood"));
				Assert.True(SaveOnDisk()["chapters"]["Wood"]["locked"].AsBool);
				Assert.Equal("Wood", water.unlockChapterName);

				old = EnterRun(water);
				// A score of exactly unlockScore is enough to open Water's unlockChapterName,
				// Wood.
				Assert.True(EndRun(main, water.unlockScore));
				Assert.False(StatusManager.IsChapterLocked("Wood"));
				JSONNode saved = SaveOnDisk();
				Assert.False(saved["chapters"]["Wood"]["locked"].AsBool);
				Assert.Equal(water.unlockScore, saved["chapters"]["Water"]["highscore"].AsInt);
				Assert.False(main.IsPaused());
				Assert.Equal(1f, Time.timeScale);
			}
			finally
			{
				EnterRun(old);
				Restore(before);
			}
		}

		[Fact]
		public void EndOfRunKeepsOnlyAHigherScoreAndUnlocksOnlyOnANewRecord()
		{
			MainController main = Engine.Boot();
			string before = StatusManager.getJsonNode().ToString();
			int unlockScore = GameDataCenter.chapterDataStorage["Water"].unlockScore;
			ChapterData old = null;
			try
			{
				StatusManager.Instance.ResetAndSave();
				old = EnterRun(GameDataCenter.chapterDataStorage["Water"]);
				// One point short unlocks nothing, but the score is still kept as the high score.
				Assert.False(EndRun(main, unlockScore - 1));
				Assert.Equal(unlockScore - 1, StatusManager.GetHighScore("Water"));
				Assert.True(StatusManager.IsChapterLocked("Wood"));

				// A lower score leaves the high score at unlockScore - 1.
				Assert.False(EndRun(main, unlockScore - 500));
				Assert.Equal(unlockScore - 1, StatusManager.GetHighScore("Water"));

				StatusManager.BypassChapterLock = true;
				// With the lock bypassed, even a record gives no unlock. unlockScore + 0.75 is
				// stored as unlockScore, so the fraction is dropped.
				Assert.False(EndRun(main, unlockScore + 0.75f));
				StatusManager.BypassChapterLock = false;
				Assert.Equal(unlockScore, StatusManager.GetHighScore("Water"));
				Assert.True(StatusManager.IsChapterLocked("Wood"));

				// Equalling the stored high score is not a new record, so Wood stays locked.
				Assert.False(EndRun(main, unlockScore));
				Assert.True(StatusManager.IsChapterLocked("Wood"));
			}
			finally
			{
				StatusManager.BypassChapterLock = false;
				EnterRun(old);
				Restore(before);
			}
		}

		[Fact]
		public void OptionsAreSavedAndComeBackOnLoad()
		{
			Engine.Boot();
			string before = StatusManager.getJsonNode().ToString();
			UserSettings settings = UserSettings.Instance;
			bool vibration = !settings.controlSettings.useVibration;
			try
			{
				settings.controlSettings.sensitivity = 0.875f;
				settings.controlSettings.useVibration = vibration;
				settings.audioSettiings.musicVolume = 0.25f;
				settings.audioSettiings.soundVolume = 0.75f;
				SaveUtility.SaveGameData();
				// Settings are reset only in memory, so the load must bring the saved values back
				// from disk.
				settings.controlSettings.SetDefault();
				settings.audioSettiings.SetDefault();
				// Set explicitly to the opposite value, since the default might already equal the
				// saved one.
				settings.controlSettings.useVibration = !vibration;

				// Called only for the PlayerPrefs refresh inside SaveOnDisk. Its result is not
				// used.
				SaveOnDisk();
				SaveUtility.LoadGameData();
				Assert.Equal(0.875f, settings.controlSettings.sensitivity);
				Assert.Equal(vibration, settings.controlSettings.useVibration);
				Assert.Equal(0.25f, settings.audioSettiings.musicVolume);
				Assert.Equal(0.75f, settings.audioSettiings.soundVolume);
			}
			finally
			{
				Restore(before);
			}
		}

		[Fact]
		public void UnlockedAndViewedItemsAreSavedAtOnce()
		{
			Engine.Boot();
			string before = StatusManager.getJsonNode().ToString();
			try
			{
				JSONNode clean = JSON.Parse(before);
				// Item 3 starts neither unlocked nor viewed, so the new-item count can be checked
				// step by step.
				clean["chapters"]["Wood"]["unlockables"][3]["isUnlocked"].AsBool = false;
				clean["chapters"]["Wood"]["unlockables"][3]["isViewed"].AsBool = false;
				StatusManager.UpdateState(clean);
				int fresh = StatusManager.GetNumberOfNewItems();

				Assert.True(StatusManager.UnlockItem("Wood", 3));
				// Unlocking an item that is already unlocked returns false.
				Assert.False(StatusManager.UnlockItem("Wood", 3));
				// An item that is unlocked but not yet viewed counts as new, and viewing it
				// removes it from the count.
				Assert.Equal(fresh + 1, StatusManager.GetNumberOfNewItems());
				JSONNode item = SaveOnDisk()["chapters"]["Wood"]["unlockables"][3];
				Assert.True(item["isUnlocked"].AsBool);
				Assert.False(item["isViewed"].AsBool);

				StatusManager.ViewItem("Wood", 3);
				Assert.Equal(fresh, StatusManager.GetNumberOfNewItems());
				Assert.True(SaveOnDisk()["chapters"]["Wood"]["unlockables"][3]["isViewed"].AsBool);
			}
			finally
			{
				Restore(before);
			}
		}

		[Fact]
		public void BackgroundingSavesTheGame()
		{
			MainController main = Engine.Boot();
			float sensitivity = UserSettings.Instance.controlSettings.sensitivity;
			try
			{
				UserSettings.Instance.controlSettings.sensitivity = 0.0625f;
				// Backgrounding the app writes the save but does not pause the game.
				PlayerLoop.SendApplicationPause(true);
				Assert.Equal(0.0625f, SaveOnDisk()["ControlSettings"]["sensitivity"].AsFloat);
				Assert.False(main.IsPaused());
			}
			finally
			{
				PlayerLoop.SendApplicationPause(false);
				UserSettings.Instance.controlSettings.sensitivity = sensitivity;
				SaveUtility.SaveGameData();
			}
		}
	}
}
