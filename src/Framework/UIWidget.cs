/*
 * Base class for all widgets. It holds focus, enabled and interactive flags and sends named
 * messages to listeners. Input handlers in subclasses check IsControlActive, which needs both
 * enabled and interactive. Screens switch interactive on and off around their animations, while
 * enabled changes only through SetEnable. SetFocus and SetEnable act only on a real change, and
 * call the OnInit hook or the change hook according to isInitSet. Navigation, confirm, cancel,
 * bring-in and dismiss are overridable no-ops, and IsBringInEnd and IsDismissEnd report finished
 * by default.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UIWidget : TelmeLor.MonoBehaviourBase
	{
		public string widgetName;
		public GameObject eventListener;
		
		/// <summary>
		/// The method name exclusive-focus widgets send to eventListener; it matches
		/// UIScreenBase.OnWidgetSetFocus.
		/// </summary>
		protected const string widgetSetFocusMethod = "OnWidgetSetFocus";
		
		protected bool isFocus;
		public bool IsFocus{
			get{
				return isFocus;
			}
		}
		
		protected bool isEnabled = true;
		public bool IsEnabled{
			get{ return isEnabled; }
		}
		
		protected bool isInteractive = true;
		//IsControlActive = false时，屏蔽一切输入.
		public bool IsControlActive{
			get{ return isEnabled && isInteractive; }
		}
		
		public virtual bool IsBringInEnd{
			get{ return true;}
		}
		
		public virtual bool IsDismissEnd{
			get{ return true;}
		}
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				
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
		
		public virtual void SetFocus(bool isFocus)
		{
			SetFocus(isFocus, false);
		}

		public virtual void SetFocus(bool isFocus, bool isInitSet)
		{
			if(this.isFocus != isFocus)
			{
				this.isFocus = isFocus;
				
				if(isInitSet)
				{
					OnInitFocus(isFocus);
				}
				else
				{
					OnFocusChange(isFocus);
				}
			}
		}
		
		public virtual void SetEnable(bool isEnabled)
		{
			SetEnable(isEnabled, false);
		}

		public virtual void SetEnable(bool isEnabled, bool isInitSet)
		{
			if(this.isEnabled != isEnabled)
			{
				this.isEnabled = isEnabled;
				
				if(isInitSet)
				{
					OnInitEnabled(isEnabled);
				}
				else
				{
					OnEnabledChange(isEnabled);
				}
			}
		}
		
		public virtual void SetInteractive(bool isInterative)
		{
			// Unlike SetFocus and SetEnable, this assigns every time and calls no hook.
			this.isInteractive = isInterative;
		}
		
		protected void SendActionMessage(UIAction action)
		{
			// A null or empty method sends nothing. action.listener takes priority over
			// eventListener, and a receiver without the method is not an error.
			if(action.method == null || action.method == string.Empty)
			{
				return;
			}
			if(action.listener != null)
			{
				action.listener.SendMessage(action.method, this, SendMessageOptions.DontRequireReceiver);
			}
			else if(eventListener != null)
			{
				eventListener.SendMessage(action.method, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public virtual void OnInitFocus(bool value)
		{
			
		}
		
		public virtual void OnFocusChange(bool value)
		{
			
		}
		
		public virtual void OnInitEnabled(bool value)
		{
			
		}
		
		public virtual void OnEnabledChange(bool value)
		{
			
		}
		#region Control
		/// <summary>
		/// 有确定键按下
		/// </summary>
		public virtual bool Confirm()
		{
			return false;
		}
		
		public virtual void NavigateInterval(NavigationType direction)
		{
			
		}
		
		public virtual void NavigateHold(NavigationType direction)
		{
			
		}
		
		/// <summary>
		/// 有取消键按下
		/// </summary>
		public virtual bool Cancel()
		{
			return false;
		}
		#endregion
		public virtual void BringIn()
		{
			
		}
		
		public virtual void Dismiss()
		{
			
		}
	}
}
