/*
 * Empty class whose singleton base is typed to UIManagerGame, not itself.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIManager : SingletonBase<UIManagerGame>
	{

	}

}
