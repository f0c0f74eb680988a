/*
 * Lets the player choose which equipment a character wears. Changes are made on copies and only
 * sent when confirmed. Refresh clones the character and each allowed item. Clicks then change only
 * TempCharacter.EquipUUID and the clones' CharacterID, and the list icons and info views are
 * refreshed to match. On confirm, the staged EquipUUID is compared with the one captured at
 * Refresh. If it is unchanged the panel just closes; otherwise an equip or unequip request is
 * sent, and the panel closes after the reply is saved. Each close path runs OnCloseCallback before
 * ClosePanel.
 */
using System.Collections.Generic;

namespace UGui
{
    public class EquipmentPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EquipmentPanel";
        public GeneralIcon InfoIcon;
        public GeneralIconListUI GeneralIconListUi;
        public CharacterInfoUI CharacterInfoUi;
        public SortUI SortUi;
        public UnityEngine.UI.Text TextCarryMax;
        #region Property

        public EquipmentIcon EquipedIcon { get; private set; }
        public unitCharacter TempCharacter { get; protected set; }
        public List<GeneralIcon> Icons { get { return GeneralIconListUi.Icons; } }
        public List<unitEquip> Equips { get; protected set; }
        /// <summary>
        /// Captured at Refresh; it is only assigned when a character is passed.
        /// </summary>
        public string OldEquipUUID { get; protected set; }
        public System.Action OnCloseCallback;
        #endregion

        #region interface

        //Property

        public GeneralIcon FocusIcon
        {
            get
            {
                return GeneralIconListUi.FocusIcon;
            }
            set
            {
                GeneralIconListUi.FocusIcon = value;
            }
        }

        #endregion

        #region framework
        public void Refresh(unitCharacter inCharacter)
        {
            // A clone, so staged changes leave the stored character alone until the server
            // answers.
            TempCharacter = inCharacter == null ? null : inCharacter.Clone();

            var equips = TempCharacter == null ? new List<unitEquip>() : TempCharacter.GetAllowEquips();
            // Clones, so CharacterID changes made while choosing stay local to this panel.
            Equips = DeepCloneEquips(equips);

            if (TempCharacter != null)
            {
                OldEquipUUID = TempCharacter.EquipUUID;
            }

            SortUi.Initial(ESortType.SortEquip, -1);
            SortUi.OnSortCallback = OnSortButtonClicked;
            SortUi.gameObject.SetActive(true);

            GeneralIconListUi.Refresh(Equips);
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);

            foreach (var item in Icons)
            {
                // Marks the icons whose item belongs to this character.
                item.Selected = item.EquipData.CharacterID == TempCharacter.DataID;
            }

            // Hides the sort controls when there is nothing to list; they were activated just
            // above.
            UIHelper.SetActive(SortUi, Equips.Count > 0);
            InfoIcon.Refresh(TempCharacter == null ? null : TempCharacter.Equip);

