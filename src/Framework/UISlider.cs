/*
 * Base slider that turns touches and held direction input into value changes; subclasses hold the
 * value and map it through SetValue and SetRatio. Init registers a second touch dispatcher on
 * sliderCollider2D or sliderCollider3D, or on the widget's own collider when none is set. Its
 * touch-down claims one finger, and Update feeds that finger's world position to SetValue each
 * frame until it leaves the screen. Holding positiveDirection or negativeDirection calls
 * SetValue(bool), limited by one cooldown timer per direction. Value changes notify
 * updateListener, or eventListener when none is set, with updateMethod.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Framework
{
	public class UISlider : UIWidgetTouchable
	{
		public bool isExclusiveFocus = true;
		
		/// <summary>
		/// Optional separate drag area. If left empty, Init uses the widget's own collider and its
		/// consumeTouch setting.
		/// </summary>
		public Collider2D sliderCollider2D;
		public Collider sliderCollider3D;
		public bool sliderConsumeTouch;
		
		public GameObject updateListener;					//更新数值后，消息发送目标
		public string updateMethod;						//更新数值后，发送消息名称
		
		public NavigationType negativeDirection;
		public NavigationType positiveDirection;
		
		/// <summary>
		/// A listener separate from the widget's own registration in UIWidgetTouchable, so the
		/// slider area and the widget area handle touches apart.
		/// </summary>
		private TouchEventDispatcher sliderTouchDispatcher = new TouchEventDispatcher();
		
		/// <summary>
		/// 已经对方向键做出过响应
		/// </summary>
		protected bool isTouchRegistered = false;

		protected int registeredFingerId = -1;
		
		/// <summary>
		/// One timer per direction, so each held direction keeps its own cooldown.
		/// </summary>
		protected GeneralTimer navigationPosTimer = new GeneralTimer(true);
		protected GeneralTimer navigationNegTimer = new GeneralTimer(true);
		
		public virtual float Ratio{
			get{ return 0;}
		}
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				sliderTouchDispatcher.onTouchDownEvent+= OnSliderTouchDown;
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			if(colliderType == UIType.UI2D)
			{
				if(sliderCollider2D == null)
				{
					sliderCollider2D = collider2D;
					sliderConsumeTouch = consumeTouch;
				}
				
				UniInput.RegisterTouchListener(sliderTouchDispatcher, sliderCollider2D, UIManagerBase.uiCamera2D, sliderConsumeTouch);
			}
			else
			{
				if(sliderCollider3D == null)
				{
					sliderCollider3D = collider;
					sliderConsumeTouch = consumeTouch;
				}
				
				UniInput.RegisterTouchListener(sliderTouchDispatcher, sliderCollider3D, UIManagerBase.uiCamera3D, raycastRange, sliderConsumeTouch);
			}
			
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			if(colliderType == UIType.UI2D)
			{
				UniInput.UnregisterTouchListener(sliderTouchDispatcher, sliderCollider2D, UIManagerBase.uiCamera2D);
			}
			else
			{
				UniInput.UnregisterTouchListener(sliderTouchDispatcher, sliderCollider3D, UIManagerBase.uiCamera3D);
			}
			
			base.Cleanup ();
		}
		
		protected override void Awake () {
			base.Awake ();
		}
		
		protected override void Start () {
			base.Start();
		}
		
		protected override void Update () {
			if(IsControlActive && isTouchRegistered)
			{
				// Here the finger is always looked up without a controller ID.
				UniTouch curTouch = UniInput.GetTouchFromFingerId(registeredFingerId);
				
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
			
			base.Update();
		}
		
		public override void NavigateHold (NavigationType direction)
		{
			if(IsControlActive)
			{
				// The two checks are independent, so a direction set as both positive and negative
				// steps both ways in one call.
				if(direction == positiveDirection)
				{
					SetValueWithCooldown(true, 0.03f);
				}
				
				if(direction == negativeDirection)
				{
					SetValueWithCooldown(false, 0.03f);
				}
			}
			
			base.NavigateHold (direction);
		}
		
		public virtual void OnValueChange()
		{
			SendUpdateMessage();
		}
		
		public virtual void SetRatio(float ratio)
		{
			
		}
		
		public virtual void SetValue(Vector3 touchWorldPos)
		{
			
		}
		
		protected virtual void SetValueWithCooldown(bool isPositive, float time)
		{
			if(isPositive)
			{
				// A step is taken only when this direction's timer isn't started, and the timer is
				// started just before the step.
				if(!navigationPosTimer.IsStarted)
				{
					navigationPosTimer.Start(time);
					SetValue(true);
				}
			}
			else
			{
				if(!navigationNegTimer.IsStarted)
				{
					navigationNegTimer.Start(time);
					SetValue (false);
				}
			}
		}
		
		public virtual void SetValue(bool isPositive)
		{
			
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
		
		/// <summary>
		/// A touch-down on the widget's collider only handles focus; the finger is claimed in
		/// OnSliderTouchDown from the slider collider.
		/// </summary>
		public override void OnTouchDown (UniTouch touch)
		{
			if(IsControlActive)
			{
				SetFocus(true);
				
				if(isExclusiveFocus)
				{
					eventListener.SendMessage(widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
				
				base.OnTouchDown (touch);
			}
		}
		
		private void OnSliderTouchDown(UniTouch touch)
		{
			if(IsControlActive)
			{
				// The first finger down claims the slider and moves the value to its position at
				// once; other fingers are ignored until it lifts.
				if(!isTouchRegistered)
				{
					isTouchRegistered = true;
					registeredFingerId = touch.fingerId;
					
					SetValueFromTouch(touch);
				}
			}
		}
	}
}
