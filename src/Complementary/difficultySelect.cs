/*
 * State of the main machine that shows the challenge menu, then runs two garbage collections,
 * unloads unused assets and plays menu music.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class DifficultySelect : State<MainController, MainController.MainControllerStates>
	{
		public DifficultySelect(MainController owner, MainController.MainControllerStates state)
			: base(owner, state)
		{
		}

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.ChallengeMenuScreen,
                (obj) =>
                {
                    UIScreenChallengeMenu param = obj as UIScreenChallengeMenu;
                    // The previous state is the one just left, so the flag is true only when the
                    // machine came here straight from Intro.
                    param.Init(_fsmRef.GetPreviousStateID() == MainController.MainControllerStates.Intro);
                }
            );

            System.GC.Collect();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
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
