using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

namespace TelmeLor.Framework
{
	//track all the local timer created by user, includeing the pooling and releasing of the timers
	//will not include the gameplay realted timer, which is in game session
	public class TimerManager : SingletonMonoBase<TimerManager>
	{
		
		private System.Collections.Generic.HashSet<GeneralTimer>	timerSet;
		
		/// <summary>
		/// using a lazy list to iterate the timers array without g.c. filled
		/// </summary>
		private LazyList<GeneralTimer> 								timerList;
		
		/// <summary>
		/// use another list to remember all the moder of the timer during the editor time
		/// and process it later
		/// </summary>
		private TimerRegisterList									registerTimerList;

		/// <summary>
		/// the time delta used as timer, caculated using stopwatch since
		/// in Unity, the editor time is divided into frame. the stop-watch
		/// will continue track the Time.deltaTime cannot support the scenario
		/// e.g. pause time
		/// </summary>
		private float												_deltaTime;

		/// <summary>
		/// the stop watch to track the real time expiration
		/// </summary>
		private Stopwatch											stopWatch = new Stopwatch();
		
		public TimerManager()
		{
		}
		
		#region publick static utility functions
		
		public static void TryReleaseTimer(GeneralTimer timer)
		{
			// Skipped when no manager instance exists.
			if(_instance == null)
				return;
			
			SingletonMonoBase<TimerManager>.Instance.UnregisterTimer(timer);
		}
		
		public static float RealDeltaTime
		{
			// Wall-clock seconds between the last two manager Updates, unaffected by
			// Time.timeScale.
			get { return SingletonMonoBase<TimerManager>.Instance._deltaTime; }
		}
		
		#endregion
		
		#region Unity Internal Callbacks
		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{	
				timerSet		=	new HashSet<GeneralTimer>();
				timerList		=	new LazyList<GeneralTimer>();
				registerTimerList=	new TimerRegisterList();
				
			}
			
			base.InitOnce();
		}
		
		public virtual void Update()
		{
			// Read, reset and restart so that each frame measures only its own span of real time.
			_deltaTime = (float)stopWatch.Elapsed.TotalSeconds;
			stopWatch.Reset ();
			stopWatch.Start ();
			
			//pass the editor state timer add and remove to the real list
			if(registerTimerList.count > 0)
			{		
				// Queued adds and removes apply in the order they were made. The HashSet rejects
				// duplicates, so a timer registered twice updates once, and removing an absent
				// timer does nothing.
				for(int i = 0; i < registerTimerList.count; i++)
				{
					GeneralTimer timer = registerTimerList.buffer[i].timer;
					
					if(registerTimerList.buffer[i].isRegister)
					{
						if(timerSet.Add(timer))
						{
							timerList.Add(timer);
						}
					}else{
						if(timerSet.Remove(timer))
						{
							timerList.Remove(timer);
						}
					}
				}
				
				registerTimerList.Clear(false);
			}
			
			//go trough all the timers registered
			//calculate the timer accounding to whether or not using the readl time
			for (int i = 0; i < timerList.count; i++) 
			{
				// Game-time timers follow Time.deltaTime and therefore Time.timeScale; real-time
				// timers keep running when that scale is 0.
				timerList.buffer[i].Update(timerList.buffer[i].useRealTime? _deltaTime: UnityEngine.Time.deltaTime);
			}
			
		}
	
		#endregion
		
		#region public membr functions
		
		/// <summary>
		/// Timers are not pooled here; each call allocates a new one.
		/// </summary>
		public GeneralTimer RequestTimer()
		{
			return new GeneralTimer();
		}
		
		/// <summary>
		/// register for regular timer object
		/// this would not add the timer to teh reegular updating list 
		/// pool directly, intead, a regsiter list will be first filtered out of
		/// possible duplicate or conflicting to preventn error
		/// if the create timer would just be pushed in to the list, it would takes
		/// a lot of effort for redundance check. trade performance instead of responding 
		/// immeately
		/// most of the update calll call came out of the queue, meaning that the most 
		/// idea timing such as in the Update() flow, OnGUI() for example. The relied addition of the newly 
		/// registed timer would delayed to the next frame.
		/// this is also creating an loop style for the group of  regisster identically call
		/// the newly registed timer would be called on the next update cycle, and update 
		/// list's order is decided by the order of register list
		/// </summary>
		public void RegisterTimer(GeneralTimer timer)
		{
			// Takes effect at the start of the next manager Update.
			registerTimerList.Add(timer, true);
		}
		
		/// <summary>
		/// Unregister a timer from the update pool.
		/// similar to the register method, a delayed call applies here.
		/// and this will also delay to the next update frame.
		/// </summary>
		/// <param name="timer">Timer.</param>
		public void UnregisterTimer(GeneralTimer timer)
		{
			registerTimerList.Add(timer, false);
		}
		
		#endregion
		
	}
	
	public class TimerRegisterBlock
	{
		public GeneralTimer timer;
		
		public bool isRegister;
		
		public TimerRegisterBlock()
		{
			
		}
	}
}
