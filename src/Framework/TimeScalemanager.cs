/*
 * Stores one time-scale multiplier per integer type in a fixed-size array, with every entry
 * starting at 1.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class TimeScaleManager
	{
		private static TimeScaleManager 	_instance;
		
		private float[] 					_timeScaleDict;
		
		/// <summary>
		/// count fixes the number of types for the life of the manager; valid types run from 0 to
		/// count - 1.
		/// </summary>
		public TimeScaleManager(int count)
		{
			_timeScaleDict = new float[count];
			for(int i = 0; i < _timeScaleDict.Length; i++)
			{
				_timeScaleDict[i] = 1f;
			}
		}
		
		public void PrintOutAllTimeScales()
		{
			for(int i = 0; i < _timeScaleDict.Length; i++)
			{
			}
		}
		
		public void SetTimeScaleVal(int type, float val)
		{
			// Out-of-range types are ignored and negative values clamp to 0, so a stored scale is
			// never below 0.
			if(type < 0 || type >= _timeScaleDict.Length)
				return;
			
			if(val < 0)
				val = 0f;
			
			_timeScaleDict[type] = val;
		}
		
		public void SetAllTimeScales(float val)
		{
			if(val < 0)
				val = 0f;
			
			for(int i = 0 ;  i < _timeScaleDict.Length; i++)
			{
				_timeScaleDict[i] = val;
			}
		}
		
		public void ResetTimeScale(int type)
		{
			if(type < 0 || type >= _timeScaleDict.Length)
				return;
			
			_timeScaleDict[type] = 1f;
		}
		
		public void ResetAllTimeScales()
		{
			for(int i = 0 ;  i < _timeScaleDict.Length; i++)
			{
				_timeScaleDict[i] = 1f;
			}
		}
		
		public float GetTimeScale(int type)
		{
			// An unknown type reads as the neutral scale 1 rather than throwing.
			if(type < 0 || type >= _timeScaleDict.Length)
				return 1f;
			
			return _timeScaleDict[type];
		}
	}

}
