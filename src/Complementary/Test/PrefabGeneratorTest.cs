/*
 * During the first InitOnce, spawns num copies of prefab in a row along world Z, spaced 0.3 apart
 * from the origin; later InitOnce calls spawn nothing because isInitOnceDone guards the loop.
 */
using UnityEngine;

namespace TelmeLor.Complementary.Test
{
	public class PrefabGeneratorTest : MonoBehaviourBase
	{
		public GameObject prefab;
		public int num;
		
		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				for (int i = 0; i < num; i++)
				{
					// Copy 10 lands at z = 3.
					Instantiate(prefab, new Vector3(0, 0, 0.3f * i), Quaternion.identity);
				}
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
