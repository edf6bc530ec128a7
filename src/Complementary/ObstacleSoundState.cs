/*
 * Obstacle sound states named by green, blue-orange and multi blue-orange colors.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum ObstacleSoundState
	{
		Green,
		BlueOrange,
		BlueOrangeMulti
	}
}
