/*
 * Integer slider with a visual handle. A touch position becomes a clamped ratio along the line
 * from minPoint to maxPoint, and the value is set from that ratio. Every value change moves block
 * to the same ratio along that line before listeners are notified.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UISliderIntBasic : UISliderInt
	{
		public Transform minPoint,maxPoint;
		public Transform block;
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void Cleanup ()
		{
			base.Cleanup ();
		}
		
		protected override void Awake () {
			base.Awake();
		}
		
		protected override void Start () {
			base.Start();
		}
		
		public override void SetValue (Vector3 touchWorldPos)
		{
			SetRatio(MathUtil.GetClampedRatio(touchWorldPos, minPoint.position, maxPoint.position));
			
			base.SetValue (touchWorldPos);
		}
		
		public override void OnValueChange ()
		{
			UpdateBlockPos();
			
			base.OnValueChange ();
		}
		
		public virtual void UpdateBlockPos()
		{
			block.position =  Vector3.Lerp(minPoint.position, maxPoint.position, this.Ratio);
		}
	}
}
