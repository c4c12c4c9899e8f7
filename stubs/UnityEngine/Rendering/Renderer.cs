// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer and TrailRenderer: materials and sorting
// as plain values (nothing is drawn). Reading `material` gives the renderer its own copy of its
// shared material the first time, as Unity does.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_enabled = true;
		private Material[] m_sharedMaterials = { new Material(Shader.Find("Standard")) };
		private bool m_materialInstanced;
		private int m_sortingOrder;
		private int m_sortingLayerID;
		private string m_sortingLayerName = "Default";

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				m_sharedMaterials = new Material[] { value };
				m_materialInstanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set
			{
				m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				m_materialInstanced = false;
			}
		}

		public Material material
		{
			get
			{
				if (m_sharedMaterials.Length == 0 || m_sharedMaterials[0] == null)
					return null;
				if (!m_materialInstanced)
				{
					Material copy = new Material(m_sharedMaterials[0]);
					copy.name = m_sharedMaterials[0].name + " (Instance)";
					// a new array, so a copy of this renderer that shares the old one keeps its material
					m_sharedMaterials = (Material[])m_sharedMaterials.Clone();
					m_sharedMaterials[0] = copy;
					m_materialInstanced = true;
				}
				return m_sharedMaterials[0];
			}
			set
			{
				sharedMaterial = value;
				m_materialInstanced = true;
			}
		}

		public int sortingOrder
		{
			get { return m_sortingOrder; }
			set { m_sortingOrder = value; }
		}

		// No project settings are loaded, so the layer's id and name are kept as two plain values.
		public int sortingLayerID
		{
			get { return m_sortingLayerID; }
			set { m_sortingLayerID = value; }
		}

		public string sortingLayerName
		{
			get { return m_sortingLayerName; }
			set { m_sortingLayerName = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}
}
