/*
 * Option sources: pause and main menu, each with a settings variant.
 */
namespace TelmeLor.Complementary
{
	public enum OptionSourceType
	{
		Pause,
		PauseSettings,

		MainMenu,
		MainMenuSettings
	}
}
