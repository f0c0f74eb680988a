/*
 * Lists the members of the player's own guild and offers actions on the selected member. Which
 * actions appear depends on the player's position compared with that member's: appointing a new
 * leader, changing positions, kicking and leaving. Refresh clears the view and requests the member
 * list. Its callback, UpdateList, builds the icons, sorts them and selects the first through
 * OnMemberUpdate, which decides which controls under ModifyRoot show. Each action handler works on
 * FocusIcon: position changes update that icon locally, a kick hides it through RemoveIcon, and
 * appointing a leader reloads the whole page. Icons is shared by these methods and is null until
 * the first list is built.
 */
using UnityEngine;
using UGui;
using Util;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


namespace ZalviMex
{
    // 成员管理 页签
    public class GuildMemberPage : MonoBehaviour
    {
        public GameObject MemberContainer;
        public GuildMemberIcon MemberIcon;
        public SortUI SortUi;

        public Text MemberCountText;
        public Button ExitdButton;

        public Button KickButton;            // 踢人

        public Button LeaderButton;            // 成为会长
        public Button ViceButton;            // 成为副会长
        public Button SeniorButton;          // 成为高级
        public Button NormalButton;          // 成为会员

        public EnumIcon LeaderIcon;
        public EnumIcon ViceIcon;
        public EnumIcon SenoirIcon;
        public EnumIcon NormalIcon;
        public GameObject ModifyRoot;

        public ScrollRectRefreshEffect ScrollEffect;

        protected List<GuildMemberIcon> Icons;
        protected GuildMemberIcon mFocusIcon;
        protected GuildMemberIcon FocusIcon
        {
            get { return mFocusIcon; }
            set
            {
                // Setting focus rewrites the highlight on every icon, so only the matching one is
                // lit and a null value clears all of them.
                mFocusIcon = value;
                if (Icons != null)
                {
                    for (int i = 0; i < Icons.Count; i++)
                    {
                        Icons[i].Focus = (mFocusIcon == Icons[i]);
                    }
                }
            }
        }

        public void Refresh()
        {
            ClearList();
            HideMemeberCount();
            UIHelper.SetActive(ModifyRoot, false);
            if (SortUi != null)
                SortUi.gameObject.SetActive(false);

            bool isLeader = ManagerSave.Player.GuildInfo.ClassType == eGuildMemberClass.Leader;
            // The exit button is hidden for the leader and shown for every other position.
            UIHelper.SetActive(ExitdButton, !isLeader);

            ManagerConnect.Guild.RequestMyMember((bool ret, ResponseGetGuildMember response) =>
            {
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }

                UpdateList(response.guild);
                // The member count is written only after a successful reply; on failure the text
                // stays empty.
                UpdateMemberCount();
            });
        }

