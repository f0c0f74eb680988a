/*
 * Lists the player's mails in a grid, with one GeneralMailInfo child bound to each saved mail. The
 * delete button sends DelMailID to the server, and take-all asks the server for every gift once
 * local checks pass. Each server reply is checked first. On success the mails the reply names are
 * removed from the save data and the mail index is rebuilt before the UI updates.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Obrivel;

namespace UGui
{
    public class MailBoxPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MailboxPanel";

        public GridLayoutGroup MailBoxContainer;
        public GeneralMailInfo MailBoxPrefab;
        public List<GeneralMailInfo> MailInfos;
        public ScrollRect MailScrollRect;
        public Button TakeAllMailButton;
        public Image GirlImage;
        public GameObject ReadMailPanel;
        /// <summary>
        /// Id sent by the delete button; it is not assigned anywhere in this class and starts at
        /// -1.
        /// </summary>
        public long DelMailID = -1;

        public DOTweenAnimation tweenanim;

        public void Refresh()
        {
            // Loads a fixed character sprite into GirlImage each time the list refreshes.
            ManagerBundle.GameBundle.GetSpriteAsync("11001", E_BundleKind.Characters, GirlImage, true);
            var lList = ManagerSave.Player.Mails;
            var lCount = lList.Count;
            // The loop below runs over MailInfos but indexes the mail list, so MailInfos must not
            // be longer than Mails.
            MailInfos = MailBoxContainer.gameObject.GetComponentsInChildren<GeneralMailInfo>(MailBoxPrefab, lCount);

            if (lCount > 0)
                for (var i = 0; i < MailInfos.Count; ++i)
                    MailInfos[i].RefreshGeneralMailInfo(lList[i]);

            // Take-all can be pressed only when at least one mail exists.
            UIHelper.SetInteractable(TakeAllMailButton, lCount > 0);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            OnClosePanel();
        }

        void OnClosePanel()
        {
            ClosePanel();
        }

        public void OnShowMailDetail()
        {
            UIHelper.SetActive(ReadMailPanel, true);
            // Replays the detail tween from its start each time the detail view opens.
            tweenanim.DORestart();
        }

        public void OnButtonMailDetailConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            UIHelper.SetActive(ReadMailPanel, false);
        }

        public void OnButtonMailDelClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            string title = LocalizeManager.Instance.GetMessage("MailPanel_MessageTitle");
            string _info = LocalizeManager.Instance.GetMessage("DailyRewardPanel_Delete");
            JSONObject _json = new JSONObject();
            // The request carries DelMailID, but the local removal uses the id from the server
            // reply.
            _json.AddField("id", DelMailID);
            ManagerConnect.Mail.DoDelMail(_json,
                (_callback) =>
                {
                    // A failed check stops here, so the local mail list stays as it was.
                    if (!ManagerInfo.ServerCallbackCheck(title, _callback))
                        return;

                    // The mail is removed and the index rebuilt before Refresh, so the redrawn
                    // list no longer shows it.
                    ManagerSave.GameSave.DecMail(_callback["id"].LongNum);
                    ManagerSave.GameSave.UpdateMailIndex();

                    MessageBox.ShowMessage(title, _info, null);
                    OnButtonMailDetailConfirmClicked();
                    Refresh();
                });
        }

        public void OnButtonTakeAllMailClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            string title = LocalizeManager.Instance.GetMessage("MailPanel_MessageTitle");
            // Three local checks come before any request: no mails, a full backpack, and no mail
            // that carries a gift; each shows its own message and sends nothing.
            if (ManagerSave.Player.Mails.Count <= 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_Mailbox"), LocalizeManager.Instance.GetMessage("MailPanel_NoMail"), null);
                return;
            }

            if (ManagerInfo.CheckBackpackFull)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), LocalizeManager.Instance.GetMessage("Connect_BagFull"), null);
                return;
            }

            var _count = ManagerSave.Player.Mails.FindAll(x => x.MailGiftList.Count > 0).Count;
            if (_count <= 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_Mailbox"), LocalizeManager.Instance.GetMessage("MailPanel_NoGiftMail"), null);
                return;
            }

            JSONObject _json = new JSONObject();
            // Sends the fixed action value 1 with the player's LastMailID.
            _json.AddField("action", 1);
            _json.AddField("id", ManagerSave.Player.LastMailID);
            ManagerConnect.Mail.DoGetGift(_json,
                (_callback) =>
                {
                    if (!ManagerInfo.ServerCallbackCheck(title, _callback))
                        return;

                    // get new item
                    var _reward = ManagerSave.Player.UpdateReward(_callback["reward"], new LogParam()
                    {
                        Event = string.Empty,
                        Action = "TakeAllMails",
                        Label = string.Empty,
                        Value = 0
                    });
                    // The reward panel opens only when UpdateReward returns a result.
                    if (_reward != null)
                    {
                        // reward show
                        var lRewardPanel = CanvasControl.Instance.ShowPanel<UGui.RewardPanel>("UGuiPrefabs/RewardPanel");
                        if (lRewardPanel != null)
                            lRewardPanel.Refresh(_reward);
                    }

                    // Only the ids in the reply's "list" are removed locally.
                    for (var i = 0; i < _callback["list"].Count; i++)
                        ManagerSave.GameSave.DecMail(_callback["list"][i].LongNum);

                    ManagerSave.GameSave.UpdateMailIndex();

                    // Refreshes an open InspectPanel, then closes this panel instead of redrawing
                    // the list.
                    var _infoPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
                    if (_infoPanel != null)
                        _infoPanel.Refresh(true);
                    ClosePanel();
                }
            );
        }
    }
}
