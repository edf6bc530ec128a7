/*
 * Linear easing plus in, out and in-out forms of quad, sine, bounce and shake.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public enum TweenType
	{
		Linear,
		QuadIn,
		QuadOut,
		QuadInOut,

		SineIn,
		SineOut,
		SineInOut,

		BounceIn,
		BounceOut,
		BounceInOut,

		ShakeIn,
		ShakeOut,
		ShakeInOut
	}
}
