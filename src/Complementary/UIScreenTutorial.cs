/*
 * Tutorial overlay screen that shows stick-input hints. InitOnce instantiates a tutorial scene
 * prefab and a "great" feedback animation under this screen and hides every tutorial object.
 * PlayTutorial then moves the scene object to one of six marker transforms and, through
 * TutorialAnimationHelper, chooses which stick animations play or which dedicated tutorial object
 * to show. StopTutorial and DeactivateAllTutorials undo this, and Cleanup resets the timer, the
 * light and the feedback animation. The scene object is shown and hidden mainly by fading its
 * UITweenAlpha rather than only by activating it.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenTutorial : UIScreen
    {
        /// <summary>
        /// Named anchor points; getMarkerTransform maps each one to one of the marker Transform
        /// fields.
        /// </summary>
        public enum MarkerPositions
        {
            LeftDown,
            RightDown,
            LeftUp,
            RightUp,
            MiddleDown,
            MiddleUp
        }

        public bool DebugMode;

        public Light TutorialLight;

        public GameObject GreatAnimationPrefab;
        /// <summary>
        /// Runtime copy of GreatAnimationPrefab, shown by PlayGreatAnimation and hidden again by
        /// _animationTimer or by Cleanup.
        /// </summary>
        private GameObject _greatAnimation;
        private GeneralTimer _animationTimer;

		public GameObject PushRStickToOutside;
		public GameObject PushLStickToOutside;
		public GameObject RollingSticksToOutside;
		public GameObject Skywrite;
		public GameObject InvertAxisTutorial;

        public GameObject _tutorialPrefab;
        /// <summary>
        /// Instance of _tutorialPrefab; Cleanup clears this reference and PlayTutorial restores it
        /// from _prefAlphaController.
        /// </summary>
        private GameObject _tutorialSceneObj;
        private TutorialAnimationHelper _helper;
        /// <summary>
        /// Alpha tween on the instantiated tutorial scene; fading it is how the scene is shown and
        /// hidden.
        /// </summary>
        private UITweenAlpha _prefAlphaController;

        public GameObject DragonBasicTut;
        public GameObject DragonMirrorTut;

        public Transform LeftDownMarker;
        public Transform RightDownMarker;
        public Transform MiddleDownMarker;
        public Transform MiddleUpMarker;
        public Transform LeftUpMarker;
        public Transform RightUpMarker;

        
        public override void InitOnce ()
		{
			if (!isInitOnceDone)
			{
                if (DebugMode)
                {
                    // Returns before base.InitOnce is reached, so in debug mode no scene object,
                    // helper, feedback animation or timer is created.
                    return;
                }
                // Spawned at the world origin with this screen's rotation; setting the parent
                // afterwards keeps that world pose.
                _tutorialSceneObj = Instantiate (_tutorialPrefab, Vector3.zero, transform.rotation) as GameObject;
                _tutorialSceneObj.transform.parent = transform;
                _prefAlphaController = _tutorialSceneObj.GetComponent<UITweenAlpha>();
                // A near-instant fade to 0 so that the tutorial scene starts invisible while
                // staying active.
                _prefAlphaController.Tween(0, 0.01f, TweenType.Linear);
				PushLStickToOutside.SetActive (false);
				PushRStickToOutside.SetActive (false);
                RollingSticksToOutside.SetActive(false);
                DragonBasicTut.SetActive(false);
            	DragonMirrorTut.SetActive(false);
				Skywrite.SetActive (false);
			    InvertAxisTutorial.SetActive (false);
                // Animation helper on the scene object; every stick and dragon animation in
                // playUsingHelper goes through it.
                _helper = _tutorialSceneObj.GetComponent<TutorialAnimationHelper> ();
                _greatAnimation = Instantiate (GreatAnimationPrefab, Vector3.zero, GreatAnimationPrefab.transform.rotation) as GameObject;
                _greatAnimation.transform.parent = transform;
                // Copied after parenting so that the prefab's local offset applies relative to
                // this screen rather than to the world origin.
                _greatAnimation.transform.localPosition = GreatAnimationPrefab.transform.localPosition;
                _greatAnimation.SetActive(false);
			    _animationTimer = new GeneralTimer ();
            }
			base.InitOnce ();
		}

        /// <summary>
        /// Init turns the tutorial light on, and Cleanup turns it off again.
        /// </summary>
        public override void Init()
        {
            turnOnLight();

            base.Init();
        }

        /// <summary>
        /// Shows the feedback animation for the given number of seconds; the activeSelf check
        /// ignores calls while it is already showing, so the timer is not restarted.
        /// </summary>
        public void PlayGreatAnimation(float time)
        {
            if (_greatAnimation.activeSelf)
            {
                return;
            }
            _greatAnimation.SetActive(true);
            _greatAnimation.GetComponent<FadeOutObjectTime>().DoFadeIn();
            
            // When the timer ends, OnAnimationTimerEnd hides the object again.
            _animationTimer.Start(time, OnAnimationTimerEnd);
        }

        /// <summary>
        /// Timer callback; it does not use the GeneralTimer argument.
        /// </summary>
        void OnAnimationTimerEnd(GeneralTimer obj)
        {
            _greatAnimation.SetActive(false);
        }

        public void PlayTutorial(TutorialManager.TutorialID id, Vector3 position)
        {

        }

        public void PlayTutorial(TutorialManager.TutorialID id, MarkerPositions position)
        {
            // Re-activated because DeactivateAllTutorials turns this object off; it then fades to
            // full alpha over one second.
            _prefAlphaController.gameObject.SetActive(true);
            _prefAlphaController.Tween(1, 1f, TweenType.Linear);
            // Cleanup sets _tutorialSceneObj to null, so it is restored here from the alpha
            // controller, which sits on that same object.
            _tutorialSceneObj = _prefAlphaController.gameObject;
            Transform marker = getMarkerTransform(position);

            // An unmapped position leaves the scene fading in at its previous place, and no helper
            // animation is started.
            if (marker == null)
            {
                return;
            }
            _tutorialSceneObj.transform.position = marker.position;

            playUsingHelper(id);
        }

        /// <summary>
        /// Returns null for any value not listed in MarkerPositions.
        /// </summary>
        private Transform getMarkerTransform(MarkerPositions position)
        {
            Transform target = null;
            switch (position)
            {
                case MarkerPositions.LeftDown: target = LeftDownMarker; break;
                case MarkerPositions.RightDown: target = RightDownMarker; break;
                case MarkerPositions.LeftUp: target = LeftUpMarker; break;
                case MarkerPositions.RightUp: target = RightUpMarker; break;
                case MarkerPositions.MiddleDown: target = MiddleDownMarker; break;
                case MarkerPositions.MiddleUp: target = MiddleUpMarker; break;
            }

            return target;
        }

        /// <summary>
        /// Picks animations per tutorial ID. Bird IDs drive the blue stick and set the orange one
        /// inactive, and fish IDs do the opposite. Both and Green IDs drive both sticks, and the
        /// mixed IDs pair blue with the bird direction and orange with the fish direction. An ID
        /// with no case does nothing.
        /// </summary>
        private void playUsingHelper(TutorialManager.TutorialID id)
        {
            switch (id)
            {
                case TutorialManager.TutorialID.BirdTutorialUp:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.FullUp);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.BirdTutorialUpMiddle:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.UpMiddle);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.BirdTutorialMiddleUp:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.MiddleUp);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.BirdTutorialDownMiddle:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.DownMiddle);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.BirdTutorialMiddleDown:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.MiddleDown);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.BirdTutorialDown:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.FullDown);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;

                case TutorialManager.TutorialID.FishTutorialUp:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.FullUp);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.FishTutorialUpMiddle:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.UpMiddle);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.FishTutorialMiddleUp:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.MiddleUp);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.FishTutorialMiddleDown:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.MiddleDown);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.FishTutorialDownMiddle:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.DownMiddle);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;
                case TutorialManager.TutorialID.FishTutorialDown:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.FullDown);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    break;

                case TutorialManager.TutorialID.BothTutorialUp:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.FullUp);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.FullUp);
                    break;
                case TutorialManager.TutorialID.BothTutorialDown:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.FullDown);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.FullDown);
                    break;

                case TutorialManager.TutorialID.GreenTutorialUp:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.GreenUp);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.GreenUp);
                    break;
                case TutorialManager.TutorialID.GreenTutorialDown:
                    _helper.ActivateBody();
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.GreenDown);
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.GreenDown);
                    break;


                // Blue follows the bird, which goes up, and orange follows the fish, which goes
                // down, matching the single-animal cases above.
                case TutorialManager.TutorialID.BothTutorialFishDownBirdUp:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.FullUp);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.FullDown);
                    break;
                case TutorialManager.TutorialID.BothTutorialFishUpBirdDown:
                    _helper.ActivateBody();
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.FullDown);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.FullUp);
                    break;

                // Dragon tutorials hide the stick body and instead run the helper's dragon
                // animation together with a dedicated overlay object.
                case TutorialManager.TutorialID.DragonTutorialLRUD:
                    _helper.DeactivateBody();
                    _helper.PlayDragonBasic();
                    DragonBasicTut.SetActive(true);
                    break;
                case TutorialManager.TutorialID.DragonTutorialMirrorStick:
                _helper.DeactivateBody();
                    _helper.PlayDragonMirror();
                    DragonMirrorTut.SetActive(true);
		            break;
				// Push-out hints follow the same colour rule: blue for the bird and orange for the
				// fish.
				case TutorialManager.TutorialID.BirdTutorialPushOut:
					_helper.ActivateBody ();
					_helper.PlayBlueStickAnimation (TutorialAnimationHelper.StickAnimation.PushOut);
					_helper.PlayOrangeStickAnimation (TutorialAnimationHelper.StickAnimation.Inactive);
					break;
				case TutorialManager.TutorialID.FishTutorialPushOut:
					_helper.ActivateBody ();
					_helper.PlayOrangeStickAnimation (TutorialAnimationHelper.StickAnimation.PushOut);
					_helper.PlayBlueStickAnimation (TutorialAnimationHelper.StickAnimation.Inactive);
					break;
			    // Hides the stick body, halts any dragon animation and shows a standalone object,
			    // which StopTutorial hides again.
			    case TutorialManager.TutorialID.SkywriteTutorial:
			        _helper.DeactivateBody();
			        _helper.StopDragonAnimations();

                    Skywrite.SetActive(true);
			        break;
                // Works like the skywrite case, but only DeactivateAllTutorials (and InitOnce)
                // turn this object off; StopTutorial's default branch leaves it active.
                case TutorialManager.TutorialID.InvertAxisTutorial:
			        _helper.DeactivateBody();
			        _helper.StopDragonAnimations();
			        InvertAxisTutorial.SetActive(true);
			        break;
            }
        }

		/// <summary>
		/// The left flag chooses the left-stick push hint, otherwise the right one; the other hint
		/// is left as it is.
		/// </summary>
		public void PlayPushSticksToOutside(bool left)
		{
			if(left)
			{
				PushLStickToOutside.SetActive (true);
			}
			else
			{
				PushRStickToOutside.SetActive (true);
			}
		}

        /// <summary>
        /// Apart from InitOnce and DeactivateAllTutorials, only this pair of methods toggles the
        /// rolling hint object.
        /// </summary>
        public void PlayRollingTutorial()
        {
            RollingSticksToOutside.SetActive(true);
        }

        public void StopRollingTutorial()
        {
            RollingSticksToOutside.SetActive(false);
        }

		public void StopPushSticksToOutside(bool left)
		{
			if(left)
			{
				PushLStickToOutside.SetActive (false);
			}
			else
			{
				PushRStickToOutside.SetActive (false);
			}
		}

        public void PlayTutorial(TutorialManager.TutorialID id)
        {
            

        }

        /// <summary>
        /// Skywrite only hides its own object and leaves the scene visible. Every other ID sets
        /// both sticks inactive, fades the scene to alpha 0 over one second and hides both dragon
        /// overlays.
        /// </summary>
        public void StopTutorial(TutorialManager.TutorialID id)
        {
            switch (id)
            {
				case TutorialManager.TutorialID.SkywriteTutorial:
					Skywrite.SetActive (false);
					break;
                default:
                    _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
                    _prefAlphaController.Tween(0, 1f, TweenType.Linear);
                    DragonBasicTut.SetActive(false);
                    DragonMirrorTut.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Stops everything at once: unlike StopTutorial, it deactivates the scene object outright
        /// instead of fading it, and it turns off every standalone tutorial object.
        /// </summary>
        public void DeactivateAllTutorials()
        {
            _helper.PlayBlueStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
            _helper.PlayOrangeStickAnimation(TutorialAnimationHelper.StickAnimation.Inactive);
            _prefAlphaController.gameObject.SetActive(false);
            PushLStickToOutside.SetActive(false);
            PushRStickToOutside.SetActive(false);
            DragonBasicTut.SetActive(false);
            DragonMirrorTut.SetActive(false);
            RollingSticksToOutside.SetActive(false);
            Skywrite.SetActive(false);
			InvertAxisTutorial.SetActive (false);
        }

        /// <summary>
        /// TutorialLight is optional; both light helpers do nothing when it is unassigned.
        /// </summary>
        private void turnOnLight()
        {
            if (TutorialLight != null)
            {
                TutorialLight.gameObject.SetActive(true);
            }
        }

        private void turnOffLight()
        {
            if (TutorialLight != null)
            {
                TutorialLight.gameObject.SetActive(false);
            }
        }

        public override void Cleanup()
        {
            // Clears the scene reference, which PlayTutorial restores, resets the feedback timer
            // and hides the feedback animation if PlayGreatAnimation left it showing.
            _tutorialSceneObj = null;
            _animationTimer.Reset();
            turnOffLight();
            if (_greatAnimation.activeSelf)
            {
                _greatAnimation.SetActive(false);
            }
            base.Cleanup();
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}
