/*
 * Links a character list to a cosplay detail panel. Awake points the list's focus callback at
 * OnFocusNotify, which passes the focused character's id and cosplay id to the info panel. The
 * other methods forward calls to whichever child is assigned.
 */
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
            // A null icon or a missing character yields 0 for both ids, and the info refresh still
            // runs.
            var character = inIcon == null ? null : inIcon.Character;
            InfoUi.Refresh(character == null ? 0 : character.DataID, character == null ? 0 : character.CosplayId);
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
