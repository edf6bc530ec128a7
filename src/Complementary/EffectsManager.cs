/*
 * Singleton that spawns pooled effect prefabs chosen by EffectsList value. InitOnce goes through
 * every EffectsList name, loads "Effects/" plus that name from Resources, and keeps only prefabs
 * that carry an EffectsBase, keyed by the parsed enum value. PlayEffect looks up the prefab and
 * spawns it through RecycleManager at the given position with identity rotation. It then calls
 * InitializeEffect and PlayEffect on the spawned EffectsBase and returns it.
 */
using System.Collections.Generic;
using UnityEngine;
using TelmeLor.Framework;
using System;

namespace TelmeLor.Complementary
{
    public partial class EffectsManager : SingletonMonoBase<EffectsManager>
    {
        private Dictionary<EffectsList, GameObject> _effectPrefabs;
    
        #region "API"
        public EffectsBase PlayEffect(EffectsList effectToPlay)
        {   
            // Spawns the effect at the world origin.
            return PlayEffect(effectToPlay, Vector3.zero);
        }

        public EffectsBase PlayEffect(EffectsList effectToPlay, Vector3 position)
        {
            // Precondition: InitOnce has run and stored this value, because the lookup uses the
            // dictionary indexer.
            if(_effectPrefabs[effectToPlay] == null)
            {
                return null;
            }

            GameObject go = RecycleManager.Spawn(_effectPrefabs[effectToPlay], position, Quaternion.identity);

            // A failed spawn also returns null to the caller.
            if(go == null)
            {
                return null;
            }

            // InitializeEffect runs on every spawn, so a recycled instance is set up again each
            // time.
            EffectsBase effect = go.GetComponent<EffectsBase>();
            effect.InitializeEffect();
            effect.PlayEffect();

            return effect;
        }
        #endregion

        #region "Life Cycle"
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                _effectPrefabs = new Dictionary<EffectsList, GameObject>();
                
                string[] names  = Enum.GetNames(typeof(EffectsList));

                GameObject prefab;
                EffectsBase effect;

                foreach (string name in names)
                {
                    prefab = (GameObject)Resources.Load("Effects/" + name, typeof(GameObject));
                    if (prefab == null)
                    {
                        continue;
                    }
                    effect = prefab.GetComponent<EffectsBase>();
                    if (effect == null)
                    {
                        continue;
                    }

                    // Parse turns the name back into its value. If two names share one value, the
                    // ContainsKey check keeps the prefab of the name that comes first.
                    EffectsList effectType = (EffectsList)Enum.Parse(typeof(EffectsList), name);
                    if (!_effectPrefabs.ContainsKey(effectType))
                    {
                        _effectPrefabs[effectType] = prefab;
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

        protected virtual void Update()
        {

        }
        #endregion
    }
}
