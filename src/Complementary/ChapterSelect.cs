/*
 * State of the main controller's machine that, on entry, shows the story menu screen, runs two
 * garbage collections, unloads unused assets and starts the menu music; its Exit and Update do
 * nothing.
 */
using UnityEngine;
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class ChapterSelect : State<MainController, MainController.MainControllerStates>
	{
        public ChapterSelect(MainController owner, MainController.MainControllerStates state)
            : base(owner, state)
        {
        }

		public override void Enter()
		{
            UIManagerGame.Instance.ShowUI(UIScreenType.StoryMenuScreen);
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
