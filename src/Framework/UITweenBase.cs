/*
 * Shared base for the tween components. It owns one GeneralTimer, the tween types, the end
 * callbacks, and the two-stage chain setup that subclasses use for punch and blink effects.
 * Subclasses override TweenIn/TweenOut(float, callback) and the timer callbacks. The shorter
 * overloads here only fill in the default time and a null callback before reaching those
 * overrides.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	/// <summary>
	/// Ease Animation tween base.
	/// </summary>
	public class UITweenBase : MonoBehaviourBase
	{
		//Timer Debug Index
		[HideInInspector]
		public int index;
		[SerializeField]
		protected bool				useRealTime;
		//setactive(false)Controlled.
		public bool					ManualActivation;
		//缓动搜索目标
		[SerializeField] protected GameObject	targetGameObject;
		//是否可以进入标志位
		public bool					canTweenIn;
		[SerializeField]
		protected TweenType			defaultTweenInType;
		[SerializeField]
		protected float				defaultTweenInTime;
		//是否可以退出标志位
		public bool					canTweenOut;
		[SerializeField]
		protected TweenType			defaultTweenOutType;
		[SerializeField]
		protected float				defaultTweenOutTime;
		//timer used.
		protected GeneralTimer		tweenTimer = new GeneralTimer();
		//single tween used.
		protected TweenType		tweenType;
		protected TweenType		tweenTypeProc1;
		protected TweenType		tweenTypeProc2;
		//二段式渐变所需要的参数结构
		protected GeneralTimerChainParams[] chainParams;
		//是否已生成二段式渐变参数
		protected bool				isChainParamsGenerated = false;
		//end tween callback.
		protected System.Action<UITweenBase>	tweenEndCallback;
		protected System.Action<UITweenBase>	chainEndCallback;

		//动画是否正在播放
		public bool IsInTween
		{
			get
			{
				// True while the shared timer is running.
				return tweenTimer.IsStarted;
			}
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public override void InitOnce()
		{ 
			if (!isInitOnceDone)
			{
				// This is the only place the flag reaches the timer, so changing useRealTime after
				// InitOnce has no effect.
				tweenTimer.useRealTime = useRealTime;
				Init ();
			}
			base.InitOnce ();
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public override void Init ()
		{
			base.Init ();
		}

		/// <summary>
		/// Cleanup this instance.
		/// </summary>
		public override void Cleanup ()
		{
			if (tweenTimer != null)
			{
				tweenTimer.Reset ();
			}
			base.Cleanup ();
		}

		protected override void Awake()
		{
			base.Awake ();
		}

		protected override void Start ()
		{
			base.Start ();
		}

		protected virtual void Update()
		{
		}

#region Base Tween
		public virtual void TweenIn()
		{
			// The cast selects the callback overload, which then supplies defaultTweenInTime.
			TweenIn((System.Action<UITweenBase>)null);
		}
		public virtual void TweenIn(System.Action<UITweenBase> endCallback)
		{
            TweenIn(defaultTweenInTime, endCallback);
        }
		public virtual void TweenIn(float time)
		{
			TweenIn(time, null);
		}
		public virtual void TweenIn(float time, System.Action<UITweenBase> endCallback)
		{
		}

		public virtual void TweenOut()
		{
			TweenOut((System.Action<UITweenBase>)null);
		}
		public virtual void TweenOut(System.Action<UITweenBase> endCallback)
		{
			TweenOut(defaultTweenOutTime, endCallback);
		}
		public virtual void TweenOut(float time)
		{
			TweenOut(time, null);
		}
		public virtual void TweenOut(float time, System.Action<UITweenBase> endCallback)
		{
		}

		/// <summary>
		/// Resets the timer and drops both callbacks, so an interrupted tween never reports
		/// completion.
		/// </summary>
		public virtual void StopTween()
		{
			if (tweenTimer != null)
			{
				tweenTimer.Reset();
			}
			tweenEndCallback = null;
			chainEndCallback = null;
		}

		protected virtual void OnTimerUpdate(GeneralTimer timer)
		{
		}

		/// <summary>
		/// Subclasses write their final values first and call this last, so the callback sees the
		/// finished state.
		/// </summary>
		protected virtual void OnTimerFinish(GeneralTimer timer)
		{
			if (tweenEndCallback != null)
			{
				tweenEndCallback(this);
			}
		}

		protected virtual void OnChainFinish(GeneralTimer timer)
		{
			if (chainEndCallback != null)
			{
				chainEndCallback(this);
			}
		}

		#region Punch Control
		/// <summary>
		/// Builds the two-element chain once and reuses it; only the stage durations change on each
		/// call. Both stages share OnTimerFinish and OnTimerUpdate. They differ only in the start
		/// callback, which loads that stage's values.
		/// </summary>
		protected virtual void SetChainParamsTime(float time0, float time1)
		{
			if (!isChainParamsGenerated)
			{
				isChainParamsGenerated = true;
				chainParams = new GeneralTimerChainParams[2];
				chainParams[0] = new GeneralTimerChainParams(0, OnTimerFinish, OnTimerUpdate, null, OnTimerStartProc1);
				chainParams[1] = new GeneralTimerChainParams(0, OnTimerFinish, OnTimerUpdate, null, OnTimerStartProc2);
			}
            chainParams[0].timeLimit = time0;
			chainParams[1].timeLimit = time1;
		}

		/// <summary>
		/// Runs as a stage starts, so each stage eases with its own type. Subclass overrides load
		/// the stage's values before calling this.
		/// </summary>
		protected virtual void OnTimerStartProc1(GeneralTimer timer)
		{
			tweenType = tweenTypeProc1;
		}

		protected virtual void OnTimerStartProc2(GeneralTimer timer)
		{
			tweenType = tweenTypeProc2;
		}
		#endregion	//Punch Control
		#endregion
	}
}
