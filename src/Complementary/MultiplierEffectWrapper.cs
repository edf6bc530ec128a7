/*
 * Plays one timed multiplier effect: a ring that grows through a scale tween and spins in Update,
 * plus the animation and particle layers chosen by a MultiplierEffectType. Initialize captures the
 * ring's rest scale, and InitialSetup builds the timer, material and per-type layer groups; both
 * must run before StartSequence. A sequence ends either when the timer fires
 * OverallAnimationTimerFinish or through StopSequence. Both paths put the ring back to its rest
 * scale and deactivate this GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class MultiplierEffectWrapper : MonoBehaviourBase
    {
        public GameObject Ring;
        Material _ringMaterial;
        Vector3 _ringOriginalScale;
        
        public float MaxScaleMultiplier;

        public float RotationSpeed;

        public UITweenScale RingScaleRef;
        GeneralTimer _overallAnimationTimer;

        public TweenType RingTweenType;

        float _ringMaxScaleMultiplier;
        float _ringRotationSpeed;

        public Texture[] TextureRef;

        public bool IsStarted;

        public float TimeToPlay;
        public float RingTimeToPlay;

        public MultiplierIndividualLayer[] LayersRef;

        Vector3 _tempEuler;

        MultiplierEffectType _currentObj;
        
        /// <summary>
        /// Keyed by MultiplierEffectType instance, and that class has no Equals override, so
        /// StartSequence must receive the same objects passed to InitialSetup.
        /// </summary>
        Dictionary<MultiplierEffectType, MultiplierIndividualEffect> _individualEffects;
        
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
            }
            base.InitOnce();
        }
        
        /// <summary>
        /// Resets the timer, then runs the finish handler directly, so the ring and GameObject end
        /// up reset as after a normal finish.
        /// </summary>
        public override void Cleanup()
        {
            _overallAnimationTimer.Reset();
            OverallAnimationTimerFinish(_overallAnimationTimer);
            base.Cleanup();
        }
        
        public void Initialize()
        {
            _ringOriginalScale = Ring.gameObject.transform.localScale;
        }

        public void InitialSetup(MultiplierEffectType[] obj)
        {
            _ringMaterial = Ring.renderer.material;
            _overallAnimationTimer = new GeneralTimer();
            _tempEuler = Ring.transform.eulerAngles;
            _individualEffects = new Dictionary<MultiplierEffectType, MultiplierIndividualEffect>();
            initializeIndividualEffects(obj);
        }

        void initializeIndividualEffects(MultiplierEffectType[] obj)
        {
            for (int i=0;i<obj.GetLength(0);i++)
            {
                MultiplierIndividualEffect temp = new MultiplierIndividualEffect();

                for (int j = 0; j < obj[i].AnimationLayers.GetLength(0); j++)
                {
                    // Casts the layer enum to its ordinal to pick from LayersRef; e.g. WhiteBurst
                    // is 1, so it takes LayersRef[1].
                    temp.AddMultiplierLayer(LayersRef[(int)obj[i].AnimationLayers[j]]);
                }

                // A type listed twice in the array makes Add throw.
                _individualEffects.Add(obj[i], temp);
            }
        }

        void Update()
        {
            if(!IsStarted)
                return;

            // The angle builds up frame by frame; at a speed of 90, 0.5 seconds adds 45 degrees.
            _tempEuler.z += _ringRotationSpeed*Time.deltaTime;

            Ring.transform.localRotation = Quaternion.Euler(_tempEuler);
        }

        public void StartSequence(MultiplierEffectType obj, int modelLevel)
        {
            // A second start while one is running is ignored rather than restarting the sequence.
            if(IsStarted)
                return;

            _currentObj = obj;

            prepareRing(obj, modelLevel);

            setRingSpeedAndRotation(obj);
            
            IsStarted = true;
            
            if (!obj.DisableRing)
            {
                Ring.gameObject.SetActive(true);

                // The tween target is the rest scale times the chosen multiplier; e.g. (1, 1, 1)
                // and 2.5 give (2.5, 2.5, 2.5).
                RingScaleRef.Tween(_ringOriginalScale * _ringMaxScaleMultiplier, RingTimeToPlay, RingTweenType);
            }
            _overallAnimationTimer.Start(TimeToPlay, OverallAnimationTimerFinish);
            _individualEffects[obj].Play();            
        }
        
        void setRingSpeedAndRotation(MultiplierEffectType obj)
        {
            //now this is a weird way to do it, but it basically allows us to add a new multiplierEffectType without the unity GUI being updated
            //all we need to do is just to give the new multiplierEffectType a default value of 0 for both these property, and the
            //like a root GameObject handling the MultiplierEffectWrapper will default back on the predefined values of the ring props

            _ringMaxScaleMultiplier = obj.RingMaxScaleMultiplier == 0 ? MaxScaleMultiplier : obj.RingMaxScaleMultiplier;
            // e.g. RotationSpeed 30 with a type value of 0 gives 30, while a type value of 45
            // gives 45.
            _ringRotationSpeed = obj.RingRotationSpeed == 0 ? RotationSpeed : obj.RingRotationSpeed;
        }

        /// <summary>
        /// Unlike StopSequence, it does not call Stop on the individual layers.
        /// </summary>
        void OverallAnimationTimerFinish(GeneralTimer obj)
        {
            IsStarted = false;
            RingScaleRef.StopTween();
            Ring.transform.localScale = _ringOriginalScale;

            Ring.gameObject.SetActive(false);
            
            base.gameObject.SetActive(false);
        }

        public void StopSequence()
        {
            if(!IsStarted)
                return;
            
            if (_currentObj != null)
            {
                _individualEffects[_currentObj].Stop();
            }

            IsStarted = false;
            _overallAnimationTimer.Reset();
            RingScaleRef.StopTween();
            Ring.transform.localScale = _ringOriginalScale;

            Ring.gameObject.SetActive(false);

            base.gameObject.SetActive(false);
        }

        void prepareRing(MultiplierEffectType obj, int modelLevel)
        {
            if (obj.DisableRing)
                return;

            // modelLevel counts from 1: level 1 uses TextureRef[0], and a level past the end of
            // the array keeps the current texture.
            if (modelLevel - 1 < TextureRef.Length)
            {
                _ringMaterial.mainTexture = TextureRef[modelLevel - 1];
            }
        }
    }
}
