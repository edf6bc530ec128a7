/*
 * Anchor unit, pixels or ratio; Pixel is zero and thus the default.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public enum AnchorType
	{
		Pixel, // ピクセル
		Ratio, // 比率
	}
}
