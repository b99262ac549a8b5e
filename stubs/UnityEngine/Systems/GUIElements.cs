// Stand-in for UnityEngine.GUIElement, GUIText, GUITexture (Unity 4 API): screen elements placed by their transform (viewport position and scale) and pixel inset; state only, nothing is drawn.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		// The element's rectangle in screen pixels.
		public virtual Rect GetScreenRect(Camera camera = null)
		{
			Transform t = transform;
			float w = Screen.width, h = Screen.height;
			Vector3 p = t.position, s = t.lossyScale;
			return new Rect(p.x * w - s.x * w * 0.5f, p.y * h - s.y * h * 0.5f, s.x * w, s.y * h);
		}

		// Whether the screen point lies on the element.
		public bool HitTest(Vector3 screenPosition, Camera camera = null)
		{
			return IsLive && GetScreenRect(camera).Contains(screenPosition);
		}
	}

	public sealed class GUITexture : GUIElement
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		[SerializeField] Rect m_PixelInset;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }

		// The scaled box around the viewport position, moved and grown by the pixel inset.
		public override Rect GetScreenRect(Camera camera = null)
		{
			Rect r = base.GetScreenRect(camera);
			return new Rect(r.x + m_PixelInset.x, r.y + m_PixelInset.y, r.width + m_PixelInset.width, r.height + m_PixelInset.height);
		}
	}

	public sealed class GUIText : GUIElement
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Material m_Material;
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize;
		[SerializeField] Vector2 m_PixelOffset;
		[SerializeField] Color m_Color = Color.white;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Material material { get { return m_Material; } set { m_Material = value; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public Vector2 pixelOffset { get { return m_PixelOffset; } set { m_PixelOffset = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
