/*
 * Effect that plays a single AudioClip through the SoundManager singleton.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class AudioEffect : EffectsBase
    {
        public AudioClip clipToPlay;
    
        public override void InitializeEffect()
        {
            // Sets the type before the base call marks the effect initialized, so GetEffectType
            // reports AudioEffect.
            _type = EffectType.AudioEffect;
            base.InitializeEffect();
        }

        public override void PlayEffect()
        {
            base.PlayEffect();
            SingletonMonoBase<SoundManager>.Instance.PlayClip(clipToPlay);
        }
    }
}
