// Stand-in for NGUI's widgets (UIRect, UIWidget, UISprite, UI2DSprite, UILabel, UIPanel): they keep their state and draw nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	/// <summary>The draw call that renders the widget: none, as nothing is drawn.</summary>
	public UIDrawCall drawCall { get; internal set; }
	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UIBasicSprite : UIWidget
{
	float m_FillAmount = 1f;
	public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UIPanel : UIRect
{
	public int depth;
	public override float alpha { get; set; } = 1f;
}

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue;
}
