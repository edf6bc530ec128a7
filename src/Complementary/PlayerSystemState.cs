using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum PlayerSystemState
	{
		/// <summary>
		/// Normal is 0, so a new or unset field reads as Normal.
		/// </summary>
		Normal, // 通常状態
		Track,  // トラック上空中
		Attached // アタッチされている状態
	}
}
