// Stand-in for Unity's UnityEngine.RectTransform: a Transform with anchors, pivot and size; no layout pass runs,
// the rect is worked out from the stored values (and the parent's rect for stretched anchors).
// Also RectTransformUtility: a screen point into a rectangle's local space.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set { m_anchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { m_anchorMax = value; }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { m_pivot = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		// the position of the pivot from the anchors' reference point, kept in localPosition
		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 p = localPosition;
				return new Vector2(p.x, p.y);
			}
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		Vector2 ParentSize()
		{
			RectTransform p = parent as RectTransform;
			if ((object)p == null)
				return new Vector2(0f, 0f);
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				float w = m_sizeDelta.x + ps.x * (m_anchorMax.x - m_anchorMin.x);
				float h = m_sizeDelta.y + ps.y * (m_anchorMax.y - m_anchorMin.y);
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}

		// the lower left corner from the lower left anchor
		public Vector2 offsetMin
		{
			get
			{
				Vector2 a = anchoredPosition;
				return new Vector2(a.x - m_sizeDelta.x * m_pivot.x, a.y - m_sizeDelta.y * m_pivot.y);
			}
			set
			{
				Vector2 offset = value - offsetMin;
				m_sizeDelta = new Vector2(m_sizeDelta.x - offset.x, m_sizeDelta.y - offset.y);
				Vector2 a = anchoredPosition;
				anchoredPosition = new Vector2(a.x + offset.x * (1f - m_pivot.x), a.y + offset.y * (1f - m_pivot.y));
			}
		}

		// the upper right corner from the upper right anchor
		public Vector2 offsetMax
		{
			get
			{
				Vector2 a = anchoredPosition;
				return new Vector2(a.x + m_sizeDelta.x * (1f - m_pivot.x), a.y + m_sizeDelta.y * (1f - m_pivot.y));
			}
			set
			{
				Vector2 offset = value - offsetMax;
				m_sizeDelta = new Vector2(m_sizeDelta.x + offset.x, m_sizeDelta.y + offset.y);
				Vector2 a = anchoredPosition;
				anchoredPosition = new Vector2(a.x + offset.x * m_pivot.x, a.y + offset.y * m_pivot.y);
			}
		}
	}

	public sealed class RectTransformUtility
	{
		// with no camera (an overlay canvas) screen points are world points
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}
}
