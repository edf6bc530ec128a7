/*
 * Logical button codes for menu, tutorial, boost and trick input; Start is pinned to zero and the
 * rest count up from it.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	public enum AbstractButtonCode
	{
		Start = 0,
		Pause,
		Confirm,
		Cancel,
		
		Tutorial,
		
		BoostLeft,
		BoostRight,
		
		TrickLeft,
		TrickRight,
	};
}
