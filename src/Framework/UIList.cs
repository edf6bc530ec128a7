/*
 * A touchable widget that holds a selected index over Count items and reports changes through its
 * single UIAction. Navigation and flicks step the index by one, wrapping when isLoop is set and
 * clamping otherwise. The Index setter sends the action only when the value actually changes.
 * Touch callbacks whose event type matches the action, and presses of the action's buttons, call
 * Confirm. Count is virtual and returns 0 here.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
	public class UIList : UIWidgetTouchable
	{
		public bool isLoop;
		public NavigationType negativeDirection;
		public NavigationType positiveDirection;
		
		public bool useFlick;
		public Vector2 positiveFlickDirection;
		public float flickDirectionThreshould = 0.2f;
		
		public UIAction action;
		
		protected int _index;
		
		public bool isExclusiveFocus = true;

		public int Index {
			get {
				return _index;
			}
			
			set {
				// Setting the same value does nothing, so repeated presses at a clamped end send
				// no message.
				if (value != _index) {
					_index = value;
					
					OnIndexChange ();
				}
			}
		}

		public virtual int Count {
			get {
				return 0;
			}
		}

		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				// Normalized once, so the flick dot product below is measured against a unit
				// vector.
				positiveFlickDirection.Normalize ();
				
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
				if (UniInput.GetButtonDownAny (UniInput.currentControllerID, action.buttons)) {
					Confirm ();
				}
			}
			
			base.Update ();
		}
		
		public virtual void OnIndexChange ()
		{
			SendActionMessage (action);
		}
		
		public void SetIndex (int index)
		{
			if (isLoop) {
				Index = MathUtil.Repeat (index, Count);
			} else {
				// For example, with Count 5, index 7 becomes 4 and index -2 becomes 0.
				Index = Mathf.Clamp (index, 0, Count - 1);
			}
		}

		protected virtual void UpdateIndex (int delta)
		{
			if (isLoop) {
				Index = MathUtil.Repeat (_index + delta, Count);
			} else {
				Index = Mathf.Clamp (_index + delta, 0, Count - 1);
			}
		}

		public override void NavigateInterval (NavigationType direction)
		{
			if (IsControlActive) {
				// Both checks run, so if positiveDirection equals negativeDirection, the index
				// steps +1 and then -1.
				if (direction == positiveDirection) {
					UpdateIndex (1);
				}
				
				if (direction == negativeDirection) {
					UpdateIndex (-1);
				}
			}
			
			base.NavigateInterval (direction);
		}
		
		protected void ProcessTouchEvent (TouchEventType type)
		{
			if (action.touchEventType == type) {
				Confirm ();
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
			}
		}
		
		public override void OnTouchOut (UniTouch touch)
		{
			if (IsControlActive) {
				// With exclusive focus, the list keeps its focus after the touch leaves.
				if (!isExclusiveFocus) {
					SetFocus (false);
				}
				
				ProcessTouchEvent (TouchEventType.OnTouchOut);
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
				if (useFlick) {
					// Projects the flick onto positiveFlickDirection. With direction (1,0) and
					// threshold 0.2, a flick of (0.1,-0.9) gives 0.1 and is ignored, while
					// (-0.8,0.3) gives -0.8 and steps back one.
					float dot = Vector2.Dot (flickInfo.direction, positiveFlickDirection);
					
					if (Mathf.Abs (dot) > flickDirectionThreshould) {
						if (dot > 0) {
							UpdateIndex (1);
						} else {
							UpdateIndex (-1);
						}
					}
				}
				
				// Runs after any index change, and calls Confirm when the action listens for
				// OnFlick.
				ProcessTouchEvent (TouchEventType.OnFlick);
			}
		}
	}
}
