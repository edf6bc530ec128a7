/*
 * Group rotation speed choices; UseParentSpeed is zero, so it is the default.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum GroupRotateOption
	{
		UseParentSpeed, //<! 親の速度を利用

		AddToParentSpeed, //<! 親の速度に自分の速度を加算
		
		OverrideParentSpeed //<! 親の速度を無視して自分の速度を利用
	}
}
