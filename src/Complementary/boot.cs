/*
 * First state of the main machine, set when it starts. On entry it only shows the boot screen and
 * makes no move to another state.
 */
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class Boot : State<MainController, MainController.MainControllerStates>
	{
		public Boot(MainController owner, MainController.MainControllerStates state) : base(owner, state)
		{
		}

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.BootScreen);
        }

		public override void Exit()
		{
		}

		public override void Update()
		{
		}
	}
}
