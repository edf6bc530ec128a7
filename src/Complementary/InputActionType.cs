/*
 * Input actions for menus, four-way navigation, boost and left/right tricks, numbered 0 to 10.
 */
namespace TelmeLor.Complementary
{
	public enum InputActionType
	{
		Start,
        Pause,
        Confirm,
		Cancel,
		
		NavigationLeft,
		NavigationRight,
		NavigationUp,
		NavigationDown,
		
		Boost,
		TrickLeft,
		TrickRight,
	}
}
