/*
 * State of the main machine that shows the credits screen and starts the credits music on entry.
 * ModeSelect reads isEndCredit when the machine returns to it from here.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class Credit : State<MainController, MainController.MainControllerStates>
	{
        public Credit(MainController owner, MainController.MainControllerStates state)
            : base(owner, state)
        {
        }

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.CreditScreen);

            AudioManager.PlayCreditMusic();
        }

		public override void Exit()
		{
		}

        public override void Update()
		{
		}
	}
}
