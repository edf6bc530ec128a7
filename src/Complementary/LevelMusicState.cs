/*
 * Music states of a level: main, star, low star, dragon and exit.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum LevelMusicState
	{
		Main,
		Star,
		Star_Low,
		Dragon,
		Exit
	}
}
