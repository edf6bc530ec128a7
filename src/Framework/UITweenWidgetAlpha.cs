/*
 * Fades the alpha of every PackableWidget found under targetGameObject when InitOnce runs, with
 * one shared timer and tween type. _widgetList and _widgetFadeList are parallel lists: index i
 * pairs a widget with the block that holds its own start and target alpha. The entry methods fill
 * those blocks and start the timer, then OnTimerUpdate and OnTimerFinish write the alpha into each
 * widget's Color.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace TelmeLor.Framework
{
    public class UITweenWidgetAlpha: UITweenBase
    {
		/// <summary>
		/// Alpha reached by TweenIn.
		/// </summary>
		[SerializeField]
		protected float inTarget;
		/// <summary>
		/// Both the fixed start alpha of TweenIn and the end alpha of TweenOut.
		/// </summary>
		[SerializeField]
		protected float outTarget;
		
		/// <summary>
		/// Filled once in InitOnce, so widgets added later are not faded; both lists must keep the
		/// same length, because the loops index _widgetFadeList with _widgetList's count.
		/// </summary>
		protected List<PackableWidget> _widgetList;
		protected List<TweenFadeAlphaBlock> _widgetFadeList;

        #region Init
        public override void InitOnce()
		{
            if (!isInitOnceDone)
            {
                if (targetGameObject == null)
                {
                    targetGameObject = this.gameObject;
                }
                _widgetList = new List<PackableWidget>();
                _widgetFadeList = new List<TweenFadeAlphaBlock>();
                // GetComponentsInChildren also returns a PackableWidget on targetGameObject
                // itself, and by default it skips inactive children.
                foreach (PackableWidget widget in targetGameObject.GetComponentsInChildren<PackableWidget>())
                {
                    _widgetList.Add(widget);
                    _widgetFadeList.Add(new TweenFadeAlphaBlock());
                }
            }
            base.InitOnce();
        }
        #endregion


        #region Tween
        public override void TweenIn(float time, Action<UITweenBase> endCallback)
        {
			if (canTweenIn == true) {
				// Every widget gets the same outTarget-to-inTarget range, whatever its current
				// alpha.
				if(_widgetList.Count != 0){
					for(int i = 0; i < _widgetList.Count; i++){
						_widgetFadeList[i].start = outTarget;
						_widgetFadeList[i].target = inTarget;
					}
				}
				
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
				if(_widgetList.Count != 0){
					for(int i = 0; i < _widgetList.Count; i++){
						// Each widget starts from its own current alpha, so widgets at different
						// alphas all converge on outTarget.
						_widgetFadeList[i].start = _widgetList[i].Color.a;
						_widgetFadeList[i].target = outTarget;
					}
				}
				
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

		public virtual void Tween(float target, float time, TweenType tweenType)
		{
			Tween(target, time, tweenType, null);
		}
        
		public virtual void Tween(float start, float target, float time, TweenType tweenType)
		{
			Tween(start, target, time, tweenType, null);
		}
		
		
		public virtual void Tween(float target, float time, TweenType tweenType, Action<UITweenBase > endCallback)
		{
			if(_widgetList.Count != 0){
				for(int i = 0; i < _widgetList.Count; i++){
					// The start is read per widget from its current alpha, as in TweenOut.
					_widgetFadeList[i].start = _widgetList[i].Color.a;
					_widgetFadeList[i].target = target;
				}
			}
			
			this.tweenType = tweenType;
			
			this.tweenEndCallback = endCallback;
			tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
		}
		
		public virtual void Tween(float start, float target, float time, TweenType tweenType, Action<UITweenBase >  endCallback)
		{
			if(_widgetList.Count != 0){
				for(int i = 0; i < _widgetList.Count; i++){
					// One start is forced on every widget, so widgets at other alphas jump to it
					// on the first update.
					_widgetFadeList[i].start = start;
					_widgetFadeList[i].target = target;
				}
			}
			
			this.tweenType = tweenType;
			
			this.tweenEndCallback = endCallback;
			tweenTimer.Start(time,  OnTimerFinish,  OnTimerUpdate, null);
		}
        #endregion

        #region Timer

        protected override void OnTimerUpdate(GeneralTimer timer)
        {
			if(_widgetList.Count != 0){
				for(int i = 0; i < _widgetList.Count; i++){
					// Each widget's Color is reassigned with an alpha interpolated between its own
					// start and target at the shared rate and tween type.
					_widgetList[i].Color = _widgetList[i].Color.WithAlpha(TweenUtil.Tween(_widgetFadeList[i].start, _widgetFadeList[i].target, timer.Rate, tweenType));
				}
			}
            
            base.OnTimerUpdate(timer);
        }
        protected override void OnTimerFinish(GeneralTimer timer)
        {
			if(_widgetList.Count != 0){
				for(int i = 0; i < _widgetList.Count; i++){
					// Writing the exact target alpha makes the end state independent of the rate
					// seen on the last tick.
					_widgetList[i].Color = _widgetList[i].Color.WithAlpha(_widgetFadeList[i].target);
				}
			}
            
            base.OnTimerFinish(timer);
        }

        #endregion
    }
}
