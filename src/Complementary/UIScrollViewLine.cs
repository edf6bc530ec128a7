/*
 * Scroll view whose vertical axis moves by whole lines. It tracks TopLineIndex, the first of
 * displayCount visible lines out of TotalCount, and derives Y from it. Vertical keys move one line
 * per NavigateInterval call, while horizontal keys still step X on hold. Vertical dragging sets
 * the index from the drag distance times touchScrollLineStep, added to the index at touch start.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScrollViewLine : UIScrollView
	{
		public float touchScrollLineStep;			//触摸后滑动完整条目的系数
		
		protected int firstTouchLineIndex;
		
		public virtual int TotalCount{
			get{
				return 0;
			}
		}
		
		public int displayCount;
		
		protected int _topLineIndex;
		public int TopLineIndex{
			get{
				return _topLineIndex;
			}
			set{
				// A change is accepted only while the window stays inside the list. With 10 lines
				// and 4 shown, indices 0..6 pass; if all lines fit, only 0 passes. A rejected
				// value leaves the index and Y as they were.
				if(value != _topLineIndex && value >= 0)
				{
					if((value + displayCount <= TotalCount) ||					//确保最下的一行合法
						(value == 0 && TotalCount <= displayCount))		//确保：一行都不显示的时候，仍然显示第一行
					{
						_topLineIndex = value;
						
						Y = GetRatio();
			
						OnLineChange();
					}
				}
			}
		}

		public override void InitOnce ()
		{
			if(!isInitOnceDone)
			{
			}
			
			base.InitOnce ();
		}
		
		public override void NavigateHold (NavigationType direction)
		{
			if(IsControlActive)
			{
				switch(direction)
				{
				case NavigationType.Left:
					SetValue (true, false);
					break;
				case NavigationType.Right:
					SetValue (true, true);
					break;
				}
			}
		}
		
		public override void NavigateInterval (NavigationType direction)
		{
			if(IsControlActive)
			{
				switch(direction)
				{
				case NavigationType.Up:
					SetValue (false, false);
					break;
				case NavigationType.Down:
					SetValue (false, true);
					break;
				}
			}
			
			base.NavigateInterval (direction);
		}
		
		public override void SetValue (bool isHorizontal, bool isPositive)
		{
			if(isHorizontal)
			{
				base.SetValue (isHorizontal, isPositive);
			}
			else
			{
				if(useVertical)
				{
					TopLineIndex += isPositive ? 1 : -1;
				}
			}
		}
		
		public override void SetValue (Vector3 touchWorldPos)
		{
			if(useHorizontal)
			{
				X = (touchWorldPos.x - firstTouchWorldPos.x) * touchScrollFactor + firstTouchX;
			}

			if(useVertical)
			{
				// The cast truncates toward zero: a result of 2.7 gives index 2, and -0.5 gives 0
				// rather than -1.
				TopLineIndex = (int)((touchWorldPos.y - firstTouchWorldPos.y) * touchScrollLineStep + firstTouchLineIndex);
			}
		}
		
		protected virtual void OnLineChange()
		{
			
		}
		
		protected float GetRatio()
		{
			// When all lines fit, the ratio is 0; with equal counts the division below would be by
			// zero, so equal counts also return 0 here.
			if(TotalCount <= displayCount)
			{
				return 0;
			}
			
			// Example: index 3 with 10 lines and 4 shown gives 3 / 6 = 0.5.
			return (float)(TopLineIndex) / (TotalCount - displayCount);
		}
		
		protected override void RegisterFirstTouch(UniTouch touch)
		{
			// Saved together with the base snapshot, so that line dragging is measured from the
			// index at touch start.
			firstTouchLineIndex = TopLineIndex;
			
			base.RegisterFirstTouch(touch);
		}
	}
}
