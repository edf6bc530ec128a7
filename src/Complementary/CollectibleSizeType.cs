using UnityEngine;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Values rise in declaration order: Mini 0, Small 1, Big 2.
	/// </summary>
	public enum CollectibleSizeType
	{
		Mini,  // ミニ
		Small, // スモール
		Big    // ビッグ
	}
}
