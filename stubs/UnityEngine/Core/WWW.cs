// Stand-in for Unity's UnityEngine.WWW: a GET request answered on a later frame. A file:// address (or a plain
// path) is read from the disk; any other address goes to Engine.WebHandler (the game-server stand-in), and
// with no handler, or no answer from it, the request fails as a phone without network does.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly string m_url;
		bool m_isDone;
		string m_text = "";
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url)
		{
			m_url = url;
			Engine.After(0f, Answer);
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return m_isDone; }
		}

		public float progress
		{
			get { return m_isDone ? 1f : 0f; }
		}

		public override bool keepWaiting
		{
			get { return !m_isDone; }
		}

		public string text
		{
			get { return m_text; }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public string error
		{
			get { return m_error; }
		}

		// the answer's image, or Unity's small stand-in texture when it is none
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(m_bytes);
				return t;
			}
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static string LocalPath(string url)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				return "/" + url.Substring("file://".Length).TrimStart('/');
			if (url.StartsWith("/"))
				return url;
			return null;
		}

		void Answer()
		{
			string path = LocalPath(m_url);
			if (path != null)
			{
				if (File.Exists(path))
					SetBytes(File.ReadAllBytes(path));
				else
					m_error = "Cannot connect to destination host";
			}
			else
			{
				WebAnswer answer = Engine.WebHandler != null ? Engine.WebHandler(m_url, null) : null;
				if (answer == null)
					m_error = "Cannot resolve destination host";
				else if (!string.IsNullOrEmpty(answer.error))
					m_error = answer.error;
				else if (answer.bytes != null)
					SetBytes(answer.bytes);
				else
				{
					m_text = answer.text ?? "";
					m_bytes = Encoding.UTF8.GetBytes(m_text);
				}
			}
			m_isDone = true;
		}

		void SetBytes(byte[] data)
		{
			m_bytes = data;
			m_text = Encoding.UTF8.GetString(data);
		}
	}
}
