/*
 * Drives a player-controlled bird: its target position comes from the right-side input, and a
 * small state machine picks which animation coroutine runs. SwitchState records the old state and
 * calls handleCurrentState, which stops every running coroutine and starts one for the new state.
 * One-shot states (Hit, Celebrate, the two darts) play one clip and then switch back to BaseState.
 * Fly and NotTouching loop forever, picking clips at random from their arrays.
 * handleModelEvolution swaps trails and, for levels 1, 3 and 5, reloads the fly clips and restarts
 * Fly. normalFly is shared between handleCurrentState and the looping coroutine.
 */
using UnityEngine;
using System.Collections;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class BirdController : PlayerController
	{
		/// <summary>
		/// CurrentState is the state whose animation coroutine is running; PreviousState is
		/// overwritten on every accepted switch, including a switch to None.
		/// </summary>
		public BirdState CurrentState;
		public BirdState PreviousState;
		/// <summary>
		/// State that the one-shot animations (Hit, Celebrate, darts) switch back to once their
		/// clip ends.
		/// </summary>
		public BirdState BaseState;
		/// <summary>
		/// Name of the clip most recently passed to CrossFade; Init resets it to empty.
		/// </summary>
		public string currentAnimationName;

		public enum BirdState
		{
			Fly,
			Aggressive,
			QuickUpDart,
			QuickDownDart,
			Hit,
			Celebrate,

			/// <summary>
			/// While in NotTouching, SwitchState ignores requests to enter Hit.
			/// </summary>
			NotTouching,

			/// <summary>
			/// SwitchState records None without starting any animation, so the next switch passes
			/// the same-state check even if it names the state that was running before.
			/// </summary>
			None
		}

		/// <summary>
		/// Index of the looping clip last chosen; set to 0 on entering Fly and replaced by a random
		/// pick after each clip in playAnimSeqNorm.
		/// </summary>
		int normalFly;

		public BirdController () : base()
		{
		}

		public override void InitOnce ()
		{
			// Only on a call made while isInitOnceDone is false are the level-1 clips installed
			// and Fly entered; base.InitOnce runs on every call.
			if (!isInitOnceDone) {
				NormalCycleAnimations = Level1Animations;
				SetBaseState (BirdState.Fly);
				SwitchState (BirdState.Fly);
			}

			base.InitOnce ();
		}

		public override void Init ()
		{
			// do start things
			SetBaseState (BirdState.Fly);
			// If the bird is already in Fly, SwitchState returns early, so the running fly loop is
			// not restarted.
			SwitchState (BirdState.Fly);
			SetRadius (6.0f);
			TurnOnInput ();

			currentAnimationName = string.Empty;
			base.Init ();
		}

		protected override Vector3 GetLerpTargetFromInput ()
		{
			// The right-side input direction, turned into a Vector3 by ToVector3(0), scaled by
			// movementRadius.
			return GameInput.GetRightTargetDirection ().ToVector3 (0) * movementRadius;
		}

		protected override float GetInputMagnitude ()
		{
			return GameInput.GetRightTargetMagnitude ();
		}

		public override void ResetPosition ()
		{
			// Resets x to 5 and y to 0 but keeps the current local z, so the bird's depth does not
			// change.
			transform.localPosition = new Vector3 (5, 0, transform.localPosition.z);
			transform.localRotation = Quaternion.identity;
		}

		protected override void PlaySwooshSound ()
		{
			AudioManager.PlayBirdSwooshSound ();
		}

		protected override void SwitchToQuickAnim (bool up)
		{
			// A running celebration is never interrupted by a dart; otherwise the direction flag
			// picks the up or the down dart.
			if (CurrentState == BirdState.Celebrate) {
				return;
			}
			else {
				if (up) {
					SwitchState (BirdState.QuickUpDart);
				}
				else {
					SwitchState (BirdState.QuickDownDart);
				}
			}
		}

		public void SwitchState (BirdState newState)
		{
			// None is stored without calling handleCurrentState, so no coroutine is stopped or
			// started.
			if (newState == BirdState.None) {
				PreviousState = CurrentState;
				CurrentState = newState;
				return;
			}

			// Asking for the current state again is ignored, so the animation already running is
			// not restarted.
			if (newState == CurrentState) {
				return;
			}

			// Hit is blocked only while the bird is NotTouching; from any other state it goes
			// through.
			if (newState == BirdState.Hit && CurrentState == BirdState.NotTouching) {
				return;
			}

			PreviousState = CurrentState;
			CurrentState = newState;
			handleCurrentState ();
		}

		public override void handleModelEvolution (ModelLevels newLevel, System.Action<int, int> onModelChange)
		{
			// Levels 1, 3 and 5 reload the looping clip set and force Fly again. Levels 2, 4 and 6
			// only change trails. Any other value just clears the trails before the base call.
			DeactivateAllTrailEvolutions ();
			switch (newLevel) {
			case ModelLevels.Level1:
				CurrentModelLevels = ModelLevels.Level1;
				activateTrails (trailLevel1);
				NormalCycleAnimations = null;
				NormalCycleAnimations = GetCurrentLevelAnimationClips ();

				// Going through None makes the following switch to Fly pass even while already
				// flying, so the new level's clips start at once.
				SwitchState (BirdState.None);
				SwitchState (BirdState.Fly);

				if (onModelChange != null) {
					onModelChange ((int)CurrentModelLevel - 1, (int)PreviousModelLevel - 1);
				}
				break;
			case ModelLevels.Level2:
				CurrentModelLevels = ModelLevels.Level2;
				activateTrails (trailLevel2);
				if (onModelChange != null) {
					onModelChange ((int)CurrentModelLevel - 1, (int)PreviousModelLevel - 1);
				}
				break;
			case ModelLevels.Level3:
				CurrentModelLevels = ModelLevels.Level3;
				activateTrails (trailLevel3);
				NormalCycleAnimations = null;
				NormalCycleAnimations = GetCurrentLevelAnimationClips ();

				SwitchState (BirdState.None);
				SwitchState (BirdState.Fly);

				if (onModelChange != null) {
					onModelChange ((int)CurrentModelLevel - 1, (int)PreviousModelLevel - 1);
				}
				break;
			case ModelLevels.Level4:
				CurrentModelLevels = ModelLevels.Level4;
				activateTrails (trailLevel4);
				if (onModelChange != null) {
					onModelChange ((int)CurrentModelLevel - 1, (int)PreviousModelLevel - 1);
				}
				break;
			case ModelLevels.Level5:
				CurrentModelLevels = ModelLevels.Level5;
				activateTrails (trailLevel5);
				NormalCycleAnimations = null;
				NormalCycleAnimations = GetCurrentLevelAnimationClips ();

				SwitchState (BirdState.None);
				SwitchState (BirdState.Fly);

				if (onModelChange != null) {
					onModelChange ((int)CurrentModelLevel - 1, (int)PreviousModelLevel - 1);
				}
				break;
			case ModelLevels.Level6:
				CurrentModelLevels = ModelLevels.Level6;
				activateTrails (trailLevel5);
				if (onModelChange != null) {
					onModelChange ((int)CurrentModelLevel - 1, (int)PreviousModelLevel - 1);
				}
				break;
			default:
				break;
			}

			base.handleModelEvolution (newLevel, onModelChange);
		}

		void handleCurrentState ()
		{
			// StartCoroutine cannot run on an inactive object, so in that case the state is
			// recorded but no animation starts.
			if (!gameObject.activeSelf) {
				return;
			}

			// Ends whatever chain is running, including the self-restarting fly loop, so only one
			// chain drives the animation at a time.
			StopAllCoroutines ();
			switch (CurrentState) {
			case BirdState.Fly:
				normalFly = 0;
				// Fly always begins with clip 0; later clips are chosen at random by
				// playAnimSeqNorm.
				StartCoroutine (playAnimSeqNorm (NormalCycleAnimations [normalFly], NormalCycleAnimations [normalFly].length, NormalCycleAnimations, NormalCycleAnimations.GetLength (0), 0.5f));
				break;
			case BirdState.Celebrate:
				// The integer Random.Range excludes its upper bound, so the index stays within 0
				// to length minus 1.
				StartCoroutine (playAnimWithChangeStateCB (MobileCelebrateAnimations [Random.Range (0, MobileCelebrateAnimations.GetLength (0))], BaseState, 0.3f));
				break;
			case BirdState.Hit:
				StartCoroutine (playAnimWithChangeStateCB (MobileHitAnimations [Random.Range (0, MobileHitAnimations.GetLength (0))], BaseState, 0.2f));
				break;
			case BirdState.NotTouching:
				// An empty NotTouching clip array is allowed; in that case the state plays
				// nothing.
				if (MobileNotTouchingAnimations.Length != 0) {
					StartCoroutine (playAnimSeqNorm (MobileNotTouchingAnimations [0], MobileNotTouchingAnimations [0].length, MobileNotTouchingAnimations, MobileNotTouchingAnimations.GetLength (0), 0.5f));
				}
				break;
			case BirdState.QuickUpDart:
				// The darts use only the first clip of their array and wait according to that
				// clip's playback speed.
				StartCoroutine (playAnimWithChangeStateCBWithSpeedChange (MobileQuickUpAnimations [0], BaseState, 0.3f));
				break;
			case BirdState.QuickDownDart:
				StartCoroutine (playAnimWithChangeStateCBWithSpeedChange (MobileQuickDownAnimations [0], BaseState, 0.4f));
				break;
			}
		}

		public void SetBaseState (BirdState state)
		{
			BaseState = state;
		}

		//extra stuff for animation 

		void crossFadeAnimation (string newAnim, float time)
		{
			animationComponent.CrossFade (newAnim, time);
			currentAnimationName = newAnim;
		}

		IEnumerator playAnimWithChangeStateCB (AnimationClip animToPlay, BirdState newState, float fadeTime)
		{
			crossFadeAnimation (animToPlay.name, fadeTime);

			// Waits the clip length minus the fade, so the next state's fade starts as this clip
			// ends: a 1.0 s clip with a 0.3 s fade waits 0.7 s.
			yield return new WaitForSeconds (animToPlay.length - fadeTime);

			SwitchState (newState);
		}

		IEnumerator playAnimWithChangeStateCBWithSpeedChange (AnimationClip animToPlay, BirdState newState, float fadeTime)
		{
			crossFadeAnimation (animToPlay.name, fadeTime);

			// Divides by the clip's playback speed: a 1.2 s clip at speed 2 plays in 0.6 s, so
			// with a 0.4 s fade the wait is 0.2 s.
			yield return new WaitForSeconds (animToPlay.length / animationComponent [animToPlay.name].speed - fadeTime);

			SwitchState (newState);
		}

		IEnumerator playAnimSeqNorm (AnimationClip animToPlay, float waitLength, AnimationClip[] clipsUnderConsideration, int randLength, float fadeTime)
		{
			crossFadeAnimation (animToPlay.name, fadeTime);

			yield return new WaitForSeconds (animToPlay.length - fadeTime);
			// Stores the next random index in the shared normalFly and chains a new coroutine, so
			// the loop runs until handleCurrentState calls StopAllCoroutines.
			normalFly = Random.Range (0, randLength);
			StartCoroutine (playAnimSeqNorm (clipsUnderConsideration [normalFly], clipsUnderConsideration [normalFly].length, clipsUnderConsideration, randLength, fadeTime));
		}

		IEnumerator playAnimRandom (AnimationClip animToPlay, float waitLength, AnimationClip[] clipsUnderConsideration, int randLength, float fadeLength)
		{
			crossFadeAnimation (animToPlay.name, fadeLength);

			// Unlike playAnimSeqNorm, this waits for the given waitLength, and it draws the next
			// clip from the whole array rather than from randLength.
			yield return new WaitForSeconds (waitLength - fadeLength);

			int nextAnim = UnityEngine.Random.Range (0, clipsUnderConsideration.GetLength (0));

			StartCoroutine (playAnimRandom (clipsUnderConsideration [nextAnim], clipsUnderConsideration [nextAnim].length, clipsUnderConsideration, randLength, fadeLength));
		}
	}
}
