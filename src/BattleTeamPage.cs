/*
 * A team editor that keeps three views in step with one TeamsData held in TempTeam: TeamUi for the
 * slots, TeamInfoUi for the team summary, and CharacterListUi for the roster of characters.
 * Refresh has to run first, because it stores the data and canvas that every handler reads.
 * Clicking a slot or a toggle changes which slot has focus or which team is current, and the views
 * are then redrawn. Clicking a roster icon adds, removes or swaps a member in the focused slot.
 * RemoveMember protects the leader and writes changes straight into TempTeam.CurrentTeam, and each
 * caller then updates the UI itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using UGui;

public class BattleTeamPage : MonoBehaviour {
    public TeamUI TeamUi;
    public TeamInfoUI TeamInfoUi;
    public CharacterListUI CharacterListUi;
    public List<Toggle> TeamToggles;
    public eEditorTeamMode EditorTeamMode;

    public GameObject ToogleGroup;
    public GameObject TeamPvpClip;

    /// <summary>
    /// While this is false, OnToggleValueChanged returns at once. Refresh clears it while it sets a
    /// toggle's isOn, so a change event raised by that assignment does not re-apply the team or
    /// redraw a second time.
    /// </summary>
    private bool _allowToggleRefresh = false;

    #region Property

    public TeamsData TempTeam { get; protected set; }

    public Canvas PanelCanvas { get; protected set; }

    /// <summary>
    /// The setter moves focus in the slot view and in the roster together, so the roster highlights
    /// whichever character sits in the slot. Assigning null clears focus in the roster as well.
    /// </summary>
    public TeamSlotUI FocusSlot {
        get { return TeamUi.FocusSlot; }
        set {
            TeamUi.SetFocus(value);
            CharacterListUi.SetFocus(value == null ? null : value.Data, true);
        }
    }
    #endregion
    #region Function
    /// <summary>
    /// inTeamsData must not be null. Its team_index is used as an index into TeamToggles, so it has
    /// to lie between 0 and TeamToggles.Count - 1.
    /// </summary>
    public void Refresh(TeamsData inTeamsData, eEditorTeamMode inMode = eEditorTeamMode.Normal, Canvas inCanvas = null) {
        PanelCanvas = inCanvas;
        TempTeam = inTeamsData;
        _allowToggleRefresh = false;
        // Refresh data.
        TeamUi.Refresh(TempTeam.CurrentTeam, PanelCanvas);
        RefreshCharacterList();
        TeamInfoUi.Refresh(TempTeam.CurrentTeam, true);

        // This assignment may raise the toggle's change event, which the cleared flag causes to be
        // ignored; the flag is set again only after it.
        TeamToggles[TempTeam.team_index].isOn = true;

        _allowToggleRefresh = true;
        EditorTeamMode = inMode;
        // ToogleGroup is shown only in Normal mode and TeamPvpClip only in PvP mode, so any other
        // mode hides both.
        UIHelper.SetActive(ToogleGroup, EditorTeamMode == eEditorTeamMode.Normal);
        UIHelper.SetActive(TeamPvpClip, EditorTeamMode == eEditorTeamMode.PvP);
        Util.FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.EditTeam);
    }
    #endregion

    #region Event

    public void OnToggleValueChanged(bool iValue) {
        if (!_allowToggleRefresh) {
            return;
        }

        // The scan takes the first toggle that is on, so the result does not depend on which
        // toggle raised the event or on iValue. If no toggle is on, the current team stays as it
        // was and the views are still redrawn.
        for (int i = 0; i < TeamToggles.Count; i++) {
            if (TeamToggles[i].isOn) {
                TempTeam.SetCurrentTeam(i);
                break;
            }
        }
        TeamUi.Refresh(TempTeam.CurrentTeam, PanelCanvas);
        TeamInfoUi.Refresh(TempTeam.CurrentTeam, true);
        RefreshCharacterList();
    }

    /// <summary>
    /// 選擇固定位置
    /// </summary>
    public void OnSlotUiClicked(TeamSlotUI inSlotUi) {
        // Focus goes to TeamUi's own slot at the clicked index, not to the object passed in.
        FocusSlot = TeamUi.FindSlot(inSlotUi.Index);
    }

    public void SetFocusSlot(int inIdx) {
        if ((TeamUi == null) || (TeamUi.SlotUis == null)) {
            return;
        }

        // Indices at or past the slot count are ignored, and any other value goes to FindSlot as
        // it is.
        if (inIdx >= TeamUi.SlotUis.Count) {
            return;
        }
        FocusSlot = TeamUi.FindSlot(inIdx);
    }

    public void OnSlotEquipClicked(TeamSlotUI inSlot) {
        EquipmentPanel panel = CanvasControl.Instance.ShowPanel<EquipmentPanel>("UGuiPrefabs/EquipmentPanel");

        panel.Refresh(inSlot.Data);
        // When the equipment panel closes, the slots, the summary and the roster are redrawn, so
        // they show whatever the panel changed on the character.
        panel.OnCloseCallback = delegate
        {
            TeamUi.RefreshSlots();
            TeamInfoUi.Refresh(TempTeam.CurrentTeam, false);
            RefreshCharacterList();
        };
    }

    public void OnSlotLeaderClicked(TeamSlotUI inSlot) {
        if ((inSlot == null) || (inSlot.Data == null)) {
            return;
        }

        // Leader stores the slot index, while other code in this page compares the character's
        // DataID against CurrentTeam.LeaderId.
        TempTeam.CurrentTeam.Leader = inSlot.Index;
        TeamUi.SetLeader(TempTeam.CurrentTeam.Leader);
    }

    /// <summary>
    /// 移除角色
    /// </summary>
    public void OnButtonRemoveCliecked() {
        // If RemoveMember fails, for example for the leader, the method returns before touching
        // the UI, so the view never drifts from the data.
        if ((FocusSlot == null) || (FocusSlot.Data == null))
        {
            return;
        }
            
        if (!RemoveMember(FocusSlot.Data))
        {
            return;
        }

        // The icon is looked up while FocusSlot.Data still holds the removed character, which is
        // why this comes before the slot is redrawn empty.
        CharacterIcon icon = CharacterListUi.GetIcon(FocusSlot.Data);
        if (icon != null)
        {
            icon.Selected = false;
        }

        FocusSlot.Refresh(null, false);
        TeamInfoUi.Refresh(TempTeam.CurrentTeam, false);
    }

    /// <summary>
    /// 點擊角色ICON
    /// </summary>
    public void OnCharacterIconClicked(CharacterIcon inIcon) {
        // There are three cases. An icon that is already selected is taken out of whichever slot
        // holds it. An unselected icon replaces the character in the focused slot, with
        // confirmation if that character is the leader. Otherwise it fills the empty focused slot.
        if (inIcon == null) {
            return;
        }

        if (FocusSlot == null)
        {
            string str = LocalizeManager.Instance.GetMessage("Team_Need_Slot");
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, str);
            return;
        }

        if (inIcon.Selected)    // 如果已經被選則
        {
            // The slot is found by character, not by focus, so clicking a selected icon empties
            // its own slot even when another slot has focus.
            TeamSlotUI slot = TeamUi.FindSlot(inIcon.Character);
            if ((slot == null) || (slot.Data == null))
            {
                return;
            }
                
            if (!RemoveMember(slot.Data)) 
            {
                return;
            }

            slot.Refresh(null, false);
            inIcon.Selected = false;
            inIcon.Focus = false;
        }
        else
        {
            if (FocusSlot.Data != null)     // 把選則框內已選角色換掉，把替換者加入
            {
                // Replacing the leader happens only inside the confirm callback, which reads
                // FocusSlot at the moment of confirmation. The return that follows skips the
                // summary redraw at the end of the method for this path.
                if (FocusSlot.Leader)
                {
                    string str1 = string.Format(LocalizeManager.Instance.GetMessage("Team_Question_Swap_Leader"),
                                                inIcon.Character.Name);
                    MessageBox.ShowConfirmMessage(
                        MessageBox.E_MessageBoxTitle.Question,
                        str1,
                        delegate(bool inResult)
                        {
                            if (!(inResult)) {
                                return;
                            }
                    
                            // Passing inSwap as true bypasses the leader guard in RemoveMember, so
                            // the leader can be taken out here.
                            if (!RemoveMember(FocusSlot.Data, true)) {
                                return;
                            }

                            CharacterIcon replacedIcon = CharacterListUi.GetIcon(FocusSlot.Data);
                            if (replacedIcon != null) {
                                replacedIcon.Selected = false;
                            }
                    
                            TempTeam.CurrentTeam.Add(FocusSlot.Index, inIcon.Character.DataID);
                            FocusSlot.Refresh(inIcon.Character, inIcon.Character.DataID == TempTeam.CurrentTeam.LeaderId);
                    
                            inIcon.Selected = true;
                            // Clearing focus across the roster before focusing this icon leaves a
                            // single focused icon.
                            CharacterListUi.SetFocus(null, false);
                            inIcon.Focus = true;

                            TeamUi.LeaderUI.Refresh(inIcon.Character);
                            
                        });
                    return;
                }


                
                // This removes a non-leader occupant, then clears both the Selected and Focus
                // marks on that character's icon.
                if (!RemoveMember(FocusSlot.Data, true)) {
                    return;
                }

                CharacterIcon previousIcon = CharacterListUi.GetIcon(FocusSlot.Data);
                if (previousIcon != null)
                {
                    previousIcon.Selected = false;
                    previousIcon.Focus = false;
                }
            }



            // The character is placed by DataID at the focused slot's index. The leader mark shows
            // only if that DataID equals LeaderId.
            TempTeam.CurrentTeam.Add(FocusSlot.Index, inIcon.Character.DataID);
            FocusSlot.Refresh(inIcon.Character, inIcon.Character.DataID == TempTeam.CurrentTeam.LeaderId);
            inIcon.Selected = true;
            inIcon.Focus = true;
        }
        // This runs for the remove, replace and add paths, but not for the leader confirm path,
        // which has already returned.
        TeamInfoUi.Refresh(TempTeam.CurrentTeam, false);
    }
    #endregion


    /// <summary>
    /// Returns false for null, or for the leader unless inSwap is true, and in the leader case
    /// shows a notice. It edits only the team data, so callers must update the slots and icons.
    /// </summary>
    protected bool RemoveMember(unitCharacter inCharacter, bool inSwap = false)
    {
        if (inCharacter == null)
        {
            return false;
        }

        if ((inCharacter.DataID == TempTeam.CurrentTeam.LeaderId) && !inSwap)
        {
            string str = LocalizeManager.Instance.GetMessage("Team_Remove_Failed_Leader");
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, str);
            return false;
        }

        TempTeam.CurrentTeam.Remove(inCharacter.DataID);
        return true;
    }
    
    protected void RefreshCharacterList()
    {
        if (CharacterListUi == null)
        {
            return;
        }

        // The roster marks the members listed in SelectedList and then focuses whatever character
        // is in TeamUi's focused slot.
        CharacterListUi.Refresh(TempTeam.CurrentTeam.SelectedList);
        CharacterListUi.SetFocus(TeamUi.FocusSlot == null ? null : TeamUi.FocusSlot.Data, true);
    }
}
