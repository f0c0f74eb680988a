/*
 * Fills one day cell of the daily reward calendar. It labels the cell as today or as a numbered
 * day, and shows the tomorrow marker and a dark overlay for rewards already claimed. It colors the
 * reward kind by claim state and table round, and shows the gift icon with a count when more than
 * one is given.
 */
using ZalviMex.NetworkData;
using UnityEngine.UI;
using DailyRewardManager;
using UnityEngine;
using enums;
using Util;

namespace UGui
{
    public class GeneralDailyRewardInfo : MonoBehaviour
    {

        public EnumColor DailyInfoBGColor;
        public EnumColor DailyRewardKindImageColor;

        public EnumIcon DailyRewardKindIcon;

        public GeneralIcon DailyRewardGeneralIcon;
        public Text DailyCountText;
        public EnumColor DailyCountColor;
        public Text DailyRewardCountText;
        public Image TodayImage;
        public Image TomorrowImage;
        public Image BlackBGImage;
        public Image TodayGotImage;

        public Text RewardGiftNameText;

        public void RefreshGeneralDailyRewardInfo(DailyRewardData DailyRewardData, int TableRoundIndex)
        {
            if (DailyRewardData.bToday)
            {
                DailyCountText.text = LocalizeManager.Instance.GetMessage("DailyRewardPanel_Today");
                UIHelper.SetEnum(DailyCountColor, 1);
                UIHelper.SetActive(TodayGotImage, true);
            }
            else
            {
                // DailyIndex is zero-based, so index 0 shows as day 1.
                DailyCountText.text = string.Format(LocalizeManager.Instance.GetMessage("DailyRewardPanel_DayCount"), DailyRewardData.DailyIndex + 1);
                UIHelper.SetEnum(DailyCountColor, 0);
                UIHelper.SetActive(TodayGotImage, false);
            }
            UIHelper.SetActive(TomorrowImage, DailyRewardData.bTomorrowday);
            if (DailyRewardData.bGot)
            {
                UIHelper.SetEnum(DailyRewardKindImageColor, 1);
                UIHelper.SetActive(BlackBGImage, true);
            }
            else
            {
                UIHelper.SetActive(BlackBGImage, false);
                // Integer division makes indices 0 to 6 use color 1 and index 7 or higher use
                // color 2. For example, 7 / 7 = 1 picks color 2.
                if (TableRoundIndex / 7 > 0)
                {
                    UIHelper.SetEnum(DailyRewardKindImageColor, 2);
                }
                else
                {
                    UIHelper.SetEnum(DailyRewardKindImageColor, 1);
                }
            }

            UIHelper.SetEnum(DailyRewardKindIcon, (int)DailyRewardData.rewarddata.GiftKind);

            // For a single gift, the count text is given to the icon as its TextName before
            // Refresh. For counts above 1, the text is written after Refresh as "X" and the count,
            // for example X5. A count of 0 or less takes neither branch.
            if (DailyRewardData.rewarddata.GiftCount == 1)
            {
                DailyRewardGeneralIcon.TextName = DailyRewardCountText;
            }
            DailyRewardGeneralIcon.Refresh(new OwnerKindData(DailyRewardData.rewarddata));
            if (DailyRewardData.rewarddata.GiftCount > 1)
            {
                UIHelper.SetText(DailyRewardCountText, "X" + DailyRewardData.rewarddata.GiftCount);
            }
        }

    }
}
