// Stand-in for UnityEngine's renderers, materials, shaders, textures, meshes, fonts and lights (Unity 4 API): state only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] bool m_CastShadows = true;
		[SerializeField] bool m_ReceiveShadows = true;

		// The copy made by the first read of .material, which later reads return.
		Material m_Instance;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		internal override bool IsEnabledInternal { get { return m_Enabled; } }

		public bool castShadows { get { return m_CastShadows; } set { m_CastShadows = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] m = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				m[0] = value;
				m_Materials = m;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// Reading gives this renderer its own copy of the shared material (once), as in Unity.
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared == null)
					return null;
				if ((object)shared != m_Instance)
				{
					m_Instance = new Material(shared);
					m_Instance.name = shared.name + " (Instance)";
					sharedMaterial = m_Instance;
				}
				return m_Instance;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] m = (Material[])m_Materials.Clone();
				for (int i = 0; i < m.Length; i++)
					if (m[i] != null && (i > 0 || (object)m[i] != m_Instance))
					{
						Material copy = new Material(m[i]);
						copy.name = m[i].name + " (Instance)";
						m[i] = copy;
						if (i == 0)
							m_Instance = copy;
					}
				m_Materials = m;
				return (Material[])m.Clone();
			}
			set { sharedMaterials = value; }
		}

		// World box of what is drawn; with no mesh, a point at the transform.
		public Bounds bounds
		{
			get { return transform == null ? new Bounds() : WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Seen by some live camera: the bounds' centre lies inside its view and its culling mask has the layer.
		public bool isVisible
		{
			// Unity counts a renderer as visible when any part of its bounds is inside a camera's
			// view, so an object partly on screen with its centre off screen is visible there but
			// not here.
			get
			{
				GameObject go = gameObject;
				if (!m_Enabled || go == null || go.m_isTemplate || !go.activeInHierarchy)
					return false;
				Vector3 c = bounds.center;
				foreach (Camera cam in Camera.allCameras)
				{
					if ((cam.cullingMask & (1 << go.layer)) == 0)
						continue;
					Vector3 v = cam.WorldToViewportPoint(c);
					if (v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane)
						return true;
				}
				return false;
			}
		}

		// Local-space box after the transform.
		internal Bounds TransformBox(Bounds local)
		{
			Vector3 e = local.extents;
			Bounds result = new Bounds(transform.TransformPoint(local.center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				result.Encapsulate(transform.TransformPoint(local.center + corner));
			}
			return result;
		}
	}

	/// <summary>
	/// Adds nothing in this stub, so its bounds are a point at the transform; in Unity they enclose
	/// the mesh of the object's MeshFilter.
	/// </summary>
	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

		internal override Bounds WorldBounds()
		{
			return m_Mesh != null ? TransformBox(m_Mesh.bounds) : base.WorldBounds();
		}
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] bool m_UseWorldSpace = true;
		[SerializeField] Vector3[] m_Positions = new Vector3[0];
		[SerializeField] float m_StartWidth = 1f;
		[SerializeField] float m_EndWidth = 1f;
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] Color m_EndColor = Color.white;

		public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			m_StartColor = start;
			m_EndColor = end;
		}

		// Keeps the points that fit; new ones start at the origin.
		public void SetVertexCount(int count)
		{
			Vector3[] p = new Vector3[Math.Max(0, count)];
			Array.Copy(m_Positions, p, Math.Min(p.Length, m_Positions.Length));
			m_Positions = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		internal override Bounds WorldBounds()
		{
			if (m_Positions.Length == 0)
				return base.WorldBounds();
			Bounds b = new Bounds(WorldPoint(m_Positions[0]), Vector3.zero);
			for (int i = 1; i < m_Positions.Length; i++)
				b.Encapsulate(WorldPoint(m_Positions[i]));
			return b;
		}

		Vector3 WorldPoint(Vector3 p) { return m_UseWorldSpace ? p : transform.TransformPoint(p); }
	}

	public sealed class TrailRenderer : Renderer
	{
		[SerializeField] float m_Time = 5f;
		[SerializeField] float m_StartWidth = 1f;
		[SerializeField] float m_EndWidth = 1f;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
	}

	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		// Not readonly: Instantiate(material) copies them into the clone.
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			// Only _Color is preset here; in Unity a new material starts with every property of
			// its shader at that shader's default value.
			m_Colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			if (source == null)
				return;
			name = source.name;
			m_Shader = source.m_Shader;
			foreach (KeyValuePair<string, Color> p in source.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.m_Textures) m_Textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.m_Scales) m_Scales[p.Key] = p.Value;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		// Without shader sources, a material has the properties that were given to it.
		public bool HasProperty(string propertyName)
		{
			return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		// Every name is found: shaders are not files here, so each name stands for one shared Shader.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		[SerializeField] internal int m_Width;
		[SerializeField] internal int m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			m_Pixels = new Color[m_Width * m_Height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				m_Pixels[y * width + x] = color;
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats them
		/// according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return m_Pixels[y * width + x];
		}

		// Uploads the pixels to the graphics card in Unity; here the pixels are already where they are read.
		public void Apply() { }
	}

	/// <summary>
	/// Holds only vertices and bounds in this stub; Unity meshes also carry triangles, normals, UVs
	/// and more.
	/// </summary>
	public sealed class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] Bounds m_Bounds;

		// A copy, as in Unity; setting it recomputes the bounds.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++)
				b.Encapsulate(m_Vertices[i]);
			m_Bounds = b;
		}
	}

	public sealed class Font : Object
	{
		[SerializeField] Material m_Material;

		public Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public sealed class Light : Behaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] float m_Intensity = 1f;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
	}
}
