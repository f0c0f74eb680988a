/*
 * Shows one despatch mission in a list and edits its team. Refresh builds the fit text and
 * switches between the idle panel (Status 0) and the running panel. For a running mission, it
 * either shows zero time or starts a per-second SetTime countdown. Pets is a fixed-size team where
 * 0 marks an empty slot; OnButtonCharactorClicked toggles members in it, and RefreshIconList
 * redraws them with an IsFit highlight. When the countdown ends, SetTime reruns Refresh and asks
 * DespatchPanel to update its buttons.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui {
    public class GeneralDespatchInfo : BaseChildComponent {
        public GameObject Container;
        public DespatchMemberIcon IconTemplate;
        public Text TitleText;
        public Text DespatchTimeText;
        public Text DespatchingTimeText;
        public Text FeatureText;
        public Text DespatchingText;
        public StarUI StarUI;
        public GameObject RectFocus;
        public Image DespatchPanel;
        public Image FinishImage;
        public EnumIcon DespatchingPanel;
        public GameObject Cat;

        private List<DespatchMemberIcon> IconList;

        /// <summary>
        /// Set only by Refresh(unitDespatch), so the parameterless Refresh and SetTime need that
        /// call first.
        /// </summary>
        public unitDespatch DespatchData {
            get;
            protected set;
        }

        public void Refresh() {
            this.Refresh(this.DespatchData);
        }
        public void Refresh(unitDespatch inData) {
            this.DespatchData = inData;
            this.Data = inData;
            var strFeature = string.Empty;
            // Each fit is a [type, value] pair, and pairs with value 0 are skipped. Shown entries
            // are joined with "、"; e.g. Mold with value 3 looks up "Mold_3".
            if (this.DespatchData.Fits.Count > 0) {
                foreach (var fit in this.DespatchData.Fits) {
                    if (fit[1] == 0) continue;
                    if (strFeature != string.Empty) strFeature += "、";
                    switch ((E_FitType)fit[0]) {
                        case E_FitType.Mold: strFeature += LocalizeManager.Instance.GetMessage("Mold_" + fit[1]); break;
                        case E_FitType.Feature: strFeature += LocalizeManager.Instance.GetMessage("Feature_" + fit[1]); break;
                        case E_FitType.Property: strFeature += LocalizeManager.Instance.GetMessage("Property_" + fit[1]); break;
                    }
                }
            }
            UIHelper.SetText(this.FeatureText, strFeature);
            UIHelper.SetText(this.TitleText, this.DespatchData.Name);
            UIHelper.SetActive(this.DespatchPanel, this.DespatchData.Status == 0);
            UIHelper.SetActive(this.DespatchingPanel, this.DespatchData.Status != 0);
            // Status 0 means not started, so the planned execution time is shown in place of a
            // countdown.
            if (this.DespatchData.Status == 0)
                UIHelper.SetText(this.DespatchTimeText, this.DespatchData.ExecutionTime);
            else {
                DateTime nowTime = DateTimeHelper.DateTimeNow;
                // Finished once the current time is past FinshTime.
                var isFinihed = nowTime.Subtract(this.DespatchData.FinshTime).TotalSeconds > 0;
                UIHelper.SetActive(this.FinishImage, isFinihed);
                UIHelper.SetActive(this.DespatchingText, !isFinihed);
                // A finished mission shows zero time. Otherwise SetTime runs at once and then
                // every second.
                if (isFinihed) {
                    UIHelper.SetText(this.DespatchingTimeText, DateTimeHelper.SecondsToTimeString(0));
                }
                else this.InvokeRepeating("SetTime", 0f, 1f);
                UIHelper.SetActive(this.Cat, !isFinihed);
                // Enum index 1 marks finished and 0 marks running.
                UIHelper.SetEnum(this.DespatchingPanel, isFinihed ? 1 : 0);
            }
            // Gets one icon per Pets slot, including empty ones.
            this.IconList = GameObjectExtensions.GetComponentsInChildren<DespatchMemberIcon>(this.Container, IconTemplate, this.DespatchData.Pets.Count);
            this.RefreshIconList();
            this.StarUI.SetStar(this.DespatchData.Level);
        }
        private void SetTime() {
            // Remaining seconds are truncated for display, e.g. 90.7 shows as 90.
            var seconds = this.DespatchData.FinshTime.Subtract(DateTimeHelper.DateTimeNow).TotalSeconds;
            if (seconds > 0) {
                UIHelper.SetText(this.DespatchingTimeText, DateTimeHelper.SecondsToTimeString((int)seconds));
            }
            else {
                // The countdown is cancelled before Refresh, which now sees the mission as
                // finished and does not restart it.
                this.CancelInvoke("SetTime");
                this.Refresh();
                var panel = CanvasControl.Instance.FindPanel<UGui.DespatchPanel>();
                if (panel != null) panel.RefreshButtonState();
            }
        }
        public void Focus(bool bActive) {
            UIHelper.SetActive(this.RectFocus, bActive);
        }
        /// <summary>
        /// A member already in the team is removed and a 0 is appended, so later members shift left
        /// and the size is kept, e.g. [5,7,0] with 5 clicked becomes [7,0,0]. A new id fills the
        /// first 0; if no slot is free, the team is unchanged.
        /// </summary>
        public void OnButtonCharactorClicked(int inCharactorId) {
            if (this.DespatchData.Pets.Contains(inCharactorId)) {
                this.DespatchData.Pets.Remove(inCharactorId);
                this.DespatchData.Pets.Add(0);
            }
            else {
                for (int i = 0; i < this.DespatchData.Pets.Count; i++) {
                    if (this.DespatchData.Pets[i] == 0) {
                        this.DespatchData.Pets[i] = inCharactorId;
                        break;
                    }
                }
            }
            this.RefreshIconList();
        }
        public void RefreshIconList() {
            // Only indexes present in both lists are refreshed.
            for (int i = 0; i < this.IconList.Count; i++) {
                if (i < this.DespatchData.Pets.Count)
                    this.IconList[i].Refresh(this.DespatchData.Pets[i], IsFit(this.DespatchData.Pets[i]));
            }
        }
        /// <summary>
        /// True when the player's character with this DataID matches any fit's value on that fit's
        /// attribute. It stops at the first match, and ids not found among the player's characters
        /// give false.
        /// </summary>
        private bool IsFit(int inID) {
            bool isMatch = false;
            var data = ManagerSave.Player.Characters.Find(x => x.DataID == inID);
            if (data != null) {

                foreach (int[] fit in this.DespatchData.Fits) {
                    switch ((E_FitType)fit[0]) {
                        case E_FitType.Mold: isMatch = fit[1] == (int)data.Mold; break;
                        case E_FitType.Feature: isMatch = fit[1] == (int)data.Feature; break;
                        case E_FitType.Property: isMatch = fit[1] == (int)data.Property; break;
                    }
                    if (isMatch) return isMatch;
                }


            }
            return isMatch;
        }
        /// <summary>
        /// A mission with Status 1 keeps its team; otherwise the icons are rebuilt and every slot
        /// is reset to empty (0).
        /// </summary>
        public void NewIconList() {
            if (this.DespatchData.Status == 1) {
                return;
            }
            this.IconList = GameObjectExtensions.GetComponentsInChildren<DespatchMemberIcon>(this.Container, IconTemplate, this.DespatchData.Pets.Count);
            for (int i = 0; i < this.IconList.Count; i++) {
                this.DespatchData.Pets[i] = 0;
                this.IconList[i].Refresh(0, false);
            }
        }
    }
}
