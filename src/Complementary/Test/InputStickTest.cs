/*
 * Places its object at five times the left or right stick target direction every frame, chosen by
 * isLeft, so it traces stick input as a point offset from the world origin.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
	public class InputStickTest : MonoBehaviourBase
	{
		public bool isLeft;
		
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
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
			// A direction of length 1 puts the object 5 units from the origin.
			transform.position = (isLeft ? GameInput.GetLeftTargetDirection() : GameInput.GetRightTargetDirection()).ToVector3() * 5;
		}
	}
}