        private void UpdateList(List<GuildMemberInfo> inList)
        {
            if (MemberContainer == null || MemberIcon == null || inList == null)
                return;
            // The loop below indexes inList by Icons.Count, so the list returned here must not be
            // longer than inList.
            Icons = MemberContainer.GetComponentsInChildren<GuildMemberIcon>(MemberIcon, inList.Count);

            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].SetData(inList[i]);
                Icons[i].Focus = false;
            }

            if (SortUi != null)
            {
                SortUi.Initial(ESortType.SortGuildMember, -1);
                SortUi.OnSortCallback = OnSortClicked;

                SortUi.gameObject.SetActive(true);
                SortUi.DoSort();
            }

            // Clearing first hides ModifyRoot and drops focus, so an empty list leaves no controls
            // visible. With members, the first displayed child is then selected without the select
            // sound that OnButtonMemberClicked adds.
            OnMemberUpdate(null);
            if (Icons.Count > 0)
                OnMemberUpdate(MemberContainer.transform.GetChild(0).GetComponent<GuildMemberIcon>());

            if (ScrollEffect != null)
                ScrollEffect.Refresh();
        }

        private void ClearList()
        {
            if (MemberContainer == null || MemberIcon == null)
                return;
            // Requests zero icons, so the old rows are gone while the new list loads.
            Icons = MemberContainer.GetComponentsInChildren<GuildMemberIcon>(MemberIcon, 0);
        }

        private void UpdateMemberCount()
        {
            UIHelper.SetText(MemberCountText, ManagerSave.Player.GuildInfo.MyGuild.DisplayCount);
        }

        private void HideMemeberCount()
        {
            UIHelper.SetText(MemberCountText, string.Empty);
        }

        /// <summary>
        /// 排序
        /// </summary>
        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // The sorted list replaces Icons, so index-based lookups follow the new display order.
            Icons = MemberContainer.gameObject.SortChilds<GuildMemberIcon, GuildMemberInfo>(inSortOption, inSortDir);
        }

        /// <summary>
        /// 离开公会
        /// </summary>
        public void OnButtonExitClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            // The confirmation text is filled with the player's own donation, found among the
            // listed icons; it is 0 when the player is not listed or no list has loaded.
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_CheckExit"), GetDonateCount(ManagerSave.Player.PlayerID)), (bool ret) =>
            {
                if (!ret)
                    return;
                ManagerConnect.Guild.RequestLeave((bool response) =>
                {
                    // On failure nothing is shown; on success the guild home panel is closed and a
                    // success notice appears.
                    if (!response)
                        return;

                    CanvasControl.Instance.HidePanel<GuildHomePanel>();
                    MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Infomation, "GuildPanel_ExitSuccess");
                    GuildHelper.GALog("Leave");
                });
            });
        }

        /// <summary>
        /// 任命成会长
        /// </summary>
        public void OnButtonAppointClicked()
        {
            // Nothing happens when no one is selected or the selection is already leader.
            if (FocusIcon == null || FocusIcon.ClassType == eGuildMemberClass.Leader)
                return;

            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            // Two confirmations in a row are required, and declining either one stops the chain
            // before any request is sent.
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_AppointToStep1"), FocusIcon.PlayerName), (bool retOne) =>
            {
                if (retOne)
                {
                    MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("GuildPanel_AppointToStep2"), (bool retTwo) =>
                    {
                        if (retTwo)
                        {
                            ManagerConnect.Guild.RequestAppoint(FocusIcon.PlayerId, (bool requestRet, ResponseGuildCommon response) =>
                            {
                                if (!requestRet)
                                {
                                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                                    return;
                                }
                                // Unlike the position changes below, success here reloads the
                                // whole page instead of editing one icon.
                                this.Refresh();
                                GuildHelper.GALog("Appoint");
                            });
                        }
                    });
                }
            });
        }

        public void OnButtonMemberClicked(GuildMemberIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            // Same selection logic as after a reload, plus the select sound.
            OnMemberUpdate(inIcon);
        }

        /// <summary>
        /// 选取该名成员
        /// </summary>
        public void OnMemberUpdate(GuildMemberIcon inIcon)
        {
            FocusIcon = inIcon;
            eGuildMemberClass myClass = ManagerSave.Player.GuildInfo.ClassType;
            int myClassInt = (int)myClass;

            // 没人选 或者选自己 或者自己是会员 或者对方等级小于等于自己
            if (inIcon == null || inIcon.PlayerId == ManagerSave.Player.PlayerID || myClass == eGuildMemberClass.Member || myClassInt >= inIcon.Class)
            {
                UIHelper.SetActive(ModifyRoot, false);
                return;
            }

            UIHelper.SetActive(ModifyRoot, true);
            // Each position icon gets 1 only when it matches the target's current position,
            // marking where the target stands now.
            UIHelper.SetEnum(LeaderIcon, inIcon.ClassType == eGuildMemberClass.Leader ? 1 : 0);
            UIHelper.SetEnum(ViceIcon, inIcon.ClassType == eGuildMemberClass.ViceLeader ? 1 : 0);
            UIHelper.SetEnum(SenoirIcon, inIcon.ClassType == eGuildMemberClass.Senior ? 1 : 0);
            UIHelper.SetEnum(NormalIcon, inIcon.ClassType == eGuildMemberClass.Member ? 1 : 0);

            // Only the leader sees the appoint and vice buttons. Senior shows when the player's
            // own number is below 2, and Normal when it is below 3.
            UIHelper.SetActive(LeaderButton, myClass == eGuildMemberClass.Leader && inIcon.ClassType != eGuildMemberClass.Leader);
            UIHelper.SetActive(ViceButton, myClass == eGuildMemberClass.Leader);
            UIHelper.SetActive(SeniorButton, myClassInt < 2);
            UIHelper.SetActive(NormalButton, myClassInt < 3);

            // The guard above has already returned unless myClassInt is less than inIcon.Class, so
            // Kick is interactable whenever this line runs.
            UIHelper.SetInteractable(KickButton, myClassInt < inIcon.Class);
        }

        /// <summary>
        /// 设置为副会长
        /// </summary>
        public void OnButtonEditorClassToVice()
        {
            if (FocusIcon == null || FocusIcon.ClassType == eGuildMemberClass.ViceLeader)
                return;

            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            ManagerConnect.Guild.RequestEditorClass(FocusIcon.PlayerId, eGuildMemberClass.ViceLeader, (ret, reponse) =>
            {
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(reponse.error.Code);
                    return;
                }

                // Success updates only the local record, then redraws the row and re-evaluates the
                // controls for the new position; nothing is reloaded from the server.
                FocusIcon.ClassType = eGuildMemberClass.ViceLeader;
                FocusIcon.OnRefresh();
                OnMemberUpdate(FocusIcon);
                GuildHelper.GALog("EditorClass", eGuildMemberClass.ViceLeader.ToString());
            });
        }

        /// <summary>
        /// 设置为高级成员
        /// </summary>
        public void OnButtonEditorClassToSenior()
        {
            // Same flow as the vice change, with Senior as the new position.
            if (FocusIcon == null || FocusIcon.ClassType == eGuildMemberClass.Senior)
                return;

            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            ManagerConnect.Guild.RequestEditorClass(FocusIcon.PlayerId, eGuildMemberClass.Senior, (ret, reponse) =>
            {
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(reponse.error.Code);
                    return;
                }

                FocusIcon.ClassType = eGuildMemberClass.Senior;
                FocusIcon.OnRefresh();
                OnMemberUpdate(FocusIcon);
                GuildHelper.GALog("EditorClass", eGuildMemberClass.Senior.ToString());
            });
        }

        /// <summary>
        /// 设置为普通成员
        /// </summary>
        public void OnButtonEditorClassToNormal()
        {
            // Same flow again, setting the position to Member.
            if (FocusIcon == null || FocusIcon.ClassType == eGuildMemberClass.Member)
                return;

            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            ManagerConnect.Guild.RequestEditorClass(FocusIcon.PlayerId, eGuildMemberClass.Member, (ret, reponse) =>
            {
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(reponse.error.Code);
                    return;
                }

                FocusIcon.ClassType = eGuildMemberClass.Member;
                FocusIcon.OnRefresh();
                OnMemberUpdate(FocusIcon);
                GuildHelper.GALog("EditorClass", eGuildMemberClass.Member.ToString());
            });
        }

        /// <summary>
        /// 踢出公会
        /// </summary>
        public void OnButtonKick()
        {
            // The sound plays even when no one is selected.
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            if (FocusIcon == null)
                return;

            ManagerConnect.Guild.RequestKick(FocusIcon.PlayerId, (ret, response) =>
            {
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }

                // The name is read before RemoveIcon, while FocusIcon still refers to the kicked
                // member.
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_KickSuccess"), FocusIcon.PlayerName));
                RemoveIcon(FocusIcon);
                // RemoveIcon leaves focus and ModifyRoot alone, so focus is cleared here and no
                // other member is selected afterwards.
                OnMemberUpdate(null);
                GuildHelper.GALog("Kick");
            });
        }

        /// <summary>
        /// 从列表中移除指定Icon
        /// </summary>
        private void RemoveIcon(GuildMemberIcon inIcon)
        {
            if (inIcon == null || Icons == null)
                return;

            // The row is hidden and dropped from Icons; an icon not in the list is left as it is.
            var isContains = Icons.Contains(inIcon);
            if (isContains)
            {
                UIHelper.SetActive(inIcon, false);
                Icons.Remove(inIcon);
            }
        }

        private int GetDonateCount(string playerId)
        {
            if (Icons == null)
                return 0;

            // Linear search by player id; the first match wins.
            for (int i = 0; i < Icons.Count; i++)
            {
                if (Icons[i].PlayerId == playerId)
                    return Icons[i].Donation;
            }
            return 0;
        }

    }

}
