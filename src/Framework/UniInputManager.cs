using UnityEngine;

namespace TelmeLor.Framework
{
	/// <summary>
	/// Owns the touch and the button/axis back-ends and advances them once per frame. Made by the first
	/// Instance call (the first UniInput use) unless a scene object carries it.
	/// </summary>
	public class UniInputManager : SingletonMonoBase<UniInputManager>
	{
		public TouchInputManager TouchInput { get; private set; }
		public ButtonAxisInputManager ButtonAxisInput { get; private set; }

		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				TouchInput = new TouchInputManager();
				ButtonAxisInput = new ButtonAxisInputManager();
			}
			base.InitOnce();
		}

		/// <summary>
		/// Analog buttons first, so their edges are fresh before anything reads them this frame. Touch
		/// timing uses real time, so taps and flicks are still told apart while the game is paused.
		/// </summary>
		protected virtual void Update()
		{
			ButtonAxisInput.UpdateAnalogButton();
			TouchInput.Update(Time.unscaledDeltaTime);
		}
	}
}
