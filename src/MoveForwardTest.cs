/*
 * On first InitOnce, gives the required Rigidbody a velocity of speed along world Z and leaves
 * physics to carry it, so speed must be set before InitOnce; later changes to speed have no
 * effect.
 */
using UnityEngine;


namespace TelmeLor
{
	[RequireComponent(typeof(Rigidbody))]
	public class MoveForwardTest : MonoBehaviourBase
	{
		
		public float speed;
		
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
				// Set only once; anything acting on the Rigidbody afterwards, such as gravity or
				// collisions, can change it.
				rigidbody.velocity = new Vector3(0, 0, speed);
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
		
		void FixedUpdate()
		{
			
		}
		
	}
}