            CharacterInfoUi.Refresh(TempCharacter, true);
        }
        #endregion

        /// <summary>
        /// A null input returns null; otherwise each element is cloned and kept in the same order.
        /// </summary>
        public List<unitEquip> DeepCloneEquips(List<unitEquip> inSource)
        {
            if (inSource == null)
            {
                return null;
            }

            List<unitEquip> result = new List<unitEquip>();
            foreach (unitEquip i in inSource)
            {
                result.Add(i.Clone());
            }
            return result;
        }

        #region local api

        protected void OnSortButtonClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            GeneralIconListUi.Sort<unitEquip>(inSortOption, inSortDir);
        }

        #region event Handlers

        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            // Example: opened wearing A, then chose B and then A again. The uuids match, so no
            // request is sent.
            if (OldEquipUUID == TempCharacter.EquipUUID)
            {
                OnClosePanel();
                return;
            }

            // Decided by the final staged state. Wearing something, including a swap, sends the
            // new uuid; wearing nothing sends an unequip.
            if (TempCharacter.IsEquiped)
            {
                EquipOn(OnClosePanel);
            }
            else
            {
                EquipOff(OnClosePanel);
            }
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            OnClosePanel();
        }

        public void OnButtonDetailClicked()
        {
            if (TempCharacter == null)
            {
                return;
            }

            var characterDetailPanel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
            characterDetailPanel.Refresh(TempCharacter, ManagerSave.Player.Characters);
        }
        private void OnClosePanel()
        {
            if (OnCloseCallback != null)
            {
                OnCloseCallback();
            }
            ClosePanel();
        }
        /// <summary>
        /// Clears the staged EquipUUID before the null check, so removing still clears it when the
        /// uuid matches no clone.
        /// </summary>
        protected void DoTempEquipOff(unitEquip inEquip)
        {
            TempCharacter.EquipUUID = string.Empty;

            if (inEquip == null)
            {
                return;
            }

            inEquip.CharacterID = 0;
            var icon = GeneralIconListUi.GetIcon(inEquip);
            if (icon != null)
            {
                icon.Selected = false;
            }

            CharacterInfoUi.Refresh(TempCharacter, false);
            InfoIcon.Refresh(TempCharacter == null ? null : TempCharacter.Equip);
        }

        protected void DoTempEquipOn(unitEquip inEquip)
        {
            if (inEquip == null)
            {
                return;
            }

            // For a swap, the previously staged item is released, so only one clone carries this
            // character's ID.
            if (TempCharacter.IsEquiped)
            {
                var oldEquip = Equips.Find(x => x.UUID == TempCharacter.EquipUUID);
                if (oldEquip != null)
                {
                    oldEquip.CharacterID = 0;
                    var icon = GeneralIconListUi.GetIcon(oldEquip);
                    if (icon != null)
                    {
                        icon.Selected = false;
                    }
                }
            }

            inEquip.CharacterID = TempCharacter.DataID;
            var newIcon = GeneralIconListUi.GetIcon(inEquip);
            if (newIcon != null)
            {
                newIcon.Selected = true;
            }

            TempCharacter.EquipUUID = inEquip.UUID;
            CharacterInfoUi.Refresh(TempCharacter, false);
            InfoIcon.Refresh(TempCharacter == null ? null : TempCharacter.Equip);
        }

        protected unitEquip FindTempEquip(string inUUID)
        {
            return Equips == null ? null : Equips.Find(x => x.UUID == inUUID);
        }

        public void OnIconClicked(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            if (inIcon == null || inIcon.EquipData == null)
            {
                return;
            }

            // Clicking the item this character wears takes it off; clicking any other item puts it
            // on.
            if (inIcon.EquipData.CharacterID == TempCharacter.DataID)
            {
                DoTempEquipOff(inIcon.EquipData);
            }
            else
            {
                DoTempEquipOn(inIcon.EquipData);
            }
        }

        public void OnButtonRemoveClicked()
        {
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);

            if (!TempCharacter.IsEquiped)
            {
                return;
            }

            var equip = FindTempEquip(TempCharacter.EquipUUID);
            DoTempEquipOff(equip);
        }
        #endregion

        #region action

        /// <summary>
        /// Sends {"equip": {"character_id", "equip_uuid"}}. If the reply check fails, the callback
        /// is not run and the panel stays open.
        /// </summary>
        private void EquipOn(System.Action inCallback)
        {
            JSONObject sendParam = new JSONObject();
            sendParam.AddField("equip", new JSONObject());
            sendParam["equip"].AddField("character_id", TempCharacter.DataID);
            sendParam["equip"].AddField("equip_uuid", TempCharacter.EquipUUID);

            ManagerConnect.Revision.DoEquip(sendParam, _callback =>
            {
                var ProccessName = "EquipFitOut";
                if (!ManagerInfo.ServerCallbackCheck(ProccessName, _callback))
                {
                    return;
                }

                ManagerSave.GameSave.EquipBack(_callback);

                if (inCallback != null)
                {
                    inCallback();
                }
            });
        }

        /// <summary>
        /// Only the character id is sent; the server works out which item to remove.
        /// </summary>
        private void EquipOff(System.Action inCallback)
        {
            JSONObject sendParam = new JSONObject();
            sendParam.AddField("character_id", TempCharacter.DataID);

            ManagerConnect.Revision.DoUnEquip(sendParam, _callback =>
            {
                var ProccessName = "EquipFitOut";
                if (!ManagerInfo.ServerCallbackCheck(ProccessName, _callback))
                {
                    return;
                }

                // The save is updated from the reply before the callback closes the panel.
                ManagerSave.GameSave.UnEquip(_callback);

                if (inCallback != null)
                {
                    inCallback();
                }
            });
        }
        #endregion
        #endregion
    }
}
