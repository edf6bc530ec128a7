// Stand-in for the Unity engine's Bounds: only the members the game calls.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public void Encapsulate(Bounds bounds)
		{
			Vector3 lo = min, hi = max, blo = bounds.min, bhi = bounds.max;
			lo = new Vector3(Mathf.Min(lo.x, blo.x), Mathf.Min(lo.y, blo.y), Mathf.Min(lo.z, blo.z));
			hi = new Vector3(Mathf.Max(hi.x, bhi.x), Mathf.Max(hi.y, bhi.y), Mathf.Max(hi.z, bhi.z));
			center = (lo + hi) * 0.5f;
			extents = (hi - lo) * 0.5f;
		}
	}
}
