/*
 * Fades the alpha of every material under a target object that has a _Color or _TintColor
 * property. InitOnce collects those materials with a parallel list of fade blocks. Each tween
 * method fills the blocks and starts the shared tweenTimer, whose update and finish callbacks
 * write the eased alpha into the materials. Punch and Blink fill the two stage slots instead and
 * start a two-stage chain, whose stage-start callbacks copy each stage's values into start and
 * target. InitOnce must run before any other method, because the lists are created there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	//简易处理白模变换
	public class UITweenAlpha : UITweenBase
	{
		[SerializeField] protected float inTarget;
		[SerializeField] protected float outTarget;

		/// <summary>
		/// These are the instances returned by renderer.materials and are destroyed in OnDestroy.
		/// Index i always pairs with _matFadeList[i], since both lists grow together.
		/// </summary>
		protected List<Material> _matList;
		protected List<TweenFadeAlphaBlock> _matFadeList;
		/// <summary>
		/// Only TweenActiveOut sets this to true. When it is true, OnTimerFinish deactivates this
		/// GameObject after writing the final alpha.
		/// </summary>
		private bool isToggleActive = false;

		public override void InitOnce ()
		{ 
			if (!isInitOnceDone)
			{
				if (targetGameObject == null)
				{
                    targetGameObject = gameObject;
				}
				//初始化材质表
				_matList = new List<Material>();
				_matFadeList = new List<TweenFadeAlphaBlock>();
				Renderer[] list = targetGameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in list)
				{
					foreach (Material mtl in renderer.materials)
					{
						if (mtl.HasProperty("_Color") || mtl.HasProperty("_TintColor"))
						{
							_matList.Add(mtl);
							_matFadeList.Add(new TweenFadeAlphaBlock());
						}
					}
				}
			}
			base.InitOnce();
		}

		/// <summary>
		/// InitOnce must have run first. New entries get fade blocks holding 0 for start and target
		/// until a tween method fills them, so a tween that is already running sets their alpha to
		/// 0 on its updates.
		/// </summary>
		public void AddGameObject(GameObject go)
		{
			//初始化材质表
			Renderer[] list = go.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in list)
			{
				foreach (Material mtl in renderer.materials)
				{
					if (mtl.HasProperty("_Color") || mtl.HasProperty("_TintColor"))
					{
						_matList.Add(mtl);
						_matFadeList.Add(new TweenFadeAlphaBlock());
					}
				}
			}
		}

		/// <summary>
		/// Affects only tweens started after the call.
		/// </summary>
		public void SetInTarget(float target)
		{
			this.inTarget = target;
		}

		public void SetOutTarget(float target)
		{
			this.outTarget = target;
		}

		public override void TweenIn(float time, System.Action<UITweenBase> endCallback)
		{
			// When tweening in is disabled, the alpha is left alone and endCallback fires at once.
			if (canTweenIn)
			{
				for (int i = 0; i < _matList.Count; ++i)
				{
					// Example: outTarget 0 and inTarget 1 fade each material from transparent to
					// opaque, whatever alpha it had before.
					_matFadeList[i].start = outTarget;
					_matFadeList[i].target = inTarget;
				}
				isToggleActive = false;
				tweenType = defaultTweenInType;
				tweenEndCallback = endCallback;
				// Snapping to outTarget first makes the fade begin there rather than from the
				// current alpha.
				Set(outTarget);
				tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
			}
			else
			{
				if (endCallback != null)
				{
					endCallback(this);
				}
			}
            base.TweenIn(time, endCallback);
		}

		public override void TweenOut(float time, System.Action<UITweenBase> endCallback)
		{
			if (canTweenOut)
			{
				for (int i = 0; i < _matList.Count; ++i)
				{
					//获得当前状态Alpha源
					if (_matList[i].HasProperty("_Color"))
					{
						// Starting from the current alpha lets a fade-out take over in the middle
						// of a fade without a jump. _Color is read when a material has both
						// properties, though both are written during the tween.
						_matFadeList[i].start = _matList[i].GetColor("_Color").a;
					}
					else if (_matList[i].HasProperty("_TintColor"))
					{
						_matFadeList[i].start = _matList[i].GetColor("_TintColor").a;
					}
					_matFadeList[i].target = outTarget;
				}
				tweenType = defaultTweenOutType;
				tweenEndCallback = endCallback;
				tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
			}
			else
			{
				if (endCallback != null)
				{
					endCallback(this);
				}
			}
            base.TweenOut(time, endCallback);
		}

		public virtual void Tween(float target, float time, TweenType tweenType = TweenType.QuadOut)
		{
			Tween(target, time, tweenType, null);
		}

		public virtual void Tween(float start, float target, float time, TweenType tweenType = TweenType.QuadOut)
		{
			Tween(start, target, time, tweenType, null);
		}

		public virtual void Tween(float target, float time, TweenType tweenType, System.Action<UITweenBase> endCallback)
		{
			// StopTween drops any earlier tween's callbacks, so an interrupted tween never reports
			// completion.
			isToggleActive = false;
			StopTween();
			for (int i = 0; i < _matList.Count; ++i)
			{
				//获得当前状态Alpha源
				if (_matList[i].HasProperty("_Color"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_Color").a;
				}
				else if (_matList[i].HasProperty("_TintColor"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_TintColor").a;
				}
				_matFadeList[i].target = target;
			}
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		/// <summary>
		/// Writes start into the materials at once, so they show it before the timer's first
		/// update.
		/// </summary>
		public virtual void Tween(float start, float target, float time, TweenType tweenType, System.Action<UITweenBase> endCallback)
		{
			isToggleActive = false;
			for (int i = 0; i < _matList.Count; ++i)
			{
				//获得当前状态Alpha设置为传入的START值
				_matFadeList[i].start = start;
				_matFadeList[i].target = target;
				if (_matList[i].HasProperty("_Color"))
				{
					_matList[i].SetColor("_Color", _matList[i].GetColor("_Color").WithAlpha(start));
				}
				if (_matList[i].HasProperty("_TintColor"))
				{
					_matList[i].SetColor("_TintColor", _matList[i].GetColor("_TintColor").WithAlpha(start));
				}
			}
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		/// <summary>
		/// Activates this component's own GameObject, not targetGameObject, and then fades from the
		/// current alpha.
		/// </summary>
		public virtual void TweenActiveIn(float target, float time, TweenType tweenType = TweenType.QuadOut, System.Action<UITweenBase> endCallback = null)
		{
			isToggleActive = false;
            this.gameObject.SetActive(true);
			StopTween();
			for (int i = 0; i < _matList.Count; ++i)
			{
				//获得当前状态Alpha源
				if (_matList[i].HasProperty("_Color"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_Color").a;
				}
				else if (_matList[i].HasProperty("_TintColor"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_TintColor").a;
				}
				_matFadeList[i].target = target;
			}
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		public virtual void TweenActiveOut(float target, float time, TweenType tweenType = TweenType.QuadOut, System.Action<UITweenBase> endCallback = null)
		{
			isToggleActive = true;
			StopTween();
			for (int i = 0; i < _matList.Count; ++i)
			{
				//获得当前状态Alpha源
				if (_matList[i].HasProperty("_Color"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_Color").a;
				}
				else if (_matList[i].HasProperty("_TintColor"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_TintColor").a;
				}
				_matFadeList[i].target = target;
			}
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		/// <summary>
		/// Example: start 1, punchMax 0.2 and end 1 dim each material to 0.2 over punchTime with
		/// punchType, then bring it back to 1 over recoverTime with recoverType. The chain runs
		/// once. tweenEndCallback is cleared, so the OnTimerFinish that runs at the end of each
		/// stage reports nothing.
		/// </summary>
		public void Punch(float start, float end, float punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
		{
			isToggleActive = false;
			for (int i = 0; i < _matFadeList.Count; ++i)
			{
				_matFadeList[i].startProc1 = start;
				_matFadeList[i].targetProc1 = punchMax;
				_matFadeList[i].startProc2 = punchMax;
				_matFadeList[i].targetProc2 = end;
			}
			tweenTypeProc1 = punchType;
			tweenTypeProc2 = recoverType;
			SetChainParamsTime(punchTime, recoverTime);
			tweenEndCallback = null;
			tweenTimer.StartChain(ChainType.Once, chainParams);
		}

		/// <summary>
		/// Stage one starts from each material's own current alpha rather than from a shared value.
		/// </summary>
		public void Punch(float end, float punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
		{
			isToggleActive = false;
			for (int i = 0; i < _matFadeList.Count; ++i)
			{
				float start = 0;
				//获得当前状态Alpha源
				if (_matList[i].HasProperty("_Color"))
				{
					start = _matList[i].GetColor("_Color").a;
				}
				else if (_matList[i].HasProperty("_TintColor"))
				{
					start = _matList[i].GetColor("_TintColor").a;
				}
				_matFadeList[i].startProc1 = start;
				_matFadeList[i].targetProc1 = punchMax;
				_matFadeList[i].startProc2 = punchMax;
				_matFadeList[i].targetProc2 = end;
			}
			tweenTypeProc1 = punchType;
			tweenTypeProc2 = recoverType;
			SetChainParamsTime(punchTime, recoverTime);
			tweenEndCallback = null;
			tweenTimer.StartChain(ChainType.Once, chainParams);
		}

		/// <summary>
		/// Stage two swaps start and end, and ChainType.Repeat keeps replaying the pair. With start
		/// 0 and end 1, the alpha pulses from 0 to 1 and back to 0.
		/// </summary>
		public void Blink(float start, float end, float forwardTime, float backwardTime, TweenType forwardType = TweenType.Linear, TweenType backwardType = TweenType.Linear)
		{
			isToggleActive = false;
			for (int i = 0; i < _matFadeList.Count; ++i)
			{
				_matFadeList[i].startProc1 = start;
				_matFadeList[i].targetProc1 = end;
				_matFadeList[i].startProc2 = end;
				_matFadeList[i].targetProc2 = start;
			}
			tweenTypeProc1 = forwardType;
			tweenTypeProc2 = backwardType;
			SetChainParamsTime(forwardTime, backwardTime);
			tweenEndCallback = null;
			tweenTimer.StartChain(ChainType.Repeat, chainParams);
		}

		/// <summary>
		/// Writes the alpha at once without using the timer. A running tween overwrites it on its
		/// next update.
		/// </summary>
		public virtual void Set(float target)
		{
			for (int i = 0; i < _matList.Count; ++i)
			{
				if (_matList[i].HasProperty("_Color"))
				{
					_matList[i].SetColor("_Color", _matList[i].GetColor("_Color").WithAlpha(target));
				}
				if (_matList[i].HasProperty("_TintColor"))
				{
					_matList[i].SetColor("_TintColor", _matList[i].GetColor("_TintColor").WithAlpha(target));
				}
			}
		}

		protected override void OnTimerUpdate(GeneralTimer timer)
		{
			// Replaces only the alpha channel, keeping each material's rgb. The new alpha is the
			// eased value between the block's start and target at timer.Rate.
			for (int i = 0; i < _matList.Count; ++i)
			{
				if (_matList[i].HasProperty("_Color"))
				{
					_matList[i].SetColor("_Color", _matList[i].GetColor("_Color").WithAlpha(TweenUtil.Tween(_matFadeList[i].start, _matFadeList[i].target, timer.Rate, tweenType)));
				}
				if (_matList[i].HasProperty("_TintColor"))
				{
					_matList[i].SetColor("_TintColor", _matList[i].GetColor("_TintColor").WithAlpha(TweenUtil.Tween(_matFadeList[i].start, _matFadeList[i].target, timer.Rate, tweenType)));
				}
			}
			base.OnTimerUpdate (timer);
		}

		protected override void OnTimerFinish(GeneralTimer timer)
		{
            // Ends exactly on target. In a chain this runs after each stage, leaving that stage's
            // target in place.
            for (int i = 0; i < _matList.Count; ++i)
            {
				if (_matList[i].HasProperty("_Color"))
				{
					_matList[i].SetColor("_Color", _matList[i].GetColor("_Color").WithAlpha(_matFadeList[i].target));
				}
				if (_matList[i].HasProperty("_TintColor"))
				{
					_matList[i].SetColor("_TintColor", _matList[i].GetColor("_TintColor").WithAlpha(_matFadeList[i].target));
				}
            }
			// Deactivation happens before the base invokes tweenEndCallback, so the callback sees
			// the object already inactive.
			if (isToggleActive)
			{
				this.gameObject.SetActive(false);
			}
			base.OnTimerFinish (timer);
		}

        /// <summary>
        /// SetChainParamsTime registers this as the first chain stage's start callback. It loads
        /// the stage-one values before the base switches tweenType.
        /// </summary>
        protected override void OnTimerStartProc1(GeneralTimer timer)
        {
			for (int i = 0; i < _matFadeList.Count; ++i)
			{
				_matFadeList[i].start = _matFadeList[i].startProc1;
				_matFadeList[i].target = _matFadeList[i].targetProc1;
			}
			base.OnTimerStartProc1 (timer);
		}

		protected override void OnTimerStartProc2(GeneralTimer timer)
		{
			for (int i = 0; i < _matFadeList.Count; ++i)
			{
				_matFadeList[i].start = _matFadeList[i].startProc2;
				_matFadeList[i].target = _matFadeList[i].targetProc2;
			}
			base.OnTimerStartProc2 (timer);
		}

        protected override void OnDestroy()
        {
			// Releases the material instances that renderer.materials created for this component's
			// list.
			foreach (Material mtl in _matList)
			{
				MonoBehaviour.DestroyImmediate(mtl);
			}
			_matList.Clear();
			_matList.TrimExcess();
			_matFadeList.Clear();
			_matFadeList.TrimExcess();
			base.OnDestroy();
        }
	}

	/// <summary>
	/// start and target drive the running tween. The Proc1 and Proc2 pairs hold the two stages of a
	/// punch or blink until each stage's start callback copies them in.
	/// </summary>
	public class TweenFadeAlphaBlock
	{
		public float				start;
		public float				target;
		//二段式渐变起始值覆写
		public float				startProc1;
		public float				targetProc1;
		public float				startProc2;
		public float				targetProc2;
	}
}
