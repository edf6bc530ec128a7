// Stand-in for the Unity engine's RaycastHit: plain data; the game reads collider and distance.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}
}
