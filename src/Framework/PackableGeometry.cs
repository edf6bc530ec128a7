using UnityEngine;

namespace TelmeLor.Framework
{
	/// <summary>
	/// One widget's geometry: the vertices, uvs and colors it fills in its own space, and those
	/// vertices moved into the root's space by ApplyTransform, which WriteToBuffers appends.
	/// </summary>
	public class PackableGeometry
	{
		public LazyList<Vector3> verts = new LazyList<Vector3>();
		public LazyList<Vector2> uvs = new LazyList<Vector2>();
		public LazyList<Color32> cols = new LazyList<Color32>();

		LazyList<Vector3> rootVerts = new LazyList<Vector3>();
		Vector3 rootNormal;
		Vector4 rootTangent;

		public bool HasVertices
		{
			get { return verts.count > 0; }
		}

		public void Clear()
		{
			verts.Clear();
			uvs.Clear();
			cols.Clear();
			rootVerts.Clear();
		}

		public void Release()
		{
			verts.Release();
			uvs.Release();
			cols.Release();
			rootVerts.Release();
		}

		/// <summary>
		/// The widgets are quads facing -z in their own space, so that is the normal and +x the
		/// tangent.
		/// </summary>
		public void ApplyTransform(Matrix4x4 localToRoot)
		{
			rootVerts.Clear();
			for (int i = 0; i < verts.count; i++)
				rootVerts.Add(localToRoot.MultiplyPoint3x4(verts.buffer[i]));

			rootNormal = localToRoot.MultiplyVector(Vector3.back).normalized;
			Vector3 tangent = localToRoot.MultiplyVector(Vector3.right).normalized;
			rootTangent = new Vector4(tangent.x, tangent.y, tangent.z, -1f);
		}

		public void WriteToBuffers(LazyList<Vector3> v, LazyList<Vector2> u, LazyList<Color32> c, LazyList<Vector3> n, LazyList<Vector4> t)
		{
			for (int i = 0; i < rootVerts.count; i++)
			{
				v.Add(rootVerts.buffer[i]);
				u.Add(uvs.buffer[i]);
				c.Add(cols.buffer[i]);
				if (n != null)
					n.Add(rootNormal);
				if (t != null)
					t.Add(rootTangent);
			}
		}
	}
}
