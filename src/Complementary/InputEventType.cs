/*
 * Input event kinds; it holds one member, obstacle vibration.
 */
namespace TelmeLor.Complementary
{
	public enum InputEventType
	{
		ObstacleVibration,	
	}
}
