/*
 * Holds a score configuration and a singleton that turns passed obstacles into a score. The
 * configuration covers combo rules, base multiplier, divider, cap and per-model-level tint
 * thresholds, with cloning and a JSON round trip. InitOnce loads the configuration and builds one
 * GameCoefficientHolder per ComboInstance. Initialize starts a chapter, after which each
 * UpdateObstaclePassed advances every holder's combo counter, rebuilds the multiplier from
 * completed combos and recomputes Score by score type. Whenever the multiplier changes, the score
 * so far is banked in _prevScore and the combo count restarts, so later points build on that
 * total.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Class that stores customised data configurations for ScoreManager
	/// </summary>
	public class ScoreConfigData : System.ICloneable
	{
		/// <summary>
		/// Values are written to JSON as ints 0, 1 and 2, and JsonNodeToData maps them back in that
		/// order, so reordering members changes how stored data is read.
		/// </summary>
		public enum ScoreType
		{
			ObstacleCount,
			ComboCount,
			TimeBased
		}

		public ScoreType currentType;
		public List<ComboInstance> ComboInstanceList;
		public float baseMultiplier;
		public float baseDivider;
		public float multiplierCap;
		public bool layerBased;

		public Dictionary<PlayerController.ModelLevels, StageTintHolder> MultiplerModelLevelLinkage;

		/// <summary>
		/// The constructor leaves baseDivider at 0, while JsonNodeToData falls back to 10 when the
		/// field is missing.
		/// </summary>
		public ScoreConfigData ()
		{
			ComboInstanceList = new List<ComboInstance> ();
			MultiplerModelLevelLinkage = new Dictionary<PlayerController.ModelLevels, StageTintHolder> ();
			multiplierCap = 50;
		}

		/// <summary>
		/// Each combo entry is copied through ComboInstance.Clone, but linkage values are added as
		/// they are, without a Clone call on them.
		/// </summary>
		public object Clone ()
		{
			ScoreConfigData scoreConfigData = new ScoreConfigData ();

			scoreConfigData.ComboInstanceList = new List<ComboInstance> ();
			scoreConfigData.MultiplerModelLevelLinkage = new Dictionary<PlayerController.ModelLevels, StageTintHolder> ();

			for (int i = 0; i < ComboInstanceList.Count; i++)
				scoreConfigData.ComboInstanceList.Add (ComboInstanceList [i].Clone () as ComboInstance);

			foreach (PlayerController.ModelLevels key in MultiplerModelLevelLinkage.Keys) {
				scoreConfigData.MultiplerModelLevelLinkage.Add (key, MultiplerModelLevelLinkage [key]);
			}

			scoreConfigData.baseMultiplier = baseMultiplier;
			scoreConfigData.currentType = currentType;
			scoreConfigData.layerBased = layerBased;
			scoreConfigData.baseDivider = baseDivider;
			scoreConfigData.multiplierCap = multiplierCap;

			return scoreConfigData;
		}

		/// <summary>
		/// The linkage dictionary is written as two parallel arrays, keys as ints and values as
		/// nodes. JsonNodeToData pairs them again by index.
		/// </summary>
		public Framework.JSONNode DataToJsonNode ()
		{
			Framework.JSONClass jsonClass = new Framework.JSONClass ();

			Framework.JSONArray comboListArray = new Framework.JSONArray ();
			for (int i = 0; i < ComboInstanceList.Count; i++)
				comboListArray.Add (ComboInstanceList [i].DataToJsonNode ());
			jsonClass ["ComboListArray"] = comboListArray.AsArray;

			jsonClass ["BaseMultiplier"].AsFloat = baseMultiplier;
			jsonClass ["CurrentType"].AsInt = (int)currentType;
			jsonClass ["LayerBased"].AsBool = layerBased;
			jsonClass ["BaseDivider"].AsFloat = baseDivider;
			jsonClass ["MultiplierCap"].AsFloat = multiplierCap;

			Framework.JSONArray multiplerModelLevelLinkageKeysArray = new Framework.JSONArray ();
			Framework.JSONArray multiplerModelLevelLinkageValuesArray = new Framework.JSONArray ();
			foreach (PlayerController.ModelLevels key in MultiplerModelLevelLinkage.Keys) {
				Framework.JSONNode keyNode = new Framework.JSONData ((int)key);
				Framework.JSONNode valueNode = MultiplerModelLevelLinkage [key].DataToJsonNode ();

				multiplerModelLevelLinkageKeysArray.Add (keyNode);
				multiplerModelLevelLinkageValuesArray.Add (valueNode);
			}
			jsonClass ["MultiplierModelLevelLinkageKeys"] = multiplerModelLevelLinkageKeysArray.AsArray;
			jsonClass ["MultiplierModelLevelLinkageValues"] = multiplerModelLevelLinkageValuesArray.AsArray;

			return jsonClass;
		}

		/// <summary>
		/// Missing fields fall back to defaults: LayerBased false, BaseDivider 10, MultiplierCap 50
		/// and BaseMultiplier 0. A missing or out-of-range CurrentType leaves ObstacleCount, the
		/// enum's zero value.
		/// </summary>
		public static ScoreConfigData JsonNodeToData (Framework.JSONNode json)
		{
			ScoreConfigData scoreConfigData = new ScoreConfigData ();

			scoreConfigData.ComboInstanceList = new List<ComboInstance> ();
			for (int i = 0; i < json ["ComboListArray"].Count; i++)
				scoreConfigData.ComboInstanceList.Add (ComboInstance.JsonNodeToData (json ["ComboListArray"] [i]));

			scoreConfigData.baseMultiplier = json ["BaseMultiplier"].AsFloat;

			if (json ["CurrentType"] != null) {
				switch (json ["CurrentType"].AsInt) {
				case 0: scoreConfigData.currentType = ScoreType.ObstacleCount;
					break;
				case 1: scoreConfigData.currentType = ScoreType.ComboCount;
					break;
				case 2: scoreConfigData.currentType = ScoreType.TimeBased;
					break;
				}
			}
			scoreConfigData.layerBased = (json ["LayerBased"] != null) ? json ["LayerBased"].AsBool : false;
			scoreConfigData.baseDivider = (json ["BaseDivider"] != null) ? json ["BaseDivider"].AsFloat : 10;
			scoreConfigData.multiplierCap = (json ["MultiplierCap"] != null) ? json ["MultiplierCap"].AsFloat : 50;

			if (json ["MultiplierModelLevelLinkageKeys"] != null &&
			    json ["MultiplierModelLevelLinkageValues"] != null) {
				// The loop runs over the key count, so the values array must be at least as long.
				// A repeated key makes Dictionary.Add throw.
				for (int i = 0; i < json ["MultiplierModelLevelLinkageKeys"].Count; i++) {
					scoreConfigData.MultiplerModelLevelLinkage.Add ((PlayerController.ModelLevels)json ["MultiplierModelLevelLinkageKeys"] [i].AsInt, StageTintHolder.JsonNodeToData (json ["MultiplierModelLevelLinkageValues"] [i]));
				}
			}

			return scoreConfigData;
		}
	}

	/// <summary>
	/// One combo rule: comboSpecification becomes a holder's maxComboNumber, and coefficient is
	/// added to the multiplier for each completed instance.
	/// </summary>
	public class ComboInstance : System.ICloneable
	{
		public string name;
		public float coefficient;
		public float comboSpecification;

		public ComboInstance ()
		{
			name = string.Empty;
			coefficient = 0;
			comboSpecification = 0;
		}

		public ComboInstance (string name)
		{
			this.name = name;
			coefficient = 0;
			comboSpecification = 0;
		}

		public object Clone ()
		{
			return new ComboInstance () {
				name = name,
				coefficient = coefficient,
				comboSpecification = comboSpecification
			};
		}

		public Framework.JSONNode DataToJsonNode ()
		{
			Framework.JSONClass jsonClass = new Framework.JSONClass ();

			jsonClass ["name"] = name;
			jsonClass ["coefficient"].AsFloat = coefficient;
			jsonClass ["comboSpecification"].AsFloat = comboSpecification;

			return jsonClass;
		}

		public static ComboInstance JsonNodeToData (Framework.JSONNode json)
		{
			return new ComboInstance () {
				name = json ["name"].Value,
				coefficient = json ["coefficient"].AsFloat,
				comboSpecification = json ["comboSpecification"].AsFloat
			};
		}
	}

	public class EvolutionStats : System.ICloneable
	{
		public EvolutionStats ()
		{
		}

		public object Clone ()
		{
			EvolutionStats evoStats = new EvolutionStats ();

			return evoStats;
		}
	}

	/// <summary>
	/// Class that handles score
	/// </summary>
	public class ScoreManager : SingletonMonoBase<ScoreManager>
	{
		private ScoreConfigData localScoreConfigData;
		private MiscData _miscDataRef;
		private float _multiplier;
		private float _baseMultiplier;
		private float _overallCombo;
		private float _comboCount;
		public float Score;
		private bool _active;
		private float _obstaclePassed;
		private List<GameCoefficientHolder> _gameCoefficients;
		private Framework.GeneralTimer _comboTimer;
		private float _prevScore;
		private float _multiplierCap;
		private ChapterData _data;

		public ScoreManager ()
		{
		}

		/// <summary>
		/// Worked example: a coefficient of 0.5 completed 3 times gives 1.5; with base 1 this
		/// returns 2.5 and RoundedMultiplier returns 2.
		/// </summary>
		public float Multiplier {
			get { return _multiplier + _baseMultiplier; }
		}

		public float RoundedMultiplier {
			get { return Mathf.Floor (Multiplier); }
		}

		public float BaseMultiplier {
			get { return _baseMultiplier; }
		}

		public float OverallCombo {
			get { return _overallCombo; }
		}

		private float MultiplierCap {
			get { return _multiplierCap; }
		}

		/// <summary>
		/// Must run before Initialize, which reads localScoreConfigData, _comboTimer and
		/// _gameCoefficients.
		/// </summary>
		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				GameDataCenter.InitOnce ();

				// Without stored "GeneralData" a fresh config is used; its empty linkage gives
				// every model level the default white tint.
				localScoreConfigData = GameDataCenter.miscDataStorage.TryGetData ("GeneralData", out _miscDataRef) ? _miscDataRef.ScoreData : new ScoreConfigData ();
				initializeGameCoefficients ();

				_comboTimer = new Framework.GeneralTimer ();
			}
			base.InitOnce ();
		}

		private void initializeGameCoefficients ()
		{
			_gameCoefficients = new List<GameCoefficientHolder> ();
			List<ComboInstance> localGameCoefficient = localScoreConfigData.ComboInstanceList;
			for (int i = 0; i < localGameCoefficient.Count; i++) {
				_gameCoefficients.Add (new GameCoefficientHolder (localGameCoefficient [i]));
			}
			_baseMultiplier = localScoreConfigData.baseMultiplier;
			_multiplierCap = localScoreConfigData.multiplierCap;
		}

		public List<GameCoefficientHolder> GetGameCoefficients ()
		{
			return _gameCoefficients;
		}

		/// <summary>
		/// Starts a chapter. It stores the chapter data that updateGameCoefficientComboNumber
		/// reads, enables UpdateObstaclePassed and sets the global tint to Level1's colour.
		/// </summary>
		public void Initialize (ChapterData data)
		{
			_data = data;
			_active = true;
			ResetValues ();
			if (localScoreConfigData.currentType == ScoreConfigData.ScoreType.TimeBased) {
				_comboTimer.StartInfinite (null, updateTimeBased, null, null);
			}
			Shader.SetGlobalColor ("_TinterColor", GetTintColor (PlayerController.ModelLevels.Level1));
		}

		public bool IsLayerBased ()
		{
			return localScoreConfigData.layerBased;
		}

		/// <summary>
		/// Reset scores to 0
		/// </summary>
		public void ResetValues ()
		{
			_multiplier = 0;
			_obstaclePassed = 0;
			_overallCombo = 0;
			_comboCount = 0;
			Score = 0;
			_prevScore = 0;
			resetAllGameCoefficients ();
		}

		public ScoreConfigData.ScoreType GetScoreType ()
		{
			return localScoreConfigData.currentType;
		}

		private void resetAllGameCoefficients ()
		{
			for (int i = 0; i < _gameCoefficients.Count; i++) {
				_gameCoefficients [i].ResetInstanceNumber ();
				_gameCoefficients [i].ResetCurrentComboNumber ();
			}
		}

		/// <summary>
		/// calculateMultiplier runs once per holder, so each partial reset can bank the score and
		/// restart the timer. After the last holder, every instance count is 0 and the computed
		/// multiplier is 0.
		/// </summary>
		public void ResetCurrentComboNumber ()
		{
			for (int i = 0; i < _gameCoefficients.Count; i++) {
				_gameCoefficients [i].ResetCurrentComboNumber ();
				_gameCoefficients [i].ResetInstanceNumber ();
				calculateMultiplier ();
			}
			_overallCombo = 0;
		}

		/// <summary>
		/// Sums coefficient times completed instances. A change banks the current Score into
		/// _prevScore and sets _comboCount to 1, so ComboCount scoring starts a new run at the new
		/// rate. A sum whose total with the base exceeds the cap is dropped, and the old multiplier
		/// stays, though the bank and reset above still happen.
		/// </summary>
		private void calculateMultiplier ()
		{
			float _newMultiplier = 0;
			for (int i = 0; i < _gameCoefficients.Count; i++) {
				_newMultiplier += _gameCoefficients [i].coefficient * _gameCoefficients [i].currentInstanceNo;
			}

			if (_newMultiplier != _multiplier) {
				_comboCount = 1;
				_prevScore = Score;
				if (localScoreConfigData.currentType == ScoreConfigData.ScoreType.TimeBased) {
					_comboTimer.Reset ();
					_comboTimer.StartInfinite (null, updateTimeBased, null, null);
				}
			}

			if (_newMultiplier + _baseMultiplier <= _multiplierCap)
				_multiplier = _newMultiplier;
		}

		/// <summary>
		/// The order matters: counters advance first, then the multiplier is recomputed, which may
		/// bank and reset _comboCount to 1, then Score is rebuilt. The obstacle that changes the
		/// multiplier is therefore scored at the new rate.
		/// </summary>
		public void UpdateObstaclePassed ()
		{
			if (!_active) {
				DebugConsole.LogError ("(ScoreManager) Not active ");
				return;
			}

			_obstaclePassed++;
			_overallCombo++;
			_comboCount++;

			updateGameCoefficientComboNumber ();
			calculateMultiplier ();
			updateScore ();
		}

		/// <summary>
		/// True when any level above birdModel, other than Level1, has a threshold at or below the
		/// rounded multiplier. Example: a rounded multiplier of 4 and a Level3 threshold of 4
		/// return true for a Level2 bird.
		/// </summary>
		public bool CheckEvolution (PlayerController.ModelLevels birdModel)
		{
			foreach (PlayerController.ModelLevels key in localScoreConfigData.MultiplerModelLevelLinkage.Keys) {
				if (RoundedMultiplier >= localScoreConfigData.MultiplerModelLevelLinkage [key].Multiplier &&
				    key != PlayerController.ModelLevels.Level1 &&
				    key > birdModel)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Model levels with no linkage entry get white.
		/// </summary>
		public Color GetTintColor (PlayerController.ModelLevels birdModel)
		{
			StageTintHolder tint;
			return localScoreConfigData.MultiplerModelLevelLinkage.TryGetValue (birdModel, out tint) ? tint.TintColor : Color.white;
		}

		/// <summary>
		/// ObstacleCount recomputes the total from scratch, so a new multiplier rescales every
		/// earlier obstacle: multiplier 2 over 10 obstacles gives 20. ComboCount adds to the banked
		/// score: bank 30, multiplier 3 and combo 4 give 42. TimeBased is not handled here, because
		/// the timer callback sets Score.
		/// </summary>
		private void updateScore ()
		{
			float _score = _multiplier + localScoreConfigData.baseMultiplier;
			switch (localScoreConfigData.currentType) {
			case ScoreConfigData.ScoreType.ObstacleCount:
				Score = _score * _obstaclePassed;
				break;
			case ScoreConfigData.ScoreType.ComboCount:
				Score = _prevScore + ((_multiplier + localScoreConfigData.baseMultiplier) * _comboCount);
				break;
			}
		}

		public void OnPause ()
		{
			if (localScoreConfigData.currentType == ScoreConfigData.ScoreType.TimeBased) {
				_comboTimer.Pause (true);
			}
		}

		public void OnUnPause ()
		{
			if (localScoreConfigData.currentType == ScoreConfigData.ScoreType.TimeBased) {
				_comboTimer.Pause (false);
			}
		}

		/// <summary>
		/// Timer callback for TimeBased scoring: the banked score plus multiplier over divider
		/// times elapsed time. Multiplier 2, divider 10 and time 5 add 1. The timer is restarted
		/// whenever the multiplier changes, so Time counts only the current run.
		/// </summary>
		private void updateTimeBased (Framework.GeneralTimer obj)
		{
			float _score = _multiplier + localScoreConfigData.baseMultiplier;
			Score = _prevScore + ((_score / localScoreConfigData.baseDivider) * obj.Time);
		}

		/// <summary>
		/// Needs Initialize to have set _data; the chapter name picks each holder's combo
		/// threshold.
		/// </summary>
		private void updateGameCoefficientComboNumber ()
		{
			for (int i = 0; i < _gameCoefficients.Count; i++) {
				_gameCoefficients [i].UpdateValue (ChallengeModeController.Instance.GetBirdController ().CurrentModelLevel, _data.name);
			}
		}

		/// <summary>
		/// Besides resetting values, this sets _active to false, so UpdateObstaclePassed only logs
		/// an error until Initialize runs again.
		/// </summary>
		public override void Cleanup ()
		{
			_active = false;
			ResetValues ();
			if (localScoreConfigData.currentType == ScoreConfigData.ScoreType.TimeBased) {
				_comboTimer.Reset ();
			}
			base.Cleanup ();
		}
	}

	/// <summary>
	/// Runtime state for one combo rule: combos in the current run, and how many runs have been
	/// completed.
	/// </summary>
	public class GameCoefficientHolder
	{
		public float coefficient;
		public float currentInstanceNo;
		public float maxComboNumber;
		public float currentComboNumber;
		public string name;
		static Dictionary<string,int> di;

		public GameCoefficientHolder ()
		{
			coefficient = 0;
			currentInstanceNo = 0;
			maxComboNumber = 0;
			currentComboNumber = 0;
			name = string.Empty;
		}

		public GameCoefficientHolder (ComboInstance configVal)
		{
			currentInstanceNo = 0;
			coefficient = configVal.coefficient;
			maxComboNumber = configVal.comboSpecification;
			currentComboNumber = 0;
			name = configVal.name;
		}

		/// <summary>
		/// The threshold comes from the configuration. The check is equality, so a maxComboNumber
		/// of 0 or a fraction is never reached and no instance completes.
		/// </summary>
		public void UpdateValue ()
		{
			currentComboNumber++;

			if (currentComboNumber == maxComboNumber) {
				currentInstanceNo++;
				ResetCurrentComboNumber ();
			}
		}

		/// <summary>
		/// The threshold grows with the model level: a level whose integer value is 1 needs 10
		/// combos.
		/// </summary>
		public void UpdateValue (PlayerController.ModelLevels currentModelNumber)
		{
			currentComboNumber++;

			if (currentComboNumber == (((int)currentModelNumber + 1) * 5)) {
				currentInstanceNo++;
				ResetCurrentComboNumber ();
			}
		}

		/// <summary>
		/// Used by ScoreManager. After the counter increments it is at least 1, so a threshold of 0
		/// from an unlisted chapter name is never matched.
		/// </summary>
		public void UpdateValue (PlayerController.ModelLevels currentModelNumber, string chapterName)
		{
			currentComboNumber++;

			if (currentComboNumber == GetTransitionCombo (currentModelNumber, chapterName)) {
				currentInstanceNo++;
				ResetCurrentComboNumber ();
			}
		}

		/// <summary>
		/// Each listed chapter adds a larger offset before doubling. For a level whose integer
		/// value is 2, Water needs 10 combos and Metal needs 18. Any other name returns 0.
		/// </summary>
		public int GetTransitionCombo (PlayerController.ModelLevels currentModelNumber, string chapterName)
		{
			int transitionCombo = 0;
			switch (chapterName) {
			case "Water":
				transitionCombo = (((int)currentModelNumber + 3) * 2);
				break;
			case "Wood":
				transitionCombo = (((int)currentModelNumber + 4) * 2);
				break;
			case "Fire":
				transitionCombo = (((int)currentModelNumber + 5) * 2);
				break;
			case "Earth":
				transitionCombo = (((int)currentModelNumber + 6) * 2);
				break;
			case "Metal":
				transitionCombo = (((int)currentModelNumber + 7) * 2);
				break;
			}
			return transitionCombo;
		}

		public void ResetCurrentComboNumber ()
		{
			currentComboNumber = 0;
		}

		public void ResetInstanceNumber ()
		{
			currentInstanceNo = 0;
		}

		/// <summary>
		/// Reloads the rule values but keeps currentComboNumber and currentInstanceNo as they are.
		/// </summary>
		public void UpdateValue (ComboInstance configVal)
		{
			coefficient = configVal.coefficient;
			maxComboNumber = configVal.comboSpecification;
		}
	}
}
