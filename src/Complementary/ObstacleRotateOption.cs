/*
 * Obstacle rotation choices; UseParentSpeed is zero, so it is the default.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum ObstacleRotateOption
	{
        UseParentSpeed, //<! 親の速度を利用
		OverrideParentSpeed //<! 親の速度を無視して自分の速度を利用
	}
}
