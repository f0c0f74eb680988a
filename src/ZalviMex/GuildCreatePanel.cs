/*
 * Lets the player pick a guild flag shape, a flag color and a name, then asks the server to create
 * the guild for a crystal cost. BeforeOpen builds the shape and color icon lists and shows the
 * cost and the current crystals. AfterOpen then picks a random shape and color, so the lists must
 * exist first or the focus calls return without effect. Clicks go through SetFlagFocus and
 * SetColorFocus, which store the choice in TempFlagType and TempFlagColor. OnButtonCreateClicked
 * sends those two values with the entered name.
 */
#region Include
using System.Collections.Generic;
using UGui;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Util;
using ZalviMex.NetworkData;
#endregion Include

namespace ZalviMex
{
    public class GuildCreatePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GuildCreatePanel";

        /// <summary>
        /// Number of shape icons and also of color icons; the random picks in AfterOpen use it as
        /// the exclusive upper bound.
        /// </summary>
        public int FlagCount = 5;
        public Text PlayerEnterText;
        public CountNumberUI CostNumber;
        public CountNumberUI NowNumber;
        public GameObject FlagContainer;
        public GuildFlagIcon FlagIcon;
        public GameObject ColorContainer;
        public GuildFlagIcon ColorIcon;

        #region 成員變數
        protected List<GuildFlagIcon> FlagIcons;
        protected List<GuildFlagIcon> ColorIcons;
        private GuildFlagIcon FocusFlag;
        private GuildFlagIcon FocusColor;
        private int CreateCost;

        /// <summary>
        /// Shape index sent to the server; set only by SetFlagFocus.
        /// </summary>
        private int TempFlagType;
        private int TempFlagColor;
        #endregion

        #region UI物件實作區域
        public override void BeforeOpen()
        {
            // Icon i shows shape i and keeps i as its Index, which SetFlagFocus compares against
            // to mark the focused icon.
            FlagIcons = FlagContainer.GetComponentsInChildren(FlagIcon, FlagCount);
            for (int i = 0; i < FlagIcons.Count; i++)
            {
                FlagIcons[i].SetFlag(i);
                FlagIcons[i].SetIndex(i);
            }
            // Color icon i shows color i; SetColorFocus later uses the same index to recolor every
            // shape icon.
            ColorIcons = ColorContainer.GetComponentsInChildren(ColorIcon, FlagCount);
            for (int i = 0; i < ColorIcons.Count; i++)
            {
                ColorIcons[i].SetColor(i);
                ColorIcons[i].SetIndex(i);
            }

            CreateCost = ManagerData.GameData.GetParameterInt("CreateGuildCost",1000);
            if (CostNumber != null)
            {
                CostNumber.RefreshText(CreateCost);
            }
            if (NowNumber != null)
            {
                NowNumber.RefreshText(ManagerSave.Player.PlayerCrystal);
            }
        }

        public override void AfterOpen()
        {
            // Random.Range with ints excludes the upper bound, so with FlagCount 5 each pick is 0
            // to 4.
            SetFlagFocus(Random.Range(0, FlagCount));
            SetColorFocus(Random.Range(0, FlagCount));
        }

        /// <summary>
        /// Empty override, so the back button leaves the panel open.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            return;
        }
        #endregion

        #region 事件區域
        public void OnButtonFlagClicked(GuildFlagIcon inFlag)
        {
            if (inFlag == null)
            {
                return;
            }
            if (FocusFlag == inFlag) { 
                return;
            }
            UIAudioHelper.Play(eAudioType.Select);
            FocusFlag = inFlag;
            SetFlagFocus(inFlag.Index);
        }
        public void OnButtonColorClicked(GuildFlagIcon inColor)
        {
            if (inColor == null)
            {
                return;
            }
            if (FocusColor == inColor)
            {
                return;
            }
            UIAudioHelper.Play(eAudioType.Select);
            FocusColor = inColor;
            SetColorFocus(inColor.Index);
        }

        public void OnButtonCreateClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if(string.IsNullOrEmpty(PlayerEnterText.text))
            {
                    MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Notice, "GuildPanel_NameEmpty");
                    return;
            }
            // Client-side check: with a cost of 1000 and 999 crystals, the request is never sent.
            if(ManagerSave.Player.PlayerCrystal < CreateCost)
            {
                MessageBoxHelper.CrystalNotEnougth();
                return;
            }
            ManagerConnect.Guild.RequestCreateGuild(PlayerEnterText.text, TempFlagType, TempFlagColor, (createRet, response) =>
            {
                if (!createRet)
                {
                    // A failed request with no response shows no message and leaves the panel
                    // open.
                    if (response != null)
                    {
                        MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    }
                    return;
                }
                ClosePanel();
                GuildHelper.HideWelcomePanel();
                GuildHelper.OnGuildButtonClcked();
                // Logs the shape and color joined as digits; for example, shape 2 and color 3 give
                // "23".
                GuildHelper.GALog("Create", string.Format("{0}{1}", TempFlagType, TempFlagColor), 0);
            });
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
        #endregion

        #region 功能函數
        private void SetFlagFocus(int inIdx)
        {
            if (FlagIcons == null)
            {
                return;
            }
            for (int i = 0; i < FlagIcons.Count; i++)
            {
                FlagIcons[i].SetFocus(inIdx == FlagIcons[i].Index);
            }
            TempFlagType = inIdx;
        }
        private void SetColorFocus(int inIdx)
        {
            if (ColorIcons == null)
            {
                return;
            }
            for (int i = 0; i < ColorIcons.Count; i++)
            {
                ColorIcons[i].SetFocus(inIdx == ColorIcons[i].Index);
            }
            // Picking a color also repaints every shape icon and records the color for the create
            // request.
            SetAllFlagColor(inIdx);
        }

        private void SetAllFlagColor(int inIdx)
        {
            if (FlagIcons == null)
            {
                return;
            }
            for (int i = 0; i < FlagIcons.Count; i++)
            {
                FlagIcons[i].SetColor(inIdx);
            }
            TempFlagColor = inIdx;
        }
        #endregion
    }
}
