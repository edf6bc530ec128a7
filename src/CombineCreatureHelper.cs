/*
 * Editor context-menu action that resets this object's local transform and spawns number copies of
 * prefab as children at its origin. It runs MeshMerger's DoMerge and SaveMeshAsAsset over them,
 * strips every MeshRenderer and MeshFilter from the hierarchy, and hands the spawned copies to a
 * CreatureStorage. It then sets up the SkinnedMeshRenderer on this object, moves the hierarchy to
 * the Creatures layer and renames the object after that renderer's mesh. Finally it removes both
 * the merger and itself, so Execute can run only once per object.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor;
using TelmeLor.Complementary;
using TelmeLor.Resource;
using TelmeLor.Framework;

public class CombineCreatureHelper : MonoBehaviour
{
    public GameObject prefab;
    public int number;

    GameObject[] creatures;

    [ContextMenu("Combine Cretures")]
    public void Execute()
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        // With number at zero no copies are spawned, and CreatureStorage receives an empty list.
        creatures = new GameObject[number];

        for (int i = 0; i < number; i++)
        {
            creatures[i] = Instantiate(prefab) as GameObject;
            creatures[i].transform.parent = transform;
            creatures[i].transform.localPosition = Vector3.zero;
            creatures[i].transform.localRotation = Quaternion.identity;

            creatures[i].name = prefab.name;
        }

        MeshMerger mMerger = this.GetOrAddComponent<MeshMerger>();
        mMerger.DoMerge();
        mMerger.SaveMeshAsAsset();

        // GetComponentsInChildren also returns components on this object itself, so a MeshRenderer
        // or MeshFilter here is removed too.
        MeshRenderer[] tMRenderers = GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < tMRenderers.Length; i++)
        {
            DestroyImmediate(tMRenderers[i]);
        }

        MeshFilter[] tMFilters = GetComponentsInChildren<MeshFilter>();

        for (int i = 0; i < tMFilters.Length; i++)
        {
            DestroyImmediate(tMFilters[i]);
        }


        //Add default component
        CreatureStorage tStorage = this.GetOrAddComponent<CreatureStorage>();
        tStorage.creatures = new List<GameObject>(creatures);

        // The object must carry a SkinnedMeshRenderer at this point; otherwise GetComponent
        // returns null and the next line throws.
        SkinnedMeshRenderer tSSR = GetComponent<SkinnedMeshRenderer>();
        tSSR.castShadows = false;
        tSSR.receiveShadows = false;
        tSSR.updateWhenOffscreen = true;

        gameObject.ChangeLayerRootAndChildren(LayerMask.NameToLayer("Creatures"));

        gameObject.name = tSSR.sharedMesh.name;

        DestroyImmediate(mMerger);
        DestroyImmediate(this);
    }
}
