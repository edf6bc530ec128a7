/*
 * Packs a Transform into a TransformInfo using either world or local position and rotation; scale
 * is localScale in both forms.
 */
using UnityEngine;
namespace TelmeLor.Framework
{
public static class TransformExtensions
{
	public static TransformInfo		ToTransfromInfo(this Transform trans)
	{
		return new TransformInfo(trans.position,trans.rotation,trans.localScale);
	}

	public static TransformInfo		ToTransformInfoLocal(this Transform trans)
	{
		return new TransformInfo(trans.localPosition,trans.localRotation,trans.localScale);
	}
}
}
