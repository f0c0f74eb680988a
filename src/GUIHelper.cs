/// <summary>
/// Scales rectangles given in a 1136 by 640 coordinate space to the current Screen size. X and
/// width are multiplied by Screen.width/1136, and y and height by Screen.height/640. For example, x
/// 568 on a 2272-wide screen becomes 1136.
/// </summary>
public class GUIHelper
{
    public GUIHelper()
    {
    }

    public static UnityEngine.Rect GUIRect(float x, float y, float width, float height)
    {
        return ResizeGUI(new UnityEngine.Rect( x, y, width, height));
    }

    public static UnityEngine.Rect ResizeGUI(UnityEngine.Rect _rect)
    {
        float w = _rect.width / 1136;
        float rectWidth = w * UnityEngine.Screen.width;
        float h = _rect.height / 640;
        float rectHeight = h * UnityEngine.Screen.height;
        float rectLeft = _rect.x / 1136 * UnityEngine.Screen.width;
        float rectTop = _rect.y / 640 * UnityEngine.Screen.height;
        UnityEngine.Rect myRect = new UnityEngine.Rect(rectLeft, rectTop, rectWidth, rectHeight);
        return myRect;
    }
}
