/*
 * State of the main machine that starts a load on entry and acts on the loader's result each
 * frame, once the loader is idle and no dialog is showing. SUCCESS moves on to Intro. NOT_OWNER,
 * CORRUPT_DATA and NO_FREE_SPACE each open a dialog whose callback clears isUIOn and then reloads,
 * saves, or resets and saves. The next idle frame then reads the new State.
 */
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;


namespace TelmeLor.Complementary
{
	public class LoadSave : State<MainController, MainController.MainControllerStates>
	{
        /// <summary>
        /// Keeps an open dialog from being shown again on every frame.
        /// </summary>
        private bool isUIOn;
        /// <summary>
        /// Set once by Proceed so SUCCESS is not acted on again after the switch.
        /// </summary>
        private bool _switching;

		public LoadSave(MainController owner, MainController.MainControllerStates state)
			: base(owner, state)
		{
		}

		public override void Enter()
		{
            SaveUtility.LoadGameData();
        }

		public override void Exit()
		{
		}


		public override void Update()
		{
            if (isUIOn == false && SaveUtility.Instance.IsBusy == false && _switching == false)
            {
                switch (SaveUtility.Instance.State)
                {
                    case LoadSaveState.NOT_OWNER:
                    {
                        isUIOn = true;
                        UIManagerGame.Instance.ShowUI(UIScreenType.DialogOKScreen,
                            (obj) =>
                            {
                                UIScreenDialogOK param = obj as UIScreenDialogOK;
                                param.Init("SYSTEM_MESSAGE_4", "GLOBAL_OK", NotOwnerCallback);
                            }
                        );
                        
                    }
                    break;
                    case LoadSaveState.CORRUPT_DATA:
                    {
                        isUIOn = true;
                        UIManagerGame.Instance.ShowUI(UIScreenType.DialogYesNoScreen,
                            (obj) =>
                            {
                                UIScreenDialogYesNo param = obj as UIScreenDialogYesNo;
                                param.Init("SYSTEM_MESSAGE_7", "SYSTEM_OPTION_1", "SYSTEM_OPTION_3", CorruptedCallback);
                                
                            }
                        );
                    }
                    break;
                    case LoadSaveState.SUCCESS:
                    {
                        Proceed();
                    }
                    break;
                    case LoadSaveState.NO_FREE_SPACE:
                    {
                        isUIOn = true;
                        SystemMessageCenter.ShowSaveDataDialogNoSaveDead(NoSpaceCallback);
                    }
                    break;
                }
            }
		}

        void NotOwnerCallback()
        {
            isUIOn = false;
            StatusManager.Instance.ResetAndSave();

        }

        /// <summary>
        /// true reloads the save; false resets progress to defaults and saves.
        /// </summary>
        void CorruptedCallback(bool result)
        {
            isUIOn = false;

            if (result)
            {
                SaveUtility.LoadGameData();
            }
            else
            {
                StatusManager.Instance.ResetAndSave();
            }

        }

        void NoSpaceCallback()
        {
            isUIOn = false;
            // Tries the save again; the next idle frame reads its new State.
            SaveUtility.SaveGameData();
        }

        void Proceed()
        {
            _switching = true;
            // TagLine reads this flag to set up its screen and to decide whether to play its
            // delayed sound.
            _owner.isTagLineBegin = true;
            AudioManager.SetSettingsVolume();
            _owner.GetFSMRef().SwitchState(MainController.MainControllerStates.Intro);
        }
	}
}
