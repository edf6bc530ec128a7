namespace TelmeLor.Framework
{
	/// <summary>
	/// Num counts the touch controllers 0 to 4, as ButtonAxisInputManager counts pads.
	/// </summary>
	public enum UniTouchControllerNum
	{
		Num = 5,
	}
}
