// Stand-in for Unity's UnityEngine.Sprite: a region of a texture with a pivot, as plain values.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Texture2D m_texture;
		private Rect m_rect;
		private Vector2 m_pivot;

		private Sprite()
		{
		}

		public Texture2D texture
		{
			get { return m_texture; }
		}

		public Rect rect
		{
			get { return m_rect; }
		}

		// The pivot in pixels from the rect's bottom-left corner.
		public Vector2 pivot
		{
			get { return m_pivot; }
		}

		// pivot is given relative to the rect (0..1), as Unity takes it.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_texture = texture;
			sprite.m_rect = rect;
			sprite.m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}
	}
}
