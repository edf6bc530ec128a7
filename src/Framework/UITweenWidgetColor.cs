/*
 * Animates the Color of every PackableWidget under a target object, either as a single fade or as
 * a two-stage chain. InitOnce collects the widgets once into _widgetList, with a matching
 * TweenFadeColorBlock at the same index in _widgetFadeList. Each entry point writes start and
 * target colours into those blocks, sets tweenType and the end callback, and starts tweenTimer.
 * OnTimerUpdate then interpolates every widget by timer.Rate, and OnTimerFinish snaps each one to
 * its target. Punch and Blink store two start/target pairs, which OnTimerStartProc1 and
 * OnTimerStartProc2 copy into start and target as each stage begins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	public class UITweenWidgetColor : UITweenBase
	{
		[SerializeField]
		protected Color inTarget;
		[SerializeField]
		protected Color outTarget;
		
		protected List<PackableWidget> _widgetList;
		protected List<TweenFadeColorBlock> _widgetFadeList;

		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				if (targetGameObject == null) {
					// Without an explicit target, the widgets under this component's own object
					// are animated.
					targetGameObject = gameObject;
				}
				
				_widgetList = new List<PackableWidget> ();
				_widgetFadeList = new List<TweenFadeColorBlock> ();
				
				// Widgets added under the target after this call are not included.
				PackableWidget[] widgets = targetGameObject.GetComponentsInChildren <PackableWidget> ();
				foreach (PackableWidget widget in widgets) {
					_widgetList.Add (widget);
					// TweenFadeColorBlock is a reference type, as the field writes through the
					// list indexer require, so each widget's block keeps its values between calls.
					_widgetFadeList.Add (new TweenFadeColorBlock ());
				}
			}
			
			base.InitOnce ();
		}
		
		public override void TweenIn (float time, Action<UITweenBase> endCallback)
		{
			if (canTweenIn) {
				for (int i = 0; i < _widgetList.Count; i++) {
					// TweenIn always starts from outTarget rather than the current colour, so a
					// widget caught mid-fade jumps to outTarget first.
					_widgetFadeList [i].start = outTarget;
					_widgetFadeList [i].target = inTarget;
				}
				
				tweenType = defaultTweenInType;
				tweenEndCallback = endCallback;
				
				tweenTimer.Start (time, OnTimerFinish, OnTimerUpdate, null, null);
			} else {
				// When tweening in is not allowed, the callback runs at once and no timer starts;
				// base.TweenIn is still called.
				if (endCallback != null) {
					endCallback (this);
				}
			}
			
			base.TweenIn (time, endCallback);
		}
		
		public override void TweenOut (float time, Action<UITweenBase> endCallback)
		{
			if (canTweenOut) {
				for (int i = 0; i < _widgetList.Count; i++) {
					// TweenOut starts from each widget's current colour, so an interrupted fade
					// carries on from where it stood.
					_widgetFadeList [i].start = _widgetList [i].Color;
					_widgetFadeList [i].target = outTarget;
				}
				
				tweenType = defaultTweenOutType;
				tweenEndCallback = endCallback;
				
				tweenTimer.Start (time, OnTimerFinish, OnTimerUpdate, null, null);
			} else {
				if (endCallback != null) {
					endCallback (this);
				}
			}
			
			base.TweenOut (time, endCallback);
		}
		
		public virtual void Tween (Color target, float time, TweenType tweenType)
		{
			Tween (target, time, tweenType, null);
		}

		public virtual void Tween (Color start, Color target, float time, TweenType tweenType)
		{
			Tween (start, target, time, tweenType, null);
		}

		public virtual void Tween (Color target, float time, TweenType tweenType, Action<UITweenBase> endCallback)
		{
			// These Tween overloads do not check canTweenIn or canTweenOut.
			for (int i = 0; i < _widgetList.Count; i++) {
				_widgetFadeList [i].start = _widgetList [i].Color;
				_widgetFadeList [i].target = target;
			}
			
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			
			tweenTimer.Start (time, OnTimerFinish, OnTimerUpdate, null, null);
		}
		
		public virtual void Tween (Color start, Color target, float time, TweenType tweenType, Action<UITweenBase> endCallback)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				_widgetFadeList [i].start = start;
				_widgetFadeList [i].target = target;
			}
			
			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			
			tweenTimer.Start (time, OnTimerFinish, OnTimerUpdate, null, null);
		}

		public void Punch (Color start, Color end, Color punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				_widgetFadeList [i].startProc1 = start;
				// Stage one runs from start to punchMax and stage two from punchMax to end, with
				// the chain run once.
				_widgetFadeList [i].targetProc1 = punchMax;
				_widgetFadeList [i].startProc2 = punchMax;
				_widgetFadeList [i].targetProc2 = end;
			}
			
			tweenTypeProc1 = punchType;
			tweenTypeProc2 = recoverType;
			
			SetChainParamsTime (punchTime, recoverTime);
			// Chains clear the end callback, so a callback left over from an earlier Tween is not
			// invoked.
			tweenEndCallback = null;
			
			tweenTimer.StartChain (ChainType.Once, chainParams);
		}
		
		public void Punch (Color end, Color punchMax, float punchTime, float recoverTime, TweenType punchType, TweenType recoverType)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				_widgetFadeList [i].startProc1 = _widgetList [i].Color;
				_widgetFadeList [i].targetProc1 = punchMax;
				_widgetFadeList [i].startProc2 = punchMax;
				_widgetFadeList [i].targetProc2 = end;
			}
			
			tweenTypeProc1 = punchType;
			tweenTypeProc2 = recoverType;
			
			SetChainParamsTime (punchTime, recoverTime);
			tweenEndCallback = null;
			
			tweenTimer.StartChain (ChainType.Once, chainParams);
		}

		public void Blink (Color start, Color end, float forwardTime, float backwardTime, TweenType forwardType, TweenType backwardType)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				_widgetFadeList [i].startProc1 = start;
				_widgetFadeList [i].targetProc1 = end;
				// Stage two reverses stage one, and ChainType.Repeat is passed so the pair loops.
				_widgetFadeList [i].startProc2 = end;
				_widgetFadeList [i].targetProc2 = start;
			}
			
			tweenTypeProc1 = forwardType;
			tweenTypeProc2 = backwardType;
			
			SetChainParamsTime (forwardTime, backwardTime);
			tweenEndCallback = null;
			
			tweenTimer.StartChain (ChainType.Repeat, chainParams);
		}
		
		protected override void OnTimerUpdate (GeneralTimer timer)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				// Uses the current stage's start and target, which the StartProc callbacks refresh
				// during chains.
				_widgetList [i].Color = TweenUtil.Tween (
					ref _widgetFadeList [i].start,
					ref _widgetFadeList [i].target,
					timer.Rate,
					tweenType);
			}
			
			base.OnTimerUpdate (timer);
		}
		
		protected override void OnTimerFinish (GeneralTimer timer)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				// Snaps to the target so the final colour is exact, whatever rate the last update
				// saw.
				_widgetList [i].Color = _widgetFadeList [i].target;
			}
			
			base.OnTimerFinish (timer);
		}

		protected override void OnTimerStartProc1 (GeneralTimer timer)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				// Copies the stage-one colours into the working pair that OnTimerUpdate
				// interpolates.
				_widgetFadeList [i].start = _widgetFadeList [i].startProc1;
				_widgetFadeList [i].target = _widgetFadeList [i].targetProc1;
			}
			
			base.OnTimerStartProc1 (timer);
		}
		
		protected override void OnTimerStartProc2 (GeneralTimer timer)
		{
			for (int i = 0; i < _widgetList.Count; i++) {
				_widgetFadeList [i].start = _widgetFadeList [i].startProc2;
				_widgetFadeList [i].target = _widgetFadeList [i].targetProc2;
			}
			
			base.OnTimerStartProc2 (timer);
		}
	}
}
