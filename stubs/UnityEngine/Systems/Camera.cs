// Stand-in for UnityEngine.Camera (Unity 4 API): perspective/orthographic projection between world, viewport and screen from the transform and the lens settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// How a camera clears the screen (not among the enums of Values/).
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		// Every camera ever created, in creation order; destroyed ones are dropped when listed.
		static readonly List<Camera> s_All = new List<Camera>();

		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClip = 0.3f;
		[SerializeField] float m_FarClip = 1000f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_Depth;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

		float m_Aspect;
		bool m_AspectSet;
		Shader m_ReplacementShader;
		string m_ReplacementTag;

		public Camera()
		{
			s_All.Add(this);
		}

		// The first enabled camera tagged "MainCamera" in an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Live())
					if (c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		// The camera rendering right now; nothing renders here, so it is whatever the host set (null by default).
		public static Camera current { get; internal set; }

		public static Camera[] allCameras { get { return Live().ToArray(); } }
		public static int allCamerasCount { get { return Live().Count; } }

		static List<Camera> Live()
		{
			List<Camera> live = new List<Camera>();
			s_All.RemoveAll(c => c == null);
			foreach (Camera c in s_All)
				if (c.IsLive)
					live.Add(c);
			return live;
		}

		// ---- lens ----

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClip; } set { m_NearClip = value; } }
		public float farClipPlane { get { return m_FarClip; } set { m_FarClip = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }

		// Width over height of the view; follows the screen until set.
		public float aspect
		{
			get
			{
				if (m_AspectSet)
					return m_Aspect;
				float h = pixelHeight;
				return h > 0f ? pixelWidth / h : 1f;
			}
			set
			{
				m_Aspect = value;
				m_AspectSet = true;
			}
		}

		public void ResetAspect() { m_AspectSet = false; }

		// Normalized viewport rectangle on the screen.
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
			set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			m_ReplacementShader = shader;
			m_ReplacementTag = replacementTag;
		}

		public void ResetReplacementShader()
		{
			m_ReplacementShader = null;
			m_ReplacementTag = null;
		}

		// ---- projection ----

		// x, y in 0..1 across the view; z = distance in front of the camera along its forward axis.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float z = local.z;
			float halfH, halfW;
			if (m_Orthographic)
			{
				halfH = m_OrthographicSize;
				halfW = halfH * aspect;
			}
			else
			{
				float d = Math.Abs(z) < 1E-06f ? (z < 0f ? -1E-06f : 1E-06f) : z;
				halfH = d * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
				halfW = halfH * aspect;
			}
			return new Vector3((local.x / halfW + 1f) * 0.5f, (local.y / halfH + 1f) * 0.5f, z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float z = position.z;
			float halfH = m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, z);
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		// Pixels from the bottom-left of the screen; z = distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// From the near plane through the point: away from the eye (perspective) or along forward (orthographic).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip));
			Vector3 direction = m_Orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
