// Stand-in for Unity's UnityEngine.UI layout parts: LayoutGroup (abstract base of the game's own
// layouts), VerticalLayoutGroup (spacing, padding), LayoutElement, ContentSizeFitter and
// LayoutRebuilder, whose ForceRebuildLayoutImmediate runs the layout passes of the layout groups on
// the given rect and its children.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public abstract void CalculateLayoutInputVertical();

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField]
		protected float m_Spacing;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}

		// Sizes and places no children: nothing is drawn, so only the values are kept.
		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private bool m_IgnoreLayout;

		public virtual bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set { m_IgnoreLayout = value; }
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			foreach (LayoutGroup group in layoutRoot.GetComponentsInChildren<LayoutGroup>())
			{
				if (!group.isActiveAndEnabled)
					continue;
				group.CalculateLayoutInputHorizontal();
				group.CalculateLayoutInputVertical();
				group.SetLayoutHorizontal();
				group.SetLayoutVertical();
			}
		}
	}
}
