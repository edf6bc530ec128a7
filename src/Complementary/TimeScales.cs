/*
 * Names separate time scales for obstacles, characters, the whole game and score.
 */
namespace TelmeLor.Complementary
{
	public enum TimeScales
	{
		Obstacle,
		Character,
		Overall,
		Score,
	}
}
