// Stand-in for Unity's UnityEngine.Material and Shader: a shader and named property values, kept
// as set (nothing is drawn). Shader.Find hands out one shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		private Shader m_shader;
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector2> m_textureOffsets = new Dictionary<string, Vector2>();

		// A blank placeholder material (as Resources and AssetBundle hand out) uses the standard shader.
		internal Material() : this(Shader.Find("Standard"))
		{
		}

		public Material(Shader shader)
		{
			m_shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			m_shader = source.m_shader;
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_textureOffsets = new Dictionary<string, Vector2>(source.m_textureOffsets);
		}

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		public void SetFloat(string name, float value)
		{
			m_floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return m_floats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetColor(string name, Color value)
		{
			m_colors[name] = value;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			m_textureOffsets[name] = value;
		}

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 value;
			return m_textureOffsets.TryGetValue(name, out value) ? value : Vector2.zero;
		}
	}
}
