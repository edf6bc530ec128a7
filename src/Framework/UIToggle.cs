/*
 * On/off widget whose Status flips on Confirm. Confirm is triggered each frame by any of action's
 * buttons on the current controller, and by the single touch event type named in
 * action.touchEventType. Each real flip sends action's message through SendActionMessage. Touch-in
 * gives the toggle focus, and touch-out takes it away only from non-exclusive toggles.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Framework
{
	public class UIToggle : UIWidgetTouchable
	{
		public UIAction action;
		
		public bool isExclusiveFocus = true;
		protected bool _status;
		public bool Status{
			get{
				return _status;
			}
			set{
				if(value != _status)
				{
					_status = value;
					
					OnStatusChange();
				}
			}
		}
		
		public override void InitOnce ()
		{
			if(!isInitOnceDone)
			{
				Init ();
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
		
		protected override void Update ()
		{
			if(IsControlActive)
			{
				if(UniInput.GetButtonDownAny(UniInput.currentControllerID, action.buttons))
				{
					Confirm ();
				}
			}
			
			base.Update ();
		}
		
		public virtual void OnStatusChange()
		{
			SendActionMessage(action);
		}
		
		public override bool Confirm ()
		{
			// The result is true only when the toggle was active and flipped.
			bool res = false;
			
			if(IsControlActive)
			{
				Status = !_status;
				
				res = true;
			}
			
			base.Confirm ();
			
			return res;
		}
		
		protected void ProcessTouchEvent(TouchEventType type)
		{
			// Each touch callback passes its own type, so only the configured one toggles; with
			// OnTap set, touch-down and touch-up do nothing.
			if(action.touchEventType == type)
			{
				Confirm();
			}
		}

		public override void OnTouch (UniTouch touch)
		{
			if(IsControlActive)
			{
				ProcessTouchEvent(TouchEventType.OnTouch);
			}
		}
		
		public override void OnTouchDown (UniTouch touch)
		{
			if(IsControlActive)
			{
				ProcessTouchEvent(TouchEventType.OnTouchDown);
			}
		}
		
		public override void OnTouchUp (UniTouch touch)
		{
			if(IsControlActive)
			{
				ProcessTouchEvent(TouchEventType.OnTouchUp);
			}
		}
		
		public override void OnTouchIn (UniTouch touch)
		{
			if(IsControlActive)
			{
				SetFocus(true);
				
				if(isExclusiveFocus)
				{
					// Exclusive toggles report to eventListener, whose OnWidgetSetFocus can remove
					// focus from the previously focused widget.
					eventListener.SendMessage(widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
				
				ProcessTouchEvent(TouchEventType.OnTouchIn);
			}
		}
		
		public override void OnTouchOut (UniTouch touch)
		{
			if(IsControlActive)
			{
				if(isExclusiveFocus == false)
				{
					SetFocus(false);
				}
				
				ProcessTouchEvent(TouchEventType.OnTouchOut);
			}
		}
		
		public override void OnTap (UniTouch touch)
		{
			if(IsControlActive)
			{
				ProcessTouchEvent(TouchEventType.OnTap);
			}
		}
		
		public override void OnFlick (FlickInfo flickInfo)
		{
			if(IsControlActive)
			{
				ProcessTouchEvent(TouchEventType.OnFlick);
			}
		}
	}
}
