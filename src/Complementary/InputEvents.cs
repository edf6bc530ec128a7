/*
 * Defines fire-and-forget input events; the obstacle vibration, when the user setting allows it,
 * runs the current controller's motors for duration seconds and stops them from a timer callback.
 */
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class InputEventBase
	{
		public InputEventBase()
		{
		}

		public virtual void Fire()
		{

		}
	}

	public class InputEventObstacleVibration : InputEventBase
	{
		GeneralTimer timer = new GeneralTimer();
		bool smallMotor = true;
		float bigMotor = 1f;
		float duration = 0.3f;

		public InputEventObstacleVibration()
		{
		}

		public override void Fire()
		{
			if (SingletonBase<UserSettings>.Instance.controlSettings.useVibration)
			{
				// Captured so the stop reaches the controller that started vibrating.
				int controllerNum = UniInput.currentControllerID;
				UniInput.SetVibration(controllerNum, smallMotor, bigMotor);
				timer.Start(duration, ((obj) =>
				{
					UniInput.StopVibration(controllerNum);
				}));
			}
		}
	}
}
