/*
 * State of the main machine that plays the intro movie, then switches to Intro. A Start press ends
 * the movie at once only if the save allows skipping. Otherwise it ends when playback stops after
 * the 3-second lock timer. Exit allows skipping from then on, swaps cinematic audio for menu audio
 * and saves.
 */
using TelmeLor.Framework;
using TelmeLor.Framework.FSM;

namespace TelmeLor.Complementary
{
	public class MainScreen : State<MainController, MainController.MainControllerStates>
	{
        /// <summary>
        /// Blocks the end-of-playback check for 3 seconds after entry.
        /// </summary>
        GeneralTimer movieStartLockTimer = new GeneralTimer(true);
        UIScreenMovie movieScreen;
        // intro movie

		public MainScreen(MainController owner, MainController.MainControllerStates state)
			: base(owner, state)
		{
		}

		public override void Enter()
		{
            movieScreen = UIManagerGame.Instance.ShowUI(UIScreenType.MovieScreen) as UIScreenMovie;
            movieScreen.Play();
            movieStartLockTimer.Start(3f);

            AudioManager.PlayIntroMovieMusic();
            AudioManager.LoadCinematic();
        }

		public override void Exit()
		{
            StatusManager.SetCanSkipIntro(true);

            movieScreen = null;
            AudioManager.UnloadCinematic();
            AudioManager.LoadMenu();
            SaveUtility.SaveGameData();
        }


		public override void Update()
		{
			if (StatusManager.CanSkipIntro() && GameInput.GetActionOn(InputActionType.Start) && movieScreen != null)
			{
				EndMovieScreen();
			}

            // Needs the lock timer no longer running and a movie that has started, so the check
            // cannot fire before playback begins.
            if (!movieStartLockTimer.IsStarted && movieScreen != null && movieScreen.IsStarted() && !movieScreen.IsPlaying())
            {
                EndMovieScreen();
            }
		}

        void EndMovieScreen()
        {
            SaveUtility.SaveGameData();
            movieScreen.Stop();
            movieStartLockTimer.Reset();
            UIManagerGame.Instance.HideUI(movieScreen);
            // Cleared before the switch so neither Update check can end the movie a second time.
            movieScreen = null;
            GetOwner()._mainControllerFSM.SwitchState(MainController.MainControllerStates.Intro);
        }
	}
}
