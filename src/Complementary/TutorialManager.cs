using UnityEngine;

namespace TelmeLor.Complementary
{
		/// <summary>
		/// Serializable so the Unity inspector can edit the settings; the constructor zeroes every
		/// field, so a new instance has no effect until values are assigned.
		/// </summary>
		[System.Serializable]
		public class BloomWrapper
		{
				[SerializeField] public  float BloomIntensity;
				[SerializeField] public  float 	BloomThreshold;
				[SerializeField] public  float 	BlurSize;
				[SerializeField] public  int BlurIterations;

				public BloomWrapper ()
				{
						BloomIntensity = 0;
						BloomThreshold = 0;
						BlurSize = 0;
						BlurIterations = 0;
				}
		}

		/// <summary>
		/// Serializable inspector holder for one vignette value, which starts at zero.
		/// </summary>
		[System.Serializable]
		public class VignetteWrapper
		{
				[SerializeField] public  float VignetteIntensity;

				public VignetteWrapper ()
				{
						VignetteIntensity = 0; 
				}
		}

		//avilable tutorial 
		public class TutorialManager : SingletonMonoBase<TutorialManager>
		{
				public enum TutorialID
				{
						None = 0, 
						BirdTutorialUp,
						BirdTutorialDown,
						BirdTutorialDownMiddle,
						BirdTutorialUpMiddle,
						BirdTutorialMiddleUp,
						BirdTutorialMiddleDown,

						FishTutorialUp,
						FishTutorialDown,
						FishTutorialDownMiddle,
						FishTutorialUpMiddle,
						FishTutorialMiddleUp,
						FishTutorialMiddleDown,

						BothTutorialFishUpBirdDown,
						BothTutorialFishDownBirdUp,

						BothTutorialUp,
						BothTutorialDown,
						BothTutorialStretched,
			
						GreenTutorialUp,
						GreenTutorialDown,
		
						DragonTutorialLeftStretched,
						DragonTutorialRightStretched,
						DragonTutorialBothStretched,

						DragonTutorialLeftTurn,
						DragonTutorialRightTurn,
		
						DragonTutorialUp,
						DragonTutorialDown,
						
						DragonTutorialBoost,
						
						DragonTutorialLR,
						DragonTutorialUD,
						DragonTutorialLRUD,
						
						DragonTutorialMirrorStick,
            
            BirdTutorialPushOut,
						FishTutorialPushOut,

						SkywriteTutorial,
						
						InvertAxisTutorial,

				}

				private bool _initialized = false;
				private TutorialID _currentTutorial = TutorialID.None;
				private TutorialID _previousTutorial = TutorialID.None;
				private UIScreenTutorial _tutorialUIScreen;

				/// <summary>
				/// Gets the initialized reference only once.
				/// </summary>
				public override void InitOnce ()
				{
						// Resets the flag only on the first InitOnce call, so Initialize still has
						// to run before any tutorial call does anything.
						if (!isInitOnceDone) {
								_initialized = false;
						}
		
						base.InitOnce ();
				}

				//initial references
				public override void Init ()
				{
						base.Init ();
				}

				/// <summary>
				/// Init the specified Tutorial
				/// </summary>
				public void Initialize ()
				{
						// if it is already initialized, no need to do again
						if (_initialized) {
								return;
						}

						// The screen is requested only while no reference is held, so repeated
						// Initialize calls after Cleanup do not stack extra tutorial screens.
						if (_tutorialUIScreen == null) {
								_tutorialUIScreen = SingletonBase<UIManagerGame>.Instance.ShowUI (UIScreenType.TutorialScreen) as UIScreenTutorial;
						}

						_initialized = true;

						_currentTutorial = TutorialID.None;
						_previousTutorial = TutorialID.None;
				}

				public bool IsInitialized ()
				{
						return _initialized;
				}
		
				/// <summary>
				/// Deinit all the tutorial.
				/// </summary>
				public override void Cleanup ()
				{
						// Cleanup before Initialize returns early and leaves the base cleanup
						// uncalled.
						if (!_initialized)
								return;

						//deactivate the tutorials
						DeactivateAllTutorials ();

						_currentTutorial = TutorialID.None;		
						_previousTutorial = TutorialID.None;
			
						if (_tutorialUIScreen != null) {
								SingletonBase<UIManagerGame>.Instance.OnRecycleUI (_tutorialUIScreen);
								_tutorialUIScreen = null;
						}

						_initialized = false;

						base.Cleanup ();
				}

