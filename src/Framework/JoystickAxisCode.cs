namespace TelmeLor.Framework
{
	/// <summary>
	/// Max is the axis count per joystick, the 20 joystick axes of the Unity 4 Input Manager.
	/// </summary>
	public enum JoystickAxisCode
	{
		Max = 20,
	}
}
