/*
 * Shows one mail in a mail box list and handles its action button. RefreshGeneralMailInfo stores
 * the mail and fills the title, text, expiry and reward preview: an empty icon when the mail has
 * no attachment, a bag sprite when it has several gifts, or the single gift with its count. The
 * click handler needs that stored mail. A mail without an attachment opens the owning Panel's
 * detail view. Otherwise the handler asks the server to claim the gifts, applies the returned
 * rewards, shows them in a RewardPanel, removes the listed mails from the local save and refreshes
 * the Panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GeneralMailInfo : BaseChildComponent
    {

        public Text MailDescText;
        public Text MailTitleText;
        public Button GotMailButton;
        public Text MailExpireDayCountText;
        public MailBoxPanel Panel;

        private long mailid;
        public Text MailItemCountText;
        public Text MailOpenKineText;
        private baseMail MailData;

        public Text MailDetailDescText;
        public Text MailDetailTitleText;
        public Text MailDetailSenderText;
        public Text MailDetailTimeText;

        public GeneralIcon Icon;
        public Image GiftBoxImage;

        public void RefreshGeneralMailInfo(baseMail inMailData)
        {
            MailData = inMailData;
            UIHelper.SetText(MailTitleText, MailData.MailTitle);
            UIHelper.SetText(MailDescText, MailData.MailContent);
            // In a .NET custom format string "/" is the culture's date separator, so the separator
            // shown can differ by locale.
            UIHelper.SetText(MailExpireDayCountText, MailData.ExpireMailTime.ToString("yyyy/MM/dd HH:mm"));
            // CheckAnnex decides both the button label key and, below, whether a gift preview
            // exists.
            UIHelper.SetText(MailOpenKineText, MailData.CheckAnnex() ? LocalizeManager.Instance.GetMessage("Button_MailGet") : LocalizeManager.Instance.GetMessage("Button_MailOpen"));
            UIHelper.SetActive(MailItemCountText, MailData.CheckAnnex());
            if (!MailData.CheckAnnex())
            {
                // Binding an empty owner-kind record (None, id 0, count 0) clears whatever the
                // reused icon showed for an earlier mail.
                Icon.Refresh(new OwnerKindData() { Kind = E_OwnerKind.None, Id = 0, Count = 0, CharacterExp = null });
                UIHelper.SetText(MailItemCountText, string.Empty);
            }
            else
            {
                // With more than one gift, a bag sprite is loaded asynchronously into GiftBoxImage
                // in place of the icon and count. With exactly one gift, element 0 is shown as an
                // icon with an "x<count>" label.
                if (MailData.MailGiftList.Count > 1)
                {
                    ManagerBundle.GameBundle.GetSpriteAsync("Shop_Bag01", E_BundleKind.Shops, GiftBoxImage);
                    UIHelper.SetActive(GiftBoxImage, true);
                    UIHelper.SetActive(Icon, false);
                    UIHelper.SetActive(MailItemCountText, false);
                }
                else
                {
                    baseGift inGift = MailData.MailGiftList[0];
                    Icon.Refresh(new OwnerKindData(inGift));
                    UIHelper.SetText(MailItemCountText, "x" + inGift.GiftCount);
                    UIHelper.SetActive(GiftBoxImage, false);
                    UIHelper.SetActive(Icon, true);
                    UIHelper.SetActive(MailItemCountText, true);
                }
            }
            // The id is kept separately because the claim request sends it as "id".
            mailid = MailData.MailID;
        }

        /// <summary>
        /// 取得郵件按鈕被按下
        /// </summary>
        public void OnButtonGotMailClicked()
        {
            // Without an attachment, the button only fills the detail texts, opens the Panel's
            // detail view and hands the mail id to Panel.DelMailID, then returns without
            // contacting the server.
            if (!MailData.CheckAnnex())
            {
                UIHelper.SetText(MailDetailTitleText, LocalizeManager.Instance.GetMessage("MailPanel_Title") + MailData.MailTitle);
                UIHelper.SetText(MailDetailSenderText, LocalizeManager.Instance.GetMessage("MailPanel_From") + MailData.MailSenderID);
                UIHelper.SetText(MailDetailTimeText, LocalizeManager.Instance.GetMessage("MailPanel_Time") + MailData.CreateMailTime.ToString("yyyy/MM/dd HH:mm"));
                UIHelper.SetText(MailDetailDescText, MailData.MailContent);
                Panel.OnShowMailDetail();
                Panel.DelMailID = MailData.MailID;
                return;
            }
            UIAudioHelper.Play(eAudioType.Enter);
            // A full backpack stops the claim before any request is sent.
            if (ManagerInfo.CheckBackpackFull)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), LocalizeManager.Instance.GetMessage("Connect_BagFull"));
                return;
            }
            string title = LocalizeManager.Instance.GetMessage("MailPanel_MessageTitle");
            var sendobj = new JSONObject();
            // Request body: action 0 together with the stored mail id.
            sendobj.AddField("action", 0);
            sendobj.AddField("id", mailid);
            ManagerConnect.Mail.DoGetGift(sendobj, _callback =>
            {
                // If ServerCallbackCheck rejects the reply, nothing is applied locally.
                if (!ManagerInfo.ServerCallbackCheck(title, _callback))
                {
                    return;
                }
                var playerData = ManagerSave.Player;
                var jsonData = _callback["reward"];
                LogParam inLog = new LogParam();
                inLog.Event = eTrackerEvent.Mail.ToString();
                inLog.Action = "TakeMail";
                inLog.Label = string.Empty;
                inLog.Value = 0;

                // The "reward" node and the tracking log go to UpdateReward; the RewardPanel opens
                // only when it returns data.
                var rewardData = playerData.UpdateReward(jsonData,inLog);
                if (rewardData != null)
                {
                    var panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                    if (panel != null)
                    {
                        panel.Refresh(rewardData, null);
                    }
                }

                // Every id in the reply's "list" is removed from the local save before the mail
                // index is rebuilt and the Panel refreshed, so the Panel redraws from the updated
                // save.
                for (int i = 0; i < _callback["list"].Count; i++)
                {
                    ManagerSave.GameSave.DecMail(_callback["list"][i].LongNum);
                }
                ManagerSave.GameSave.UpdateMailIndex();
                Panel.Refresh();
            });
        }
    }    
}
