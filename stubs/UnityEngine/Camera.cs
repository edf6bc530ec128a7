// Stand-in for the Unity engine's Camera and GeometryUtility: settings are kept and the screen/world conversions and frustum tests are real projection math; nothing is rendered.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public float orthographicSize = 5f;
		public bool orthographic;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public TransparencySortMode transparencySortMode;

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		/// <summary>
		/// Floats here, whereas Unity's pixelWidth and pixelHeight are ints, so nothing is rounded.
		/// </summary>
		public float pixelWidth { get { return rect.width * TargetWidth; } }
		public float pixelHeight { get { return rect.height * TargetHeight; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public void CopyFrom(Camera other)
		{
			rect = other.rect;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			orthographicSize = other.orthographicSize;
			orthographic = other.orthographic;
			backgroundColor = other.backgroundColor;
			clearFlags = other.clearFlags;
			cullingMask = other.cullingMask;
			targetTexture = other.targetTexture;
			transparencySortMode = other.transparencySortMode;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		/// <summary>
		/// Renders nothing here; Unity renders once with the shader replacing materials by the tag.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag)
		{
		}

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		float PixelX { get { return rect.x * TargetWidth; } }
		float PixelY { get { return rect.y * TargetHeight; } }

		// Half the view size at distance 1 (perspective) or at any distance (orthographic).
		Vector2 HalfExtent(float z)
		{
			float h = orthographic ? orthographicSize : z * System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * pixelWidth / pixelHeight, h);
		}

		// A point in viewport space (0..1 across the camera's rect) at depth z, in world space.
		internal Vector3 ViewportToWorld(float vx, float vy, float z)
		{
			Vector2 e = HalfExtent(z);
			Vector3 local = new Vector3((vx * 2f - 1f) * e.x, (vy * 2f - 1f) * e.y, z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorld((position.x - PixelX) / pixelWidth, (position.y - PixelY) / pixelHeight, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 e = HalfExtent(local.z);
			return new Vector3(PixelX + (local.x / e.x + 1f) * 0.5f * pixelWidth, PixelY + (local.y / e.y + 1f) * 0.5f * pixelHeight, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; each normal points into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 n00 = camera.ViewportToWorld(0f, 0f, n), n10 = camera.ViewportToWorld(1f, 0f, n);
			Vector3 n01 = camera.ViewportToWorld(0f, 1f, n), n11 = camera.ViewportToWorld(1f, 1f, n);
			Vector3 f00 = camera.ViewportToWorld(0f, 0f, f), f10 = camera.ViewportToWorld(1f, 0f, f);
			Vector3 f01 = camera.ViewportToWorld(0f, 1f, f), f11 = camera.ViewportToWorld(1f, 1f, f);
			Vector3 inside = (n00 + n11 + f00 + f11) * 0.25f;
			return new Plane[]
			{
				Face(n00, n01, f00, inside), Face(n10, f10, n11, inside), Face(n00, f00, n10, inside),
				Face(n01, n11, f01, inside), Face(n00, n10, n01, inside), Face(f00, f01, f10, inside)
			};
		}

		static Plane Face(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Vector3 normal = Vector3.Cross(b - a, c - a);
			if (Vector3.Dot(normal, inside - a) < 0f)
				normal = -normal;
			return new Plane(normal, a);
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, e = bounds.extents;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (Vector3.Dot(n, bounds.center) + p.distance + reach < 0f)
					return false;
			}
			return true;
		}
	}
}
