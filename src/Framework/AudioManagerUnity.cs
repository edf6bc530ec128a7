/*
 * Plays clips on a pool of AudioSource components attached to this object, keyed by int IDs that
 * callers use to stop or fade a clip. PlayClip takes an ID, creates a source the first time that
 * ID appears, and starts a coroutine that waits until the source stops, then cancels any fade and
 * puts the ID back in a reuse queue. Fades are AudioFadeBlock objects kept per ID. Starting a new
 * fade cancels the old one, and finish callbacks act only if their block is still the current one
 * for that ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TelmeLor.Framework {

    public class AudioManagerUnity : MonoBehaviourBase {
        /// <summary>
        /// IDs whose clip has stopped; these are handed out again first-in first-out before any new
        /// ID is minted.
        /// </summary>
        Queue<int> _reusableIdQueue = new Queue<int>();
        /// <summary>
        /// Nothing here removes sources, so the pool grows to the most clips ever playing at once
        /// and reuses them after that.
        /// </summary>
        Dictionary<int, AudioSource> _audioSourcePool = new Dictionary<int, AudioSource>();
        Dictionary<int, AudioFadeBlock> _audioFadePool = new Dictionary<int, AudioFadeBlock>();

        int nextID = 0;

        bool _isMute = false;
        public bool IsMute {
            set {
                // New sources get the flag in PlayClip, so only existing ones need updating here.
                if (_isMute != value) {
                    _isMute = value;
                    foreach (AudioSource audioSource in _audioSourcePool.Values) {
                        audioSource.mute = _isMute;
                    }
                }
            }
            get {
                return _isMute;
            }
        }

        #region Play/Stop
        public int PlayClip(AudioClip clip) {
            return PlayClip(clip, false);
        }
        public int PlayClip(AudioClip clip, bool loop) {
            return PlayClip(clip, loop, 1f);
        }
        public int PlayClip(AudioClip clip, bool loop, float volume) {
            return PlayClip(clip, loop, volume, 0f);
        }
        public int PlayClip(AudioClip clip, bool loop, float volume, float time) {
            int id = UseNextID();

            if (!_audioSourcePool.ContainsKey(id))
                _audioSourcePool[id] = gameObject.AddComponent<AudioSource>();

            AudioSource audioSource = _audioSourcePool[id];

            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.volume = volume;
            audioSource.mute = IsMute;
            audioSource.time = time;

            audioSource.Play();

            // Once the source stops, the ID returns to the queue and may go to the next clip, so a
            // stale ID can reach a different sound.
            StartCoroutine(InvokeWhenDone(id));

            return id;
        }

        //use if you want to stop loop sound
        public void StopClip(int id) {
            if (_audioSourcePool.ContainsKey(id) && _audioSourcePool[id] != null)
                _audioSourcePool[id].Stop();
        }
        #endregion

        #region Fade
        public int FadeInClip(AudioClip clip, float fadeTime, bool loop = false, float startTime = 0, float startVol = 0, float endVol = 1) {
            // Starts playing at startVol, then fades toward endVol.
            int id = PlayClip(clip, loop, startVol, startTime);

            AudioFadeBlock fadeBlock = new AudioFadeBlock();
            _audioFadePool[id] = fadeBlock;
            fadeBlock.RequestFade(id, _audioSourcePool[id], endVol, fadeTime, FadeInCallback);

            return id;
        }
        public void FadeClip(int id, float fadeTime, float startVol = 0, float endVol = 1) {
            if (_audioSourcePool.ContainsKey(id) && _audioSourcePool[id] != null) {
                CancelFade(id);
                // Unlike FadeOutClip, this snaps to startVol first instead of fading from the
                // current level.
                _audioSourcePool[id].volume = startVol;

                AudioFadeBlock fadeBlock = new AudioFadeBlock();
                _audioFadePool[id] = fadeBlock;
                fadeBlock.RequestFade(id, _audioSourcePool[id], endVol, fadeTime, FadeInCallback);
            }
        }
        public void FadeOutClip(int id, float fadeTime, float endVol = 0) {
            if (_audioSourcePool.ContainsKey(id) && _audioSourcePool[id] != null) {
                CancelFade(id);
                AudioFadeBlock fadeBlock = new AudioFadeBlock();
                _audioFadePool[id] = fadeBlock;
                fadeBlock.RequestFade(id, _audioSourcePool[id], endVol, fadeTime, FadeOutCallback);
            }
        }

        void FadeInCallback(AudioFadeBlock fadeBlock) {
            fadeBlock.Release();
            // A block replaced by a newer fade must not remove the newer block from the pool.
            if (IsCurrentFade(fadeBlock))
                _audioFadePool.Remove(fadeBlock.id);
        }
        void FadeOutCallback(AudioFadeBlock fadeBlock) {
            fadeBlock.Release();
            if (!IsCurrentFade(fadeBlock)) return;
            _audioFadePool.Remove(fadeBlock.id);

            // Stopping lets InvokeWhenDone see the source idle and recycle the ID.
            StopClip(fadeBlock.id);
        }

        bool IsCurrentFade(AudioFadeBlock fadeBlock) {
            AudioFadeBlock current;
            return _audioFadePool.TryGetValue(fadeBlock.id, out current) && current == fadeBlock;
        }

        void CancelFade(int id) {
            AudioFadeBlock oldBlock;
            if (_audioFadePool.TryGetValue(id, out oldBlock)) {
                _audioFadePool.Remove(id);
                oldBlock.Release();
            }
        }
    #endregion
        IEnumerator InvokeWhenDone(int id) {
            if (!_audioSourcePool.ContainsKey(id)) yield break;

            AudioSource source = _audioSourcePool[id];
            // Checks once per frame; a destroyed source also ends the wait.
            while (source != null && source.isPlaying)
                yield return null;

            CancelFade(id);
            RecycleID(id);
        }

    #region IDMgt
        /// <summary>
        /// Same choice as UseNextID, but consumes nothing.
        /// </summary>
        int GetNextID() {
            if (_reusableIdQueue.Count > 0)
                return _reusableIdQueue.Peek();
            else
                return nextID;
        }
        /// <summary>
        /// Example: a fresh manager returns 0, then 1; after ID 0 is recycled, the next call
        /// returns 0 again while nextID stays 2.
        /// </summary>
        int UseNextID() {
            if (_reusableIdQueue.Count > 0)
                return _reusableIdQueue.Dequeue();
            else
                return nextID++;
        }

        void RecycleID(int id) {
            _reusableIdQueue.Enqueue(id);
        }
    #endregion

    }
}
