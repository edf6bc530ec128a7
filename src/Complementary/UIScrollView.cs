/*
 * Turns touch drags and held direction input into two scroll positions, X and Y, each kept in
 * 0..1. A touch-down on the widget records one finger, its world position and the current X and Y.
 * Each frame, Update finds that finger again and sets the values from its offset to the start,
 * scaled by touchScrollFactor, until the finger leaves the screen. Held Left, Right, Up or Down
 * steps X or Y by scrollStep instead. Any real change to X or Y sends updateMethod to
 * updateListener, or to eventListener when no updateListener is set.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScrollView : UIWidgetTouchable
	{
		public bool isExclusiveFocus = true;
		public bool useVertical = true;
		public bool useHorizontal = true;
		
		/// <summary>
		/// World-space drag distance is multiplied by this to get the change in X or Y; with 0.5, a
		/// 1-unit drag moves the value by 0.5.
		/// </summary>
		public float touchScrollFactor;			//触摸后滑动完整条目的系数
		/// <summary>
		/// Amount added to X or Y per NavigateHold call, negated for Left and Up.
		/// </summary>
		public float scrollStep;					//每次快捷键按下前进的步长
		
		public GameObject updateListener;					//更新数值后，消息发送目标
		public string updateMethod;						//更新数值后，发送消息名称
		
		/// <summary>
		/// 已经对方向键做出过响应
		/// </summary>
		protected bool isTouchRegistered = false;
		/// <summary>
		/// True when the registered touch came from a controller, so Update looks it up under the
		/// current controller ID.
		/// </summary>
		protected bool isControllerTouch;
		protected int registeredFingerId = -1;
		
		/// <summary>
		/// Drag distance is measured from this point, not from the previous frame.
		/// </summary>
		protected Vector3 firstTouchWorldPos;
		
		protected float firstTouchX;
		protected float firstTouchY;
		
		protected float _x;
		public float X{
			get{
				return _x;
			}
			set{
				// Clamping before the comparison means setting 1.5 while already at 1 changes
				// nothing and sends no update.
				value = Mathf.Clamp01(value);
				
				if(_x != value)
				{
					_x = value;
					
					OnValueChange();
				}
			}
		}
		
		protected float _y;
		public float Y{
			get{
				return _y;
			}
			set{
				value = Mathf.Clamp01(value);
				
				if(_y != value)
				{
					_y = value;
					
					OnValueChange();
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
			if(IsControlActive && isTouchRegistered)
			{
				UniTouch curTouch = isControllerTouch ?
					UniInput.GetTouchFromFingerId(registeredFingerId, UniInput.currentControllerID) :
					UniInput.GetTouchFromFingerId(registeredFingerId);
				
				// The finger has left the screen: the registration is dropped so a new touch-down
				// can claim the widget. Exclusive-focus widgets keep their focus.
				if(!curTouch.IsOnScreen)
				{
					if(isExclusiveFocus == false)
					{
						SetFocus(false);
					}
					
					isTouchRegistered = false;
					registeredFingerId = -1;
				}
				else
				{
					SetValueFromTouch(curTouch);
				}
			}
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
				case NavigationType.Up:
					SetValue (false, false);
					break;
				case NavigationType.Down:
					SetValue (false, true);
					break;
				}
			}
			
			base.NavigateHold (direction);
		}
		
		public virtual void OnValueChange()
		{
			SendUpdateMessage();
		}
		
		public virtual void SetValue(Vector3 touchWorldPos)
		{
			if(useHorizontal)
			{
				// Example: start X 0.2, factor 0.1 and a 3-unit drag right give 0.2 + 0.3 = 0.5;
				// the X setter then clamps to 0..1.
				X = (touchWorldPos.x - firstTouchWorldPos.x) * touchScrollFactor + firstTouchX;
			}

			if(useVertical)
			{
				Y = (touchWorldPos.y - firstTouchWorldPos.y) * touchScrollFactor + firstTouchY;
			}
		}
		
		public virtual void SetValue(bool isHorizontal, bool isPositive)
		{
			// Positive increases X or Y (Right or Down), negative decreases it.
			float value = scrollStep * (isPositive ? 1 : -1);
			
			if(isHorizontal && useHorizontal)
			{
				X += value;
			}

			if(!isHorizontal && useVertical)
			{
				Y += value;
			}
		}
		
		protected virtual void SetValueFromTouch(UniTouch touch)
		{
			SetValue(UIManagerBase.ScreenToWorld(colliderType, touch.position, transform.position.z));
		}
		
		protected void SendUpdateMessage()
		{
			// Without a method name nothing is sent, even when a listener is set.
			if(updateMethod == null || updateMethod == string.Empty)
			{
				return;
			}
			if(updateListener != null)
			{
				updateListener.SendMessage(updateMethod, this, SendMessageOptions.DontRequireReceiver);
			}
			else if(eventListener != null)
			{
				eventListener.SendMessage(updateMethod, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public override void OnTouchDown (UniTouch touch)
		{
			if(IsControlActive)
			{
				SetFocus(true);
				
				if(isExclusiveFocus && eventListener != null)
				{
					eventListener.SendMessage(widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
				
				if(!isTouchRegistered)
				{
					// Only screen touches or controller number 0 can start a drag. While a touch
					// is registered, every other touch is ignored until that one leaves the
					// screen.
					if(touch.type != UniTouchType.ControllerTouch ||
						touch.controllerNum == 0)
					{
						isControllerTouch = touch.type == UniTouchType.ControllerTouch;
						
						isTouchRegistered = true;
						
						RegisterFirstTouch(touch);
					}
				}
				
				base.OnTouchDown (touch);
			}
			
			base.OnTouchDown (touch);
		}
		
		protected virtual void RegisterFirstTouch(UniTouch touch)
		{
			registeredFingerId = touch.fingerId;
			
			firstTouchWorldPos =  UIManagerBase.ScreenToWorld(colliderType, touch.position, transform.position.z);
			// Snapshot of the values at touch start, which SetValue adds the scaled drag offset
			// to.
			firstTouchX = _x;
			firstTouchY = _y;
		}
	}
}
