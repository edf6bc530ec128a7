/*
 * On its first InitOnce, sets up a test scene: it initializes the fish, bird and player system
 * controllers, moves all three to the world origin with identity rotation, and parents fish and
 * bird under the player system. It then gives the player system a target speed of fishAndBirdSpeed
 * and wires the fish and bird to it. Update only measures the dragon's distance to the player
 * system.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
	public class SlipStreamTestController : MonoBehaviourBase
	{
		public FishController fishController;
		
		public BirdController birdController;
		
		public PlayerSystemController playerSystem;
		
		public GameObject dragon;
		
		public string trackName;
		
		public float fishAndBirdSpeed = 60;
		
		public override void InitOnce()
		{
			if (!base.isInitOnceDone)
			{
				fishController.InitOnce();
				
				birdController.InitOnce();
				
				playerSystem.InitOnce();
				
				playerSystem.transform.position = Vector3.zero;
				playerSystem.transform.rotation = Quaternion.identity;
				
				// The player system's InitOnce and Init both run before bird and fish are moved
				// and parented, while bird and fish Init run only after parenting.
				playerSystem.Init();
				
				birdController.transform.position = Vector3.zero;
				birdController.transform.rotation = Quaternion.identity;
				
				fishController.transform.position = Vector3.zero;
				fishController.transform.rotation = Quaternion.identity;
				
				// Setting parent keeps world position, and the player sits at the origin with
				// identity rotation, so both children also end up at zero local position.
				birdController.transform.parent = playerSystem.transform;
				fishController.transform.parent = playerSystem.transform;
				
				birdController.Init();
				
				fishController.Init();
				
				playerSystem.SetTargetSpeed(fishAndBirdSpeed);
				
				playerSystem.SetFishAndBird(fishController, birdController);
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
			if (Vector3.Distance(dragon.transform.position, playerSystem.transform.position) < 25)
			{
			}
		}
	}
}
