// Stand-in for Unity's UnityEngine.UI.Image: a sprite shown by the UI, as plain values.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField]
		private Sprite m_Sprite;
		[System.NonSerialized]
		private Sprite m_OverrideSprite;
		[SerializeField]
		private bool m_PreserveAspect;
		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// The sprite shown: the override when one is set, else sprite.
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		// Sizes the rect to the shown sprite's size in pixels.
		public override void SetNativeSize()
		{
			Sprite shown = overrideSprite;
			RectTransform rt = rectTransform;
			if (shown == null || rt == null)
				return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = shown.rect.size;
		}
	}
}
