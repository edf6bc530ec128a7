// Stand-in for the Unity engine's RaycastHit: plain data; the game reads only collider.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
	}
}
