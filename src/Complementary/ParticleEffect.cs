/*
 * Gathers every ParticleSystem under this object in InitOnce. PlayEffect restarts them all from
 * empty and starts a timer. When DestructionTime elapses, the timer callback stops them and hands
 * the object back to RecycleManager.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class ParticleEffect : MonoBehaviourBase
    {
        public ParticleSystem[] _particleSystems;
        public float DestructionTime;
        GeneralTimer timer = new GeneralTimer();

        public override void InitOnce()
        {
            _particleSystems = GetComponentsInChildren<ParticleSystem>();
            
            base.InitOnce();
        }

        public void PlayEffect()
        {
            for (int i=0; i<_particleSystems.GetLength(0); i++)
            {
                // Stop and Clear come before Play so a recycled instance shows no particles left
                // from its previous run.
                _particleSystems[i].Stop();
                _particleSystems[i].Clear();
                _particleSystems[i].Play();
            }

            timer.Start(DestructionTime, DestroyInTime);
        }

        void DestroyInTime(GeneralTimer t)
        {
            for (int i=0; i<_particleSystems.GetLength(0); i++)
            {
                _particleSystems[i].Stop();

            }

            RecycleManager.Despawn(gameObject);
        }

    }
}
