/*
 * Base for the project's components. Awake runs InitOnce, which marks itself done and clears the
 * quitting flag, and OnDestroy calls Cleanup unless OnApplicationQuit has set that flag.
 * isQuitting is static, so one quit stops Cleanup for every subclass.
 */
using UnityEngine;

namespace TelmeLor {
    public class MonoBehaviourBase : MonoBehaviour {
        protected static bool isQuitting = false;

        bool _isInitOnceDone = false;//InitOnce is called when the Instance is generated
        protected bool isInitOnceDone { get { return _isInitOnceDone; } }

        protected virtual void Awake() {
            InitOnce();
        }
        protected virtual void Start() {
        }
        protected virtual void OnDestroy() {
            if (!isQuitting)
                Cleanup();
        }
        protected virtual void OnApplicationQuit() {
            isQuitting = true;
        }

        public virtual void InitOnce() {
            if (!isInitOnceDone) {
                _isInitOnceDone = true;
                isQuitting = false;
            }
        }
        
        public virtual void Init() {
        }

        public virtual void Cleanup() {
        }

    }
}
