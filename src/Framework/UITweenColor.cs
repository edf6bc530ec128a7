/*
 * Tweens the full colour of every material under the target object that has _Color or _TintColor,
 * in the same way as the alpha tween but with Color values. InitOnce collects the materials with a
 * parallel list of TweenFadeColorBlock values. Tween methods fill the blocks and start the shared
 * timer; its update writes the eased colour to each material and its finish writes the exact
 * target. Punch and Blink fill the two stage slots and start a two-stage chain.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	//简易处理白模Color变换
	public class UITweenColor : UITweenBase
	{
		[SerializeField] protected Color inTarget;
		[SerializeField] protected Color outTarget;

		/// <summary>
		/// Unity's per-renderer material instances, destroyed in OnDestroy. Index i pairs with
		/// _matFadeList[i].
		/// </summary>
		protected List<Material> _matList;
		protected List<TweenFadeColorBlock> _matFadeList;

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
				_matFadeList = new List<TweenFadeColorBlock>();
				Renderer[] list = targetGameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in list)
				{
					foreach (Material mtl in renderer.materials)
					{
						if (mtl.HasProperty("_Color") || mtl.HasProperty("_TintColor"))
						{
							_matList.Add(mtl);
							_matFadeList.Add(new TweenFadeColorBlock());
						}
					}
				}
			}
			base.InitOnce();
		}

		public override void TweenIn(float time, System.Action<UITweenBase> endCallback)
		{
			// Unlike the alpha version, the colour is not set before the timer starts, so it stays
			// as it was until the first update. If tweening in is disabled, endCallback fires at
			// once.
			if (canTweenIn)
			{
				for (int i = 0; i < _matList.Count; ++i)
				{
					_matFadeList[i].start = outTarget;
					_matFadeList[i].target = inTarget;
				}
				tweenType = defaultTweenInType;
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
            base.TweenIn(time, endCallback);
		}

		public override void TweenOut(float time, System.Action<UITweenBase> endCallback)
		{
			if (canTweenOut)
			{
				for (int i = 0; i < _matList.Count; ++i)
				{
					//获得当前状态Color源
					_matFadeList[i].start = _matList[i].HasProperty("_Color") ? _matList[i].GetColor("_Color") : _matList[i].GetColor("_TintColor");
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

		public virtual void Tween(Color target, float time, TweenType tweenType)
		{
			Tween(target, time, tweenType, null);
		}

		public virtual void Tween(Color start, Color target, float time, TweenType tweenType)
		{
			Tween(start, target, time, tweenType, null);
		}

		/// <summary>
		/// Starts from each material's current colour. Example: a white material tweened to
		/// Color.red eases its rgb and alpha together toward (1, 0, 0, 1).
		/// </summary>
		public virtual void Tween(Color target, float time, TweenType tweenType, System.Action<UITweenBase> endCallback)
		{
			for (int i = 0; i < _matList.Count; ++i)
			{
				//获得当前状态Color源
				if (_matList[i].HasProperty("_Color"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_Color");
				}
				else if (_matList[i].HasProperty("_TintColor"))
				{
					_matFadeList[i].start = _matList[i].GetColor("_TintColor");
				}
				_matFadeList[i].target = target;
			}
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		/// <summary>
		/// Sets start without writing it to the materials, so the colour stays as it was until the
		/// timer's first update.
		/// </summary>
		public virtual void Tween(Color start, Color target, float time, TweenType tweenType, System.Action<UITweenBase> endCallback)
		{
			for (int i = 0; i < _matList.Count; ++i)
			{
				//获得当前状态Color设置为传入的START值
				_matFadeList[i].start = start;
				_matFadeList[i].target = target;
			}
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		/// <summary>
		/// Example: start white, punchMax red and end white flash each material red over punchTime
		/// and back over recoverTime. The chain runs once with no end callback.
		/// </summary>
		public void Punch(Color start, Color end, Color punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
		{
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
		/// Stage one starts from each material's own current colour rather than from a shared
		/// value.
		/// </summary>
		public void Punch(Color end, Color punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
		{
			for (int i = 0; i < _matFadeList.Count; ++i)
			{
				Color start = Color.white;
				//获得当前状态Color源
				if (_matList[i].HasProperty("_Color"))
				{
					start = _matList[i].GetColor("_Color");
				}
				else if (_matList[i].HasProperty("_TintColor"))
				{
					start = _matList[i].GetColor("_TintColor");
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
		/// Swaps start and end between the two stages and repeats the pair with ChainType.Repeat,
		/// giving a continuous blink.
		/// </summary>
		public void Blink(Color start, Color end, float forwardTime, float backwardTime, TweenType forwardType, TweenType backwardType)
		{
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

		protected override void OnTimerUpdate(GeneralTimer timer)
		{
			// Both properties are written when a material has both. The full colour, alpha
			// included, is replaced.
			for (int i = 0; i < _matList.Count; ++i)
			{
				if (_matList[i].HasProperty("_Color"))
				{
					_matList[i].SetColor("_Color", TweenUtil.Tween(ref _matFadeList[i].start, ref _matFadeList[i].target, timer.Rate, tweenType));
				}
				if (_matList[i].HasProperty("_TintColor"))
				{
					_matList[i].SetColor("_TintColor", TweenUtil.Tween(ref _matFadeList[i].start, ref _matFadeList[i].target, timer.Rate, tweenType));
				}
			}
			base.OnTimerUpdate (timer);
		}

		protected override void OnTimerFinish(GeneralTimer timer)
		{
            // Writes the exact target so the colour ends on it. In a chain this runs at the end of
            // each stage, leaving that stage's target.
            for (int i = 0; i < _matList.Count; ++i)
            {
				if (_matList[i].HasProperty("_Color"))
				{
					_matList[i].SetColor("_Color", _matFadeList[i].target);
				}
				if (_matList[i].HasProperty("_TintColor"))
				{
					_matList[i].SetColor("_TintColor", _matFadeList[i].target);
				}
            }
			base.OnTimerFinish (timer);
		}

        /// <summary>
        /// Start callback of the first chain stage. It copies the stage-one values into start and
        /// target before the base switches tweenType.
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

        /// <summary>
        /// Destroys the material instances gathered in InitOnce so they do not outlive this
        /// component.
        /// </summary>
        protected override void OnDestroy()
        {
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
	/// Per-material colour values, laid out like TweenFadeAlphaBlock: start and target for the
	/// running tween, and the Proc pairs for the two chain stages.
	/// </summary>
	public class TweenFadeColorBlock
	{
		public Color				start;
		public Color				target;
		//二段式渐变起始值覆写
		public Color				startProc1;
		public Color				targetProc1;
		public Color				startProc2;
		public Color				targetProc2;
	}
}
