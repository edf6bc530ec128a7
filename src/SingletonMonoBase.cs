/*
 * Gives each component type T one scene-wide instance. Instance finds an existing T or creates a
 * persistent GameObject holding one, and Awake keeps the first instance while destroying the
 * GameObjects of later duplicates.
 */
using UnityEngine;
using System;

namespace TelmeLor {
    /// <summary>
    /// To use this class, inherit your singleton class from this one.
    /// </summary>
    public class SingletonMonoBase<T> : MonoBehaviourBase where T : MonoBehaviourBase {
        protected static T _instance;
        protected static bool _applicationIsQuitting = false;//prevent recreating the object after it is destroyed
        public static T Instance {
            get {
                // Set when the registered instance is destroyed, so later calls return null
                // instead of spawning a new object during shutdown.
                if ( _applicationIsQuitting )
                    return null;
                
                if ( _instance == null ) {
                    _instance = UnityEngine.Object.FindObjectOfType( typeof( T ) ) as T;
                    if ( _instance == null ) {
                        var singletonContainer = new GameObject( typeof( T ).ToString() );
                        _instance = singletonContainer.AddComponent( typeof( T ) ) as T;

                        UnityEngine.Object.DontDestroyOnLoad( singletonContainer );

                        // AddComponent already ran Awake, which called InitOnce; the
                        // isInitOnceDone guard keeps this second call from repeating the setup.
                        _instance.InitOnce();
                    }
                }
                return _instance;
            }
        }
        protected override void Awake() {
            if ( _instance == null ) {
                _instance = this as T;
            } else {
                Destroy( gameObject );
            }
            base.Awake();
        }
        protected override void OnDestroy() {
            if ( (UnityEngine.Object)_instance == this )
                _applicationIsQuitting = true;
            base.OnDestroy();
        }
    }
}
