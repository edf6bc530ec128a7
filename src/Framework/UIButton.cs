/*
 * A touchable widget that dispatches its UIAction list. While the control is active, controller
 * buttons are polled every frame. Touch callbacks send the actions whose touchEventType matches
 * the event, and Confirm sends every action regardless of type. Focus follows touch in and out.
 * isExclusiveFocus asks eventListener to make this the single focused widget, and
 * supportInactiveFocus lets a disabled button take focus too.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UIButton : UIWidgetTouchable
	{
		public bool isExclusiveFocus;
		public bool supportInactiveFocus;
		
		public UIAction[] actions;
		
		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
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

		protected override void Awake ()
		{
			base.Awake ();
		}
		
		protected override void Start ()
		{
			base.Start ();
		}
		
		protected override void Update ()
		{
			if (IsControlActive) {
				ProcessButtonEvent ();
			}
			
			base.Update ();
		}
		
		/// <summary>
		/// Returns true only when the control was active and the actions were sent; base.Confirm
		/// runs either way.
		/// </summary>
		public override bool Confirm ()
		{
			bool rc = false;
			
			if (IsControlActive) {
				for (int i = 0; i < actions.Length; i++) {
					SendActionMessage (actions [i]);
				}
				
				rc = true;
			}
			
			base.Confirm ();
			
			return rc;
		}
		
		protected virtual void ProcessButtonEvent ()
		{
			for (int i = 0; i < actions.Length; i += 1) {
				UIAction action = actions [i];
				
				// Each action is checked on its own, so two actions sharing a button both send on
				// the same press.
				if (UniInput.GetButtonDownAny (UniInput.currentControllerID, action.buttons)) {
					SendActionMessage (actions [i]);
				}
			}
		}
		
		protected virtual void ProcessTouchEvent (TouchEventType type)
		{
			for (int i = 0; i < actions.Length; i += 1) {
				if (actions [i].touchEventType == type) {
					SendActionMessage (actions [i]);
				}
			}
		}
		
		public override void OnTouch (UniTouch touch)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnTouch);
			}
		}

		public override void OnTouchDown (UniTouch touch)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnTouchDown);
			}
		}
		
		public override void OnTouchUp (UniTouch touch)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnTouchUp);
			}
		}
		
		public override void OnTouchIn (UniTouch touch)
		{
			if (IsControlActive) {
				SetFocus (true);
				
				if (isExclusiveFocus) {
					eventListener.SendMessage (widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
				
				ProcessTouchEvent (TouchEventType.OnTouchIn);
			} else if (supportInactiveFocus) {
				SetFocus (true);
				
				if (isExclusiveFocus) {
					eventListener.SendMessage (widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		public override void OnTouchOut (UniTouch touch)
		{
			if (IsControlActive) {
				// With exclusive focus, the button keeps its focus after the touch leaves.
				if (!isExclusiveFocus) {
					SetFocus (false);
				}
				
				ProcessTouchEvent (TouchEventType.OnTouchOut);
			} else {
				// On touch out, a disabled button re-sends the exclusive-focus message instead of
				// clearing its focus.
				if (supportInactiveFocus && isExclusiveFocus) {
					eventListener.SendMessage (widgetSetFocusMethod, this, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		public override void OnTap (UniTouch touch)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnTap);
			}
		}
		
		public override void OnFlick (FlickInfo flickInfo)
		{
			if (IsControlActive) {
				ProcessTouchEvent (TouchEventType.OnFlick);
			}
		}
	}
}
