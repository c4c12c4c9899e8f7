// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIStyleState, FontStyle,
// GUIUtility and TextEditor): nothing is drawn, so GUI.Label only takes its arguments; a style holds
// plain values; TextEditor copies its selected text to GUIUtility.systemCopyBuffer (the stand-in's
// clipboard).
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public FontStyle fontStyle;
		public int fontSize;

		private readonly GUIStyleState m_normal = new GUIStyleState();

		public GUIStyleState normal
		{
			get { return m_normal; }
		}
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public class TextEditor
	{
		private int m_selectStart;
		private int m_selectEnd;

		public string text = "";

		public void SelectAll()
		{
			m_selectStart = 0;
			m_selectEnd = text.Length;
		}

		public void Copy()
		{
			int start = System.Math.Min(m_selectStart, text.Length);
			int end = System.Math.Min(m_selectEnd, text.Length);
			if (end > start)
				GUIUtility.systemCopyBuffer = text.Substring(start, end - start);
		}
	}
}
