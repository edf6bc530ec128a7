/*
 * Four navigation directions; Up is zero and thus the default value.
 */
namespace TelmeLor.Framework
{
	public enum NavigationType
	{
		Up,
		Down,
		Left,
		Right
	}
}
