using UnityEngine;
using System;

using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Lazily created singleton that holds one time scale per TimeScales value.
	/// </summary>
	public class TimeScaleComplimentary {

		private TimeScaleComplimentary () {
			
		}
		static private TimeScaleComplimentary _instance = null;
		static public TimeScaleComplimentary Instance {
			get {
				if (_instance == null) {
					_instance = new TimeScaleComplimentary ();			
				}
				
				return _instance;
			}
		}
		
		private TimeScaleManager _gameTimeScale;

		public void Initialize() {
			// The slot count equals the number of TimeScales enum members, so the enum values must
			// be contiguous from 0 to be valid indices. Every other method fails until Initialize
			// has run.
			_gameTimeScale = new TimeScaleManager((Enum.GetValues(typeof(TimeScales)).Length));
		}
		
		public void SetTimeScale(TimeScales timeScaleID, float val) {
			_gameTimeScale.SetTimeScaleVal((int)timeScaleID, val);
		}
		
		public void ResetTimeScale(TimeScales timeScaleID) {
			_gameTimeScale.ResetTimeScale((int)timeScaleID);
		}
		
		public void ResetAllTimeScales() {
			_gameTimeScale.ResetAllTimeScales();
		}
		
		public float GetTimeScale(TimeScales timeScaleID) {
			return _gameTimeScale.GetTimeScale((int)timeScaleID);
		}
		
		public void SetAllTimeScales(float val) {
			_gameTimeScale.SetAllTimeScales(val);
		}
	}
}
