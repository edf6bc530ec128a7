// Stand-in for the Unity engine's rendering classes (renderers, lights, materials, shaders, textures, meshes, text meshes, Graphics, Gizmos): they keep the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		ATF_RGB_DXT1 = 38, ATF_RGBA_JPG = 39, ATF_RGB_JPG = 40
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[1];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial { get { return _materials.Length > 0 ? _materials[0] : null; } set { SetFirst(value); } }
		public Material material { get { return _materials.Length > 0 ? Own(0) : null; } set { SetFirst(value); Claim(value); } }

		public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = (Material[])value.Clone(); } }

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < _materials.Length; i++)
					Own(i);
				return (Material[])_materials.Clone();
			}
			set
			{
				_materials = (Material[])value.Clone();
				foreach (Material m in _materials)
					Claim(m);
			}
		}

		void Claim(Material m)
		{
			if (m != null)
				m.owner = this;
		}

		void SetFirst(Material m)
		{
			if (_materials.Length == 0)
				_materials = new Material[1];
			_materials[0] = m;
		}

		// The renderer's own copy of material i, made on first use unless it was assigned through material/materials (Unity's material instancing).
		Material Own(int i)
		{
			Material m = _materials[i];
			if (m == null || !ReferenceEquals(m.owner, this))
			{
				m = m == null ? new Material() : new Material(m) { name = m.name + " (Instance)" };
				m.owner = this;
				_materials[i] = m;
			}
			return m;
		}

		internal virtual Mesh BoundsMesh
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				return mf != null ? mf.sharedMeshInternal : null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				if (mesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds local = mesh.bounds;
				Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -local.extents.x : local.extents.x, (i & 2) == 0 ? -local.extents.y : local.extents.y, (i & 4) == 0 ? -local.extents.z : local.extents.z);
					world.Encapsulate(new Bounds(m.MultiplyPoint3x4(corner), Vector3.zero));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public bool updateWhenOffscreen { get; set; }

		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;

		internal Mesh sharedMeshInternal { get { return _mesh; } }

		// Reading mesh gives this filter its own copy of the mesh, made on first read unless it was assigned through mesh (Unity's mesh instancing).
		public Mesh mesh
		{
			get
			{
				if (_mesh != null && !ReferenceEquals(_mesh.owner, this))
				{
					_mesh = _mesh.Copy();
					_mesh.owner = this;
				}
				return _mesh;
			}
			set
			{
				_mesh = value;
				if (value != null)
					value.owner = this;
			}
		}
	}

	public struct BoneWeight
	{
		public float weight0, weight1, weight2, weight3;
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		internal Object owner;
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Vector4[] _tangents = new Vector4[0];
		Color32[] _colors32 = new Color32[0];
		int[] _triangles = new int[0];
		BoneWeight[] _boneWeights = new BoneWeight[0];
		Matrix4x4[] _bindposes = new Matrix4x4[0];

		public Mesh()
		{
			name = "";
		}

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = (Vector4[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])_colors32.Clone(); } set { _colors32 = (Color32[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])_boneWeights.Clone(); } set { _boneWeights = (BoneWeight[])value.Clone(); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])_bindposes.Clone(); } set { _bindposes = (Matrix4x4[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }
		/// <summary>
		/// Always 1 in this stub, unlike Unity, which reports the mesh's real submesh count.
		/// </summary>
		public int subMeshCount { get { return 1; } }
		public Bounds bounds { get; set; }

		internal Mesh Copy()
		{
			Mesh m = (Mesh)CloneShallow();
			m.name = name + " Instance";
			return m;
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_tangents = new Vector4[0];
			_colors32 = new Color32[0];
			_triangles = new int[0];
			_boneWeights = new BoneWeight[0];
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices)
				b.Encapsulate(new Bounds(v, Vector3.zero));
			bounds = b;
		}

		// The parts are appended into one submesh; with useMatrices each part's vertices and normals are moved by its transform.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// mergeSubMeshes is ignored, and tangents, colours and bone weights keep their old
			// values, unlike Unity, which combines them too.
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
				int offset = v.Count;
				foreach (Vector3 p in ci.mesh._vertices)
					v.Add(m.MultiplyPoint3x4(p));
				foreach (Vector3 d in ci.mesh._normals)
					n.Add(m.MultiplyVector(d).normalized);
				uvs.AddRange(ci.mesh._uv);
				foreach (int t in ci.mesh._triangles)
					tris.Add(t + offset);
			}
			_vertices = v.ToArray();
			_normals = n.ToArray();
			_uv = uvs.ToArray();
			_triangles = tris.ToArray();
			RecalculateBounds();
		}
	}

	public class Material : Object
	{
		internal Object owner;
		Dictionary<string, object> _props = new Dictionary<string, object>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		internal Material()
		{
			name = "";
		}

		public Material(Shader shader) : this()
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			_props = new Dictionary<string, object>(source._props);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// Only set properties, _Color and _MainTex count here, unlike Unity, which asks the
		/// shader.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return _props.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex";
		}

		public void SetFloat(string propertyName, float value) { _props[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { _props[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 value) { _props[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { _props[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }

		public float GetFloat(string propertyName)
		{
			object v;
			return _props.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f;
		}

		// A colour never set reads white for the blank shader's _Color, else clear.
		public Color GetColor(string propertyName)
		{
			object v;
			if (_props.TryGetValue(propertyName, out v) && v is Color)
				return (Color)v;
			return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public Texture GetTexture(string propertyName)
		{
			object v;
			return _props.TryGetValue(propertyName, out v) ? v as Texture : null;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		/// <summary>
		/// Always true in this stub, unlike Unity, which depends on the graphics device.
		/// </summary>
		public bool isSupported { get { return true; } }

		/// <summary>
		/// An unknown name gives a new shader here, unlike Unity, which returns null for a shader
		/// it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!_found.TryGetValue(name, out s))
				_found[name] = s = new Shader { name = name };
			return s;
		}

		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static void SetGlobalColor(string propertyName, Color value) { globals[propertyName] = value; }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.ARGB32;
		public int mipmapCount { get; private set; } = 1;

		Texture2D()
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			name = "";
			if (mipmap)
				for (int s = Math.Max(width, height); s > 1; s /= 2)
					mipmapCount++;
		}

		// Places the textures side by side in one row and becomes that size; the rects are in 0..1 UV space.
		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			// No atlas size cap and no scaling here, unlike Unity, whose default maximum atlas
			// size is 2048.
			int w = 0, h = 0;
			foreach (Texture2D t in textures)
			{
				w += t.width + (w > 0 ? padding : 0);
				h = Math.Max(h, t.height);
			}
			width = w;
			height = h;
			Rect[] rects = new Rect[textures.Length];
			float x = 0f, fw = Math.Max(w, 1), fh = Math.Max(h, 1);
			for (int i = 0; i < textures.Length; i++)
			{
				rects[i] = new Rect(x / fw, 0f, textures[i].width / fw, textures[i].height / fh);
				x += textures[i].width + padding;
			}
			return rects;
		}

		/// <summary>
		/// Stores nothing in this stub, unlike Unity, where Apply then uploads the pixels.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}
	}

	public class Cubemap : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.ARGB32;
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
			name = "";
		}

		/// <summary>
		/// Always makes a new texture, and ReleaseTemporary does nothing, unlike Unity, which
		/// reuses textures from a pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public class Font : Object
	{
		public Material material { get; set; } = new Material();
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public float characterSize { get; set; } = 1f;
	}

	public class Light : Behaviour
	{
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
		}
	}

	public static class Gizmos
	{
		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
