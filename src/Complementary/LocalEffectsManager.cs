/*
 * Singleton that owns LocalEffectCollections by name and forwards calls to them, returning
 * silently for unknown names. InitOnce builds the dictionary, which CreateLocalEffectCollection
 * needs, and Initialize then lets Update drive every collection's doLocalMovement each frame.
 * Cleanup returns effects to their original parents, then stops and destroys each collection and
 * forgets them all.
 */
using UnityEngine;
using System.Collections.Generic;

using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class LocalEffectsManager : SingletonMonoBase<LocalEffectsManager>
    {

        private bool _initialized = false;

        //collection of LocalEffect objects identified by a string
        private Dictionary<string, LocalEffectCollection> _localEffects;

        public LocalEffectsManager()
        {
        }

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                _localEffects = new Dictionary<string, LocalEffectCollection>();
            }
            base.InitOnce();
        }

        public LocalEffectCollection CreateLocalEffectCollection(string name, Camera cameraRef)
        {
            LocalEffectCollection obj = new LocalEffectCollection(name, cameraRef);
            obj.Initialize();
            // Dictionary.Add throws on a duplicate name, but only after the new collection has
            // already made its root and taken the camera.
            _localEffects.Add(name, obj);
            return obj;
        }

        public void AddEffectToCollection(string collectionName, GameObject obj, Vector3 offsetVal=new Vector3())
        {
            if (!_localEffects.ContainsKey(collectionName))
                return;

            _localEffects[collectionName].AddEffect(obj, offsetVal);
        }

        public void SetCollectionRootSpeed(string collectionName, float val)
        {
            if (!_localEffects.ContainsKey(collectionName))
                return;

            _localEffects[collectionName].SetRootSpeed(val);
        }
        
        public void Reattach(string collectionName)
        {
            if (!_localEffects.ContainsKey(collectionName))
                return;

            _localEffects[collectionName].Reattach();
        }

        public void Detach(string collectionName)
        {
            if (!_localEffects.ContainsKey(collectionName))
                return;

            _localEffects[collectionName].DoDetach();
        }

        /// <summary>
        /// Only sets the flag; until it runs, Update and Cleanup do nothing, though the name-based
        /// calls still work.
        /// </summary>
        public void Initialize()
        {
            _initialized = true;
        }

        private void Update()
        {
            if (!_initialized)
                return;

            doLocalMovement();
        }

        private void doLocalMovement()
        {
            if (!_initialized)
                return;

            foreach (KeyValuePair<string, LocalEffectCollection> entry in _localEffects)
            {
                entry.Value.doLocalMovement();
            }
        }

        protected virtual void LateUpdate()
        {
        }

        public void Reattach()
        {
            foreach (KeyValuePair<string, LocalEffectCollection> entry in _localEffects)
            {
                entry.Value.Reattach();
            }
        }

        public void CleanupCollections()
        {
            foreach (KeyValuePair<string, LocalEffectCollection> entry in _localEffects)
            {
                // Speed goes to zero before CleanUp; SetRootSpeed still acts because CleanUp has
                // not yet cleared the collection's flag.
                entry.Value.SetRootSpeed(0);
                entry.Value.CleanUp();
            }
        }

        public void Cleanup()
        {
            if (!_initialized)
                return;

	        // Reattach has to come first, since CleanUp destroys each root along with whatever is
	        // still parented to it.
	        Reattach();
            
            CleanupCollections();

            // Emptying the dictionary lets the same names be created again.
            _localEffects.Clear();
        }
    }
}
