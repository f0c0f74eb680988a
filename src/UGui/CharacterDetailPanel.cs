/*
 * A panel that shows one character's picture, name art, info, skills, equipment and leader skill.
 * The Refresh overload that takes a list enables the cycle buttons when the list holds more than
 * one character, and Next and Prev walk through it with wrap-around. The overload that takes a
 * callback turns cycling off and stores the callback, which AfterClose runs once after the panel
 * closes. Both overloads funnel into RefreshData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui {
    public class CharacterDetailPanel : BaseUiPanel {

        public const string Name = "UGuiPrefabs/CharacterDetailPanel";

        public Image ImageCharacter;
        public Image ImageName;
        public CharacterInfoUI CharacterInfo;
        public SkillInfoUI SkillInfoUi;
        public EquipmentIcon EquipIcon;
        public LeaderSkillInfoUI LeaderUi;
        public GameObject CycleButtons;

        private Action _closeCallback;
        protected List<unitCharacter> Characters;
        protected int CurrentIndex;

        #region Property
        public unitCharacter Data { get; protected set; }
        #endregion

        #region Function

        public void Refresh(unitCharacter inData, 
                            List<unitCharacter> inCharacters) {
            Characters = inCharacters;
            CurrentIndex = 0;

            UIHelper.SetActive(CycleButtons, 
                               (Characters != null) && (Characters.Count > 1));
            if ((Characters != null) && (Characters.Count > 1)) {
                // If inData is not in the list, FindIndex returns -1, so the first Next shows
                // index 0.
                CurrentIndex = Characters.FindIndex((x) => {
                    return (x == inData);
                });
            }

            RefreshData(inData);
        }

        public void Refresh(unitCharacter inData, 
                            Action inCloseCallback = null) {
            Characters = new List<unitCharacter>();
            CurrentIndex = 0;

            UIHelper.SetActive(CycleButtons, false);

            _closeCallback = inCloseCallback;

            RefreshData(inData);
        }


        /// <summary>
        /// inData must not be null. The picture and name sprites load asynchronously into their
        /// images, while the other sub-views are filled straight away.
        /// </summary>
        protected void RefreshData(unitCharacter inData) {
            Data = inData;
            ManagerBundle.GameBundle.GetSpriteAsync(
                Data.Picture, E_BundleKind.Characters, ImageCharacter, true);
            ManagerBundle.GameBundle.GetSpriteAsync(
                Data.ArtName, E_BundleKind.ArtNickName, ImageName, true);
            CharacterInfo.Refresh(Data, false);
            SkillInfoUi.Refresh(Data);
            EquipIcon.Refresh(inData.Equip);

            LeaderUi.Refresh(Data);
        }

        public void OnButtonCloseClicked() {
            UIAudioHelper.Play(eAudioType.Cancel);

            ClosePanel();
        }

        /// <summary>
        /// The callback is cleared after it runs, so it fires at most once for each Refresh that
        /// supplied it.
        /// </summary>
        public override void AfterClose() {
            if (_closeCallback != null) {
                _closeCallback();
            }
            _closeCallback = null;
        }

        public void OnButtonNextClicked() {
            UIAudioHelper.Play(eAudioType.Select);

            if ((Characters == null) || (Characters.Count <= 1)) {
                return;
            }
            ++CurrentIndex;
            // The index wraps forward: with 3 characters, index 2 becomes 3 % 3 = 0.
            CurrentIndex = CurrentIndex % Characters.Count;
            RefreshData(Characters[CurrentIndex]);
        }

        public void OnButtonPrevClicked() {
            UIAudioHelper.Play(eAudioType.Select);

            if ((Characters == null) || (Characters.Count <= 1)) {
                return;
            }
            --CurrentIndex; 
            // Adding Count before the modulo keeps the result non-negative: with 3 characters,
            // index 0 becomes -1, and (-1 + 3) % 3 gives 2.
            CurrentIndex = (CurrentIndex + Characters.Count) % Characters.Count;
            RefreshData(Characters[CurrentIndex]);
        }
        #endregion
    }
}
