/*
 * Initializes the debug window singleton during its first InitOnce, so a scene gets the debug
 * window just by including this component; all other lifecycle methods only call the base class.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor
{
	public class InitDebugWindow : MonoBehaviourBase
	{
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
				DebugWindow.Instance.InitOnce();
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
				
		}
	}
}
