using System.Reflection;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A challenge run. Its characters, cameras, HUD and obstacle pieces are prefabs this project lacks, so the run as
	/// the program starts it stops where the first character is spawned; its rules are tested on obstacles built here
	/// with the game's own components.
	/// </summary>
	public class RunTests
	{
		[Fact]
		public void AChallengeRunLoadsItsChapterAndSetsUpScoreLivesAndRunState()
		{
			MainController main = Engine.Boot();
			string chapterBefore = main.ChapterName;
			bool canPauseBefore = main.canPause;
			bool tutorialBefore = StatusManager.TutorialCompleted();
			StatusManager.SetTutorialCompleted();
			StatusManager.lastChallengeChapterName = null;
			main.ChapterName = "Water";
			main.GetFSMRef().SwitchState(MainController.MainControllerStates.ChallengeMode);
			try
			{
				for (int i = 0; i < 600 && StatusManager.lastChallengeChapterName == null; i++)
				{
					Engine.Frames(1);
				}
				Assert.Equal("Water", StatusManager.lastChallengeChapterName);
				Assert.Equal("Water", ChallengeModeController.Instance.ChapterData.name);
				Assert.Equal(ChallengeModeController.ChallengeControllerStates.Normal, ChallengeModeController.Instance.GetChallengeControllerState());
				Assert.Equal(ScoreConfigData.ScoreType.ObstacleCount, ScoreManager.Instance.GetScoreType());
				Assert.Equal(1f, ScoreManager.Instance.Multiplier);
				Assert.Equal(3, StatusManager.Lives);
				Assert.Equal("PlayerSystem(Clone)", ChallengeModeController.Instance.GetPlayerSystem().name);

				// An unknown chapter name changes nothing.
				ChallengeModeController.Instance.Initialize("NoSuchChapter");
				ChallengeModeController.Instance.SetChapter("NoSuchChapter");
				Assert.Equal("Water", ChallengeModeController.Instance.ChapterData.name);
			}
			finally
			{
				// Its Cleanup would hide a loading screen that never opened; a fresh Initialize stops it retrying the
				// finished load's callback.
				LevelLoader.Instance.Initialize();
				MainStates.Return(main);
				main.ChapterName = chapterBefore;
				main.canPause = canPauseBefore;
				if (!tutorialBefore)
					StatusManager.ResetTutorialCompleted();
			}
		}

		[Fact]
		public void APlayerPassesOnlyInsideASectorOfItsColourAndAHitFailsTheObstacle()
		{
			Engine.Boot();
			ObstacleGenerator generator = new ObstacleGenerator();
			generator.InitOnce();
			generator.LoadPrefab("Water", "ObstaclePrefab", null, true);
			generator.LoadPrefab("Water", "SectorPrefab", null, true);
			GameObject obstaclePrefab = Prefab<ObstacleController>("ObstaclePrefab");
			GameObject sectorPrefab = Prefab<SectorController>("SectorPrefab");
			typeof(SectorController).GetField("visual", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sectorPrefab.GetComponent<SectorController>(), sectorPrefab.AddComponent<MeshRenderer>());
			RecycleManager.CreatePool(obstaclePrefab, 2, true);
			RecycleManager.CreatePool(sectorPrefab, 4, true);

			Assert.Null(generator.CreateObstacle("O9", false, false, 0, false));
			// O1: a blue 90-degree sector pointing up and an orange one pointing down; one hit fails it.
			ObstacleController passed = generator.CreateObstacle("O1", false, false, 0, false);
			ObstacleController hit = generator.CreateObstacle("O1", false, false, 0, false);
			Vector3 up = new Vector3(0.5f, 3f, 0f);
			Vector3 down = new Vector3(-0.5f, -3f, 0f);
			SectorLayerController layer = passed.layerControllerList.buffer[0];
			layer.CheckPass(ref up, ref down);
			Assert.True(layer.BluePassed);
			Assert.True(layer.OrangePassed);

			ObstacleCollisionResult result = hit.CheckCollision(ref down, ref down, 0f, 20f, -10f);
			Assert.True(result.hasLayerResult);
			Assert.False(result.bluePassed);
			Assert.True(result.orangePassed);
			Assert.Equal(1, result.hitCountTillNow);
			Assert.True(result.hasObstacleResult);
			Assert.False(result.isObstacleSuccess);

			// A group that adds its speed to the obstacle's 30 turns the way its sign says, so a sector at a limit turns back.
			SectorGroupController group = new SectorGroupController();
			group.Init(new GroupData { groupRotateOption = GroupRotateOption.AddToParentSpeed, rotateSpeed = -10f }, passed);
			Assert.Equal(-40f, group.GetRotateSpeed(-1f));
			Assert.Equal(40f, group.GetRotateSpeed(1f));

			passed.Recycle();
			hit.Recycle();
			RecycleManager.DestroyPool("ObstaclePrefab");
			RecycleManager.DestroyPool("SectorPrefab");
			Object.Destroy(obstaclePrefab);
			Object.Destroy(sectorPrefab);
		}

		[Fact]
		public void EachPassedObstacleScoresTheMultiplierWhichGrowsUpToItsCapAndAFailureResets()
		{
			Engine.Boot();
			// The score reads the bird's model level; the bird comes from a character prefab the project lacks.
			FieldInfo birdField = typeof(GameplayController).GetField("_birdController", BindingFlags.NonPublic | BindingFlags.Instance);
			object birdBefore = birdField.GetValue(ChallengeModeController.Instance);
			GameObject bird = Prefab<BirdController>("Bird");
			bird.GetComponent<BirdController>().CurrentModelLevel = PlayerController.ModelLevels.Level1;
			birdField.SetValue(ChallengeModeController.Instance, bird.GetComponent<BirdController>());
			StatusManager.InitializeScoreManager(GameDataCenter.chapterDataStorage["Water"]);
			try
			{
				// Water at Level1: every 8 passes in a row add 1 to the multiplier.
				Pass(7);
				Assert.Equal(1f, ScoreManager.Instance.Multiplier);
				Assert.Equal(7f, ScoreManager.Instance.Score);
				Pass(1);
				Assert.Equal(2f, ScoreManager.Instance.Multiplier);
				Assert.Equal(16f, ScoreManager.Instance.Score);
				Pass(49 * 8 - 8);
				Assert.Equal(50f, ScoreManager.Instance.Multiplier);
				Pass(16);
				Assert.Equal(50f, ScoreManager.Instance.Multiplier);
				Assert.Equal(50f * 408, ScoreManager.Instance.Score);

				StatusManager.ResetAllCombos();
				Pass(1);
				Assert.Equal(1f, ScoreManager.Instance.Multiplier);
				Assert.Equal(409f, ScoreManager.Instance.Score);
			}
			finally
			{
				StatusManager.CleanupScoreManager();
				birdField.SetValue(ChallengeModeController.Instance, birdBefore);
				Object.Destroy(bird);
			}
		}

		[Fact]
		public void WithoutStoredGeneralDataAScoreStartsWithTheWhiteTint()
		{
			Engine.Boot();
			MiscData general = GameDataCenter.miscDataStorage.Remove("GeneralData");
			try
			{
				// A second ScoreManager runs its InitOnce on the storage as it now stands, then removes itself.
				ScoreManager score = new GameObject("ScoreManager").AddComponent<ScoreManager>();
				score.Initialize(GameDataCenter.chapterDataStorage["Water"]);
				Assert.Equal(Color.white, score.GetTintColor(PlayerController.ModelLevels.Level1));
			}
			finally
			{
				GameDataCenter.miscDataStorage.Add(general);
			}
		}

		[Fact]
		public void ADrawDistanceTriggerMovesTheFarPlaneToItsTarget()
		{
			FieldInfo cameraField = typeof(TunnelGeneratorGame).GetField("_artCameraRef", BindingFlags.NonPublic | BindingFlags.Instance);
			object cameraBefore = cameraField.GetValue(TunnelGeneratorGame.Instance);
			Camera camera = new GameObject("ArtCamera").AddComponent<Camera>();
			camera.farClipPlane = 500f;
			cameraField.SetValue(TunnelGeneratorGame.Instance, camera);
			try
			{
				TunnelGeneratorGame.Instance.SetTargetArtCameraDD(200f, 0.5f, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
				Engine.Frames(60);
				Assert.Equal(200f, camera.farClipPlane, 0);
			}
			finally
			{
				cameraField.SetValue(TunnelGeneratorGame.Instance, cameraBefore);
				Object.Destroy(camera.gameObject);
			}
		}

		static void Pass(int count)
		{
			for (int i = 0; i < count; i++)
			{
				StatusManager.UpdateObstaclePassed();
			}
		}

		/// <summary>
		/// An inactive object holding the component, as a prefab would: it wakes when spawned.
		/// </summary>
		static GameObject Prefab<T>(string name) where T : Component
		{
			GameObject prefab = new GameObject(name);
			prefab.SetActive(false);
			prefab.AddComponent<T>();
			return prefab;
		}
	}

	static class MainStates
	{
		/// <summary>
		/// Puts the main state machine back in the state it left. Leaving ChallengeMode through the machine runs its Exit,
		/// which cleans up characters and cameras that a run stopped at the missing prefabs never made.
		/// </summary>
		public static void Return(MainController main)
		{
			object fsm = main.GetFSMRef();
			FieldInfo current = fsm.GetType().GetField("_currentState", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo previous = fsm.GetType().GetField("_previousState", BindingFlags.NonPublic | BindingFlags.Instance);
			current.SetValue(fsm, previous.GetValue(fsm));
		}
	}
}
