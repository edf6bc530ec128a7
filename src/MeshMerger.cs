/*
 * Merges several static meshes into one skinned mesh so they draw through a single renderer.
 * DoMerge runs from InitOnce or from the inspector context menu. It takes the assigned
 * meshFilters, or every MeshFilter in the children if none are assigned, concatenates their
 * vertices, normals, uvs and triangles, and makes each source transform a bone with an identity
 * bindpose. It then hides the source MeshRenderers and adds a SkinnedMeshRenderer holding the
 * result. Vertices stay in each source's local space, so the bone matrices place them and the
 * merged parts still follow their source objects.
 */
using UnityEngine;
public class MeshMerger : TelmeLor.MonoBehaviourBase
{
    //编辑器中手动指定MeshFilter
    public MeshFilter[] meshFilters;

    public Material material;
    public SkinnedMeshRenderer smr;

    public override void InitOnce()
    {
        if (!isInitOnceDone)
        {  
            DoMerge();
        }

        base.InitOnce();
    }

    [ContextMenu("DoMerge")]
    public void DoMerge()
    {
        if (meshFilters == null || meshFilters.Length == 0)
        {
            Component[] cs = GetComponentsInChildren(typeof(MeshFilter));
            meshFilters = new MeshFilter[cs.Length];
            int j = 0;
            foreach (Component cc in cs)
            {
                meshFilters[j++] = (MeshFilter)cc;
            }
        }

        int vertexes = 0;
        int normals = 0;
        int triangles = 0;
        int uvs = 0;
        foreach (MeshFilter mf in meshFilters)
        {
            // This first pass only totals the array sizes, and it takes the material of the first
            // filter when none is set.
            vertexes += mf.mesh.vertices.Length;
            normals += mf.mesh.normals.Length;
            triangles += mf.mesh.triangles.Length;
            uvs += mf.mesh.uv.Length;

            if (material == null)
            {
                material = mf.gameObject.renderer.sharedMaterial;
            }
        }

        Vector3[] v = new Vector3[vertexes];
        Vector3[] n = new Vector3[normals];
        Transform[] t = new Transform[meshFilters.Length];
        Matrix4x4[] m = new Matrix4x4[meshFilters.Length];
        BoneWeight[] b = new BoneWeight[vertexes];
        int[] i = new int[triangles];
        Vector2[] u = new Vector2[uvs];

        int vertexIndex = 0;
        int normalIndex = 0;
        int triangleIndex = 0;
        int uvIndex = 0;
        int transformIndex = 0;
        foreach (MeshFilter mf in meshFilters)
        {
            foreach (int triangle in mf.mesh.triangles)
            {
                // The triangle copy runs before this mesh's vertices are added, so vertexIndex is
                // the offset: if the first mesh has 24 vertices, the second mesh's index 0 becomes
                // 24.
                i[triangleIndex++] = triangle + vertexIndex;
            }

            t[transformIndex] = mf.transform;
            m[transformIndex] = Matrix4x4.identity;

            foreach (Vector3 vertex in mf.mesh.vertices)
            {
                // Each vertex follows only the bone for its own source transform, at full weight.
                b[vertexIndex].weight0 = 1;
                b[vertexIndex].boneIndex0 = transformIndex;

                v[vertexIndex++] = vertex;
            }

            foreach (Vector3 normal in mf.mesh.normals)
            {
                n[normalIndex++] = normal;
            }

            foreach (Vector2 uv in mf.mesh.uv)
            {
                u[uvIndex++] = uv;
            }

            transformIndex++;

            MeshRenderer meshRenderer = mf.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
            if (meshRenderer)
            {
                meshRenderer.enabled = false;
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = this.gameObject.name;
        mesh.vertices = v;
        mesh.normals = n;
        mesh.boneWeights = b;
        mesh.uv = u;
        mesh.triangles = i;
        mesh.bindposes = m;

        smr = this.gameObject.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;

        smr.sharedMesh = mesh;
        smr.bones = t;

        renderer.sharedMaterial = material;
    }
        
    [ContextMenu("Save mesh as asset")]
    public void SaveMeshAsAsset()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
