using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	//provided the simple life time of the Timer
	public class GeneralTimer
	{
		#region member variables
		public string name;
		public object data;
		public bool useRealTime;
		
		protected Action<GeneralTimer> _updateCallback;
		protected Action<GeneralTimer> _finishCallback;
		protected Action<GeneralTimer> _intervalCallback;
		
		protected float _timer;
		protected float _remainTime;
		protected float _timeLimit;
		
		protected float _intervalTimer;
		protected float _interval;
		
		/// <summary>
		/// Multiplies each delta before it is added. At 0 the timer stops advancing but stays
		/// registered.
		/// </summary>
		public float timeScale = 1;
		
		protected bool _pause;
		
		//chained timer
		//chain0 -----> chain1 -----> chain2 ----> ...... -------> chain n --------> end will be three life cycle for the timer: two in the middle and one in the end
		//each life cycle can also from 1 (action) t0 2 (action) , which is regular
		//ontrol the time range and if the chain type is repeated, after time limit reached, the circle will jump back to chain0
		//and the end is a exception, which has not end.
		protected ChainType		_chainType;

		protected bool			_chainUseRemainTime; //<= judgw wheher or not bring the left over time to the the next world, i bet should be

		protected Action<GeneralTimer>	_chainFinishCallback; // <= this is for the end of the whole life span


		protected Queue<GeneralTimerChainParams> _chainParamQueue = new Queue<GeneralTimerChainParams>();
		#endregion
		
		public bool IsStarted{ get;private set;}
		public bool IsInfinite{ get;private set;}
		/// <summary>
		/// Fraction of the limit elapsed, 0 when there is no limit; e.g. 1.5 of 3 seconds gives
		/// 0.5.
		/// </summary>
		public float Rate{ get{ return _timeLimit==0?0: _timer / _timeLimit;}}
		public float Time{ get{ return _timer;}}
		/// <summary>
		/// Overshoot past the limit at finish, e.g. a 2-second limit passed at 2.3 leaves 0.3.
		/// </summary>
		public float RemainTime{ get{ return _remainTime;}}
		#region constructor
		
		/// <summary>
		/// arguments corrolated to the time
		/// timeout when sets to true
		/// if false,then the timer will be driven by frame dynamics
		///</summary>
		/// <param name="useRealTime"> If set to <c>true</c> use real time.</param>
		public GeneralTimer():this(false)
		{
			
		}
		
		public GeneralTimer(bool useRealTime)
		{
			this.useRealTime 			= useRealTime;
			IsStarted 					= false;
			_pause 						= false;
			_timer 						= 0;
			_remainTime					= 0;
			_timeLimit 					= 0;
			
		}
		#endregion region


		#region public member functions, major api
		/// <summary>
		/// Start the specified opertions. a set of standard paramter for added timer mechanism.
		/// </summary>
		/// <param name="timeLimit">Time limit.</param>
		/// <param name="finishCallback">Finish callback.</param>
		/// <param name="updateCallback">Update callback.</param>
		/// <param name="intervalCallback">Interval callback.</param>
		/// <param name="startCallback">Start callback.</param>
		public void Start( float timeLimit, Action<GeneralTimer> finishCallback=null, Action<GeneralTimer> updateCallback=null,
			 Action<GeneralTimer> intervalCallback=null, Action<GeneralTimer> startCallback=null)
		{
			Start(timeLimit, 0f,0f,false,finishCallback, updateCallback, intervalCallback, startCallback);
		}

		/// <summary>
		/// Start the specified with added interval and 
		/// </summary>
		/// <param name="timeLimit">Time limit.</param>
		/// <param name="interval">Interval.</param>
		/// <param name="finishCallback">Finish callback.</param>
		/// <param name="updateCallback">Update callback.</param>
		/// <param name="intervalCallback">Interval callback.</param>
		/// <param name="startCallback">Start callback.</param>
		public void Start( float timeLimit, float interval,
		                   Action<GeneralTimer> finishCallback=null, Action<GeneralTimer> updateCallback=null,
		                   Action<GeneralTimer> intervalCallback=null, Action<GeneralTimer> startCallback=null)
		{
			Start(timeLimit, interval,0f,false,finishCallback, updateCallback, intervalCallback, startCallback);
		}
		
		public void StartInfinite(Action<GeneralTimer> finishCallback=null, Action<GeneralTimer> updateCallback=null,
			                      Action<GeneralTimer> intervalCallback=null, Action<GeneralTimer> startCallback=null)
		{
			Start(0f,0f,0f,true,finishCallback, updateCallback, intervalCallback, startCallback);
		}
		
		public void StartInfinite(float interval, Action<GeneralTimer> finishCallback=null, Action<GeneralTimer> updateCallback=null,
		                          Action<GeneralTimer> intervalCallback=null, Action<GeneralTimer> startCallback=null)
		{
			Start(0f,interval,0f,true,finishCallback, updateCallback, intervalCallback, startCallback);
		}

		/// <summary>
		/// Start the specified timeLimit, interval, startTime, infinite, finishCallback, updateCallback, intervalCallback.
		/// Basically, there are five parts in the executions: 
		/// 1. record the varaibles
		/// 2. resigster the timer to the manager to start time cycles
		/// 3. setting flags
		/// 4. invoke the callback for startCallback
		/// 5. decided to finish the flow somehow, when time limit is 0, just finished the whole thing
		/// </summary>
		/// <param name="timeLimit">Time limit.</param>
		/// <param name="interval">Interval.</param>
		/// <param name="startTime">Start time.</param>
		/// <param name="infinite">If set to <c>true</c> infinite.</param>
		/// <param name="finishCallback">Finish callback.</param>
		/// <param name="updateCallback">Update callback.</param>
		/// <param name="intervalCallback">Interval callback.</param>
		/// <param name="startCallback">Start callback.</param>
		protected void Start(float timeLimit, float interval, float startTime, bool infinite, Action<GeneralTimer> finishCallback
		                     , Action<GeneralTimer> updateCallback, Action<GeneralTimer> intervalCallback
		                     , Action<GeneralTimer> startCallback)
		{
			_finishCallback 	= finishCallback;
			_updateCallback 	= updateCallback;
			_intervalCallback 	= intervalCallback;
			
			_timeLimit			= timeLimit;
			_interval			= interval;
			_timer 				= startTime;
			
			_remainTime 		= 0;
			_intervalTimer		= 0;
			
			IsInfinite 			= infinite;
			
			IsStarted			= true;
			_pause				= false;
			
			// Runs before registration, so the start callback sees the timer already reset to its
			// new values.
			if(startCallback != null)
				startCallback(this);
			
			// A finite limit of zero or less finishes at once, without registering and without any
			// update callback.
			if(timeLimit > 0 || infinite)
				TimerManager.Instance.RegisterTimer(this);
			else if(finishCallback != null)
				finishCallback(this);
		}
		
		/// <summary>
		/// Interrupt this instance to terminatethe exection somehow half done.
		/// </summary>
		public void Interrupt()
		{
			if(IsStarted)
			{
				// The finish callback still runs when interrupted, but it sees Time already reset
				// to 0.
				Reset();
				if(_finishCallback != null)
					_finishCallback(this);
			}
		}
		
		/// <summary>
		/// Pause the specified isPause to not trigger the update cycle for certain timer
		/// , expect those that start later on.
		/// </summary>
		/// <param name="isPause">If set to <c>true</c> is pause.</param>
		public void Pause(bool isPause)
		{
			// While paused no time accumulates, but the timer stays registered.
			_pause = isPause;
		}
		
		/// <summary>
		/// Update the specified deltaTime. main mutable cycle function for the timer.
		/// noted : even for each frame update, the delta time might accidentlly skip a large 
		/// range. 
		/// implementation:
		/// 1. if the time larger than the limited, then cap the timer value to the time limit
		/// 2. if not, keep the increment of the tiemr and interval counter.
		/// 3. if the timer oother interval time is met, then thick the call back with the interval peroidesd
		/// 4. if the update callback is not more, the doesnot involve in the timer update
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		public void Update(float deltaTime)
		{
			if(IsStarted && !_pause)
			{				
				// The finish is detected on the Update after the limit is crossed, so the last
				// frame's delta counts toward RemainTime.
				if(!IsInfinite && _timer >= _timeLimit)
				{
					IsStarted = false;
					
					_remainTime = _timer - _timeLimit;
					_timer = _timeLimit;
					
					// The last update callback sees Time exactly at the limit.
					if(_updateCallback != null)
						_updateCallback(this);
					
					// Reset runs before the finish callback so that the callback may Start again.
					// Reset queues a removal and Start queues a re-add, and these apply in that
					// order, so the restarted timer stays registered.
					Reset();
					
					if(_finishCallback != null)
						_finishCallback(this);
				}else{
					_timer += deltaTime*timeScale;
					_intervalTimer += deltaTime*timeScale;
					
					// Only one interval fires per update even if the delta spans several; the rest
					// carries over in _intervalTimer. The comparison is strict, so an exactly
					// reached interval fires a frame later.
					if(_interval>0 && _intervalTimer > _interval)
					{
						_intervalTimer -= _interval;
						
						if(_intervalCallback != null)
							_intervalCallback(this);
					}
					
					if(_updateCallback != null)
						_updateCallback(this);
				}
			}
		}
		
		/// <summary>
		/// ready for next time to be called out
		/// </summary>
		public void Reset()
		{
			IsStarted = false;
			_pause = false;
			_timer = 0;
			_timeLimit = 0;
			// The unregister is deferred to the manager's next Update.
			TimerManager.TryReleaseTimer(this);
		}
		
		/// <summary>
		/// offset the timer
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		public void Shift(float deltaTime)
		{
			// Shift ignores both timeScale and pause.
			_timer += deltaTime;
		}

		/// <summary>
		/// Gets the ease rate given by the prepared tween type.
		/// </summary>
		/// <returns>The ease rate.</returns>
		/// <param name="tweenType">Tween type.</param>
		public float GetEaseRate(TweenType tweenType)
		{
			return TweenUtil.Tween(Rate, tweenType);
		}
		#endregion



		#region chain methods
		//the chained timer, a flattened timer list,
		/// <summary>
		/// Starts the chain.
		/// basic version of the chain timer call
		/// </summary>
		/// <param name="chainType">Chain type.</param>
		/// <param name="chainParams">Chain parameters.</param>
		public void StartChain(ChainType chainType,params GeneralTimerChainParams[] chainParams)
		{
			StartChain (chainType, false, null, chainParams);
		}

		/// <summary>
		/// Starts the chain.
		/// chain type and a finish call back
		/// </summary>
		/// <param name="chainType">Chain type.</param>
		/// <param name="chainFinishCallback">Chain finish callback.</param>
		/// <param name="chainParams">Chain parameters.</param>
		public void StartChain(ChainType chainType, Action<GeneralTimer> chainFinishCallback, params GeneralTimerChainParams[] chainParams)
		{
			StartChain (chainType, false, chainFinishCallback, chainParams);
		}

		/// <summary>
		/// Starts the chain.
		/// the full-filed start cshain function, 
		/// all the relevant cahin parameters are passed as the duty. 
		/// no extraneous operations invloved.
		/// basilcly five common steps for each chain:
		/// 1. prepare the basic chain flow trigger parameters
		/// 2. construct the queue for the time manager to track the keys
		/// 3. process the first node of the queue for manual process
		/// 4. start the first timer of the chain of specified protocols
		/// 5. encapsule the call back for the first timer for it to process the detected next timer according to
		/// such as starting a new timer for the next node. 
		/// this eventually will chain up all the timer for the expected timing to be triggered
		/// </summary>
		/// <param name="chainType">Chain type.</param>
		/// <param name="useRemainTime">If set to <c>true</c> use remain time.</param>
		/// <param name="chainFinishCallback">Chain finish callback.</param>
		/// <param name="chainParams">Chain parameters.</param>
		public void StartChain(ChainType chainType,bool useRemainTime, Action<GeneralTimer> chainFinishCallback, params GeneralTimerChainParams[] chainParams)
		{
			// An empty chain is ignored and leaves the current timer state untouched.
			if(chainParams == null || chainParams.Length == 0)
				return;
			
			_chainType 				= chainType;
			_chainUseRemainTime 	= useRemainTime;
			_chainFinishCallback 	= chainFinishCallback;
			
			_chainParamQueue.Clear();
			for(int i = 0;i < chainParams.Length;i++)
			{
				_chainParamQueue.Enqueue(chainParams[i]);
			}
			
			// The head node stays in the queue while it runs; ChainFinish dequeues it afterwards.
			GeneralTimerChainParams p = _chainParamQueue.Peek();
			// ChainFinish takes the place of the node's finish callback and calls that callback
			// itself.
			Start(p.timeLimit, p.interval, 0f,false,ChainFinish, p.updateCallback, p.intervalCallback, p.startCallback);
		}
		
		/// <summary>
		/// Appends the chain.
		/// exclusive excution op for dynamically create a queue of timer
		/// </summary>
		/// <param name="chainParams">Chain parameters.</param>
		public void AppendChain(params GeneralTimerChainParams[] chainParams)
		{
			if(chainParams == null || chainParams.Length == 0)
				return;
			// With an empty queue, appending starts a new Once chain, replacing the earlier chain
			// type and chain finish callback.
			if(_chainParamQueue == null || _chainParamQueue.Count == 0)
			{
				StartChain(ChainType.Once, chainParams);
				return;
			}
			
			for (int i = 0; i < chainParams.Length; i++) 
			{
				_chainParamQueue.Enqueue (chainParams[i]);
			}
		}
		
		/// <summary>
		/// Appends the chain.
		/// append the queue with newly create timer
		/// or to init and start the queue
		/// basically the same flow as the regular start chain
		/// but on the fist timerr instance of the chain
		/// </summary>
		/// <param name="timeLimit">Time limit.</param>
		/// <param name="interval">Interval.</param>
		/// <param name="finishCallback">Finish callback.</param>
		/// <param name="updateCallback">Update callback.</param>
		/// <param name="intervalCallback">Interval callback.</param>
		public void AppendChain(float timeLimit, float interval, Action<GeneralTimer> finishCallback, Action<GeneralTimer> updateCallback, Action<GeneralTimer> intervalCallback)
		{
			GeneralTimerChainParams param = new GeneralTimerChainParams (timeLimit, interval, finishCallback, updateCallback, intervalCallback, null);
			if(_chainParamQueue == null || _chainParamQueue.Count == 0)
				StartChain(ChainType.Once, param);
			else
				_chainParamQueue.Enqueue (param);
				
		}
		
		private void ChainFinish(GeneralTimer timer)
		{
			// An empty queue means no chain is running, so nothing happens.
			if(_chainParamQueue.Count > 0)
			{
				GeneralTimerChainParams cur = _chainParamQueue.Dequeue();
				
				if(cur.finishCallback != null)
					cur.finishCallback(timer);
				
				// Repeat moves the node back to the tail, so the queue never empties and the chain
				// finish callback never runs.
				if(_chainType == ChainType.Repeat)
					_chainParamQueue.Enqueue(cur);
				
				if(_chainParamQueue.Count > 0)
				{
					GeneralTimerChainParams next 	= _chainParamQueue.Peek();
					// With remain time on, the overshoot becomes the next node's start time; e.g.
					// 0.3 of overshoot into a 1-second node leaves 0.7 to run. RemainTime is still
					// valid here because Reset does not clear it.
					timer.Start(next.timeLimit, next.interval, _chainUseRemainTime? timer.RemainTime : 0f, false, ChainFinish,
					            next.updateCallback, next.intervalCallback, next.startCallback);
				}else if(_chainFinishCallback != null)
					_chainFinishCallback(this);
			}
		}
		#endregion

	}

	/// <summary>
	/// General timer chain parameters.
	/// the basic timping control element
	/// interval could be optional else
	/// </summary>
	public class GeneralTimerChainParams
	{
		public float timeLimit;
		public float interval;
		public Action<GeneralTimer> finishCallback;
		public Action<GeneralTimer> updateCallback;
		public Action<GeneralTimer> intervalCallback;
		public Action<GeneralTimer> startCallback;

		public GeneralTimerChainParams(float timeLimit, float interval, Action<GeneralTimer> finishCallback=null,Action<GeneralTimer> updateCallback=null, Action<GeneralTimer> intervalCallback=null
		                               , Action<GeneralTimer> startCallback=null)
		{
			this.timeLimit = timeLimit;
			this.interval = interval;
			this.finishCallback = finishCallback;
			this.updateCallback = updateCallback;
			this.intervalCallback = intervalCallback;
			this.startCallback = startCallback;
		}

		public GeneralTimerChainParams(float timeLimit, Action<GeneralTimer> finishCallback=null,Action<GeneralTimer> updateCallback=null, Action<GeneralTimer> intervalCallback=null
		                               , Action<GeneralTimer> startCallback=null):this(timeLimit,0f,finishCallback,updateCallback,intervalCallback,startCallback)
		{
		}
	}
	
}
