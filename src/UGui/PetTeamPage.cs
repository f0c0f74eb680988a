/*
 * Edits a pet team through three parts: a character list, a slot row held by PetTeamUI, and a
 * Spine preview of the focused slot's character. The FocusSlot property keeps the slot row and the
 * list focus in step. Slot and icon clicks move characters between the list and the focused slot,
 * then refresh the preview and the selected count. Removing a character goes through RemovePet,
 * and a false result stops the change before any slot or icon is touched.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;
using System;

namespace UGui
{
    public class PetTeamPage : MonoBehaviour
    {
        public CharacterListUI CharacterListUi;
        public CharacterIcon Info;
        public Text TextSelectedCount;

        public SourceLoader CharacterLoader;
        public MeshRenderer CharacterRenderer;
        public SkeletonAnimation CharacterSkeletion;

        public PetTeamUI PetTeamUi;
        public ZalviMex.NetworkData.TeamsData TempTeam { get; protected set; }

        public PetTeamSlotUI FocusSlot
        {
            get { return PetTeamUi.FocusSlot; }
            // The setter pushes focus to both the slot row and the list; the list gets the slot's
            // character, or null for a null slot.
            set
            {
                PetTeamUi.SetFocus(value);
                CharacterListUi.SetFocus(value == null ? null : value.Data);
            }
        }

        public void Refresh(ZalviMex.NetworkData.TeamsData inTeamsData)
        {
            TempTeam = inTeamsData;
            Refresh();
        }
        public void Refresh()
        {
            // Needs PetTeamUi.FocusSlot to be set, as PetTeamUI.Refresh does, or this dereferences
            // null.
            RefreshCharacterInfo(PetTeamUi.FocusSlot.Data);
            RefreshSelectedCount();
        }
        public void RefreshCharacterInfo(unitCharacter inCharacter)
        {
            if (Info != null)
                Info.Refresh(inCharacter);

            if (inCharacter != null)
            {
                // Loads the module's Spine data, then sets the facing: names containing "(R)" get
                // yaw 0 and all others are turned to yaw 180.
                CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, inCharacter.Module.sData, inCharacter.Module.sName);
                Vector3 _euler = CharacterLoader.transform.localEulerAngles;
                _euler.y = inCharacter.Module.sName.Contains("(R)") ? 0 : 180;
                CharacterLoader.transform.localEulerAngles = _euler;
                // The idle animation is played looped.
                CharacterSkeletion.PlayAnim(E_Anim.Idle.ToString(), 1, true);
            }
            // The renderer is hidden when there is no character, so passing null clears the
            // preview.
            CharacterRenderer.gameObject.SetActive(inCharacter != null);
        }
        public void SetPageColor(Color inColor)
        {

        }
        public void OnButtonRemoveCliecked()
        {
            // Needs a focused slot that holds a character.
            if (FocusSlot == null || FocusSlot.Data == null)
                return;

            if (!RemovePet(FocusSlot.Data))
                return;

            // The icon is looked up through FocusSlot.Data, so this must happen before
            // FocusSlot.Refresh(null) clears that data.
            var _icon = CharacterListUi.GetIcon(FocusSlot.Data);
            if (_icon != null)
                _icon.Selected = false;

            FocusSlot.Refresh(null);
            RefreshCharacterInfo(null);
            RefreshSelectedCount();
        }
        public void OnButtonCharacterClicked(CharacterIcon inIcon)
        {
            if (inIcon == null || inIcon.Data == null)
                return;

            // With no focused slot, a notice asks the player to pick a slot first.
            if (FocusSlot == null)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("PetTeam_Need_Slot"), null);
                return;
            }

            // A selected icon means the character already sits in some slot, which need not be the
            // focused one. That slot is found, the character is removed from it and the icon is
            // cleared.
            if (inIcon.Selected)
            {
                var _slot = PetTeamUi.FindSlot(inIcon.Character);
                if (_slot == null || _slot.Data == null)
                    return;

                if (!RemovePet(_slot.Data))
                    return;

                _slot.Refresh(null);
                inIcon.Selected = false;
            }
            else
            {
                // An unselected icon replaces the focused slot's character. An occupied slot is
                // first emptied through RemovePet with inSwap true, and the old character's icon
                // is unselected.
                if (FocusSlot.Data != null)
                {
                    if (!RemovePet(FocusSlot.Data, true))
                        return;

                    var _icon = CharacterListUi.GetIcon(FocusSlot.Data);
                    if (_icon != null)
                        _icon.Selected = false;
                }

                FocusSlot.Refresh(inIcon.Character);
                inIcon.Selected = true;
            }

            // The preview always shows the focused slot, even when the change happened in another
            // slot.
            RefreshCharacterInfo(FocusSlot.Data);
            RefreshSelectedCount();
        }
        public void OnSlotClicked(PetTeamSlotUI inSlot)
        {
            // Setting focus through the property moves it in both the slot row and the list.
            FocusSlot = inSlot;
            RefreshCharacterInfo(FocusSlot.Data);
        }
        public void OnButtonBuySpaceClicked()
        {
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("Label_CantUseSpace"));
        }
        public bool IsInTeam(unitCharacter inCharacter)
        {
            return false;
        }
        public bool IsTeamFull()
        {
            return false;
        }
        void RefreshSelectedCount()
        {
        }
        protected bool RemovePet(unitCharacter inCharacter, bool inSwap = false)
        {
            if (inCharacter == null)
                return false;
            return false;
        }
    }
}
