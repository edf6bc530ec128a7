/*
 * Game-wide store for the current run (score, lives, combos, phase, cheat flags) and for the
 * persistent save data, reached through static members that all go through the one Instance.
 * InitOnce must run first: it loads GameDataCenter, builds a ChapterSaveData for every known
 * chapter, resets the session and chapters, and initializes ScoreManager. During play the score is
 * copied from ScoreManager each frame between StartUpdateScore and StopUpdateScore. getJsonNode
 * turns chapter progress and user settings into a JSON tree, UpdateState overwrites state from
 * such a tree and MergeState combines the two.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary
{

	public class StatusManager :SingletonMonoBase<StatusManager> {

		#region Private data
		/// <summary>
		/// Every chapter's save data gets this many unlockable items, so item indexes run from 0 to
		/// 4.
		/// </summary>
		private const int NO_OF_UNLOCKABLES = 5;
		private float _score;	//global score for the current run regardless of chapters.
		private int _lives;
		/// <summary>
		/// Opposite streaks kept by RecordObstacleResult: a success raises _posCombo and zeroes
		/// _negCombo, a failure does the reverse.
		/// </summary>
		private int _posCombo;
		private int _negCombo;
		private int _phase;

		///<summary> This class manages the data persistance, and also cache the current game information such as score, combo, etc </summary>
		private GameSaveData _gameSaveData;
		/// <summary>
		/// Chapter picked by the last GetChapterData call, or null if that name was not in the save
		/// data; the high-score methods read it.
		/// </summary>
		private ChapterSaveData _currentChapterData;
		/// <summary>
		/// While true, Update copies ScoreManager's score into _score every frame.
		/// </summary>
		private bool _isUpdateScore;

		//cheating
		private bool _invincible;
		private bool _finalEvolutionBonus;
		/// <summary>
		/// While true, UnlockChapter neither unlocks nor saves; InitGameSaveData sets it back to
		/// false.
		/// </summary>
		private bool _bypassChapterLock;
		#endregion

		public static string lastStoryChapterName;
		public static string lastChallengeChapterName;

		public static bool isPassTitleScreen;
		/// <summary>
		/// Filled by TryGetData in InitOnce and ResetSessionData; lives fall back to 3 when the
		/// "GeneralData" entry is absent.
		/// </summary>
		private static MiscData _miscDataRef = null;

		//cheating
		private static bool invincibleLock;
		private static bool bypassTouchLock;
		
		
		#region Public properties
		/// <summary>
		/// These properties only read the run fields of Instance; they change through the static
		/// setters and record methods below.
		/// </summary>
		public static float Score
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._score;
			}
		}
		
		public static int Lives
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._lives;
			}
		}

		public static int PosCombo
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._posCombo;
			}
		}
		
		public static int NegCombo
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._negCombo;
			}
		}

		public static int Phase{
			get{
				return SingletonMonoBase<StatusManager>.Instance._phase;
			}
		}

		public static bool IsInvincible
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._invincible;
			}
		}

		public static bool FinalEvolutionBonus
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._finalEvolutionBonus;
			}
		}

		/// <summary>
		/// The only run property with a public setter; UnlockChapter checks it.
		/// </summary>
		public static bool BypassChapterLock
		{
			get
			{
				return SingletonMonoBase<StatusManager>.Instance._bypassChapterLock;
			}
			set
			{
				SingletonMonoBase<StatusManager>.Instance._bypassChapterLock = value;
			}
		}
		#endregion

		#region Framework related
		public override void InitOnce ()
		{
			if (!isInitOnceDone){
				GameDataCenter.InitOnce();
				
				// Lives start at maxLives from the "GeneralData" misc entry, or 3 when it cannot
				// be found.
				SingletonMonoBase<StatusManager>.Instance._lives = !GameDataCenter.miscDataStorage.TryGetData("GeneralData", out _miscDataRef) ? 3 : _miscDataRef.maxLives;
				// InitGameSaveData must come before ResetSessionData, which increments the play
				// counter stored in _gameSaveData and would otherwise reach a null field.
				InitGameSaveData();
				ResetSessionData();
				_gameSaveData.ResetChapters();
				SingletonMonoBase<ScoreManager>.Instance.InitOnce();
			}
			
			base.InitOnce ();
		}
		
		/// <summary>
		/// Builds a fresh GameSaveData and adds an entry for each chapter name from GameDataCenter;
		/// the ContainsKey check means a name listed twice gets one entry.
		/// </summary>
		private void InitGameSaveData()
		{
			_gameSaveData = new GameSaveData();
			foreach (string chapterName in GameDataCenter.chapterDataStorage.DataNames)
			{
				if (!SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData.ContainsKey(chapterName)){
					ChapterSaveData chapterData = new ChapterSaveData();
					chapterData.InitializeUnlockableData(NO_OF_UNLOCKABLES);
					SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData.Add(chapterName, chapterData);
				}
			}
			_bypassChapterLock = false;
		}
		
		public void ResetAndSave(){
			_gameSaveData.ResetChapters();
			SaveUtility.DeleteAndSave();
		}
		
		public override void Init ()
		{
			base.Init ();
			
		}
		
		protected virtual void Update ()
		{
			#region Score updates
			// Score is mirrored, not computed here; ScoreManager holds the running value.
			if (_isUpdateScore)
			{
				_score = SingletonMonoBase<ScoreManager>.Instance.Score;
			}
			#endregion

		}
		#endregion

		#region Statistic flags
		public static int GetNumberOfTimesLevelPlayed()
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.numberOfTimesLevelPlayed;
		}
		
		/// <summary>
		/// Used only by UpdateState to restore the counter from loaded data; during play it rises
		/// through IncreaseNumberOfTimesLevelPlayed, called by ResetSessionData.
		/// </summary>
		static void SetNumberOfTimesLevelPlayed(int number){
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.numberOfTimesLevelPlayed = number;
		}

		public static void IncreaseNumberOfTimesLevelPlayed()
		{
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.numberOfTimesLevelPlayed++;
		}

		public static bool IsFirstTimeGame()
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.isFirstTimeGame;
		}
		
		public static void SetIsFirstTimeGame(bool val)
		{
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.isFirstTimeGame = val;
		}

		public static void SetFinalModeBonus()
		{
			SingletonMonoBase<StatusManager>.Instance._finalEvolutionBonus = true;
		}

		public static void ResetFinalModeBonus()
		{
			SingletonMonoBase<StatusManager>.Instance._finalEvolutionBonus = false;
		}

		public static bool CanSkipIntro()
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.canSkipIntro;
		}

		public static void SetCanSkipIntro(bool val)
		{
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.canSkipIntro = val;
		}
		#endregion

		#region Core game state updates

		#region Score related
		/// <summary>
		/// Zeroes the score before mirroring starts, so until the next Update the previous run's
		/// total is not shown.
		/// </summary>
		public static void StartUpdateScore()
		{
			SingletonMonoBase<StatusManager>.Instance._score = 0;
			SingletonMonoBase<StatusManager>.Instance._isUpdateScore = true;
		}
		
		public static void StopUpdateScore()
		{
			SingletonMonoBase<StatusManager>.Instance._isUpdateScore = false;
		}
		#endregion

		#region Data retrieval methods
		public static void GetChapterData(string chapterName)
		{
			// Dictionary.TryGetValue writes null into _currentChapterData when the name is
			// unknown, so later high-score reads return 0.
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData.TryGetValue(chapterName, out SingletonMonoBase<StatusManager>.Instance._currentChapterData);
		}
		#endregion

		#region Obstacle updates
		public static void UpdateObstaclePassed()
		{
			SingletonMonoBase<ScoreManager>.Instance.UpdateObstaclePassed();
		}
		
		public static void ResetAllCombos()
		{
			SingletonMonoBase<ScoreManager>.Instance.ResetCurrentComboNumber();
		}
		#endregion

		#region HighScore methods
		/// <summary>
		/// This also makes chapterName the current chapter for GetHighScoreCurrentChapter and the
		/// one-argument CheckHighScoreAndSave.
		/// </summary>
		public static int GetHighScore(string chapterName)
		{
			GetChapterData(chapterName);
			return GetHighScoreCurrentChapter();
		}
		
		public static int GetHighScoreCurrentChapter()
		{
			if (SingletonMonoBase<StatusManager>.Instance._currentChapterData != null)
				return SingletonMonoBase<StatusManager>.Instance._currentChapterData.highscore;
			
			return 0;
		}
		#endregion
		
		#region Lives related
		public static void DecreaseLife()
		{
				// Lives stop at 0 and never go negative.
				if (SingletonMonoBase<StatusManager>.Instance._lives > 0)
					SingletonMonoBase<StatusManager>.Instance._lives--;
		}
		#endregion
		
		#endregion

		#region Obstacle logic
		/// <summary>
		/// Stores the score in the current chapter only when it beats the stored value, truncated
		/// to int (1520.8 becomes 1520); it does not call SaveUtility and returns true in every
		/// case.
		/// </summary>
		public static bool CheckHighScoreAndSave(float highScore)
		{
			if (highScore > GetHighScoreCurrentChapter())
				if (SingletonMonoBase<StatusManager>.Instance._currentChapterData != null){
					SingletonMonoBase<StatusManager>.Instance._currentChapterData.highscore = (int)highScore;
				}
			
			return true;
		}

		/// <summary>
		/// Same comparison for the named chapter, which also becomes current; SaveGameData is
		/// called only when a higher score was stored.
		/// </summary>
		public static void CheckHighScoreAndSave(string chapterName, float highScore)
		{
			if (highScore > GetHighScore(chapterName))
				if (SingletonMonoBase<StatusManager>.Instance._currentChapterData != null){
					SingletonMonoBase<StatusManager>.Instance._currentChapterData.highscore = (int)highScore;
					SaveUtility.SaveGameData();
				}
		}
		
		public static void RecordObstacleResult(bool success)
		{
			if (success)
			{
				SingletonMonoBase<StatusManager>.Instance._negCombo = 0;
				SingletonMonoBase<StatusManager>.Instance._posCombo++;
			}
			else
			{
				SingletonMonoBase<StatusManager>.Instance._posCombo = 0;
				SingletonMonoBase<StatusManager>.Instance._negCombo++;
			}
		}

		/// <summary>
		/// Clears both streaks without counting a result.
		/// </summary>
		public static void ResetObstacleResult(){
			SingletonMonoBase<StatusManager>.Instance._posCombo = 0;
			SingletonMonoBase<StatusManager>.Instance._negCombo = 0;
		}
		
		public static void SetPhase(int phase)
		{
			SingletonMonoBase<StatusManager>.Instance._phase = phase;
		}
		#endregion

		#region Chapter state related
		public static bool IsChapterComplete(string chapterName)
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.IsChapterComplete(chapterName);
		}

		public static void LockChapter(string chapterName){
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.LockChapter(chapterName);
			SaveUtility.SaveGameData();
		}

		public static bool IsChapterLocked(string chapterName)
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.IsChapterLocked(chapterName);
		}

		public static void UnlockChapter(string chapterName)
		{
			// With BypassChapterLock set the call does nothing, not even a save.
			if (!BypassChapterLock)
			{
				SingletonMonoBase<StatusManager>.Instance._gameSaveData.UnlockChapter(chapterName);
				SaveUtility.SaveGameData();
			}
		}
		#endregion

		#region Item state related
		public static bool UnlockItem(string chapterName, int index)
		{
			// Returns true only when the item was still locked; the chapter must exist in the save
			// data and index must lie within its unlockables, or the dictionary or array lookup
			// throws.
			bool result = !IsItemUnlocked(chapterName, index);
			if (result){
				SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].UnlockItem(index);
				SaveUtility.SaveGameData();
			}

			return result;
		}
		
		/// <summary>
		/// Marks the item viewed and saves only on its first view, so repeat calls do not write
		/// again.
		/// </summary>
		public static void ViewItem(string chapterName, int index)
		{
			if (!IsItemViewed(chapterName, index)){
				SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].ViewItem(index);
				SaveUtility.SaveGameData();
			}
		}
		
		public static bool IsItemUnlocked(string chapterName, int index)
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].unlockables[index].IsUnlocked;
		}

		public static bool IsItemViewed(string chapterName, int index)
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].unlockables[index].IsViewed;
		}
		
		/// <summary>
		/// Counts items unlocked but not yet viewed, across chapters known to GameDataCenter that
		/// also have save entries; two unlocked items, one of them viewed, give 1.
		/// </summary>
		public static int GetNumberOfNewItems()
		{
			int numberOfNewItems = 0;
			foreach (string chapterName in GameDataCenter.chapterDataStorage.DataNames)
			{
				if (SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData.ContainsKey(chapterName))
					for (int i = 0; i < SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].unlockables.Length; i++)
					{
						if (SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].unlockables[i].IsUnlocked
						    && !SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[chapterName].unlockables[i].IsViewed)
						{
							numberOfNewItems++;
						}
					}
			}
			
			return numberOfNewItems;
		}
		#endregion

		#region Misc
		/// <summary>
		/// Unlike the item and chapter setters, these tutorial methods do not call SaveUtility.
		/// </summary>
		public static void SetTutorialCompleted()
		{
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.SetTutorialCompleted();
		}
		
		public static void ResetTutorialCompleted()
		{
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.ResetTutorialCompleted();
		}
		
		public static bool TutorialCompleted()
		{
			return SingletonMonoBase<StatusManager>.Instance._gameSaveData.tutorialCompleted;
		}
		#endregion

		#region Score related commands
		public static void InitializeScoreManager(ChapterData data){
			SingletonMonoBase<ScoreManager>.Instance.Initialize(data);
		}

		public static void CleanupScoreManager(){
			SingletonMonoBase<ScoreManager>.Instance.Cleanup();
		}
		#endregion

		/// <summary>
		/// Starts a new session: counts one more play, resets ScoreManager, the score, both combos
		/// and lives; phase and the cheat flags are left as they are.
		/// </summary>
		public static void ResetSessionData(){
			IncreaseNumberOfTimesLevelPlayed();
			SingletonMonoBase<ScoreManager>.Instance.ResetValues();
			SingletonMonoBase<StatusManager>.Instance._score = 0;
			SingletonMonoBase<StatusManager>.Instance._posCombo = 0;
			SingletonMonoBase<StatusManager>.Instance._negCombo = 0;
			SingletonMonoBase<StatusManager>.Instance._lives = !GameDataCenter.miscDataStorage.TryGetData("GeneralData", out _miscDataRef) ? 3 : _miscDataRef.maxLives;
		}

		#region Data state saving
		/// <summary>
		/// Builds the save tree: "name" and "version" metadata, then "chapters" keyed by chapter
		/// name with locked, highscore and an unlockables array of isUnlocked/isViewed pairs, then
		/// ControlSettings, AudioSettings and Misc groups. UpdateState and MergeState read the same
		/// keys back.
		/// </summary>
		public static TelmeLor.Framework.JSONNode getJsonNode(){
			TelmeLor.Framework.JSONClass json = new TelmeLor.Framework.JSONClass();
			
			//Metadata
			json["name"] = "Entwined";
			json["version"].AsFloat = 1.0f;
			
			//Game State Data
			foreach (System.Collections.Generic.KeyValuePair<string, ChapterSaveData> kvp in SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData)
			{
				json["chapters"][kvp.Key]["locked"].AsBool = kvp.Value.locked;
				json["chapters"][kvp.Key]["highscore"].AsInt = kvp.Value.highscore;
				// Array entries follow unlockable order, so position i in the tree is item index
				// i.
				TelmeLor.Framework.JSONArray jsonArray = new TelmeLor.Framework.JSONArray();
				for (int i = 0; i < kvp.Value.unlockables.Length; i++){
					jsonArray[i]["isUnlocked"].AsBool = kvp.Value.unlockables[i].IsUnlocked;
					jsonArray[i]["isViewed"].AsBool = kvp.Value.unlockables[i].IsViewed;
				}
				json["chapters"][kvp.Key]["unlockables"] = jsonArray;
			}
			
			//User Settings
			json["ControlSettings"]["sensitivity"].AsFloat = SingletonBase<UserSettings>.Instance.controlSettings.sensitivity;
			json["ControlSettings"]["useVibration"].AsBool = SingletonBase<UserSettings>.Instance.controlSettings.useVibration;
			json["AudioSettings"]["musicVolume"].AsFloat = SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume;
			json["AudioSettings"]["soundVolume"].AsFloat = SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume;
			json["Misc"]["showHint"].AsBool = SingletonBase<UserSettings>.Instance.miscSettings.showHint;
			json["Misc"]["TutorialCompleted"].AsBool = SingletonMonoBase<StatusManager>.Instance._gameSaveData.tutorialCompleted;
			json["Misc"]["isFirstTimeGame"].AsBool = IsFirstTimeGame();
			json["Misc"]["canSkipIntro"].AsBool = CanSkipIntro();
			json["Misc"]["numberOfTimesLevelPlayed"].AsInt = GetNumberOfTimesLevelPlayed();
			
			return json;
		}
		
		/// <summary>
		/// Overwrites in-memory state from loaded data; only chapters already in the save
		/// dictionary are read, so chapters present only in the loaded tree are ignored.
		/// </summary>
		public static void UpdateState(TelmeLor.Framework.JSONNode loadData){
			//Updating game state
			foreach (System.Collections.Generic.KeyValuePair<string, ChapterSaveData> kvp in SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData){
				// The loop changes fields of the stored ChapterSaveData objects, not the
				// dictionary, so enumerating it with foreach stays valid.
				SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].locked = loadData["chapters"][kvp.Key]["locked"].AsBool;
				SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].highscore = loadData["chapters"][kvp.Key]["highscore"].AsInt;
				TelmeLor.Framework.JSONArray jsonArray = loadData["chapters"][kvp.Key]["unlockables"].AsArray;
				// Unlockables are copied by position for as many entries as the loaded array
				// holds.
				for (int i = 0; i < jsonArray.Count; i++){
					kvp.Value.unlockables[i].IsUnlocked = jsonArray[i]["isUnlocked"].AsBool;
					kvp.Value.unlockables[i].IsViewed = jsonArray[i]["isViewed"].AsBool;
				}
			}
			
			//Updating user settings
			SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume = loadData["AudioSettings"]["musicVolume"].AsFloat;
			SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume = loadData["AudioSettings"]["soundVolume"].AsFloat;
			SingletonBase<UserSettings>.Instance.controlSettings.sensitivity = loadData["ControlSettings"]["sensitivity"].AsFloat;
			SingletonBase<UserSettings>.Instance.controlSettings.useVibration = loadData["ControlSettings"]["useVibration"].AsBool;
			SingletonBase<UserSettings>.Instance.miscSettings.showHint = loadData["Misc"]["showHint"].AsBool;
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.tutorialCompleted = loadData["Misc"]["TutorialCompleted"].AsBool;
			SetIsFirstTimeGame(loadData["Misc"]["isFirstTimeGame"].AsBool);
			SetCanSkipIntro(loadData["Misc"]["canSkipIntro"].AsBool);
			SetNumberOfTimesLevelPlayed(loadData["Misc"]["numberOfTimesLevelPlayed"].AsInt);
		}
		
		/// <summary>
		/// Combines loaded data with current state so progress from either side is kept;
		/// unlockables, user settings and the play counter are not touched.
		/// </summary>
		public static void MergeState(TelmeLor.Framework.JSONNode loadData){
			//Updating game state
			foreach (System.Collections.Generic.KeyValuePair<string, ChapterSaveData> kvp in SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData){
				// Non-short-circuit |: a chapter ends unlocked if either side has it unlocked, so
				// locked here but unlocked in the loaded data gives unlocked.
				if (!SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].locked | !loadData["chapters"][kvp.Key]["locked"].AsBool){
					SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].locked = false; //by default, only un-lock chapter if chapter is not lock in either file (cancel out)
				}
				else{
					SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].locked = true;
				}
				SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].highscore = Mathf.Max(SingletonMonoBase<StatusManager>.Instance._gameSaveData.chapterData[kvp.Key].highscore, loadData["chapters"][kvp.Key]["highscore"].AsInt); //store the better highscore
			}
			
			//Updating user settings
			SingletonMonoBase<StatusManager>.Instance._gameSaveData.tutorialCompleted |= loadData["Misc"]["TutorialCompleted"].AsBool;
			// Like the tutorial flag above, each flag is ORed with the loaded one, so true on
			// either side stays true.
			SetIsFirstTimeGame(IsFirstTimeGame() | loadData["Misc"]["isFirstTimeGame"].AsBool);
			SetCanSkipIntro(CanSkipIntro() | loadData["Misc"]["canSkipIntro"].AsBool);
		}
		#endregion
	}
}
