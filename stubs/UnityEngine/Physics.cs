// Stand-in for the Unity engine's physics classes: colliders and bodies keep their values; nothing is simulated, so queries find nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
	}

	public class Collider2D : Behaviour
	{
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public void AddForce(Vector3 force)
		{
		}
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			return new RaycastHit[0];
		}
	}

	public static class Physics2D
	{
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask, float minDepth, float maxDepth)
		{
			return new Collider2D[0];
		}
	}
}
