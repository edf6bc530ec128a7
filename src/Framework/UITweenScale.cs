/*
 * Animates a Transform's localScale on the timer inherited from UITweenBase. InitOnce must run
 * first, because it caches the Transform every method uses. TweenIn, TweenOut and the Tween
 * overloads load start, target and a tween type before starting the timer, and all the public
 * Tween overloads funnel into InternalTween. Punch and Blink fill two leg pairs that
 * OnTimerStartProc1 and OnTimerStartProc2 copy into start and target for a two-leg chain. One
 * Punch overload reports the chain's end through chainEndCallback and OnChainFinish rather than
 * tweenEndCallback. Set writes a scale at once without the timer.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
    public class UITweenScale: UITweenBase
    {
        /// <summary>
        /// End scale of TweenIn.
        /// </summary>
        [SerializeField]
        protected Vector3 inTarget;
        /// <summary>
        /// Both the fixed start scale of TweenIn and the end scale of TweenOut.
        /// </summary>
        [SerializeField]
        protected Vector3 outTarget;

        //Tween
        protected Vector3 start;
        /// <summary>
        /// The pair OnTimerUpdate interpolates between; every entry point overwrites them before
        /// starting the timer.
        /// </summary>
        protected Vector3 target;
        
        /// <summary>
        /// First-leg endpoints for Punch or Blink, copied into start and target by
        /// OnTimerStartProc1.
        /// </summary>
        protected Vector3  startProc1;
        protected Vector3 targetProc1;
        
        /// <summary>
        /// Second-leg endpoints, copied into start and target by OnTimerStartProc2.
        /// </summary>
        protected Vector3 startProc2;
        protected Vector3 targetProc2;
        
        //Reference
        Transform _mTrans;

        #region Init
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // Caching only happens while isInitOnceDone is false; a null targetGameObject
                // falls back to this component's own GameObject.
                if (targetGameObject == null)
                {
                    targetGameObject = this.gameObject;
                }
                _mTrans = targetGameObject.transform;
            }
            base.InitOnce();
        }
        #endregion

        #region Tween
        /// <summary>
        /// Assigns localScale directly; it neither starts the timer nor changes the stored
        /// endpoints.
        /// </summary>
        public void Set(ref Vector3 target)
        {
            _mTrans.localScale = target;
        }

        public override void TweenIn(float time, Action<UITweenBase> endCallback)
        {
            // With tweening in disabled, nothing scales and the callback fires at once with this
            // component.
            if (canTweenIn == true) {
                // TweenIn always begins at outTarget, so the object jumps to that scale on the
                // first update.
                start = outTarget;
                target = inTarget;
                
                tweenType = defaultTweenInType;
                
                this.tweenEndCallback = endCallback;
                tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
            } else {
                if (endCallback != null) {
                    endCallback( this );
                }
            }
            base.TweenIn(time, endCallback);
        }
        
        public override void TweenOut(float time, Action<UITweenBase> endCallback)
        {
            if (canTweenOut == true) {
                // TweenOut begins at the current scale, which needs InitOnce to have cached
                // _mTrans.
                start = _mTrans.localScale;
                target = outTarget;
                
                tweenType = defaultTweenOutType;
                
                this.tweenEndCallback = endCallback;
                tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
            } else {
                if (endCallback != null) {
                    endCallback(this);
                }
            }
            base.TweenOut(time, endCallback);
        }
        
        /// <summary>
        /// Leaving out tweenType gives QuadOut; the current localScale becomes the start.
        /// </summary>
        public virtual void Tween(Vector3 target, float time, TweenType tweenType = TweenType.QuadOut)
        {
            Vector3 start = _mTrans.localScale;
            InternalTween(ref start, ref target, time, tweenType, null);
        }
        public virtual void Tween(Vector3 start, Vector3 target, float time, TweenType tweenType)
        {
            InternalTween(ref start, ref target, time, tweenType, null);
        }

        public virtual void Tween(Vector3 target, float time, TweenType tweenType, Action<UITweenBase > endCallback)
        {
            Vector3 start = _mTrans.localScale;
            InternalTween(ref start, ref target, time, tweenType, endCallback);
        }
        
        public virtual void Tween(Vector3 start, Vector3 target, float time, TweenType tweenType, Action<UITweenBase >  endCallback)
        {
            InternalTween(ref start, ref target, time, tweenType, endCallback);
        }
        
        private void InternalTween(ref Vector3 start, ref Vector3 target, float time, TweenType tweenType, Action<UITweenBase >  endCallback)
        {
            // Snapping to start first makes a start that differs from the current scale show
            // before the first tick; the endpoints go into fields because the timer callbacks read
            // them later.
            _mTrans.localScale = start;
            
            SystemUtil.Copy(ref start, ref this.start);
            SystemUtil.Copy(ref target, ref this.target);
            
            this.tweenType = tweenType;
            
            this.tweenEndCallback = endCallback;
            tweenTimer.Start(time, OnTimerFinish,  OnTimerUpdate, null);
        }
        
        /// <summary>
        /// Example: start (1,1,1), punchMax (1.2,1.2,1.2) and end (1,1,1) swell the object by a
        /// fifth over punchTime and shrink it back over recoverTime.
        /// </summary>
        public void Punch(Vector3 start, Vector3 end, Vector3 punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
        {
            SystemUtil.Copy(ref start, ref this.startProc1);
            SystemUtil.Copy(ref punchMax, ref this.targetProc1);
            this.tweenTypeProc1 = punchType;
            
            SystemUtil.Copy(ref punchMax, ref this.startProc2);
            SystemUtil.Copy(ref end, ref this.targetProc2);
            this.tweenTypeProc2 = recoverType;
            
            SetChainParamsTime(punchTime, recoverTime);
            
            // Clears a callback left by an earlier tween; this overload takes none.
            this.tweenEndCallback = null;

            tweenTimer.StartChain(ChainType.Once, chainParams);	
        }
        
        public void Punch(Vector3 start, Vector3 end, Vector3 punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType, Action<UITweenBase >  endCallback)
        {
            SystemUtil.Copy(ref start, ref this.startProc1);
            SystemUtil.Copy(ref punchMax, ref this.targetProc1);
            this.tweenTypeProc1 = punchType;
            
            SystemUtil.Copy(ref punchMax, ref this.startProc2);
            SystemUtil.Copy(ref end, ref this.targetProc2);
            this.tweenTypeProc2 = recoverType;
            
            SetChainParamsTime(punchTime, recoverTime);
            
            // Stores the callback in chainEndCallback and hands OnChainFinish to StartChain,
            // leaving tweenEndCallback untouched.
            this.chainEndCallback = endCallback;
            tweenTimer.StartChain(ChainType.Once, OnChainFinish, chainParams);	
        }
        
        /// <summary>
        /// Defaults to QuadOut out and QuadIn back; the start is the scale when Punch is called,
        /// not when the first leg begins.
        /// </summary>
        public void Punch(Vector3 end, Vector3 punchMax, float punchTime, float recoverTime, TweenType punchType = TweenType.QuadOut, TweenType recoverType = TweenType.QuadIn)
        {
            this.startProc1 = _mTrans.localScale;
            SystemUtil.Copy(ref punchMax, ref this.targetProc1);
            this.tweenTypeProc1 = punchType;
            
            SystemUtil.Copy(ref punchMax, ref this.startProc2);
            SystemUtil.Copy(ref end, ref this.targetProc2);
            this.tweenTypeProc2 = recoverType;
            
            SetChainParamsTime(punchTime, recoverTime);
            
            this.tweenEndCallback = null;
 
            tweenTimer.StartChain(ChainType.Once, chainParams);	
        }
        
        /// <summary>
        /// The second leg reverses the first, from end back to start, and the chain gets
        /// ChainType.Repeat where Punch passes Once.
        /// </summary>
        public void Blink(Vector3 start, Vector3 end, float forwardTime, float backwardTime, TweenType forwardType = TweenType.QuadOut, TweenType backwardType = TweenType.QuadIn)
        {
            SystemUtil.Copy(ref start, ref this.startProc1);
            SystemUtil.Copy(ref end, ref this.targetProc1);
            this.tweenTypeProc1 = forwardType;
            
            SystemUtil.Copy(ref end, ref this.startProc2);
            SystemUtil.Copy(ref start, ref this.targetProc2);
            this.tweenTypeProc2 = backwardType;
            
            SetChainParamsTime(forwardTime, backwardTime);
            
            this.tweenEndCallback = null;
            
            tweenTimer.StartChain(ChainType.Repeat, chainParams);	
        }
        #endregion

        #region Timer

        protected override void OnTimerUpdate(GeneralTimer timer)
        {
            // Recomputes the scale from the stored endpoints and the timer's rate on every tick.
            _mTrans.localScale = TweenUtil.Tween(ref start, ref target, timer.Rate, tweenType);	
            
            base.OnTimerUpdate(timer);
        }
        protected override void OnTimerFinish(GeneralTimer timer)
        {
            // Setting the exact target makes the final scale independent of the rate seen on the
            // last tick.
            _mTrans.localScale = target;
            
            base.OnTimerFinish(timer);
        }

        protected override void OnTimerStartProc1(GeneralTimer timer)
        {
            // Swapping the leg's pair into start and target lets the ordinary update and finish
            // callbacks drive chain legs; without it they would keep the previous endpoints.
            SystemUtil.Copy(ref startProc1, ref start);
            SystemUtil.Copy(ref targetProc1, ref target);
            
            base.OnTimerStartProc1(timer);
        }
        
        protected override void OnTimerStartProc2(GeneralTimer timer)
        {
            SystemUtil.Copy(ref startProc2, ref start);
            SystemUtil.Copy(ref targetProc2, ref target);
            
            base.OnTimerStartProc2(timer);
        }

        #endregion
    }
}
