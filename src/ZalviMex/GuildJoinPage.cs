/*
 * Shows the pending requests to join the player's guild and lets a player above plain Member
 * accept or refuse them one at a time. Refresh clears the list, hides the controls and asks the
 * server for the requests. Its callback, UpdateList, fills one GuildMemberIcon per entry, sorts
 * them and focuses the first one shown. The focused icon, held in FocusIcon, is the target of the
 * accept and refuse handlers. Their callbacks go through RemoveIcon to drop that entry and move
 * focus to the next. Icons is shared by all of these and is null until the first list is built.
 */
using UnityEngine;
using UGui;
using System.Collections.Generic;
using Util;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine.UI;


namespace ZalviMex
{
    // 公会加入请求 页签
    public class GuildJoinPage : MonoBehaviour
    {
        public GameObject MemberContainer;
        public GuildMemberIcon MemberIcon;
        public SortUI SortUi;
        public Button ApplyButton;      // 同意申请
        public Button CancelButton;     // 拒绝申请
        public GameObject ControlRoot;
        public GameObject NoJoinMessage;

        public ScrollRectRefreshEffect ScrollEffect;

        protected List<GuildMemberIcon> Icons;
        /// <summary>
        /// Backing field for FocusIcon; assign through the property so every icon's highlight stays
        /// in step.
        /// </summary>
        protected GuildMemberIcon mFocusIcon;
        protected GuildMemberIcon FocusIcon
        {
            get { return mFocusIcon; }
            // Setting focus walks the whole list, so only the matching icon is highlighted and a
            // null value clears every highlight.
            set
            {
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
            // Everything is reset and hidden before the request, so stale entries and buttons are
            // not shown while waiting for the reply.
            ClearList();
            UIHelper.SetActive(NoJoinMessage, false);
            if (SortUi != null)
                SortUi.gameObject.SetActive(false);
            UIHelper.SetActive(ControlRoot, false);

            ManagerConnect.Guild.RequestRegisterMember((bool ret, ResponseGetGuildMember response) =>
            {
                if (!ret)
                {
                    // On failure the list stays empty and the controls stay hidden.
                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }

                UpdateList(response.guild);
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

            // Focus goes to the container's first child rather than Icons[0], because DoSort may
            // have reordered the children; this is the entry shown at the top.
            if (Icons.Count > 0)
                OnButtonMemberClicked(MemberContainer.transform.GetChild(0).GetComponent<GuildMemberIcon>());
            // The accept and refuse controls appear only when there is at least one request and
            // the player's own position is not plain Member.
            UIHelper.SetActive(ControlRoot, Icons.Count > 0 && ManagerSave.Player.GuildInfo.ClassType != eGuildMemberClass.Member);
            UIHelper.SetActive(NoJoinMessage, Icons.Count == 0);

            if (ScrollEffect != null)
                ScrollEffect.Refresh();
        }

        private void ClearList()
        {
            if (MemberContainer == null || MemberIcon == null)
                return;
            // Asks for zero icons, so the list is empty while new data loads; CheckJoinCount
            // reports false in the meantime.
            Icons = MemberContainer.GetComponentsInChildren<GuildMemberIcon>(MemberIcon, 0);
        }

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // The sorted list replaces Icons, so later index-based lookups such as Icons[0] in
            // RemoveIcon follow the display order.
            Icons = MemberContainer.gameObject.SortChilds<GuildMemberIcon, GuildMemberInfo>(inSortOption, inSortDir);
        }

        // 选取该名申请者
        public void OnButtonMemberClicked(GuildMemberIcon inIcon)
        {
            FocusIcon = inIcon;
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            // A null icon disables both buttons; any real icon enables them.
            ActiveControlButton(inIcon != null);
        }

        // 同意申请
        public void OnButtonApplyClicked()
        {
            if (FocusIcon == null)
                return;

            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            ManagerConnect.Guild.RequestAgreeRegister(FocusIcon.PlayerId, (bool ret, ResponseGuildCommon response) =>
            {
                if (!ret)
                {
                    // When IsSynchronizeFailed accepts the error code, the entry is removed anyway
                    // before the error is shown, so it leaves the list even though the request
                    // failed.
                    if (ManagerConnect.IsSynchronizeFailed(response.error.Code))
                    {
                        RemoveIcon(FocusIcon);
                    }

                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }

                RemoveIcon(FocusIcon);
                GuildHelper.GALog("AgreeApply");
            });
        }

        // 拒绝申请
        public void OnButtonCancelClicked()
        {
            if (FocusIcon == null)
                return;

            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            ManagerConnect.Guild.RequestRefuseRegister(FocusIcon.PlayerId, (bool ret, ResponseGuildCommon response) =>
            {
                // Refusing removes the entry whether or not the request succeeded; any error is
                // shown afterwards.
                RemoveIcon(FocusIcon);
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }

                GuildHelper.GALog("RefuseApply");
            });
        }

        /// <summary>
        /// 从列表中移除指定Icon
        /// </summary>
        private void RemoveIcon(GuildMemberIcon inIcon)
        {
            if (inIcon == null || Icons == null)
                return;

            // The highlight is cleared even when the icon is not found in the list.
            inIcon.Focus = false;
            var isContains = Icons.Contains(inIcon);
            if (isContains)
            {
                UIHelper.SetActive(inIcon, false);
                Icons.Remove(inIcon);
            }

            // Both buttons are disabled first; if icons remain, focusing the first one enables
            // them again, so with none left they stay disabled.
            ActiveControlButton(false);

            if (Icons.Count > 0)
                OnButtonMemberClicked(Icons[0]);

            // Sent after each removal, including when the icon was not in the list.
            FrameworkManager.GetFramework<RenewManager>().SendRenewData("MemberJoinTip", new RenewData());

        }

        private void ActiveControlButton(bool bActive)
        {
            UIHelper.SetInteractable(ApplyButton, bActive);
            UIHelper.SetInteractable(CancelButton, bActive);
        }

        public bool CheckJoinCount
        {
            get
            {
                // Returns false before any list has been built as well as when the list is empty.
                if (Icons == null)
                    return false;

                return Icons.Count > 0;
            }
        }
    }

}
