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

		ChallengeHudScreen,
		ChallengeRetryScreen,
		PauseScreen,
		StatusDebugScreen,

		/// <summary>
		/// menu
		/// </summary>
		ChallengeMenuScreen,

		/// <summary>
		/// 전역 UI
		/// </summary>
		OptionScreen,
		
		/// <summary>
		/// 리더보드
		/// </summary>
		LeaderboardScreen,
		CreditScreen,
		TutorialScreenMobile,
		UnlockableScreen,
		UnlockableDisplayScreen
	}
}
