/*
 * Moves a Transform's localPosition over time on the tweenTimer inherited from UITweenBase.
 * InitOnce must run first, because it caches the Transform that every later method reads or
 * writes. TweenIn, TweenOut and the Tween overloads load start, target and a tween type, then
 * start the timer, whose shared OnTimerUpdate and OnTimerFinish callbacks apply those fields on
 * each tick and at the end. Punch and Blink fill two leg-specific pairs instead and start a
 * two-leg chain, whose leg-start hooks copy each pair into start and target. Shake uses its own
 * update and finish callbacks around a captured centre.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
    public class UITweenLocalPosition: UITweenBase
    {
        /// <summary>
        /// End point of TweenIn.
        /// </summary>
        [SerializeField]
        protected Vector3 inTarget;
        /// <summary>
        /// Both the fixed start point of TweenIn and the end point of TweenOut.
        /// </summary>
        [SerializeField]
        protected Vector3 outTarget;

        //Tween
        protected Vector3 start;
        /// <summary>
        /// The pair OnTimerUpdate interpolates between and OnTimerFinish lands on; every entry
        /// point overwrites them before it starts the timer.
        /// </summary>
        protected Vector3 target;

        /// <summary>
        /// First-leg endpoints of Punch or Blink, held here until OnTimerStartProc1 copies them
        /// into start and target.
        /// </summary>
        protected Vector3  startProc1;
        protected Vector3 targetProc1;

        /// <summary>
        /// Second-leg endpoints of Punch or Blink, copied into start and target by
        /// OnTimerStartProc2.
        /// </summary>
        protected Vector3 startProc2;
        protected Vector3 targetProc2;

        /// <summary>
        /// Shake bounds; shakeMid is the localPosition captured when Shake is called and restored
        /// when it finishes.
        /// </summary>
        protected Vector3 shakeMin;
        protected Vector3 shakeMax;
        protected Vector3 shakeMid;

        //Reference
        Transform _mTrans;
        #region Init
        public override void InitOnce()
        {
            // The caching only happens while isInitOnceDone is false, and a null targetGameObject
            // falls back to this component's own GameObject; base.InitOnce is called either way.
            if (!isInitOnceDone)
            {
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
        public override void TweenIn(float time, Action<UITweenBase> endCallback)
        {
            // With tweening in disabled, nothing moves and the callback is invoked at once with
            // this component, so a caller waiting on it is not left hanging.
            if (canTweenIn == true) {
                // TweenIn always starts from outTarget, not from the current position, so the
                // object jumps to outTarget on the first update wherever it sits.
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
                // TweenOut starts from wherever the object is now, so one called mid-TweenIn moves
                // on from that spot; this read needs InitOnce to have cached _mTrans.
                start = _mTrans.localPosition;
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

        //tween with target
        public virtual void Tween(ref Vector3 target, float time, TweenType tweenType = TweenType.QuadOut)
        {
            Tween(ref target, time, tweenType, null);
        }
        public virtual void Tween(ref Vector3 start, ref Vector3 target, float time, TweenType tweenType)
        {
            Tween(ref start, ref target, time, tweenType, null);
        }


        public virtual void Tween(Vector3 target, float time, TweenType tweenType = TweenType.QuadOut)
        {
            Tween(ref target, time, tweenType, null);
        }
        public virtual void Tween(Vector3 start, Vector3 target, float time, TweenType tweenType)
        {
            Tween(ref start, ref target, time, tweenType, null);
        }


        /// <summary>
        /// The current localPosition becomes the start, so the tween begins where the object is;
        /// the four shorter overloads above all pass a null callback into this one or the next.
        /// </summary>
        public virtual void Tween(ref Vector3 target, float time, TweenType tweenType, Action<UITweenBase > endCallback)
        {
            Vector3 start = _mTrans.localPosition;
            Tween(ref start, ref target, time, tweenType, endCallback);
        }

        /// <summary>
        /// Snapping to start before the timer runs makes a start away from the current spot show at
        /// once. Neither ref parameter is written, so callers' vectors stay unchanged.
        /// </summary>
        public virtual void Tween(ref Vector3 start, ref Vector3 target, float time, TweenType tweenType, Action<UITweenBase >  endCallback)
        {
            _mTrans.localPosition = start;
            
            this.start = start;
            this.target = target;


            this.tweenType = tweenType;
            
            this.tweenEndCallback = endCallback;
            tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
        }


        /// <summary>
        /// The first leg runs from start to punchMax with punchType over punchTime, the second from
        /// punchMax to end with recoverType over recoverTime. Example: start (0,0,0), punchMax
        /// (0,20,0), end (0,0,0) lifts the object 20 units and brings it back.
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
            
            // Clears a callback left by an earlier tween; Punch takes none.
            this.tweenEndCallback = null;
            tweenTimer.StartChain(ChainType.Once, chainParams);	
        }

        public void Punch(Vector3 end, Vector3 punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
        {
            // The start is captured when Punch is called, not when the first leg begins.
            this.startProc1 = _mTrans.localPosition;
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
        /// The second leg is the first reversed, from end back to start, so each pair of legs
        /// returns to start; the chain gets ChainType.Repeat where Punch passes Once.
        /// </summary>
        public void Blink(Vector3 start, Vector3 end, float forwardTime, float backwardTime, TweenType forwardType, TweenType backwardType)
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


        /// <summary>
        /// Unlike the other entry points, Shake bypasses OnTimerUpdate and OnTimerFinish and leaves
        /// tweenEndCallback as it was.
        /// </summary>
        public void Shake(Vector3 max, Vector3 min, float time)
        {
            SystemUtil.Copy(ref max, ref this.shakeMax);
            SystemUtil.Copy(ref min, ref this.shakeMin);
            
            this.shakeMid = _mTrans.localPosition;
            
            tweenTimer.Start(time,  OnTimerShakeFinish,  OnTimerShakeUpdate, null);
        }

        #endregion


        #region Timer

        protected override void OnTimerUpdate(GeneralTimer timer)
        {
            // Recomputes the position from the stored endpoints and the timer's rate on every
            // tick, then lets the base update run.
            _mTrans.localPosition = TweenUtil.Tween(ref start, ref target, timer.Rate, tweenType);

            base.OnTimerUpdate(timer);
        }
        protected override void OnTimerFinish(GeneralTimer timer)
        {
            // Setting the exact target makes the final position independent of the rate seen on
            // the last tick.
            _mTrans.localPosition = target;
            
            base.OnTimerFinish(timer);
        }

        protected override void OnTimerStartProc1(GeneralTimer timer)
        {
            // Copying the leg's pair into start and target lets the ordinary update and finish
            // callbacks drive chain legs too; without it they would keep the previous endpoints.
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


        #region Shake Timer
        protected void OnTimerShakeUpdate(GeneralTimer timer)
        {
            // TweenUtil with ShakeIn gives a signed weight: positive values lerp from shakeMid
            // toward shakeMax, negative ones are negated and lerp toward shakeMin. Example: 0.5
            // puts the object halfway to shakeMax, -0.25 a quarter of the way to shakeMin;
            // Vector3.Lerp clamps the weight to 0..1.
            float process = TweenUtil.Tween(timer.Rate, TweenType.ShakeIn);
            if (process > 0.0f) {
                _mTrans.localPosition = Vector3.Lerp(shakeMid, shakeMax, process);
            } else {
                _mTrans.localPosition = Vector3.Lerp(shakeMid, shakeMin, -process);
            }
        }	

        protected void OnTimerShakeFinish(GeneralTimer timer)
        {
            // Restoring the captured centre leaves no offset, whatever weight the last tick used.
            _mTrans.localPosition = shakeMid;
        }
        #endregion Shake Timer

    }
}
