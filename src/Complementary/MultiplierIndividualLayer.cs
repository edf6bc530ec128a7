/*
 * One playable layer of a multiplier effect, driving either an AnimatedTexture or a ParticleHelper
 * depending on LayerType.
 */
using UnityEngine;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    [System.Serializable]
    public class MultiplierIndividualLayer : MonoBehaviour
    {
        [SerializeField]
        public AnimatedTexture AnimationLayer;

        [SerializeField]
        public ParticleHelper ParticleLayer;
        
        /// <summary>
        /// Selects which of the two references Play and Stop use; the other one is ignored even if
        /// assigned.
        /// </summary>
        [SerializeField]
        public TypeOfLayer LayerType;

        [SerializeField]
        public string AnimationName = "LayerAnimation";

        public enum TypeOfLayer
        {
            ParticleLayer,
            AnimationLayer
        }

        public void Play()
        {
            switch (LayerType)
            {
                case TypeOfLayer.AnimationLayer:
                    // An unassigned reference for the selected type makes the call do nothing.
                    if (AnimationLayer != null)
                    {
                        // Stopping before playing means a retrigger begins from a stopped state;
                        // both branches do this.
                        AnimationLayer.Stop("LayerAnimation");
                        AnimationLayer.Play("LayerAnimation");
                    }
                    break;
                case TypeOfLayer.ParticleLayer:
                    if (ParticleLayer != null)
                    {
                        ParticleLayer.Stop();
                        ParticleLayer.Play();
                    }
                    break;
            }
        }

        public void Stop()
        {
            switch (LayerType)
            {
                case TypeOfLayer.AnimationLayer:
                    if (AnimationLayer != null)
                    {
                        AnimationLayer.Stop("LayerAnimation");
                    }
                    break;
                case TypeOfLayer.ParticleLayer:
                    if (ParticleLayer != null)
                    {
                        ParticleLayer.Stop();
                    }
                    break;
            }
        }
    }
}
