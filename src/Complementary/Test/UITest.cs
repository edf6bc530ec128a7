/*
 * On first InitOnce, initializes localization and then the game UI manager, in that order, and
 * does nothing afterwards.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
	public class UITest : MonoBehaviourBase
	{
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
				LocalizationManager.Init();
				
				UIManagerGame.Instance.InitOnce();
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
