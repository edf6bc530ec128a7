using TelmeLor;
using TelmeLor.Complementary;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// AudioManager as the game calls it, observed through what the Wwise stand-in was told.
	/// </summary>
	public class AudioTests
	{
		[Fact]
		public void StartUpLoadsTheMusicAndSfxBanks()
		{
			Engine.Boot();
			Assert.Contains(AK.BANKS.MUSIC, AkSoundEngine.loadedBanks);
			Assert.Contains(AK.BANKS.SFX, AkSoundEngine.loadedBanks);
		}

		[Fact]
		public void SavedVolumesReachTheEngineAsRtpcValues()
		{
			GameAudioSettings settings = SingletonBase<UserSettings>.Instance.audioSettiings;
			settings.musicVolume = 0.25f;
			settings.soundVolume = 0.5f;
			AudioManager.Init();
			Assert.Equal(0.25f, AkSoundEngine.rtpcValues[AK.GAME_PARAMETERS.VOLUMEMUSIC]);
			// One slider drives both the effects and the reverb volume.
			Assert.Equal(0.5f, AkSoundEngine.rtpcValues[AK.GAME_PARAMETERS.VOLUMESFX]);
			Assert.Equal(0.5f, AkSoundEngine.rtpcValues[AK.GAME_PARAMETERS.VOLUMEREVERB]);
			settings.SetDefault();
		}
	}
}
