/*
 * Applies per-clip playback speeds to the legacy Animation component on the same GameObject by
 * matching each clip's state name against the ids in a speed list. InitOnce caches the component's
 * states and their names once, Initialize or FeedInEditorValues supply the list and set
 * Initialized, and Update then copies every matching speed onto its state each frame. The
 * component also runs in edit mode, so speeds can be previewed in the editor. TestAnimationInfo is
 * the serializable id and speed pair stored in that list.
 */
using System.Collections.Generic;
using UnityEngine;
namespace TelmeLor
{
    [System.Serializable]
    [ExecuteInEditMode]
    public class AnimationSpeedController : MonoBehaviourBase {

        /// <summary>
        /// _animStates and _animStateNames are parallel lists: index i of one is the state whose
        /// name sits at index i of the other.
        /// </summary>
        private Animation _animationComp = null;
        List<string> _animStateNames = null;
        List<AnimationState> _animStates = null;

        /// <summary>
        /// Serialized but hidden, so the flag is saved with the object without appearing in the
        /// Inspector.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public bool Initialized=false;

        public List<TestAnimationInfo> AnimationSpeed;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                _animationComp = GetComponent<Animation>();

                _animStates = new List<AnimationState>();
                _animStateNames = new List<string>();

                // Without an Animation component both lists stay empty, so Update has nothing to
                // match.
                if (_animationComp != null)
                {
                    foreach (AnimationState state in _animationComp)
                    {
                        _animStates.Add(state);
                        _animStateNames.Add(state.name);
                    }
                }
            }


            base.InitOnce();
        }

        public override void Init()
        {
           

            base.Init();
        }

        public override void Cleanup()
        {
           

            base.Cleanup();
        }

        protected override void Awake()
        {
            
            base.Awake();
        }

        protected override void Start()
        {
            
            base.Start();
        }

        /// <summary>
        /// Replaces any existing speed list with an empty one, and leaves Initialized false when no
        /// Animation component exists.
        /// </summary>
        public void Initialize()
        {
            _animationComp = GetComponent<Animation>();

            if (_animationComp == null)
            {
                Initialized = false;
                return;
            }

            AnimationSpeed = new List<TestAnimationInfo>();

            Initialized = true;
        }

        public void FeedInEditorValues(List<TestAnimationInfo> animationSpeed)
        {
            AnimationSpeed = animationSpeed;
            Initialized = true;
        }

        protected virtual void Update()
        {
            if (!Initialized)
            {
                return;
            }

            if (_animationComp != null)     
            {
                // Every state is checked against every entry, so if two entries share an id the
                // later one wins. For example, entries Run 1 and Run 2 leave the Run state at
                // speed 2.
                for (int i = 0; i < _animStates.Count; i++)
                {
                    for (int j = 0; j < AnimationSpeed.Count; j++)
                    {
                        if (AnimationSpeed[j].id == _animStateNames[i])
                        {
                            _animStates[i].speed = AnimationSpeed[j].speed;
                        }
                    }
                }
            }
        }
       

        /// <summary>
        /// Returns the same list instance the component uses, so changes to it affect Update.
        /// </summary>
        public List<TestAnimationInfo> GetScriptValues()
        {
            return this.AnimationSpeed;
        }

        public void PlayAnimation()
        {
            animation.Play();
        } 
    }

    [System.Serializable]
    public class TestAnimationInfo
    {
        [SerializeField]
        public string id;
        [SerializeField]
        public float speed;   
    }
}
