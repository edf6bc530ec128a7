/*
 * Test component that logs its first InitOnce call. In Start, it initialises the TestSingleton
 * instance instead of calling the base Start.
 */
using UnityEngine;

namespace TelmeLor.Framework.Test
{	
	public class TestBehaviourScript : TelmeLor.MonoBehaviourBase
	{
		public override void InitOnce()
		{
			if(isInitOnceDone == false)
			{
				DebugConsole.Log("TestBehaviour : InitOnce");
			}	
			base.InitOnce();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		protected override void Start ()
		{
			SingletonMonoBase<TestSingleton>.Instance.InitOnce();
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
		
		public override void Cleanup()
		{
			base.Cleanup();
		}
	}
}
