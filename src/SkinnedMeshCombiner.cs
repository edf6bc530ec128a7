using UnityEngine;

/// <summary>
/// Combines every child SkinnedMeshRenderer into one on this object, packing their textures into a
/// single atlas and remapping the UVs.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
        System.Collections.Generic.List<Transform> bones = new System.Collections.Generic.List<Transform>();
        System.Collections.Generic.List<BoneWeight> boneWeights = new System.Collections.Generic.List<BoneWeight>();
        System.Collections.Generic.List<CombineInstance> combineInstances = new System.Collections.Generic.List<CombineInstance>();
        System.Collections.Generic.List<Texture2D> textures = new System.Collections.Generic.List<Texture2D>();

        //每个 SkinnedMeshRenderer 的 submesh 数量
        int subMeshesCount = 0;
        foreach (SkinnedMeshRenderer smr in smrs)
        {
            subMeshesCount += smr.sharedMesh.subMeshCount;
        }

        //用于跟踪每块网格上顶点数
        int[] subIndexAry = new int[subMeshesCount];

        //保存所有模型的骨骼数
        int startIndex = 0;

        //遍历每个 SkinnedMeshRenderer
        for (int i = 0; i < smrs.Length; i++)
        {
            SkinnedMeshRenderer smr = smrs[i];
            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;

            //将 BoneWeight 中4根骨骼的 boneIndex 统一在新的 boneIndex 列表中
            foreach (BoneWeight bw in meshBoneweight)
            {
                BoneWeight bWeight = bw;
                // Bone indices are offset by the number of bones from earlier renderers, so they
                // index the concatenated bones list.
                bWeight.boneIndex0 += startIndex;
                bWeight.boneIndex1 += startIndex;
                bWeight.boneIndex2 += startIndex;
                bWeight.boneIndex3 += startIndex;
                boneWeights.Add(bWeight);
            }

            //记录共有多少个骨骼节点
            startIndex += smr.bones.Length;
           
            //保存该 SkinnedMeshRenderer 的骨骼节点
            Transform[] tf = smr.bones;
            foreach (Transform t in tf)
            {
                bones.Add(t);
            }

            // Every renderer adds one atlas entry and one mesh; a renderer without a main texture
            // adds a plain white one. The rects index k assumes one texture per mesh.
            if (smr.material.mainTexture != null)
            {
                textures.Add(smr.renderer.material.mainTexture as Texture2D);
            }
            else
            {
                Texture2D blank = new Texture2D(1, 1);
                blank.SetPixel(0, 0, Color.white);
                blank.Apply();
                textures.Add(blank);
            }

            CombineInstance ci = new CombineInstance();
            ci.mesh = smr.sharedMesh; //包含一个或多个 mesh
            // The array is sized by the submesh total but filled per renderer, one vertex count
            // each, indexed by i.
            subIndexAry[i] = ci.mesh.vertexCount;
            ci.transform = transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
            combineInstances.Add(ci);

            // The source object is destroyed at the end of the frame, so its sharedMesh and bones
            // are still readable for the rest of Start.
            Destroy(smr.gameObject);
        }

        //应通过骨骼节点编号将顶点计算相应变换
        System.Collections.Generic.List<Matrix4x4> list = new System.Collections.Generic.List<Matrix4x4>();
        for (int j = 0; j < bones.Count; j++)
        {
            // Bind poses are built in the same order as bones, so index j matches the bone
            // weights.
            list.Add(bones[j].worldToLocalMatrix * transform.localToWorldMatrix);
        }

        //监听骨骼动画的角色，使用 SkinnedMeshRenderer
        SkinnedMeshRenderer s = gameObject.AddComponent<SkinnedMeshRenderer>(); //将该组件添加到父物体
        s.sharedMesh = new Mesh(); //定义该 SkinnedMeshRenderer 的几何结构
        // Submeshes are merged into one, and the transforms stored in each CombineInstance are
        // applied to the vertices.
        s.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true); //将子物体的 mesh 添加进来
        Texture2D newTexture = new Texture2D(128, 128); //创建新的贴图，贴图的尺寸为128*128,贴图利用率不高
        // PackTextures can grow the texture past 128 as needed. The rects are returned in 0 to 1
        // UV space, in the order of the textures.
        Rect[] rects = newTexture.PackTextures(textures.ToArray(), 0); //打包子物体贴图
        Vector2[] oldUvs = s.sharedMesh.uv; //获取当前网格的 uv
        Vector2[] newUvs = new Vector2[oldUvs.Length];
        int k = 0;
        int f = 0;
        for (int i = 0; i < newUvs.Length; i++) //遍历每个 uv
        {
            // When i moves past the end of the current mesh's vertex range, the index steps to the
            // next mesh and its atlas rect. For example, vertex counts 100 and 50 send i 0 to 99
            // to rect 0 and i 100 to 149 to rect 1.
            if (i >= subIndexAry[k] + f) //记下每块网格上顶点数，以便明确知道当前顶点属于哪块网格
            {
                f += subIndexAry[k];
                k++;
            }

            // The old UV in [0, 1] is mapped into the mesh's atlas rect. UVs outside [0, 1] land
            // outside the rect.
            newUvs[i].x = Mathf.Lerp(rects[k].xMin, rects[k].xMax, oldUvs[i].x); //重新计算 uv 的 x 坐标
            newUvs[i].y = Mathf.Lerp(rects[k].yMin, rects[k].yMax, oldUvs[i].y); //重新计算 uv 的 y 坐标
        }

        Material material = new Material(Shader.Find("Diffuse"));

        material.mainTexture = newTexture;

        s.sharedMesh.uv = newUvs;
        s.sharedMaterial = material;
        s.bones = bones.ToArray(); //骨骼动画部分的代码
        s.sharedMesh.boneWeights = boneWeights.ToArray();
        s.sharedMesh.bindposes = list.ToArray();
        s.sharedMesh.RecalculateBounds();
    }
}
