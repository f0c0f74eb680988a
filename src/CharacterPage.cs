/*
 * Drives a character screen made of a character icon list, an info panel and an equipment summary
 * for one focused character, plus buttons that open the detail, equipment and equip-reform panels.
 * Refresh rebuilds the list and then picks the focus: it keeps the current FocusCharacter or falls
 * back to the first icon. Clicking an icon replaces FocusCharacter and redraws the info. The
 * equipment and reform panels are handed callbacks that redraw the focused icon and the info when
 * they finish, so FocusCharacter is the state shared by the list, the info and the button
 * handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

public class CharacterPage : MonoBehaviour
{
    public CharacterInfoUI InfoUi;
    public UGui.GeneralIcon EquipInfo;
    public UGui.CharacterListUI CharacterListUi;

    public Button ButtonDetail;
    public Button ButtonEquip;
    public Button ButtonEquipReform;

    public unitCharacter FocusCharacter { get; protected set; }
    /// <summary>
    /// Not stored here: it reads whatever icon the list currently focuses, and it may be null,
    /// which callers check before using it.
    /// </summary>
    public UGui.CharacterIcon FocusIcon { get { return CharacterListUi.FocusIcon; } }

    public Image ImageButtonDetail;
    public Image ImageButtonEquip;
    public Image ImageButtonEquipReform;

    public void SetPageColor(Color inColor)
    {
        UGui.UIHelper.SetColor(ImageButtonDetail, inColor);
        UGui.UIHelper.SetColor(ImageButtonEquip, inColor);
        UGui.UIHelper.SetColor(ImageButtonEquipReform, inColor);
    }

    public void Refresh(Canvas inCanvas)
    {
        // The list is rebuilt before the focus is chosen, so Icons[0] below reflects current data.
        CharacterListUi.Refresh(null);
        CharacterListUi.Resort(inCanvas);

        if (FocusCharacter != null)
        {
            CharacterListUi.SetFocus(FocusCharacter);
            RefreshCharacterInfo(FocusCharacter, true);
        }
        else if (CharacterListUi.Icons == null || CharacterListUi.Icons.Count <= 0)
        {
            // With no focus and no icons, all three buttons are disabled and the info panel is
            // left as it was.
            UGui.UIHelper.SetInteractable(ButtonDetail, false);
            UGui.UIHelper.SetInteractable(ButtonEquip, false);
            UGui.UIHelper.SetInteractable(ButtonEquipReform, false);
        }
        else
        {
            UGui.UIHelper.SetInteractable(ButtonDetail, true);
            UGui.UIHelper.SetInteractable(ButtonEquip, true);
            UGui.UIHelper.SetInteractable(ButtonEquipReform, true);

            // The first icon becomes the focus when none was kept, for example on the first
            // Refresh.
            FocusCharacter = CharacterListUi.Icons[0].Character;
            CharacterListUi.SetFocus(FocusCharacter);
            RefreshCharacterInfo(FocusCharacter, true);
        }

        // The callback is assigned with = rather than +=, so repeated refreshes leave a single
        // handler.
        CharacterListUi.OnIconSelectedCallback = new Action<UGui.CharacterIcon>(OnCharacterIconClicked);
    }
    public void RefreshCharacterInfo(unitCharacter inCharacter, bool inReset = false)
    {
        if (InfoUi != null)
            InfoUi.Refresh(inCharacter, inReset);
        if (EquipInfo != null)
            EquipInfo.Refresh(inCharacter != null ? inCharacter.Equip : null);
        // This runs after Refresh's branches have set the buttons, so in the focused branches it
        // overrides the true set for the reform button and enables it only when the character has
        // a non-empty equip.
        UGui.UIHelper.SetInteractable(ButtonEquipReform, inCharacter != null && !unitEquip.IsNullOrEmpty(inCharacter.Equip));
    }
    public void RefreshFocus()
    {
        if (FocusIcon != null)
            FocusIcon.Refresh(FocusCharacter);
        RefreshCharacterInfo(FocusCharacter, true);
    }
    public void OnButtonDetailClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        // The click sound plays even when there is no focus to show.
        if (FocusCharacter == null)
            return;
        var _panel = UGui.CanvasControl.Instance.ShowPanel<UGui.CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
        _panel.Refresh(FocusCharacter, ManagerSave.Player.Characters);
    }
    void OnCharacterIconClicked(UGui.CharacterIcon inIcon)
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);

        FocusCharacter = inIcon.Character;
        RefreshCharacterInfo(FocusCharacter, true);
    }
    public void OnButtonEquipmentClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        var _panel = UGui.CanvasControl.Instance.ShowPanel<UGui.EquipmentPanel>("UGuiPrefabs/EquipmentPanel");
        // The close callback is set before Refresh, so closing the panel redraws the info and the
        // focused icon with any equipment change.
        _panel.OnCloseCallback = new Action(() =>
            {
                RefreshCharacterInfo(FocusCharacter, true);
                if (FocusIcon != null)
                    FocusIcon.OnRefresh();
            });
        _panel.Refresh(FocusCharacter);
    }
    public void OnButtonEquipReformClicked()
    {
        // A null focus passes a null equip to the reform panel, and RefreshFocus is given as the
        // callback that redraws the icon and the info afterwards.
        var _targetEquip = FocusCharacter == null ? null : FocusCharacter.Equip;
        var _panel = UGui.CanvasControl.Instance.ShowPanel<UGui.EquipReformPanel>("UGuiPrefabs/EquipReformPanel");
        _panel.Refresh(_targetEquip, RefreshFocus);
    }
}
