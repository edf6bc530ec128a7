namespace TelmeLor.Framework
{
	/// <summary>
	/// Max is the button count per joystick: KeyCode names JoystickButton0..19 and Joystick{1-4}Button0..19.
	/// </summary>
	public enum JoystickButtonCode
	{
		Max = 20,
	}
}
