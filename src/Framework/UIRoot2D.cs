/*
 * Scales the 2D UI root once so that fixedHeight units of layout span two world units. With 1080
 * the scale is 2 / 1080 ≈ 0.00185 on every axis. ExecuteInEditMode makes it run in the editor as
 * well.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	[ExecuteInEditMode]
	public class UIRoot2D : TelmeLor.MonoBehaviourBase
	{
		private Transform _myTrans;
		
		public float fixedHeight = 1080;
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				_myTrans = transform;
				
				float invScale = 2f / fixedHeight;
				_myTrans.localScale = new Vector3(invScale,invScale,invScale);
			}
			
			base.InitOnce();
		}
		
		public override void Init ()
		{
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			base.Cleanup ();
		}
		
		protected override void Awake () {
			base.Awake ();
		}
		
		protected override void Start () {
			base.Start();
		}
		
		protected virtual void Update () {

		}
	}
}
