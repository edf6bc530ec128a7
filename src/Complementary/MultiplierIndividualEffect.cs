/*
 * Groups the MultiplierIndividualLayer objects of one effect type so they can be started or
 * stopped together, each call reaching every layer in the order added.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Complementary
{
    public class MultiplierIndividualEffect
    {
        private List<MultiplierIndividualLayer> _animationsToPlay;

        public MultiplierIndividualEffect()
        {
            _animationsToPlay = new List<MultiplierIndividualLayer>();
        }

        public void AddMultiplierLayer(MultiplierIndividualLayer layer)
        {
            _animationsToPlay.Add(layer);
        }

        public void Play()
        {
            // An empty group, e.g. from a type with no AnimationLayers, simply does nothing.
            if (_animationsToPlay.Count == 0)
                return;

            for (int i = 0; i < _animationsToPlay.Count; i++)
            {
                _animationsToPlay[i].Play();
            }
        }

        public void Stop()
        {
            if (_animationsToPlay.Count == 0)
                return;

            for (int i = 0; i < _animationsToPlay.Count; i++)
            {
                _animationsToPlay[i].Stop();
            }
        }
    }
}
