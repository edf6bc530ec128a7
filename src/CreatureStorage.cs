using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Resource
{
    /// <summary>
    /// Keeps the creature copies that CombineCreatureHelper merged into this object's skinned mesh.
    /// </summary>
    public class CreatureStorage : MonoBehaviour
    {
        public List<GameObject> creatures;
    }
}
