/*
 * Shows the result of finishing a quest event. Refresh stores the close callback, looks up the
 * event and its mission, and picks either the lock icon or the mission icon. It then uses
 * resulttype (0, 1 or 2) and the lock status to decide which text field carries the mission name,
 * and which messages and reward parts appear. Closing closes the panel first and then runs the
 * stored callback.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System;

namespace UGui
{
    public class QuestResultPanel : UGui.BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/QuestResultPanel";

        public Text QuestCompleteInfo;
        public Image QuestIconImage;
        public Image RewardIconImage;
        public StarUI RewardIconStarUi;
        public Text RewardNameText;
        public EnumIcon RewardAttrIcon;
        public Text RewardInfoText;
        public Image RewardCommonIconImage;
        public DOTweenAnimation tweencontrol;
        public GameObject RewardIconGamobject;
        public Action _callback;
        public Text RewardDataInfoText;
        public Image LockQuestIconImage;
        public Image MissionCompeleteImage;
        public GameObject MissionCompeleteGameObject;

        /// <summary>
        /// Replays every DOTweenAnimation on the mission-complete object from the start each time
        /// the panel opens.
        /// </summary>
        public override void AfterOpen()
        {
            var doanims = MissionCompeleteGameObject.GetComponents<DOTweenAnimation>();
            foreach (var anim in doanims)
            {
                anim.DORestart(false);
            }
        }

        public void Refresh(int questid, int resulttype, string _info, Action inCallback = null)
        {
            _callback = inCallback;
            // An event ID of 0 counts as not found and nothing is shown, though the callback has
            // already been stored.
            var eventData = ManagerData.GameData.GetEvent(questid);
            if (eventData.ID == 0)
            {
                return;
            }
            // resulttype 2 swaps in the event's MixMissionID mission, whose name and icon are then
            // used.
            var missionData = ManagerData.GameData.GetMission(eventData.MarkFinishedMissionID);
            if(resulttype == 2)
            {
                missionData = ManagerData.GameData.GetMission(eventData.MixMissionID);
            }
            // LockEventStatus is compared as the string "2"; a locked event shows the lock icon
            // instead of loading the mission icon.
            if (eventData.LockEventStatus.Equals("2"))
            {
                UGui.UIHelper.SetActive(LockQuestIconImage, true);
                UGui.UIHelper.SetActive(QuestIconImage, false);
            }
            else
            {
                UGui.UIHelper.SetActive(LockQuestIconImage, false);
                UGui.UIHelper.SetActive(QuestIconImage, true);
                // The icon sprite loads asynchronously into QuestIconImage.
                ManagerBundle.GameBundle.GetSpriteAsync(missionData.IconID, E_BundleKind.Icon_Characters, QuestIconImage);
            }

            // Reward section: types 0 and 2 hide all reward parts, type 1 shows only
            // RewardDataInfoText holding _info, and any other value leaves their visibility
            // unchanged.
            if(resulttype == 0 || resulttype == 2)
            {
                UGui.UIHelper.SetActive(RewardDataInfoText, false);
                UGui.UIHelper.SetActive(RewardInfoText, false);
                UGui.UIHelper.SetActive(RewardIconGamobject, false);
                UGui.UIHelper.SetActive(RewardCommonIconImage, false);
            }
            else if (resulttype == 1)
            {
                UGui.UIHelper.SetActive(RewardDataInfoText, true);
                UGui.UIHelper.SetActive(RewardIconGamobject, false);
                UGui.UIHelper.SetActive(RewardCommonIconImage, false);
                UGui.UIHelper.SetActive(RewardInfoText, false);
                UGui.UIHelper.SetText(RewardDataInfoText, _info);
            }

            // The message section is checked in order: type 2 first, then the lock status, then
            // type 1. A locked event with type 1 therefore overwrites the _info text set above
            // with the lock message.
            if(resulttype == 2)
            {
                UGui.UIHelper.SetActive(MissionCompeleteImage, false);
                // Item gifts append _info after the update message in RewardDataInfoText; other
                // gift kinds show the message in QuestCompleteInfo without _info.
                if (eventData.Gift.GiftKind == E_OwnerKind.Item)
                {
                    UGui.UIHelper.SetActive(RewardInfoText, false);
                    UGui.UIHelper.SetActive(RewardDataInfoText, true);
                    UGui.UIHelper.SetActive(QuestCompleteInfo, false);
                    // The mission name is wrapped in red bold rich-text tags ahead of the
                    // localized message.
                    UGui.UIHelper.SetText(RewardDataInfoText, "<color=#ff0000><b>" + missionData.Name + "</b> </color>" + LocalizeManager.Instance.GetMessage("QuestResultPanel_UpdateMissionInfo") + _info);
                }
                else
                {
                    UGui.UIHelper.SetActive(RewardDataInfoText, false);
                    UGui.UIHelper.SetActive(QuestCompleteInfo, true);
                    UGui.UIHelper.SetText(QuestCompleteInfo, "<color=#ff0000><b>" + missionData.Name + "</b> </color>" + LocalizeManager.Instance.GetMessage("QuestResultPanel_UpdateMissionInfo"));
                }
            }
            else if (eventData.LockEventStatus.Equals("2"))
            {
                UGui.UIHelper.SetActive(QuestCompleteInfo, false);
                UGui.UIHelper.SetActive(RewardDataInfoText, true);
                UGui.UIHelper.SetActive(MissionCompeleteImage, true);
                UGui.UIHelper.SetText(RewardDataInfoText, "<color=#ff0000><b>" + missionData.Name + "</b> </color>" + LocalizeManager.Instance.GetMessage("QuestResultPanel_LockQuestComplete"));
            }
            else if(resulttype == 1)
            {
                // Unlocked type 1 keeps _info visible in RewardDataInfoText and puts the
                // completion message in QuestCompleteInfo.
                UGui.UIHelper.SetActive(QuestCompleteInfo, true);
                UGui.UIHelper.SetActive(MissionCompeleteImage, true);
                UGui.UIHelper.SetText(QuestCompleteInfo, "<color=#ff0000><b>" + missionData.Name + "</b> </color>" + LocalizeManager.Instance.GetMessage("QuestResultPanel_QuestCompleteInfo"));
            }
            else
            {
                // Type 0 and any other unlocked type show the completion message in
                // RewardDataInfoText.
                UGui.UIHelper.SetActive(QuestCompleteInfo, false);
                UGui.UIHelper.SetActive(RewardDataInfoText, true);
                UGui.UIHelper.SetActive(MissionCompeleteImage, true);
                UGui.UIHelper.SetText(RewardDataInfoText, "<color=#ff0000><b>" + missionData.Name + "</b> </color>" + LocalizeManager.Instance.GetMessage("QuestResultPanel_QuestCompleteInfo"));
            }
            // Replays the panel tween on every Refresh.
            tweencontrol.DORestart(false);
        }

        public void OnButtonCloseClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter);
            OnClosePanel();
        }

        void OnClosePanel()
        {
            // The panel is closed before the callback runs; the callback is kept, not cleared.
            ClosePanel();
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
