/*
 * Sector positions up, middle and down, with None first as the zero default.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum SectorPositionType
	{
		None,
		Up,
		Middle,
		Down
	}
}
