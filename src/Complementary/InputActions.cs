/*
 * Wraps game input in action objects that callers poll through one interface: GetActionOn for a
 * press edge, GetActionOff for a release, GetAction for the held state, and two hold variants.
 * Most button actions translate abstract codes through GameButtonMap and query UniInput for the
 * controller in UniInput.currentControllerID at the moment of the call. InputActionNavigation
 * instead takes raw UniButtonCode values and drives a HoldTimerHelper to produce repeated pulses
 * while held. The navigation and start actions keep per-frame state, so their Update must run once
 * per frame before their getters are read.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Neutral action: the edge queries return false and both hold queries fall back to GetAction,
	/// so a subclass that overrides only GetAction also gets hold behaviour.
	/// </summary>
	public class InputActionBase
	{
		public InputActionBase()
		{
		}

		public virtual bool GetAction()
		{
			return false;
		}

		public virtual bool GetActionOn()
		{
			return false;
		}

		public virtual bool GetActionOff()
		{
			return false;
		}

		public virtual bool GetActionHold()
		{
			return GetAction();
		}

		public virtual bool GetActionIntervalHold()
		{
			return GetAction();
		}

		public virtual void Update(float deltaTime)
		{
		}
		
		public virtual void Reset()
		{
		}
	}

	public class InputActionBoost : InputActionBase
	{
		public InputActionBoost()
		{
		}

		public override bool GetActionOn()
		{
			return GameButtonInput.GetButtonDown(UniInput.currentControllerID, AbstractButtonCode.BoostLeft, AbstractButtonCode.BoostRight);
		}

		public override bool GetActionOff()
		{
			return GameButtonInput.GetButtonUpAny(UniInput.currentControllerID, AbstractButtonCode.BoostLeft, AbstractButtonCode.BoostRight);
		}

		public override bool GetAction()
		{
			return GameButtonInput.GetButton(UniInput.currentControllerID, AbstractButtonCode.BoostLeft, AbstractButtonCode.BoostRight);
		}
	}

	/// <summary>
	/// Only GetActionOn is overridden, so GetAction and both hold queries stay false for this
	/// action; the same is true of the confirm and pause actions.
	/// </summary>
	public class InputActionCancel : InputActionBase
	{
		public InputActionCancel()
		{
		}

		public override bool GetActionOn()
		{
			return GameButtonInput.GetButtonDown(UniInput.currentControllerID, AbstractButtonCode.Cancel);
		}
	}

	public class InputActionConfirm : InputActionBase
	{
		public InputActionConfirm()
		{
		}

		public override bool GetActionOn()
		{
			return GameButtonInput.GetButtonDown(UniInput.currentControllerID, AbstractButtonCode.Confirm);
		}
	}

	public class InputActionNavigation : InputActionBase
	{
		TelmeLor.Framework.UniButtonCode[] buttons;
		HoldTimerHelper holdTimerHelper;
		/// <summary>
		/// Pulse flag, cleared at the start of every Update and set only on the frame of the first
		/// press or when the hold timer's default callback runs.
		/// </summary>
		bool isActionIntervalHold;
		bool state;

		public InputActionNavigation(float holdDetectTime, float holdTriggerInterval, params TelmeLor.Framework.UniButtonCode[] buttons)
		{
			this.buttons = buttons;
			holdTimerHelper = new HoldTimerHelper(holdDetectTime, holdTriggerInterval);
			holdTimerHelper.defaultCallback = HoldTimerCallback;
			isActionIntervalHold = false;
			state = false;
		}

		public override void Update(float deltaTime)
		{
			isActionIntervalHold = false;
			if (state == false)
			{
				if (GetActionOn())
				{
					state = true;
					isActionIntervalHold = true;
					holdTimerHelper.Start();
				}
			}
			else
			{
				if (GetActionOff())
				{
					state = false;
					isActionIntervalHold = false;
					holdTimerHelper.Stop();
				}

				// This still runs on the frame state was just cleared, but Stop has already
				// cleared IsHold, so no pulse fires then.
				if (GetAction())
				{
					holdTimerHelper.Update();
				}
			}

			base.Update(deltaTime);
		}

		void HoldTimerCallback()
		{
			isActionIntervalHold = true;
		}

		public override bool GetActionOn()
		{
			return UniInput.GetButtonDownAny(UniInput.currentControllerID, buttons);
		}

		public override bool GetActionOff()
		{
			return UniInput.GetButtonUp(UniInput.currentControllerID, buttons);
		}

		public override bool GetAction()
		{
			return UniInput.GetButtonAny(UniInput.currentControllerID, buttons);
		}

		public override bool GetActionHold()
		{
			return (holdTimerHelper.IsHold || isActionIntervalHold);
		}

		/// <summary>
		/// For example, with holdDetectTime 0.5 and holdTriggerInterval 0.1, this is true on the
		/// press frame, then, once the 0.5 s timer has set IsHold, on the first Update after each
		/// 0.1 s cooldown; GetActionHold stays true throughout that held phase.
		/// </summary>
		public override bool GetActionIntervalHold()
		{
			return isActionIntervalHold;
		}
	}

	/// <summary>
	/// holderTimer marks the hold as detected after holdDetectTime, and coolDownTimer spaces the
	/// repeat callbacks by holdTriggerInterval.
	/// </summary>
	public class HoldTimerHelper
	{
		float holdDetectTime;
		float holdTriggerInterval;

		bool isHold;
		TelmeLor.Framework.GeneralTimer holderTimer;
		TelmeLor.Framework.GeneralTimer coolDownTimer;
		public System.Action defaultCallback;

		public HoldTimerHelper(float holdDetectTime, float holdTriggerInterval)
		{
			this.holdDetectTime = holdDetectTime;
			this.holdTriggerInterval = holdTriggerInterval;
			isHold = false;
			holderTimer = new TelmeLor.Framework.GeneralTimer(true);
			coolDownTimer = new TelmeLor.Framework.GeneralTimer(true);
		}

		public bool IsHold
		{
			get { return isHold; }
		}

		public void Start()
		{
			holderTimer.Start(holdDetectTime, (obj) =>
			{
				isHold = true;
			});
		}

		public void Stop()
		{
			holderTimer.Reset();
			isHold = false;
		}

		/// <summary>
		/// Fires at most one callback per call, only while a hold is detected and no cooldown is
		/// running; a passed callback replaces defaultCallback for that call rather than adding to
		/// it.
		/// </summary>
		public void Update(System.Action callback = null)
		{
			if (isHold && !coolDownTimer.IsStarted)
			{
				coolDownTimer.Start(holdTriggerInterval);
				if (callback != null)
				{
					callback();
				}
				else if (defaultCallback != null)
				{
					defaultCallback();
				}
			}
		}
	}

	public class InputActionPause : InputActionBase
	{
		public InputActionPause()
		{
		}

		public override bool GetActionOn()
		{
			return GameButtonInput.GetButtonDown(UniInput.currentControllerID, AbstractButtonCode.Pause);
		}
	}

	public class InputActionStart : InputActionBase
	{
		TelmeLor.Framework.TouchEventDispatcher _touchDispatcher;

		bool tapReadyThisFrame;
		bool tapThisFrame;
		public InputActionStart()
		{
			_touchDispatcher = new TelmeLor.Framework.TouchEventDispatcher();
			_touchDispatcher.onTapEvent += this.OnTap;
			UniInput.RegisterTouchListener(_touchDispatcher);

			tapThisFrame = false;
			tapReadyThisFrame = false;
		}

		public override bool GetActionOn()
		{
			return GameButtonInput.GetButtonDown(UniInput.currentControllerID, AbstractButtonCode.Start) || tapThisFrame;
		}

		public override void Update(float deltaTime)
		{
			// Turns a tap recorded since the last Update into a one-frame flag: a tap between
			// frames N and N+1 makes GetActionOn true from Update N+1 until Update N+2 clears it.
			if (tapReadyThisFrame)
			{
				tapReadyThisFrame = false;
				tapThisFrame = true;
			}
			else
			{
				tapThisFrame = false;
			}
		}

		void OnTap(TelmeLor.Framework.UniTouch touch)
		{
			if (touch.type == UniTouchType.ScreenTouch)
			{
				tapReadyThisFrame = true;
			}
		}
	}

	/// <summary>
	/// Overrides GetAction only, so GetActionHold and GetActionIntervalHold mirror the held state
	/// through the base fallbacks.
	/// </summary>
	public class InputActionTrickLeft : InputActionBase
	{
		public InputActionTrickLeft()
		{
		}

		public override bool GetAction()
		{
			return GameButtonInput.GetButton(UniInput.currentControllerID, AbstractButtonCode.TrickLeft);
		}
	}

	public class InputActionTrickRight : InputActionBase
	{
		public InputActionTrickRight()
		{
		}
		public override bool GetAction()
		{
			return GameButtonInput.GetButton(UniInput.currentControllerID, AbstractButtonCode.TrickRight);
		}
	}


}