				/// <summary>
				/// Plays the tutorial at the specified position.
				/// </summary>
				/// <param name="id">Tutorial ID.</param>
				/// <param name="position">Spawn Tutorial Position.</param>
				public void PlayTutorial (TutorialID id, Vector3 position)
				{		
						//if not init, return 
						if (!_initialized) {
								return;
						}

						//stop the other tutorial
						StopTutorial (_currentTutorial);
			
						_previousTutorial = _currentTutorial;
						_currentTutorial = id;
			
						_tutorialUIScreen.PlayTutorial (id, position);
				}
		
				/// <summary>
				/// Plays the great animation.
				/// </summary>
				/// <param name="time">Time.</param>
				public void PlayGreatAnimation (float time)
				{
						//if not init, return 
						if (!_initialized) {
								return;
						}

						AudioManager.PlayGreatSound ();
				}

				/// <summary>
				/// Plays the tutorial at the specific position.
				/// </summary>
				/// <param name="id">Tutorial ID.</param>
				/// <param name="position">Tutorial Spawn Position.</param>
				public void PlayTutorial (TutorialID id, UIScreenTutorial.MarkerPositions position = UIScreenTutorial.MarkerPositions.MiddleDown)
				{
						//if not init, return
						if (!_initialized) {		
								return;
						}
			
						// Unlike the Vector3 overload, previous is set before stopping, and
						// StopTutorial then overwrites it with the same id, so both overloads
						// leave the same result.
						_previousTutorial = _currentTutorial;
						StopTutorial (_currentTutorial);
						_currentTutorial = id;
			
						_tutorialUIScreen.PlayTutorial (id, position);
				}

				/// <summary>
				/// Stop the Specified the Tutorial by ID.
				/// </summary>
				/// <param name="id">Tutorial ID.</param>
				public void StopTutorial (TutorialID id)
				{
						//if nothing is playing, return
						if (_currentTutorial == TutorialID.None)
								return;
			 
						//stop the specified one 
						if (_currentTutorial != id)
								return;
			
						_tutorialUIScreen.StopTutorial (id);

						_previousTutorial = _currentTutorial;
						_currentTutorial = TutorialID.None;
				}

				/// <summary>
				/// Plaies the push sticks to outside.
				/// </summary>
				/// <param name="isLeft">Is left.</param>
				public void PlayPushSticksToOutside (bool isLeft)
				{
						//if not init, return
						if (!_initialized) {		
								return;
						}
			 
						_tutorialUIScreen.PlayPushSticksToOutside (isLeft);
				}

				/// <summary>
				/// Stops the push sticks to outside.
				/// </summary>
				/// <param name="isLeft">Is left.</param>
				public void StopPushSticksToOutside (bool isLeft)
				{
						//if not init, return
						if (!_initialized) {		
								return;
						}
			 
						_tutorialUIScreen.StopPushSticksToOutside (isLeft);
				}

				/// <summary>
				/// Stops the current tutorial.
				/// </summary>
				public void StopCurrentTutorial ()
				{
						// This stop does not check _initialized either; it depends on
						// DeactivateAllTutorials or Cleanup having cleared the id.
						if (_currentTutorial == TutorialID.None)
								return;
			
						_tutorialUIScreen.StopTutorial (_currentTutorial);

						_previousTutorial = _currentTutorial;
						_currentTutorial = TutorialID.None;
				}

				/// <summary>
				/// Deactivates all the tutorial.
				/// </summary>
				public void DeactivateAllTutorials ()
				{
						if (_tutorialUIScreen != null) {
								_tutorialUIScreen.DeactivateAllTutorials ();
						}

						// Both ids are cleared even when there is no screen, so the state stays
						// consistent after Cleanup.
						_currentTutorial = TutorialID.None;
						_previousTutorial = TutorialID.None;
				}

				/// <summary>
				/// Currents the tutorial playing.
				/// </summary>
				/// <returns>The tutorial playing.</returns>
				public TutorialID CurrentTutorialPlaying ()
				{
						return _currentTutorial;
				}

				/// <summary>
				/// Plays the rolling hint.
				/// </summary>
				public void PlayRollingHint ()
				{
						//if not init, return
						if (!_initialized) {		
								return;
						}


						_tutorialUIScreen.PlayRollingTutorial ();
				}

				/// <summary>
				/// Stops the rolling hint.
				/// </summary>
				public void StopRollingHint ()
				{
						//if not init, return
						if (!_initialized) {		
								return;
						}


						_tutorialUIScreen.StopRollingTutorial ();
				}

				//event 
				protected override void Awake ()
				{
						base.Awake ();
				}

				protected override void Start ()
				{
						base.Start ();
				}

		}
}
