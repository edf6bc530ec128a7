/*
 * Runs a one-shot mobile tutorial. Play shows the mobile tutorial screen, gives it a private
 * callback, blocks pausing and marks the tutorial completed. When the screen calls that callback,
 * the caller's end action runs, pausing is allowed again and the started flag clears. Stop asks
 * the screen to end its sequence, and Cleanup returns the screen to the UI manager.
 */
using UnityEngine;
using System;

namespace TelmeLor.Complementary
{
		public class TutorialManagerMobile : SingletonMonoBase<TutorialManagerMobile>
		{
				private UIScreenTutorialMobile _tutorialUIScreen = null;
				private bool IsStarted = false;
				private Action _endCallback;
				public void Play (Action endCallback , bool hasBackButton = false)
				{
						// A second Play while started is ignored, so the first end callback is
						// kept.
						if (IsStarted) return;

						_endCallback = endCallback; 

						if (_tutorialUIScreen == null)
						{
								_tutorialUIScreen = SingletonBase<UIManagerGame>.Instance.ShowUI (UIScreenType.TutorialScreenMobile) as UIScreenTutorialMobile;
								_tutorialUIScreen.Init (sendCallback , hasBackButton);
						}
			
						IsStarted = true;

						SingletonMonoBase<MainController>.Instance.canPause = false;
						
						//mark the tutorial as completed
						StatusManager.SetTutorialCompleted();
				}

				public void Stop()
				{
						if (!IsStarted) return;

						if (_tutorialUIScreen != null)
						{
								_tutorialUIScreen.TerminateSequence();
						}
				}

				private void sendCallback()
				{ 
						if (_endCallback != null)
						{
								_endCallback ();
						}

						if (_tutorialUIScreen != null)
						{
								// The reference is only dropped here; the screen goes back to the
								// UI manager solely through Cleanup.
								_tutorialUIScreen = null;
						}

						SingletonMonoBase<MainController>.Instance.canPause = true;
						IsStarted = false;
				}

				public override void Cleanup ()
				{
						if (_tutorialUIScreen != null)
						{
								SingletonBase<UIManagerGame>.Instance.OnRecycleUI (_tutorialUIScreen);
								_tutorialUIScreen = null;
						}

						IsStarted = false;

						base.Cleanup ();
				}

		}
}
