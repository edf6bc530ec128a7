/*
 * State of the main machine that shows the title screen and plays menu music on entry, and clears
 * its title screen reference on exit.
 */
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class Intro : State<MainController, MainController.MainControllerStates>
	{
		UIScreenTitle titleUIScreen;

		public Intro(MainController owner, MainController.MainControllerStates state)
			: base(owner, state)
		{
		}

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.TitleScreen);
            AudioManager.PlayMenuMusic();
        }

		public override void Exit()
		{
			titleUIScreen = null;
		}

		public override void Update()
		{
		}
	}
}
