/*
 * Carries a group of effect objects on a shared root GameObject that a LocalEffectsRootController
 * moves forward, with a camera parented behind that root, and can later hand the objects back to
 * their original parents. Initialize has to run after construction, because every guarded method
 * returns early until it does. AddEffect records each object's original parent and layer, switches
 * its hierarchy to the layer named after the collection and reparents it under the root.
 * doLocalMovement, DoDetach and Reattach then work from those records, and CleanUp destroys the
 * root and turns the collection off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class LocalEffectCollection
    {
        private Camera _cameraRef;
        private GameObject _localRoot;
        private GameObject _localSubRoot;
        private LocalEffectsRootController _localRootController;

        /// <summary>
        /// Maps each added effect to the parent it had before AddEffect. Objects added without a
        /// parent get no entry, so doLocalMovement, DoDetach and Reattach never touch them.
        /// </summary>
        private Dictionary<Transform, Transform> _parentRef;

        private Dictionary<GameObject, int> _layerRef;

        private List<Transform> _effectsList; //specifically designed to track the number of effects that we need to cleanup

        /// <summary>
        /// Besides naming the root, this is passed to LayerMask.NameToLayer, so it has to match a
        /// layer defined in the project; NameToLayer returns -1 otherwise.
        /// </summary>
        private string _name;

        private bool _initialized=false;

        public LocalEffectCollection(string name, Camera cameraRef)
        {
            _cameraRef = cameraRef;
            _name = name;
            _localRoot = new GameObject(_name+"LocalRoot");
            _effectsList = new List<Transform>();

            _parentRef = new Dictionary<Transform, Transform>();

            _layerRef = new Dictionary<GameObject, int>();
            _localRootController = _localRoot.AddComponent<LocalEffectsRootController>();
        }

        public void Initialize()
        {
            _localRoot.transform.position = Vector3.zero;
            _localRoot.transform.rotation = Quaternion.identity;

            _cameraRef.transform.parent = _localRoot.transform;
            _cameraRef.transform.localPosition = Vector3.zero - new Vector3(0, 0, 12);
            _cameraRef.transform.localRotation = Quaternion.identity;
            _initialized = true;
        }

        public void doLocalMovement()
        {
            if(!_initialized)
                return;

           // Copies x, y and rotation from each original parent but keeps the effect's own z; e.g.
           // parent at (3, 4, 50) and effect at (0, 0, 10) gives (3, 4, 10).
           foreach(KeyValuePair<Transform,Transform> entry in _parentRef)
           {
               entry.Key.position = new Vector3(entry.Value.position.x, entry.Value.position.y, entry.Key.position.z);
               entry.Key.rotation = entry.Value.rotation;
           }
        }
        
        public void SetRootSpeed(float val)
        {
            if(!_initialized)
                return;

            _localRootController.SetTargetSpeed(val);
        }
        
        public void AddEffect(GameObject effectObj, Vector3 offsetPos=new Vector3())
        {
            Transform obj = effectObj.transform;

            if (!_initialized)
                return;

            if (_effectsList.Contains(obj))
                return;

            _effectsList.Add(obj);

            // Parentless objects are still tracked in _effectsList, but their layer is not
            // recorded, so Reattach has nothing to restore for them.
            if (obj.parent != null)
            {
                _parentRef.Add(obj, obj.parent);
                _layerRef.Add(effectObj, effectObj.layer);
            }            

            effectObj.ChangeLayerRootAndChildren(LayerMask.NameToLayer(_name));
            
            // This line looks the object up in _parentRef, so it needs the parent entry recorded
            // just above, and it is skipped for objects that had no parent.
            if (_parentRef.ContainsKey(obj))
                obj.position = _parentRef[obj].position + offsetPos;

            // Reparenting comes after the world position was set, and assigning Transform.parent
            // keeps world position, so the offset from the old parent survives the move.
            obj.parent = _localRoot.transform;
        }
        
        public void DoDetach()
        {
            if (!_initialized)
                return;

            _localRoot.transform.position = Vector3.zero; 
            _localRoot.transform.rotation = Quaternion.identity;

            _cameraRef.transform.parent = _localRoot.transform;
            _cameraRef.transform.localPosition = Vector3.zero - new Vector3(0, 0, 12);
            _cameraRef.transform.localRotation = Quaternion.identity;
            foreach(KeyValuePair<Transform,Transform> entry in _parentRef)
            {
                entry.Key.parent = _localRoot.transform;
                entry.Key.localPosition = Vector3.zero;
                entry.Key.localRotation = Quaternion.identity;

                entry.Key.gameObject.ChangeLayerRootAndChildren(LayerMask.NameToLayer(_name));
            }
        }

        /// <summary>
        /// Has no _initialized guard; CleanUp calls it first so the camera is no longer a child of
        /// the root when the root is destroyed.
        /// </summary>
        public void DetachCamera()
        {
            _cameraRef.transform.parent = null;
        }

        public void Reattach()
        {
            if(!_initialized)
                return;

            foreach (KeyValuePair<Transform, Transform> entry in _parentRef)
            {
                // Effects land at their original parent's origin with identity rotation and unit
                // scale, not at the local offset they had before AddEffect.
                entry.Key.parent = entry.Value;
                entry.Key.localPosition = Vector3.zero;

                entry.Key.transform.localRotation = Quaternion.identity;
                entry.Key.transform.localScale = Vector3.one;
                
                if (_layerRef.ContainsKey(entry.Key.gameObject))
                    entry.Key.gameObject.ChangeLayerRootAndChildren(_layerRef[entry.Key.gameObject]);
            }
        }

        public void CleanUp()
        {
            DetachCamera();
            _effectsList.Clear();
            _effectsList.TrimExcess();
            _parentRef.Clear();
            _layerRef.Clear();
            
            _localRoot.transform.position = Vector3.zero; 
            _localRoot.transform.rotation = Quaternion.identity;

            // Destroying the root takes its remaining children with it;
            // LocalEffectsManager.Cleanup calls Reattach before this so recorded effects have
            // already left.
            UnityEngine.Object.Destroy(_localRoot);
            
            _initialized=false;
        }
    }
}
