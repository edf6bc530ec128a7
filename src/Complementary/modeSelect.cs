/*
 * State of the main machine that shows the main menu and plays menu music. The screen's init
 * callback picks the focused entry from the state that was just left.
 */
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class ModeSelect : State<MainController, MainController.MainControllerStates>
	{
        public ModeSelect(MainController owner, MainController.MainControllerStates state)
            : base(owner, state)
        {
        }

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.MainScreen,
                (obj) =>
                {
                    UIScreenMain param = obj as UIScreenMain;
                    MainController.MainControllerStates state = _owner._mainControllerFSM.GetPreviousStateID();

                    // Back from DifficultySelect focuses entry 0. Back from Credit focuses entry 2
                    // unless isEndCredit is set. Any other previous state keeps the screen's own
                    // default focus.
                    switch (state)
                    {
                        case MainController.MainControllerStates.DifficultySelect:
                            param.InitSetFocusIndex(0);
                            break;
                        case MainController.MainControllerStates.Credit:
                            if (!MainController.Instance.isEndCredit)
                            {
                                param.InitSetFocusIndex(2);
                            }
                            break;
                    }
                }
            );

            AudioManager.PlayMenuMusic();
        }

		public override void Exit()
		{
		}

		public override void Update()
		{
		}
	}
}
