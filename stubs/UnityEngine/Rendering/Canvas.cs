// Stand-in for Unity's UnityEngine.Canvas: the UI root's camera and sorting, as plain values.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		private Camera m_worldCamera;
		private bool m_overrideSorting;
		private int m_sortingOrder;
		private int m_sortingLayerID;

		public Camera worldCamera
		{
			get { return m_worldCamera; }
			set { m_worldCamera = value; }
		}

		public bool overrideSorting
		{
			get { return m_overrideSorting; }
			set { m_overrideSorting = value; }
		}

		public int sortingOrder
		{
			get { return m_sortingOrder; }
			set { m_sortingOrder = value; }
		}

		public int sortingLayerID
		{
			get { return m_sortingLayerID; }
			set { m_sortingLayerID = value; }
		}
	}
}
