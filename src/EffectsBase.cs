/*
 * Base for effects played through EffectsManager. A subclass sets _type in InitializeEffect and
 * then calls the base, which marks the effect initialized. PlayEffect and StopEffect have empty
 * bodies here, so a subclass that does not override them does nothing.
 */
using UnityEngine;

namespace TelmeLor
{
    public class EffectsBase : MonoBehaviourBase
    {
        public enum EffectType
        {
            AudioEffect,
            ParticleEffect,
            SpriteAnimationEffect,
            AnimationEffect
        };

        protected EffectType _type;
        protected bool _initialized;

        #region "Effect Interface"

        public virtual void InitializeEffect()
        {
            _initialized = true;
        }

        public virtual void PlayEffect()
        {

        }

        public virtual void StopEffect()
        {

        }

        /// <summary>
        /// Until a subclass sets _type, this returns the first value, AudioEffect.
        /// </summary>
        public virtual EffectType GetEffectType()
        {
            return _type;
        }

        #endregion
    }
}
