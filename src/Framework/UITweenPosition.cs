/*
 * Moves a Transform in world space, between the world positions of two marker Transforms or
 * between explicit points, on the timer inherited from UITweenBase. InitOnce caches the Transform
 * of targetGameObject, or of this object when none is set, and every later method relies on that
 * cache. The entry methods fill start, target and the tween type, then OnTimerUpdate and
 * OnTimerFinish apply them to Transform.position.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
    public class UITweenPosition: UITweenBase
    {
        /// <summary>
        /// Markers whose world positions are read only when TweenIn or TweenOut is called, so
        /// moving a marker during a tween does not redirect it.
        /// </summary>
        [SerializeField]
        protected Transform inTarget;
        [SerializeField]
        protected Transform outTarget;

        //Tween
        protected Vector3 start;
        protected Vector3 target;
        
        //Reference
        Transform _mTrans;

        #region Init
        public override void InitOnce()
        {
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
            // TweenIn needs both markers and TweenOut only outTarget; with one missing or tweening
            // disabled, nothing moves and the callback fires at once.
            if (canTweenIn == true && inTarget != null && outTarget != null) {
                // Starts from outTarget's position rather than the current one, so the object
                // jumps there on the first update.
                start = outTarget.position;
                target = inTarget.position;

                tweenType = defaultTweenInType;

                this.tweenEndCallback = endCallback;

                tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
            } else {
                if (endCallback != null) {
                    endCallback(this);
                }
            }
            base.TweenIn(time, endCallback);
        }

        public override void TweenOut(float time, Action<UITweenBase> endCallback)
        {
            if (canTweenOut == true && outTarget != null) {
                // Starts from the current world position, which needs InitOnce to have cached
                // _mTrans.
                start = _mTrans.position;
                target = outTarget.position;
                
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
        public virtual void Tween(Vector3 target, float time, TweenType tweenType)
        {
                Tween(target, time, tweenType, null);
        }
        public virtual void Tween(Vector3 start, Vector3 target, float time, TweenType tweenType)
        {
           Tween(start, target, time, tweenType, null);
        }


        public virtual void Tween(Vector3 target, float time, TweenType tweenType, Action<UITweenBase > endCallback)
        {
            // The current world position becomes start; the full overload stores it without moving
            // the object, so the first update places it.
            Tween(_mTrans.position, target, time, tweenType, endCallback);
        }

        public virtual void Tween(Vector3 start, Vector3 target, float time, TweenType tweenType, Action<UITweenBase >  endCallback)
        {
            this.start = start;
            this.target = target;


            this.tweenType = tweenType;
            
            this.tweenEndCallback = endCallback;
            tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
        }

        #endregion


        #region Timer

        protected override void OnTimerUpdate(GeneralTimer timer)
        {
            _mTrans.position = TweenUtil.Tween(ref start, ref target, timer.Rate, tweenType);

            base.OnTimerUpdate(timer);
        }
        protected override void OnTimerFinish(GeneralTimer timer)
        {
            // Setting the exact target makes the final position independent of the rate seen on
            // the last tick.
            _mTrans.position = target;
            
            base.OnTimerFinish(timer);
        }

        #endregion

    }
}
