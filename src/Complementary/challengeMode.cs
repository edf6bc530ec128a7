/*
 * State of the main machine for a challenge-mode chapter run. If ChapterName is empty, entering
 * does nothing; otherwise it swaps menu audio for level audio, sets up ChallengeModeController for
 * that chapter and resets both target-direction inputs. Update ticks the controller and asks the
 * owner to pause on the Pause action. Exit cleans up the controller, puts its machine in None,
 * frees memory and reloads menu audio.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class ChallengeMode : State<MainController, MainController.MainControllerStates>
	{
        public ChallengeMode(MainController owner, MainController.MainControllerStates state)
            : base(owner, state)
        {
        }

		public override void Enter()
		{
            if (_owner.ChapterName == string.Empty)
            {
                return;
            }

            AudioManager.UnloadMenu();
            AudioManager.LoadLevelGeneral();

            ChallengeModeController.Instance.Initialize(_owner.ChapterName, false);

		    StatusManager.GetChapterData(_owner.ChapterName);
            GameInput.ResetValue(InputValueType.LeftTargetDirection);
            GameInput.ResetValue(InputValueType.RightTargetDirection);
        }

		public override void Exit()
		{
            ChallengeModeController.Instance.CleanUp();
            ChallengeModeController.Instance.GetFSMRef().SwitchState(ChallengeModeController.ChallengeControllerStates.None);

            StatusManager.CleanupScoreManager();
            System.GC.Collect();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();


            AudioManager.UnloadLevelGeneral();
            AudioManager.LoadMenu();
        }

		public override void Update()
		{
		    ChallengeModeController.Instance.Update();

			if (GameInput.GetActionOn(InputActionType.Pause))
			{
				_owner.PauseGameplay();
			}
		}
	}
}
