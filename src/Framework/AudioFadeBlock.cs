/*
 * Fades one AudioSource's volume to a target over a timer, then reports back through a callback;
 * the timer is requested from TimerManager on first use and returned on Release.
 */
using UnityEngine;

namespace TelmeLor.Framework {
    public class AudioFadeBlock {

        public int id;
        public AudioSource source;
        float startVol;

        float endVol;

        GeneralTimer _timer = null;
        GeneralTimer Timer {
            get {
                if (_timer == null)
                    _timer = TimerManager.Instance.RequestTimer();
                return _timer;
            }
        }

        System.Action<AudioFadeBlock> callback;

        ~AudioFadeBlock() {
            Release();
        }
        public void Release() {
            if (_timer != null) {
                TimerManager.TryReleaseTimer(_timer);
                _timer = null;
            }
        }

        public void RequestFade(int id, AudioSource source, float EndVol, float time, System.Action<AudioFadeBlock> callback) {
            // Read at call time, so the fade starts from whatever level the source has now.
            startVol = source.volume;
            endVol = EndVol;

            this.id = id;
            this.source = source;
            this.callback = callback;

            Timer.Start(time, FinishCallback, UpdateCallback);
        }

        void UpdateCallback(GeneralTimer timer) {
            // Mathf.Lerp clamps Rate to 0..1; e.g. startVol 0.2, endVol 1 and Rate 0.5 give 0.6.
            source.volume = Mathf.Lerp(startVol, endVol, timer.Rate);
        }

        void FinishCallback(GeneralTimer timer) {
            // Snaps to the exact target in case the last update fell short.
            source.volume = endVol;

            if (callback != null)
                callback(this);
        }
    }

}
