using UnityEngine;

namespace TelmeLor.Framework
{
	/// <summary>
	/// The mesh that a WidgetPackerRoot builds from its widgets, kept on this object's MeshFilter and
	/// drawn by its MeshRenderer with material. Every four vertices make one quad.
	/// </summary>
	public class PackedDrawCall : MonoBehaviourBase
	{
		public Material material;
		public bool isDirty;

		Mesh mesh;

		/// <summary>
		/// Copies the buffers, which the root clears and refills afterwards. norms and tans may be null.
		/// </summary>
		public void Set(LazyList<Vector3> verts, LazyList<Vector3> norms, LazyList<Vector4> tans, LazyList<Vector2> uvs, LazyList<Color32> cols)
		{
			if (mesh == null)
			{
				mesh = new Mesh();
				gameObject.AddComponent<MeshFilter>().mesh = mesh;
				gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
			}

			mesh.Clear();
			mesh.vertices = Copy(verts);
			mesh.uv = Copy(uvs);
			mesh.colors32 = Copy(cols);
			if (norms != null)
				mesh.normals = Copy(norms);
			if (tans != null)
				mesh.tangents = Copy(tans);

			// The widgets give each quad's corners clockwise (bottom-left, top-left, top-right,
			// bottom-right), so both triangles face -z.
			int[] triangles = new int[verts.count / 4 * 6];
			for (int i = 0, v = 0; i < triangles.Length; i += 6, v += 4)
			{
				triangles[i] = v;
				triangles[i + 1] = v + 1;
				triangles[i + 2] = v + 2;
				triangles[i + 3] = v + 2;
				triangles[i + 4] = v + 3;
				triangles[i + 5] = v;
			}
			mesh.triangles = triangles;
		}

		static T[] Copy<T>(LazyList<T> list)
		{
			T[] array = new T[list.count];
			if (list.count > 0)
				System.Array.Copy(list.buffer, array, list.count);
			return array;
		}
	}
}
