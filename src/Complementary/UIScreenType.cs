using TelmeLor.Complementary;
using UnityEngine;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// UIManagerGame에서 관리하는 UI(prefab) 이름
	/// </summary>
	public enum UIScreenType {

		/// <summary>
		/// init
		/// </summary>
		BootScreen,
		DialogOKScreen,
		DialogYesNoScreen,
		LoadingScreen,

		TitleScreen,
		MovieScreen,
		TagLineScreen,
		WhiteScreen,
		SplitEffectScreen,
		ChapterTitleScreen,
		AutoSaveScreen,

		ChallengeHudScreen,
		ChallengeRetryScreen,
		StoryHudScreen,
		PauseScreen,
		StatusDebugScreen,

		/// <summary>
		/// menu
		/// </summary>
		ChallengeMenuScreen,
		MainScreen,
		StoryMenuScreen,

		/// <summary>
		/// 전역 UI
		/// </summary>
		OptionScreen,
		VolumeSettingsScreen,
		ControlSettingsScreen,
		
		/// <summary>
		/// 리더보드
		/// </summary>
		LeaderboardScreen,
		CreditScreen,
		TutorialScreen,
		TutorialScreenMobile,
		UnlockableScreen,
		UnlockableDisplayScreen
	}
}
