/*
 * Drives the fish player's animation through a small state machine layered on the shared player
 * controller. SwitchState records the previous state and calls handleCurrentState, which stops
 * every running coroutine and starts one for the new state. Swim and NotTouching loop by having
 * each coroutine start its own successor. Hit, Celebrate and the two quick darts play one clip,
 * then switch back to BaseState. Model evolution swaps trail sets and, on some levels, reloads the
 * swim clips and restarts Swim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class FishController : PlayerController
    {
        /// <summary>
        /// None is recorded by SwitchState without starting an animation, so it is used to clear
        /// CurrentState before re-entering a state.
        /// </summary>
        public enum FishState
        {
            Swim,
            QuickUpDart,
            QuickDownDart,
            Hit,
            Celebrate,
            NotTouching,			
            None,
        }
        public FishState CurrentState;
        public FishState PreviousState;
        /// <summary>
        /// State that one-shot states (hit, celebrate, darts) return to once their clip finishes.
        /// </summary>
        public FishState BaseState;
		public string currentAnimationName;
		
        /// <summary>
        /// Position in NormalCycleAnimations used by playAnimSeqNorm; reset to 0 whenever Swim
        /// starts.
        /// </summary>
        private int normalSwimIndex = 0;
		
		public override void InitOnce()
		{
			// Sets the swim state only on the first call; later calls go straight to the base
			// initialisation.
			if( !isInitOnceDone )
			{
		        SetBaseState(FishState.Swim);
		        SwitchState(FishState.Swim);
			}
			
			base.InitOnce();
		}

		public override void Init ()
        {
            // Radius 6 scales the stick direction in GetLerpTargetFromInput into a local-space
            // target.
            SetRadius (6f);
            SetBaseState (FishState.Swim);
            SwitchState (FishState.Swim);

            TurnOnInput ();
			
			currentAnimationName = string.Empty;
			
			base.Init();
        }

        protected override Vector3 GetLerpTargetFromInput()
        {
            // Direction from the left input times movementRadius, e.g. a unit direction with
            // radius 6 gives a target 6 units out.
            return GameInput.GetLeftTargetDirection ().ToVector3 () * base.movementRadius;
        }

        protected override float GetInputMagnitude()
        {
            return GameInput.GetLeftTargetMagnitude ();
        }

        public override void ResetPosition()
        {
            // Puts the fish at x -5, y 0, keeping its current depth, with no rotation.
            base.transform.localPosition = new Vector3 (-5f, 0f, base.transform.localPosition.z);
            base.transform.localRotation = Quaternion.identity;
        }

        protected override void PlaySwooshSound()
        {
			AudioManager.PlayFishSwooshSound();
        }

		protected override void SwitchToQuickAnim (bool up)
		{
			// A celebration is not interrupted by darts; it returns to BaseState on its own.
			if (CurrentState == FishState.Celebrate)
				return;
			
			if (up)
			{
				SwitchState (FishState.QuickUpDart);
			}
			else
			{
				SwitchState (FishState.QuickDownDart);
			}
		}

		public void SwitchState(FishState newState)
		{
            // Entering None skips the same-state check and starts no coroutines, so any running
            // animation coroutine keeps going.
            if (newState == FishState.None)
            {
                PreviousState = CurrentState;
                CurrentState = newState;
                return;
            }

            // Re-entering the current state is ignored, which is why model evolution passes
            // through None before Swim.
            if (CurrentState == newState)
                return;

            // Hits are dropped while the fish is in the NotTouching state.
            if (newState == FishState.Hit && (CurrentState == FishState.NotTouching))
                return;

            PreviousState = CurrentState;
            CurrentState = newState;

            handleCurrentState ();
		}

        public void SetBaseState(FishState state)
        {
            BaseState = state;
        }

        public override void handleModelEvolution(ModelLevels newLevel, Action<int, int> onModelChange)
        {
			DeactivateAllTrailEvolutions();
			
            switch (newLevel)
            {
				case ModelLevels.Level1:
                    CurrentModelLevels = ModelLevels.Level1;
					activateTrails(trailLevel1);
					NormalCycleAnimations = null;
					NormalCycleAnimations = GetCurrentLevelAnimationClips();
				// Forces Swim to restart so the freshly loaded NormalCycleAnimations are used
				// instead of the old clip loop.
				SwitchState(FishState.None);
				SwitchState(FishState.Swim);
					
					// The callback receives CurrentModelLevel and PreviousModelLevel each minus
					// one.
					if(onModelChange != null)
					onModelChange((int)CurrentModelLevel - 1,
					(int)PreviousModelLevel - 1);
					
                    break;
				case ModelLevels.Level2:
                    CurrentModelLevels = ModelLevels.Level2;
					activateTrails(trailLevel2);
					if(onModelChange != null)
					onModelChange((int)CurrentModelLevel - 1,
					(int)PreviousModelLevel - 1);
					break;
				case ModelLevels.Level3:
                    CurrentModelLevels = ModelLevels.Level3;
					activateTrails(trailLevel3);
					NormalCycleAnimations = null;
					NormalCycleAnimations = GetCurrentLevelAnimationClips();
				SwitchState(FishState.None);
				SwitchState(FishState.Swim);
					if(onModelChange != null)
					onModelChange((int)CurrentModelLevel - 1,
					(int)PreviousModelLevel - 1);
					break;
				case ModelLevels.Level4:
                    CurrentModelLevels = ModelLevels.Level4;
					activateTrails(trailLevel4);
					if(onModelChange != null)
					onModelChange((int)CurrentModelLevel - 1,
					(int)PreviousModelLevel - 1);
					break;
				case ModelLevels.Level5:
                    CurrentModelLevels = ModelLevels.Level5;
					activateTrails(trailLevel5);
					NormalCycleAnimations = null;
					NormalCycleAnimations = GetCurrentLevelAnimationClips();
				SwitchState(FishState.None);
				SwitchState(FishState.Swim);
					if(onModelChange != null)
					onModelChange((int)CurrentModelLevel - 1,
					(int)PreviousModelLevel - 1);
					break;
				case ModelLevels.Level6:
                    CurrentModelLevels = ModelLevels.Level6;
					activateTrails(trailLevel5);
					if(onModelChange != null)
					onModelChange((int)CurrentModelLevel - 1,
					(int)PreviousModelLevel - 1);
					break;
			}
            base.handleModelEvolution(newLevel, onModelChange);
        }

        private void handleCurrentState()
        {
            // Unity cannot start coroutines on an inactive object, so the new state is kept but no
            // animation starts.
            if (!gameObject.activeSelf)
            {
                return;
            }
            // Cancels the previous state's coroutine so its delayed SwitchState or looping restart
            // cannot override this state.
            StopAllCoroutines();

            switch (CurrentState)
            {
                case FishState.Swim:
                    normalSwimIndex = 0;
                    // Starts with clip 0, then playAnimRandom picks each following clip at random;
                    // NormalCycleAnimations must hold at least one clip.
                    StartCoroutine(playAnimRandom(NormalCycleAnimations[normalSwimIndex], NormalCycleAnimations[normalSwimIndex].length, NormalCycleAnimations, NormalCycleAnimations.GetLength(0), .5f));
                    break;

                case FishState.Celebrate:
                    // Random celebration clip with a 0.4 s fade, then back to BaseState; the
                    // celebrate array must not be empty.
                    StartCoroutine(playAnimWithChangeStateCB(MobileCelebrateAnimations[UnityEngine.Random.Range(0, MobileCelebrateAnimations.GetLength(0))], BaseState, 0.4f));
                    break;

                case FishState.Hit:
                    {
                        // With no hit clips the fish returns to BaseState at once.
                        if (MobileHitAnimations.GetLength(0) > 0)
                        {
                            StartCoroutine(playAnimWithChangeStateCB(MobileHitAnimations[UnityEngine.Random.Range(0, MobileHitAnimations.GetLength(0))], BaseState, 0.4f));
                        }
                        else
                        {
                            SwitchState(BaseState);
                        }
                        break;
                    }

                case FishState.NotTouching:
                {
                    // With no clips the state is set but nothing plays and no return to BaseState
                    // is scheduled.
                    if (MobileNotTouchingAnimations.Length == 0) break;

                    StartCoroutine(playAnimRandom(MobileNotTouchingAnimations[0], MobileNotTouchingAnimations[0].length, MobileNotTouchingAnimations, MobileNotTouchingAnimations.GetLength(0), 0.5f));
                }
                break;

                case FishState.QuickUpDart:
                    if (MobileQuickUpAnimations.Length == 0) break;

                    // Quick darts use the speed-aware wait so a sped-up clip returns to BaseState
                    // on time.
                    StartCoroutine (playAnimWithChangeStateCBWithSpeedChange(MobileQuickUpAnimations[UnityEngine.Random.Range(0, MobileQuickUpAnimations.GetLength(0))], BaseState, 0.3f));
                    break;

                case FishState.QuickDownDart:
                    if (MobileQuickDownAnimations.Length == 0) break;

                    StartCoroutine (playAnimWithChangeStateCBWithSpeedChange(MobileQuickDownAnimations[UnityEngine.Random.Range(0, MobileQuickDownAnimations.GetLength(0))], BaseState, 0.3f));
                    break;
            }
        }

		private void crossFadeAnimation(string newAnim, float time)
		{
			animationComponent.CrossFade(newAnim, time);
			// Records the crossfade target so currentAnimationName names the latest requested
			// clip.
			currentAnimationName = newAnim;
		}
		
		private IEnumerator playAnimWithChangeStateCB(AnimationClip animToPlay, FishState newState,float fadeLength)
		{
			crossFadeAnimation(animToPlay.name, fadeLength);
			// Waits the clip length minus the fade, so the next state's crossfade overlaps the
			// clip's tail; a 1.0 s clip with fade 0.4 switches after 0.6 s.
			yield return new WaitForSeconds(animToPlay.length-fadeLength);
			SwitchState(newState);
		}

		private IEnumerator playAnimWithChangeStateCBWithSpeedChange(AnimationClip animToPlay, FishState newState, float fadeTime)
		{		
			crossFadeAnimation(animToPlay.name, fadeTime);
			// Clip length is divided by its playback speed; a 1.2 s clip at speed 2 with fade 0.3
			// waits 0.6 - 0.3 = 0.3 s.
			yield return new WaitForSeconds(animToPlay.length/animationComponent[animToPlay.name].speed-fadeTime);
					
			SwitchState(newState);
		}
		
		private IEnumerator playAnimSeqNorm(AnimationClip animToPlay,
		                                    float waitLength,AnimationClip[] clipsUnderConsideration, int randLength, float fadeLength)
		{
			crossFadeAnimation(animToPlay.name, fadeLength);
			yield return new WaitForSeconds(waitLength-fadeLength);
			
			// Steps through the clips in order and wraps; with randLength 3, index 2 becomes 3 % 3
			// = 0.
			normalSwimIndex++;
			normalSwimIndex = normalSwimIndex%randLength;
			
			StartCoroutine(playAnimSeqNorm(clipsUnderConsideration[normalSwimIndex],
			                               clipsUnderConsideration[normalSwimIndex].length,clipsUnderConsideration, randLength, fadeLength));
		}
		
		private IEnumerator playAnimRandom(AnimationClip animToPlay,
		                                   float waitLength,AnimationClip[] clipsUnderConsideration, int randLength, float fadeLength)
		{
			crossFadeAnimation(animToPlay.name, fadeLength);
			yield return new WaitForSeconds(waitLength-fadeLength);
			
			// Picks any clip, possibly the same one again; the loop only ends when
			// StopAllCoroutines runs in handleCurrentState.
			int nextAnim = UnityEngine.Random.Range(0,clipsUnderConsideration.GetLength(0));
			
			StartCoroutine(playAnimRandom(clipsUnderConsideration[nextAnim],
			                              clipsUnderConsideration[nextAnim].length,clipsUnderConsideration, randLength, fadeLength));
		}
	}
}
