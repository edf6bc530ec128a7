/*
 * Base class for one UI screen; it runs a show and hide cycle over every UITweenBase and UIWidget
 * found under it. InitOnce collects them and keeps one done-flag per tween. BringIn or Dismiss
 * clears the flags and starts each tween with OnTweenEnd as its finish callback. A tween that
 * can't run, or waits for manual activation, is marked done at once. Every widget is told to
 * animate with its input off. Update checks each frame until all flags and all widgets report
 * done. OnBringInEnd then turns widget input back on and runs its callback; OnDismissEnd runs its
 * callback and hands the screen to uiManager to be destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	public class UIScreenBase <TEnum> : TelmeLor.MonoBehaviourBase
	{
		/// <summary>
		/// UIManager中对应的UI枚举变量
		/// </summary>
		[HideInInspector]
		public TEnum uiEnum;
		/// <summary>
		/// 管理该UI的UIManager组件
		/// </summary>
		[HideInInspector]
		public UIManagerBase<TEnum> uiManager;
		public UIType uiType;
		
		/// <summary>
		/// The manager uses this as the screen's local z position.
		/// </summary>
		public int uiLayer = 99;
		
		/// <summary>
		/// Seconds the lock timer runs from BringIn; the timer is reset early when the bring-in
		/// ends or Dismiss starts.
		/// </summary>
		public float lockControlTime = 0.1f;
		
		protected List<UITweenBase> uiTweenList;
		protected List<UIWidget> uiWidgetList;
		
		/// <summary>
		/// Indexed by each tween's index field, which BringIn and Dismiss set to its list position
		/// so OnTweenEnd marks the right slot.
		/// </summary>
		protected bool[] uiTweenEndArray;
		
		protected System.Action<UIScreenBase<TEnum> > onBringInEndCallback;
		protected System.Action<UIScreenBase<TEnum> > onDismissEndCallback;
		
		protected bool isControlActive = true;
		protected bool isLockControl{
			get{ return lockControlTimer.IsStarted; }
		}
		
		protected GeneralTimer lockControlTimer = new GeneralTimer();
		
		protected bool isInBringInProcess;
		protected bool isInDismissProcess;
		
		protected bool IsUITweenEnd{
			get{
				//所有UITween都表示已经完成).
				bool isUITweenEnd = true;
				
				// With no tweens the loop doesn't run and the result is true. Reading this needs
				// InitOnce to have created the array.
				for(int i=0; i < uiTweenEndArray.Length; i++)
				{
					isUITweenEnd &= uiTweenEndArray[i];
				}
				
				return isUITweenEnd;
			}
		}
		
		protected virtual bool IsBringInEnd{
			get{
				if(!IsUITweenEnd)
				{
					return false;
				}
				
				bool isWidgetBringInEnd = true;
				
				for(int i=0; i < uiWidgetList.Count; i++)
				{
					isWidgetBringInEnd &= uiWidgetList[i].IsBringInEnd;
				}
				
				return isWidgetBringInEnd;
			}
		}
		
		protected virtual bool IsDismissEnd{
			get{
				if(!IsUITweenEnd)
				{
					return false;
				}
				
				bool isWidgetDismissEnd = true;
				
				for(int i=0; i < uiWidgetList.Count; i++)
				{
					isWidgetDismissEnd &= uiWidgetList[i].IsDismissEnd;
				}
				
				return isWidgetDismissEnd;
			}
		}
		
		protected UIWidget currentUIWidget;
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				//得到本类的所有所管理的UITween对象
				uiTweenList = new List<UITweenBase>( GetComponentsInChildren<UITweenBase>() );
				uiTweenEndArray = new bool[uiTweenList.Count];
				
				uiWidgetList = new List<UIWidget>( GetComponentsInChildren<UIWidget>() );
				
				isInBringInProcess = false;
				isInDismissProcess = false;
			}
			
			base.InitOnce();
		}
		
		public override void Init ()
		{
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			if(uiTweenList != null)
			{
				for(int i = 0; i < uiTweenList.Count; i++)
				{
					// Cleanup clears the done-flags along with cleaning each tween, so a reused
					// screen starts unfinished.
					uiTweenEndArray[i] = false;
					uiTweenList[i].Cleanup();
				}
			}
			
			base.Cleanup ();
		}
		
		protected override void Awake () {
			base.Awake ();
		}
		
		protected override void Start () {
			base.Start();
		}
		
		protected virtual void Update () {
			// Both phases are checked each frame. BringIn and Dismiss clear each other's flag, so
			// at most one of them is active.
			if(isInBringInProcess)
			{
				if(IsBringInEnd)
				{
					OnBringInEnd();
				}
			}
			
			if(isInDismissProcess)
			{
				if(IsDismissEnd)
				{
					OnDismissEnd();
				}
			}
		}
		
		public virtual void OnWidgetSetFocus(UIWidget widget)
		{
			// Keeps at most one focused widget: when a different widget reports focus, the
			// previous one loses it. Exclusive-focus widgets send this method by name to their
			// eventListener.
			if(currentUIWidget != widget)
			{
				if(currentUIWidget != null)
				{
					currentUIWidget.SetFocus(false);
				}
				
				currentUIWidget = widget;
			}
		}
		
		/// <summary>
		/// 开始显示操作
		/// </summary>
		public virtual void BringIn(System.Action<UIScreenBase<TEnum> > onBringInEndCallback = null)
		{
			lockControlTimer.Start (lockControlTime);

			isInBringInProcess = true;
			isInDismissProcess = false;
			
			this.onBringInEndCallback = onBringInEndCallback;
			
			for(int i = 0; i < uiTweenList.Count; i++)
			{
				uiTweenEndArray[i] = false;
				uiTweenList[i].index = i;
				
				// Skipped tweens are marked done right away so they can't hold up IsBringInEnd.
				if(uiTweenList[i].canTweenIn && uiTweenList[i].ManualActivation == false)
				{
					uiTweenList[i].TweenIn(OnTweenEnd);
				}
				else
				{
					OnTweenEnd(uiTweenList[i]);
				}
			}
			
			for(int i = 0; i < uiWidgetList.Count; i++)
			{
				// Input stays off during the animation until OnBringInEnd turns it back on.
				uiWidgetList[i].SetInteractive(false);
				uiWidgetList[i].BringIn();
			}
		}
		
		public virtual void OnBringInEnd()
		{
			lockControlTimer.Reset();
			
			isInBringInProcess = false;
			
			for(int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive(true);
			}
			
			if(onBringInEndCallback != null)
			{
				onBringInEndCallback(this);
			}
		}
		
		public virtual void Dismiss(System.Action<UIScreenBase<TEnum> > onDismissEndCallback = null)
		{
			lockControlTimer.Reset();
			
			isInDismissProcess = true;
			isInBringInProcess = false;
			
			this.onDismissEndCallback = onDismissEndCallback;
			
			for(int i = 0; i < uiTweenList.Count; i++)
			{
				uiTweenEndArray[i] = false;
				uiTweenList[i].index = i;
				
				if(uiTweenList[i].canTweenOut && uiTweenList[i].ManualActivation == false)
				{
					uiTweenList[i].TweenOut(OnTweenEnd);
				}
				else
				{
					OnTweenEnd(uiTweenList[i]);
				}
			}
			
			for(int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive(false);
				uiWidgetList[i].Dismiss();
			}
		}
		
		public virtual void OnDismissEnd()
		{
			isInDismissProcess = false;
			
			if(onDismissEndCallback != null)
			{
				onDismissEndCallback(this);
			}
			
			// The callback runs while the screen still exists; the manager then cleans it up and
			// destroys its GameObject.
			uiManager.OnRecycleUI(this);
		}
		
		private void OnTweenEnd(UITweenBase uiTweenBase)
		{
			uiTweenEndArray[uiTweenBase.index] = true;
		}
		
		protected virtual void ToggleControlActiveAll(bool isActive)
		{
			// Sets the screen-wide flag as well as each widget's interactivity.
			isControlActive = isActive;
			
			for(int i = 0; i < uiWidgetList.Count; i++)
			{
				uiWidgetList[i].SetInteractive(isActive);
			}
		}
	}
}
