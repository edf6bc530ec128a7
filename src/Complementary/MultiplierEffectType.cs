/*
 * Serializable description of one multiplier effect, set in the inspector and used by
 * MultiplierEffectWrapper both as settings and as the dictionary key for its layer group.
 */
using UnityEngine;
using TelmeLor;

namespace TelmeLor.Complementary
{
    [System.Serializable]
    public class MultiplierEffectType
    {
        [SerializeField]
        public string name;

        [SerializeField]
        public RingType TypeOfRing;

        [SerializeField]
        public LayerType[] AnimationLayers;

        [SerializeField]
        public float[] MultiplierTarget;

        /// <summary>
        /// Zero here, and in RingRotationSpeed, makes the wrapper use its own default instead.
        /// </summary>
        [SerializeField]
        public float RingMaxScaleMultiplier;

        [SerializeField]
        public float RingRotationSpeed;

        [SerializeField]
        public bool DisableRing;
        
        public enum RingType
        {
            Type1,
            Type2,
            Type3,
            Type4,
            Type5
        }
        
        /// <summary>
        /// Each value's ordinal indexes the wrapper's LayersRef array, so the order here must match
        /// that array's order.
        /// </summary>
        public enum LayerType
        {
            ColorfulBurst,
            WhiteBurst,
            Firework,
            WhiteIris,
            MulticoloredParticleRising,
            WhiteParticleRising,
            WhitePrismsBig,
            WhitePrismsSmall,
            WingsLarge,
            WingsNormalYellow,
            WhiteZigZags,
            WhiteDiamonds
        }
    }
}
