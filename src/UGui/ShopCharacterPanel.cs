/*
 * Shop view for buying a character. Refresh reads the product icon's cost state and the product's
 * first good, builds a unitCharacter from it, and fills art, cost, skill icons and the
 * leader-skill description. A level scrollbar and plus/minus buttons change only the preview level
 * shown by RefreshInfo. A flag swallows the scrollbar callback caused by setting its value in
 * code. Buying sends a shop request and closes the panel either way; the close callback reports
 * whether a reward came back, and AfterClose opens the arrival panel after a successful purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ShopCharacterPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ShopCharacterPanel";

        public Image ImageCharacter;
        public Image ImageName;

        public CharacterInfoUI CharacterInfo;
        public Scrollbar ScrollbarLevel;
        public Text TextPlayerHave;
        public EnumIcon IconPlayerHave;
        public Text TextPrice;
        public TextColor TextColorPrice;
        public EnumIcon IconPrice;
        public Text TextLevel;

        public List<Toggle> SkillToggles;
        public Text TextSkillStartUp;
        public EnumText EnumTextSkillStartUp;
        public Text TextSkillName;
        public Text TextSkillDesc;
        public Text TextBreed;

        public List<SkillIcon> SkillIcons;
        public LeaderSkillInfoUI LeaderSkill;

        public Button ButtonBuy;

        private int _currentLevel = 1;
        /// <summary>
        /// Set before each code-driven change of ScrollbarLevel.value so that the resulting change
        /// callback is ignored once.
        /// </summary>
        private bool _scrollbarSkipChange;
        /// <summary>
        /// False while toggles are set from code, so OnToggleValueChanged does not rebuild the
        /// description mid-setup.
        /// </summary>
        private bool _allowToggleRefresh;
        private bool _showPetIsComing;
        private Action<bool> _closeCallback;

        public ShopProduct Data { get; protected set; }
        public unitCharacter Character { get; protected set; }
        public ZalviMex.NetworkData.RewardData Reward { get; protected set; }

        public void Refresh(ShopProductIcon inProductIcon, Action<bool> inCloseCallback)
        {
            Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Shop.ToString()
                , eShopAction.ShopCharacterView.ToString(), inProductIcon.Data.Name, 1);

            Data = inProductIcon.Data;
            Reward = null;
            _closeCallback = inCloseCallback;

            _showPetIsComing = false;

            // Without goods the panel keeps its previous contents, although the callback, reward
            // and flag are already reset.
            if (Data == null || Data.Goods.Count == 0)
            {
                return;
            }

            var costUi = inProductIcon.CostUi;
            UIHelper.SetInteractable(ButtonBuy, costUi.IsEnough);

            // N0 adds group separators and no decimals, for example 12345 shows as 12,345 under an
            // English culture.
            UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", costUi.PlayerHaveCount));
            UIHelper.SetText(TextPrice, string.Format("{0:N0}", costUi.CostCount));
            UIHelper.SetForceColor(TextColorPrice, !inProductIcon.CostUi.IsEnough);
            if (costUi.UseTicket == true)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(costUi.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPlayerHave.MyImage, true);
                ManagerBundle.GameBundle.GetSpriteAsync(costUi.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPrice.MyImage, true);
            }
            else
            {
                UIHelper.SetEnum(IconPlayerHave, (int)costUi.Param.OriginCostKind);
                UIHelper.SetEnum(IconPrice, (int)costUi.Param.OriginCostKind);
            }

            Character = new unitCharacter();
            Character.SetData(Data.Goods[0].Id);
            ManagerBundle.GameBundle.GetSpriteAsync(Character.Picture, E_BundleKind.Characters, ImageCharacter, true);
            ManagerBundle.GameBundle.GetSpriteAsync(Character.ArtName, E_BundleKind.ArtNickName, ImageName, true);

            _scrollbarSkipChange = true;
            ScrollbarLevel.value = 0;
            _currentLevel = 1;
            RefreshInfo();

            LeaderSkill.Refresh(Character);
            var talentsInfo = Character.TalentsAllInfo;
            for(int i = 0; i < SkillIcons.Count; i++)
            {
                // Each icon gets the talent at the same index, whether the character owns it by
                // matching ID, and the level at that index. talentsInfo and TalentsLevel need at
                // least as many entries as SkillIcons.
                SkillIcons[i].Refresh(talentsInfo[i], Character.Talents.Exists(x => x.ID == talentsInfo[i].ID), Character.TalentsLevel[i]);
            }

            _allowToggleRefresh = false;
            // Toggle 3 selects the leader skill, which is shown by default.
            SkillToggles[3].isOn = true;
            RefreshSkillDesc(3);
            _allowToggleRefresh = true;
        }

        public void RefreshInfo()
        {
            if(Character == null)
            {
                return;
            }

            Character.Level = _currentLevel;

            CharacterInfo.Refresh(Character, false);
            TextLevel.SetText(string.Format("{0}/{1}", Character.Level, Character.MaxLevel));
        }

        public void RefreshSkillDesc(int inIndex)
        {
            if(Character == null)
            {
                return;
            }

            // Indices 3 and up show the leader skill, and lower indices show the matching talent
            // from TalentsAllInfo.
            if(inIndex >= 3)
            {
                // Uses the skill's own data when LeaderSKillId is positive, otherwise a
                // description looked up by LeaderSkill. The text is a format string filled with
                // the first three LeaderPara values, so that array needs at least three entries.
                string desc = Character.LeaderSKillId > 0 ? Character.LeaderSkillData.Description : ManagerData.GameData.GetLeaderSkillDescription(Character.LeaderSkill);
                float[] args = Character.LeaderPara;
                desc = string.Format(desc, args[0], args[1], args[2]);

                UIHelper.SetText(TextSkillStartUp, LocalizeManager.Instance.GetMessage("SkillStartup_Leader"));
                UIHelper.SetText(TextSkillDesc, desc);
                UIHelper.SetText(TextSkillName, Character.LeaderTitle);
            }
            else
            {
                var data = Character.TalentsAllInfo[inIndex];

                UIHelper.SetEnum(EnumTextSkillStartUp, (int)data.SkillStartup);
                UIHelper.SetText(TextSkillDesc, data.LevelDesc);
                UIHelper.SetText(TextSkillName, data.Name);
            }
        }

        public void OnToggleValueChanged(bool iValue)
        {
            if(_allowToggleRefresh == false)
            {
                return;
            }

            // The changed toggle's value is not used; the first toggle that is on decides which
            // description shows.
            for(int i = 0; i < SkillToggles.Count; i++)
            {
                if(SkillToggles[i].isOn == true)
                {
                    RefreshSkillDesc(i);
                    break;
                }
            }
        }

        public void OnButtonIncreaseClicked()
        {
            UIAudioHelper.Play(eAudioType.Drag);

            if (Character == null)
            {
                return;
            }

            var splitMax = Character.MaxLevel - 1;
            _currentLevel = Mathf.Clamp(_currentLevel += 1, 1, Character.MaxLevel);

            _scrollbarSkipChange = true;
            // Maps the level back to 0..1. With MaxLevel 50, level 10 gives 9 / 49, about 0.18.
            ScrollbarLevel.value = (_currentLevel - 1) / (float)splitMax;

            RefreshInfo();
        }

        public void OnButtonDecreaseClicked()
        {
            UIAudioHelper.Play(eAudioType.Drag);

            if (Character == null)
            {
                return;
            }

            var splitMax = Character.MaxLevel - 1;
            _currentLevel = Mathf.Clamp(_currentLevel -= 1, 1, Character.MaxLevel);

            _scrollbarSkipChange = true;
            ScrollbarLevel.value = (_currentLevel - 1) / (float)splitMax;

            RefreshInfo();
        }

        public void OnScrollBarCountChanged(float inValue)
        {
            if (Character == null)
            {
                return;
            }

            if(_scrollbarSkipChange == true)
            {
                _scrollbarSkipChange = false;
                return;
            }

            var splitMax = Character.MaxLevel - 1;
            // Inverse of the button mapping. With MaxLevel 50, a value of 0.5 gives floor(24.5) +
            // 1 = 25, and a value of 1 gives 50.
            _currentLevel = Mathf.Clamp(Mathf.FloorToInt(inValue * splitMax) + 1, 1, Character.MaxLevel);

            RefreshInfo();
        }

        public void OnButtonBuyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            ManagerConnect.Shop.RequestShopBuy(Data, (inResult, inResponse) =>
            {
                // Records success so AfterClose knows to show the arrival panel. The panel closes
                // whether or not the purchase worked.
                _showPetIsComing = inResult;
                if(inResult == true)
                {
                    Reward = inResponse.reward;
                }
                DoClosePanel();
            });
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            DoClosePanel();
        }

        public void DoClosePanel()
        {
            ClosePanel();

            if(_closeCallback != null)
            {
                // Reports true only when a successful buy stored a reward, then clears the
                // callback so it runs once.
                _closeCallback(Reward != null);
            }
            _closeCallback = null;
        }

        public override void AfterClose()
        {
            // The arrival panel opens only after a successful purchase of a loaded character.
            if(Character == null || _showPetIsComing == false)
            {
                return;
            }

            var petIsComing = CanvasControl.Instance.ShowPanel<ZalviMex.PetIsComing>("UGuiPrefabs/PetIsComing");
            petIsComing.Refresh(Character);
        }
    }
}
