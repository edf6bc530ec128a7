/*
 * Rotates a Transform in world space toward the rotation of a marker Transform or an explicit
 * Quaternion, on the timer inherited from UITweenBase. InitOnce caches the Transform of
 * targetGameObject, or of this object when none is set. The entry methods store start, target and
 * the tween type, then OnTimerUpdate writes each tick's interpolated rotation and OnTimerFinish
 * sets the exact target.
 */
using UnityEngine;
using System;

namespace TelmeLor.Framework
{
    public class UITweenRotation: UITweenBase
    {
        /// <summary>
        /// Markers whose world rotations are read only when TweenIn or TweenOut is called; turning
        /// a marker mid-tween does not change the running tween.
        /// </summary>
        [SerializeField]
        protected Transform inTarget;
        [SerializeField]
        protected Transform outTarget;
        

        //Tween
        protected Quaternion start;
        protected Quaternion target;
        
        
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
            // TweenIn needs both markers and TweenOut only outTarget; otherwise, or when tweening
            // is disabled, nothing rotates and the callback fires at once.
            if (canTweenIn == true && inTarget != null && outTarget != null) {
                // Starts from outTarget's rotation rather than the current one, so the object
                // snaps to it on the first update.
                start = outTarget.rotation;
                target = inTarget.rotation;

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
                // Starts from the current world rotation, which needs InitOnce to have cached
                // _mTrans.
                start = _mTrans.rotation;
                target = outTarget.rotation;
                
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
        public virtual void Tween(Quaternion target, float time, TweenType tweenType)
        {
            Tween(target, time, tweenType, null);
        }
        public virtual void Tween(Quaternion start, Quaternion target, float time, TweenType tweenType)
        {
            Tween(start, target, time, tweenType, null);
        }


        public virtual void Tween(Quaternion target, float time, TweenType tweenType, Action<UITweenBase > endCallback)
        {
            // The current world rotation becomes start; the full overload only stores it, so the
            // object is first turned on the first update.
            Tween(_mTrans.rotation, target, time, tweenType, endCallback);
        }

        public virtual void Tween(Quaternion start, Quaternion target, float time, TweenType tweenType, Action<UITweenBase >  endCallback)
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
            // TweenUtil.Tween's Quaternion overload builds each tick's rotation from the two
            // stored endpoints and the timer's rate.
            _mTrans.rotation = TweenUtil.Tween(ref start, ref target, timer.Rate, tweenType);	
            
            base.OnTimerUpdate(timer);
        }
        protected override void OnTimerFinish(GeneralTimer timer)
        {
            // Setting the exact target makes the final rotation independent of the rate seen on
            // the last tick.
            _mTrans.rotation = target;
            
            base.OnTimerFinish(timer);
        }

        #endregion
    }
}
