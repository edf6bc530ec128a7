/*
 * State registered as Outro in the main machine. Its Enter, Exit and Update are empty, so entering
 * it changes nothing on screen or in audio.
 */
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class Outro : State<MainController, MainController.MainControllerStates>
	{
		public Outro(MainController owner, MainController.MainControllerStates state)
			:base(owner, state)
		{
		}

		public override void Enter()
		{
		}

		public override void Exit()
		{
		}

		public override void Update()
		{
		}
	}
}
