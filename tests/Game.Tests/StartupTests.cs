using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartupTests
	{
		[Fact]
		public void StartUpFetchesTheObbBuildsTheUiAndEntersBoot()
		{
			Engine.Boot();
			// The OBB must be absent before start-up and present after it, and init must end in
			// Boot after 2 to 60 frames.
			Assert.False(Engine.obbBeforeStart);
			Assert.True(Engine.obbAfterStart);
			Assert.Equal(MainController.MainControllerStates.Boot, Engine.stateAtInit);
			Assert.InRange(Engine.framesToInit, 2, 60);

			// A higher depth draws later, so the 2D UI renders over the 3D UI, which renders over
			// the clearing camera.
			Assert.Equal(200f, UIManagerBase.uiCamera2D.depth);
			Assert.Equal(100f, UIManagerBase.uiCamera3D.depth);
			Assert.Equal(0f, UIManagerBase.uiCameraClear.depth);
			Assert.Equal(1000f, UIManagerBase.uiCamera2D.transform.position.y);
			Assert.Equal(new Rect(0, 0, 1, 1), UIManagerBase.uiCamera2D.rect);
			Assert.Equal(LanguageOption.English_US, LocalizationManager.CurrentLanguage);
			Assert.Equal("Sensitivity", LocalizationManager.GetText("SENSITIVITY"));
		}

		[Fact]
		public void GameDataLoadsEveryShippedStorage()
		{
			Engine.Boot();
			ChapterData water = GameDataCenter.chapterDataStorage["Water"];
			Assert.Equal(ChapterType.Challenge, water.chapterType);
			Assert.Equal("S1", water.stages[0].name);
			Assert.Equal("O1", GameDataCenter.stageDataStorage[water.stages[0].name].obstacles[0].name);
			Assert.Equal(1, GameDataCenter.obstatcleDataStorage["O1"].maxHitCount);
			Assert.Equal(60f, GameDataCenter.tunnelDataStorage[water.TunnelID].CameraFOV);
			Assert.Equal(45f, water.speedCurveNormal.Evaluate(50f), 3);
			Assert.Equal(3, GameDataCenter.miscDataStorage["GeneralData"].maxLives);
			Assert.Equal("WaterTunnel", GameDataCenter.assetBundleDataStorage.Data.GetChapterAssetBundleInfo("Water", "tunnel").name);
		}

		[Fact]
		public void GameTimerFiresAfterItsTimeAndNotBefore()
		{
			Time.timeScale = 1f;
			bool fired = false;
			new GeneralTimer().Start(0.5f, t => fired = true);
			// Passes only if a frame advances time by 0.5/32 ≈ 0.0156 s to 0.5/29 ≈ 0.0172 s; at
			// 1/60 s, 29 frames are 0.483 s and 32 are 0.533 s.
			Engine.Frames(29);
			Assert.False(fired);
			Engine.Frames(3);
			Assert.True(fired);
		}
	}
}
