/*
 * Anchor side, left or right; Left is zero and thus the default.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public enum AnchorDirectionType
	{
		Left,  // 左
		Right, // 右
	}
}
