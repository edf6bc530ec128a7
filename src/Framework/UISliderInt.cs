/*
 * Integer slider that keeps Value between min and max, moves it by step on keys and snaps it from
 * a 0..1 ratio with MathUtil.GetNumberFromRatio. The Value setter doesn't clamp; the SetValue
 * overloads and SetRatio do.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UISliderInt : UISlider
	{
		public int min,max,step;
		
		protected int _value;
		public int Value{
			get{
				return _value;
			}
			set{
				if(_value != value)
				{
					_value = value;
					
					OnValueChange();
				}
			}
		}
		
		public override float Ratio{
			get{
				// Example: min 0, max 20 and Value 5 give 5 / 20 = 0.25.
				return (float)(Value - min) / (max - min);
			}
		}
		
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
			base.Awake ();
		}
		
		protected override void Start () {
			base.Start();
		}
		
		public override void SetValue (bool isPositive)
		{
			if(isPositive)
			{
				// Example: min 0, max 10, step 3 and value 9 give 12, which is clamped to 10.
				Value = Mathf.Clamp(_value + step, min, max);
			}
			else
			{
				Value = Mathf.Clamp(_value - step, min, max);
			}
			
			base.SetValue (isPositive);
		}
		
		public virtual void SetValue(int value)
		{
			Value = Mathf.Clamp(value, min, max);
		}
		
		public override void SetRatio (float ratio)
		{
			ratio = Mathf.Clamp01(ratio);
			
			Value = MathUtil.GetNumberFromRatio(min, max, ratio, step);
			
			base.SetRatio (ratio);
		}
	}
}
