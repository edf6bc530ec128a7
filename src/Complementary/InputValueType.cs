/*
 * Keys for the left and right target direction and magnitude input values.
 */
namespace TelmeLor.Complementary
{
	public enum InputValueType
	{
		LeftTargetDirection,
		RightTargetDirection,
		
		LeftTargetMagnitude,
		RightTargetMagnitude,
	}
}
