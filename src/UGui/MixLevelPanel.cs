/*
 * Upgrade confirmation panel for a mix item. Refresh stores the item and a callback, then
 * RefreshLevelData shows the next level's creative-point and material requirements next to what
 * the player holds. Confirm is enabled only when both requirements are met. Confirm closes the
 * panel and, if a mix table was found, sends an upgrade request and passes its result to the
 * callback. Cancel, or a missing mix table, passes false.
 */
using System;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class MixLevelPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MixLevelPanel";

        public GeneralIcon CurrentLevel;
        public Text TextNextLevel;
        public Text TextNextDesc;

        public GameObject LevelDataRoot;

        public Text TextHaveCp;
        public Text TextNeedCp;

        public Text TextMaterialName;
        public Image ImageMaterial;
        public Text TextHaveMaterial;
        public Text TextNeedMaterial;

        public Button ButtonConfirm;
        public Button ButtonCancel;

        /// <summary>
        /// Receives true only from a successful upgrade request. Cancel and a missing mix table
        /// both pass false.
        /// </summary>
        private Action<bool> _needRefresh;

        public unitItem CurrentData { get; protected set; }

        public unitMix MixTable { get; protected set; }

        public void Refresh(unitItem inItem, Action<bool> inNeedRefresh)
        {
            _needRefresh = inNeedRefresh;
            CurrentData = inItem;
            CurrentLevel.Refresh(inItem);
            RefreshLevelData();
        }

        public void RefreshLevelData()
        {
            // A null item, or one already at max level, hides the level section and returns early.
            // The buttons and MixTable then keep whatever they held before.
            UIHelper.SetActive(LevelDataRoot, CurrentData != null && !CurrentData.IsMaxLevel);
            if(CurrentData == null || CurrentData.IsMaxLevel) return;

            baseMixLevelData data = CurrentData.GetLevelData();

            baseMaterial material = ManagerData.GameData.GetMaterial(data.MaterialId);
            int haveNumber = ManagerSave.Player.FindMaterialCount(data.MaterialId);

            ManagerBundle.GameBundle.GetSpriteAsync(material.IconID, E_BundleKind.Icon_Materials, ImageMaterial, true);
            UIHelper.SetText(TextNeedCp, data.CreativePoint.ToString());
            UIHelper.SetText(TextHaveCp, ManagerSave.Player.PlayerCreative.ToString());
            bool isCreativeMeet = ManagerSave.Player.PlayerCreative >= data.CreativePoint;
            // SetForceColor is passed true when the player lacks points. For example, 80 held
            // against 100 needed flags TextNeedCp.
            UIHelper.SetForceColor(TextNeedCp, !isCreativeMeet);

            UIHelper.SetText(TextMaterialName, material.Name);
            UIHelper.SetText(TextNeedMaterial, data.Count.ToString());
            UIHelper.SetText(TextHaveMaterial, haveNumber.ToString());
            // The material check compares the held count with data.Count. For example, 2 held
            // against 3 needed disables Confirm.
            bool isMaterialMeet = haveNumber >= data.Count;
            UIHelper.SetForceColor(TextNeedMaterial, !isMaterialMeet);

            MixTable = CurrentData.GetMix();
            // Shows the description for the level after the current one; for example, a level 3
            // item shows "Lv.4". The text is empty when the item has no mix table.
            string nextLevelDesc = MixTable == null ? string.Empty : MixTable.Info.GetLevelDesc(CurrentData.Level + 1);
            UIHelper.SetText(TextNextLevel, "Lv." + (CurrentData.Level + 1));
            UIHelper.SetText(TextNextDesc, nextLevelDesc);

            UIHelper.SetInteractable(ButtonConfirm, isCreativeMeet && isMaterialMeet);
            UIHelper.SetInteractable(ButtonCancel, true);
        }

        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);
            // The panel closes before the request is sent, so the callback is the only way the
            // result reaches the caller.
            ClosePanel();
            if(MixTable == null)
            {
                if(_needRefresh != null) _needRefresh(false);
                return;
            }
            ManagerConnect.Item.RequestMixUpgrade(MixTable.ID, (inResult, inResponse) =>
            {
                if(_needRefresh != null) _needRefresh(inResult);
            });
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel, 0F, 1F);
            ClosePanel();
            if(_needRefresh != null) _needRefresh(false);
        }
    }
}
