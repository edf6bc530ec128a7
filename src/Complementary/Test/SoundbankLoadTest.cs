/*
 * On its first InitOnce, opens the debug window. Each frame after that, it loads TestSoundBank
 * through the Wwise audio manager on a D-pad up press and unloads it on a D-pad down press,
 * logging each action to the debug console.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
	public class SoundbankLoadTest : MonoBehaviourBase
	{
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
				DebugWindow.Instance.InitOnce();
				DebugWindow.Instance.SetWindowVisible(true);
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void Cleanup()
		{
			base.Cleanup();
		}
		
		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		protected virtual void Update()
		{
			if (UniInput.GetButtonDown(UniButtonCode.DPadUp))
			{
				AudioManagerWwise.Instance.LoadBank("TestSoundBank");
				DebugConsole.Log("Load Bank");
			}
			
			
			// Both checks run in the same frame, so pressing up and down together loads and then
			// unloads the bank.
			if (UniInput.GetButtonDown(UniButtonCode.DPadDown))
			{
				AudioManagerWwise.Instance.UnloadBank("TestSoundBank");
				DebugConsole.Log("Unload Bank");
			}
			
			
			
		}
	}
}
