/*
 * Test singleton that logs its first InitOnce call and then defers to the base class.
 */
using UnityEngine;

namespace TelmeLor.Framework.Test
{
	public class TestSingleton : SingletonMonoBase<TestSingleton>
	{
		public override void InitOnce()
		{
			if(isInitOnceDone == false)
			{
				DebugConsole.Log("TestSingleton : InitOnce");
			}	
			base.InitOnce();
		}
	}
}
