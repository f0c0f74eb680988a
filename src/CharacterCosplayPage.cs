using UnityEngine;

public class CharacterCosplayPage : MonoBehaviour
{
    public UGui.CharacterCosplayInfo InfoUi;
    public UGui.CharacterCosplayList ListUi;

    void Awake()
    {
        if(ListUi != null)
        {
            ListUi.OnFocusNotify = OnFocusNotify;
        }
    }

    public void Refresh()
    {
        if(ListUi != null)
        {
            ListUi.Refresh();
        }
    }
    public void AddSortingLayer(int inLayer)
    {
        if (InfoUi != null)
        {
            InfoUi.AddSortingLayer(inLayer);
        }
    }

    public void OnFocusNotify(UGui.CharacterIcon inIcon)
    {
        if(InfoUi != null)
        {
            InfoUi.Refresh(inIcon == null || inIcon.Character == null ? 0 : inIcon.Character.DataID, inIcon != null && inIcon.Character != null ? inIcon.Character.CosplayId : 0);
        }
    }

    public void SetFocusCharacter(int inId)
    {
        if(ListUi != null)
        {
            ListUi.SetFocusTemp(inId);
        }
    }

}
