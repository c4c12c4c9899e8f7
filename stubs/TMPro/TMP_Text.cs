// Stand-in for TextMesh Pro's TMPro.TMP_Text and TextMeshProUGUI: a UI label's text and look as
// plain values (nothing is drawn). textInfo counts the text's characters outside rich-text tags,
// as the text would be laid out.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public struct VertexGradient
	{
		public Color topLeft;
		public Color topRight;
		public Color bottomLeft;
		public Color bottomRight;

		public VertexGradient(Color color)
		{
			topLeft = topRight = bottomLeft = bottomRight = color;
		}
	}

	public class TMP_TextInfo
	{
		public int characterCount;
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_text = "";
		[SerializeField]
		protected float m_fontSize = 36f;
		[SerializeField]
		protected Material m_fontMaterial;
		[SerializeField]
		protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
		[SerializeField]
		protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);
		[SerializeField]
		protected int m_maxVisibleCharacters = 99999;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		public virtual Material fontMaterial
		{
			get { return m_fontMaterial; }
			set { m_fontMaterial = value; }
		}

		public VertexGradient colorGradient
		{
			get { return m_fontColorGradient; }
			set { m_fontColorGradient = value; }
		}

		public Color32 outlineColor
		{
			get { return m_outlineColor; }
			set { m_outlineColor = value; }
		}

		public int maxVisibleCharacters
		{
			get { return m_maxVisibleCharacters; }
			set { m_maxVisibleCharacters = value; }
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				// Each read makes a new object counted from the current text, while TMP keeps one
				// textInfo that is filled when the text mesh is built.
				TMP_TextInfo info = new TMP_TextInfo();
				info.characterCount = CountCharacters(m_text);
				return info;
			}
		}

		// Characters outside <...> tags.
		private static int CountCharacters(string s)
		{
			if (s == null)
				return 0;
			int count = 0;
			for (int i = 0; i < s.Length; i++)
			{
				// Any span from '<' to the next '>' is skipped as a tag, even one TMP would draw
				// as text because it is no tag TMP knows.
				if (s[i] == '<')
				{
					int close = s.IndexOf('>', i + 1);
					if (close > i)
					{
						i = close;
						continue;
					}
				}
				count++;
			}
			return count;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
