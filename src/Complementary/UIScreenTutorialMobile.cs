/*
 * Tutorial screen that plays a sequence of fading images through UIImageFade and then hides
 * itself. Callers pass an end callback and a back-button choice to Init before the screen is
 * shown. When the bring-in ends, Play starts the fade sequence. When that finishes, a timer waits
 * TutorialEndWaitTime and then TerminateSequence stops the fade and asks UIManagerGame to hide the
 * screen. Once the dismiss completes, the stored callback runs. The Start action skips a frame,
 * and Back ends the tutorial early only when a back button was requested.
 */
using System;
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenTutorialMobile : UIScreen 
    {
        #region Attributes

        //the container for stuff that displays the images

        public UIImageFade imageFadeRef;
        
        //index of the current image
        private int currentTutorialIndex;
        //bool to check whether the cut scene has started
        public bool IsStarted;

        //time between each frame
        public float TimeBetweenFrames;

        /// <summary>
        /// Copied into imageFadeRef only in the first InitOnce, so later changes to this and
        /// TimeBetweenFrames do not reach the fader.
        /// </summary>
        public float FadeTime;
        private System.Action _endCallback;
        //time to wait for screen to disappear
        public float TutorialEndWaitTime;
        //timer for waiting for tutorial to end
        private GeneralTimer endWaitTimer = new GeneralTimer();

		//references to show or hide back button
		public GameObject backButton;
		
		/// <summary>
		/// Decides whether OnBack ends the sequence.
		/// </summary>
		private bool _hasBackButton;
        #endregion

        #region Derived Functions

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                imageFadeRef.fadeOutTime = FadeTime;
                imageFadeRef.waitTime = TimeBetweenFrames;

            }

            base.InitOnce();
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Update()
        {
            // Skipping is ignored while the screen is dismissing or its controls are inactive.
            if (!isInDismissProcess && isControlActive)
            {
				if (GameInput.GetActionOn(InputActionType.Start))
                {
                    imageFadeRef.SkipFrame();
                }
            }

            base.Update();
        }

        #endregion

        /// <summary>
        /// This overload takes arguments and does not call the base Init. It must run before the
        /// screen is shown, because OnDismissEnd and OnBack read what it stores.
        /// </summary>
        public void Init(System.Action endCallback, bool hasBackbutton)
        {
            _endCallback = endCallback;
			
			backButton.SetActive(hasBackbutton);
			_hasBackButton = hasBackbutton;
        }

        public override void OnBringInEnd()
        {
            Play();
            base.OnBringInEnd();
        }

        #region Main Functions

        /// <summary>
        /// Play this instance.
        /// </summary>
        private void Play()
        {
            currentTutorialIndex = 0;
            IsStarted = true;

            imageFadeRef.Play(FadeEndCallback);

        }


        private void FadeEndCallback()
        {
			// The timer's own argument is ignored; the lambda only calls TerminateSequence.
			endWaitTimer.Start(TutorialEndWaitTime,(obj) => TerminateSequence());
        }

        /// <summary>
        /// Terminates the sequence.
        /// </summary>
        public void TerminateSequence()
        {
            // The timer and a Back press can both reach this. The IsStarted check lets only the
            // first call stop the fade and hide the screen.
            if(!IsStarted)
            {
                return;
            }

            // Cancels any pending wait so an early end is not followed by a second termination.
            endWaitTimer.Reset();

            IsStarted = false;

            imageFadeRef.Stop();

            SingletonBase<UIManagerGame>.Instance.HideUI(this,null);

        }

        public override void OnDismissEnd()
        {
            if(_endCallback != null)
            {
                _endCallback();
            }

            base.OnDismissEnd();
        }


		protected override void OnBack()
		{
			// Without a requested back button, Back still goes to the base handler but leaves the
			// sequence running.
			if(_hasBackButton)
			{
				TerminateSequence();
			}
			
			base.OnBack();
		}
		
        #endregion

        public override void Cleanup()
        {
            // Stops the wait timer so it cannot call TerminateSequence after cleanup.
            endWaitTimer.Reset();
            
            base.Cleanup();
        }


    }
}
