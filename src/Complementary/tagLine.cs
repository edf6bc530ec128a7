/*
 * State of the main machine that shows the tag line screen, passing it the owner's isTagLineBegin
 * flag. LoadSave sets that flag to true during start-up.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class TagLine : State<MainController, MainController.MainControllerStates>
	{
        GeneralTimer timer = new GeneralTimer();

		public TagLine(MainController owner, MainController.MainControllerStates state)
			:base(owner, state)
		{
		}

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.TagLineScreen,
                (obj) => 
                {
                    UIScreenTagLine param = obj as UIScreenTagLine;
                    param.Init(_owner.isTagLineBegin);
                }
            );

            // Only when the flag is false does it start a 0.7-second timer whose callback plays
            // the level 9 end sound.
            if (!_owner.isTagLineBegin)
		    {
                timer.Start(0.7f, (obj) =>
                {
                    AudioManager.PlayLevel9End();
                });
            }
        }

		public override void Exit()
		{
		}

		public override void Update()
		{
		}
	}
}
