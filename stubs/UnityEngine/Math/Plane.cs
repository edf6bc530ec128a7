// Stand-in for the Unity engine's Plane: the game only passes it from GeometryUtility.CalculateFrustumPlanes to TestPlanesAABB.
namespace UnityEngine
{
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}
	}
}
