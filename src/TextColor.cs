using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

/// <summary>
/// The colour of a Text: its normal text colour, or its force colour (a warning, such as a price the player cannot pay).
/// </summary>
public class TextColor : MonoBehaviour
{
    [TextColorMenu("")]
    public int NormalColorIndex;
    [TextColorMenu("")]
    public int ForceColorIndex = 2;

    private bool _useForceColor;

    public bool UseForceColor
    {
        get { return _useForceColor; }
        set
        {
            _useForceColor = value;
            // The colour changes only when this property is set. Editing either index afterwards
            // shows nothing until it is set again.
            UGui.UIHelper.SetColor(GetComponent<Text>(), ColorSetting.Instance.GetTextColor(value ? ForceColorIndex : NormalColorIndex));
        }
    }
}
