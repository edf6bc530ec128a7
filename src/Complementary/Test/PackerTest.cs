/*
 * On Start, clones origin totalNum times, shifting each clone by 0.1 on every axis per index, and
 * adds each clone's PackableWidgetQuadAtlas to root.widgets before base Start runs.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
	public class PackerTest : MonoBehaviourBase
	{
		public GameObject origin;
		public int totalNum = 200;
		public WidgetPackerRoot root;
		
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
			for(int i = 0; i < totalNum; i++)
			{
				// Clone 10 sits at origin + (1, 1, 1); a clone without PackableWidgetQuadAtlas
				// adds null to the list.
				GameObject instant = Instantiate(origin, origin.transform.position + new Vector3(0.1f, 0.1f, 0.1f) * i, Quaternion.identity) as GameObject;
				root.widgets.Add(instant.GetComponent<PackableWidgetQuadAtlas>());
			}
			base.Start();
		}
		
		protected virtual void Update()
		{
		}
	}
}
