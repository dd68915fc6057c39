// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Sprite: image assets that keep their size (and a sprite its
// rect, pivot and border in its texture); no pixels are held or drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] protected int m_Width;
		[SerializeField] protected int m_Height;
		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
	}

	public class RenderTexture : Texture
	{
	}

	public enum SpriteMeshType { FullRect, Tight }

	public sealed class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		[SerializeField] Rect m_Rect;
		[SerializeField] Vector2 m_Pivot;
		[SerializeField] float m_PixelsPerUnit;
		[SerializeField] Vector4 m_Border;

		Sprite() { }

		// pivot is given relative to the rect (0..1) and kept in pixels, as Unity does; border is left, bottom, right, top in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			s.m_Border = border;
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		// Not packed into an atlas, so the sprite's place in its texture is its own rect.
		public Rect textureRect { get { return m_Rect; } }
		public Vector4 border { get { return m_Border; } }

		// Texture coordinates of the rect's corners: bottom-left, bottom-right, top-left, top-right.
		public Vector2[] uv
		{
			get
			{
				float w = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : 1f, h = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : 1f;
				return new[] { new Vector2(m_Rect.xMin / w, m_Rect.yMin / h), new Vector2(m_Rect.xMax / w, m_Rect.yMin / h),
					new Vector2(m_Rect.xMin / w, m_Rect.yMax / h), new Vector2(m_Rect.xMax / w, m_Rect.yMax / h) };
			}
		}
	}
}
