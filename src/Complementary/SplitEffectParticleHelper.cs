/*
 * Drives a group of particle systems and alpha tweens as one effect. Play starts every particle
 * system and fades each tween in, Stop stops them and fades each tween out, and IsAlive lets a
 * caller poll until the particles have died. InitOnce must run before Play or Stop so that the
 * particle list is filled and the tweens are prepared.
 */
using UnityEngine;
using TelmeLor.Framework;
using System;

namespace TelmeLor.Complementary
{
    public class SplitEffectParticleHelper : MonoBehaviourBase
    {
        public ParticleSystem[] particleSystems;
        public UITweenAlpha[] tweens;
        public float fadeInTime;
        public float fadeOutTime;

        bool isStarted;
        Action _callback;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // Replaces whatever was assigned in the inspector with every ParticleSystem on
                // this object and its children.
                particleSystems = GetComponentsInChildren<ParticleSystem>();

                for (int i = 0; i < tweens.Length; i++)
                {
                    tweens[i].InitOnce();
                }
            }


            base.InitOnce();
        }

        public override void Init()
        {
            isStarted = false;

            for (int i = 0; i < tweens.Length; i++)
            {
                // Starts each tween at alpha 0 so that the first Play fades in from fully
                // transparent.
                tweens[i].Set(0);
            }

            base.Init();
        }

        public override void Cleanup()
        {
            isStarted = false;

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

        [ContextMenu("Play")]
        public void Play()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].Play();

            }

            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].TweenIn(fadeInTime);
            }
        }

        [ContextMenu("Stop")]
        public void Stop()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].Stop();
            }

            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].TweenOut(fadeOutTime);
            }
        }

        public bool IsAlive()
        {
            bool isAlive = false;

            for (int i = 0; i < particleSystems.Length; i++)
            {
                // ORs the results of all systems, so this is true if any one is still alive; an
                // empty array gives false.
                isAlive |= particleSystems[i].IsAlive();
            }

            return isAlive;
        }
    }
}
