/*
 * Plays named frame-range animations on the sibling atlas quad by stepping its frame index from
 * one shared repeating timer. InitOnce precomputes each animation's frame interval and callback
 * table, and Start runs Init, which starts the first animation flagged to play on start. Each
 * timer tick, AnimationIntervalFunc, shows a frame and advances it; past the last frame,
 * AnimationFinishFunc moves to the next queued animation, loops, or stops. Every frame change goes
 * through SetFrame, which also runs any callback registered for that frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JalveZo;
using TelmeLor;

namespace TelmeLor.Framework
{
	[RequireComponent(typeof(PackableWidgetQuadAtlas))]
	public class PackableAnimatedTexture : MonoBehaviourBase 
	{
		public AtlasAnimation[] animations;
		Queue<AtlasAnimation> animationQueue;
		AtlasAnimation currentAnim;

		GeneralTimer animationTimer = new GeneralTimer ();
		GeneralTimer randomEndDelayTimer = new GeneralTimer ();

		PackableWidgetQuadAtlas _pwAtlas;

		bool isPlaying;

		void Awake ()
		{
			base.Awake ();
		}

		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				animationQueue = new Queue<AtlasAnimation> ();
				foreach (var anim in animations) {
					// Seconds per frame: an fps of 12 gives about 0.083 s, and a zero or negative
					// fps gives 0.
					if (anim.fps > 0) {
						anim.timePerFrame = 1f / anim.fps;
					} else {
						anim.timePerFrame = 0;
					}
					anim.isPlaying = false;
					anim.currentFrame = anim.selectedStartFrame;
					anim.frameCallbackDict = new Dictionary<int, Action>();
				}

				_pwAtlas = GetComponent<PackableWidgetQuadAtlas> ();
			}
			base.InitOnce();
		}

		// Use this for initialization
		public override void Init ()
		{
			PlayOnStart ();
			base.Init ();
		}

		void OnEnable ()
		{
		}

		void Start ()
		{
			Init ();
			base.Start ();
		}

		void OnDisable ()
		{
			if (currentAnim != null) {
				currentAnim.isPlaying = false;
			}
			isPlaying = false;
			animationTimer.Reset ();
		}

		/// <summary>
		/// Returns the first animation whose name matches exactly, or null.
		/// </summary>
		private AtlasAnimation GetAnimationByName (string name)
		{
			foreach (var anim in animations) {
				if (anim.name.Equals (name)) {
					return anim;
				}
			}
			return null;
		}


		private void PlayOnStart ()
		{
			// Starts the first playOnStart animation not yet playing; every animation passed over
			// before it sets the first animation's start frame.
			foreach (var anim in animations) {
				if (anim.playOnStart && !anim.isPlaying) {
					Play (anim);
					break;
				} else if (animations.Length > 0) {
					SetFrame (animations [0], animations [0].selectedStartFrame);
				}
			}
		}

		private void Play (AtlasAnimation anim)
		{
			if (currentAnim != null) {
				currentAnim.isPlaying = false;
			}
			// Going through the queue makes the front entry current, and that entry is anim only
			// when nothing was queued before.
			animationQueue.Enqueue (anim);
			currentAnim = GetNextQueuedAnimation ();
			currentAnim.currentFrame = currentAnim.selectedStartFrame;
			
			// Restarts the shared timer at this animation's frame interval, with
			// AnimationIntervalFunc as its repeating callback.
			animationTimer.StartInfinite (currentAnim.timePerFrame, null, null, AnimationIntervalFunc, null);
			isPlaying = true;
		}

		private void Stop (AtlasAnimation anim)
		{
			// Resets the shared timer whichever animation is current, so stopping any named
			// animation halts playback.
			anim.isPlaying = false;
			isPlaying = false;
			animationTimer.Reset ();
		}

		public void AnimationIntervalFunc (GeneralTimer g)
		{
			// The animation counts as playing only from its first tick, so until then Play(string)
			// can start it again.
			currentAnim.isPlaying = true;
			SetFrame (currentAnim, currentAnim.currentFrame);
			currentAnim.currentFrame++;
			// With frames 2 to 4, ticks show 2, 3 and 4; after 4 is shown the counter reaches 5
			// and the animation ends.
			if (currentAnim.currentFrame > currentAnim.selectedEndFrame) {
				if (currentAnim.addRandomDelayAtEnd) {
					// The frame timer is paused while a one-shot timer waits a random 0 to
					// endDelay seconds and then finishes.
					animationTimer.Pause (true);
					float randomDelay = UnityEngine.Random.Range(0, currentAnim.endDelay);
					randomEndDelayTimer.Start(randomDelay, 
						AnimationFinishFunc, null, null, null);
				} else {
					AnimationFinishFunc(null);
				}
			}
		}
		
		public void AnimationFinishFunc (GeneralTimer timer)
		{
			AtlasAnimation nextAnim = GetNextQueuedAnimation ();
			if (nextAnim != null ) {
				currentAnim.isPlaying = false;
				currentAnim = nextAnim;
				currentAnim.currentFrame = currentAnim.selectedStartFrame;
				// Restarted because the next animation may have a different frame interval;
				// unpausing also covers the random-delay path.
				animationTimer.StartInfinite (currentAnim.timePerFrame, null, null, AnimationIntervalFunc, null);
				animationTimer.Pause(false);
			} else if (currentAnim.loop) {
				currentAnim.currentFrame = currentAnim.selectedStartFrame;
				animationTimer.Pause(false);
			} else {
				// The animation does not loop and nothing is queued, so the timer stops and the
				// last frame stays shown.
				animationTimer.Reset();
				currentAnim.isPlaying = false;
				isPlaying = false;
			}
		}

		private AtlasAnimation GetNextQueuedAnimation ()
		{
			// Queue.Dequeue throws InvalidOperationException on an empty queue, which becomes null
			// here.
			try {
				AtlasAnimation nextAnim = animationQueue.Dequeue ();
				return nextAnim;
			} catch (InvalidOperationException) {
				return null;
			}
		}


		/// <summary>
		/// Coroutine form of the same sequence, waiting timePerFrame between frames and the random
		/// delay inline instead of using the timers.
		/// </summary>
		IEnumerator PlayCoroutine ()
		{
			currentAnim = GetNextQueuedAnimation ();
			if (currentAnim != null) {
				currentAnim.currentFrame = currentAnim.selectedStartFrame;
				while (true) {
					isPlaying = true;
					currentAnim.isPlaying = true;
					SetFrame (currentAnim, currentAnim.currentFrame);

					yield return new WaitForSeconds (currentAnim.timePerFrame);
					currentAnim.currentFrame++;

					if (currentAnim.currentFrame > currentAnim.selectedEndFrame) {

						if (currentAnim.addRandomDelayAtEnd) {
							float randomDelay = UnityEngine.Random.Range(0, currentAnim.endDelay);
							yield return new WaitForSeconds(randomDelay);
						}
						 
						AtlasAnimation nextAnim = GetNextQueuedAnimation ();
						if (nextAnim != null) {
							currentAnim.isPlaying = false;
							currentAnim = nextAnim;
							currentAnim.currentFrame = currentAnim.selectedStartFrame;
						} else if (currentAnim.loop) {
							currentAnim.currentFrame = currentAnim.selectedStartFrame;
						} else {
							currentAnim.isPlaying = false;
							break;
						}
					}
				}
				isPlaying = false;
			}

		}

		public void Play (string animationName)
		{
			AtlasAnimation anim = GetAnimationByName (animationName);
			if (anim != null && !anim.isPlaying) {
				Play (anim);
			}
		}

		public void Stop (string animationName)
		{
			AtlasAnimation anim = GetAnimationByName (animationName);
			if (anim != null) {
				Stop (anim);
			}
		}

		public void PlayQueued (string animationName)
		{
			AtlasAnimation anim = GetAnimationByName (animationName);
			if (anim != null) {
				// Starts at once when idle; otherwise appends it, and an animation already in the
				// queue is not added again.
				if (!isPlaying) {
					Play (anim);
				} else if (!animationQueue.Contains (anim)) {
					animationQueue.Enqueue (anim);
				}
			}
		}


		public void SetFrameCallback (string animationName, int frameNumber, Action frameCallback)
		{
			AtlasAnimation anim = GetAnimationByName (animationName);
			if (anim != null) {
				// Indexer assignment replaces any callback already set for that frame of that
				// animation.
				anim.frameCallbackDict[frameNumber] = frameCallback;       
			}
		}



		public void SetFrame (AtlasAnimation anim, int frameNo)
		{
			_pwAtlas.CurrentFrame = frameNo;
			try {
				// Callbacks belong to one animation, are keyed by frame number, and run each time
				// that frame is shown, including on every loop.
				if (anim.frameCallbackDict.ContainsKey(frameNo)) {
					anim.frameCallbackDict[frameNo].Invoke();
				}	
			} catch (ArgumentOutOfRangeException ) {
				
			}
		}

	}
}
