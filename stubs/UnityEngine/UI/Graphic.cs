// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Text, Image. They keep their state and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
		}
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }


	public class Text : MaskableGraphic
	{
		string m_Text = string.Empty;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	}

	/// <summary>
	/// Image does not override SetNativeSize here, so unlike Unity's it leaves the size alone.
	/// </summary>
	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		float m_FillAmount = 1f;
	}
}
