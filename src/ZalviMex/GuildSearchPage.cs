/*
 * Shows a list of guilds to join, either a default list or the results of a name search, and sends
 * a join application for the selected guild. Each search goes through SendSearchingGuildToServer.
 * It shows a waiting hint, locks the search button for SearchCdTime seconds and picks the request
 * depending on whether a name was given. The reply reaches the private Refresh, which builds one
 * GuildUnit per guild and focuses the first. The focused unit, FocusGuild, sets the apply button's
 * text and state and is the target of OnButtonApplyClicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using UGui;
using Util;
using System.Collections.Generic;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    // 公会检索
    public class GuildSearchPage : MonoBehaviour
    {
        /// <summary>
        /// Number of seconds the search button stays disabled after each search.
        /// </summary>
        public float SearchCdTime = 3;

        public Button SearchButton;
        public Button ApplyButton;
        public EnumText ApplyText;
        public EnumText TitleText;
        public Text SearchTargetText;

        public GameObject ConnectingHint;
        public EnumText SearingHintText;
        public ScrollRectRefreshEffect ScrollEffect;

        public GameObject GuildContainer;
        public GuildUnit GuildIcon;
        protected List<GuildUnit> Icons;
        protected GuildUnit FocusGuild;


        void OnDestroy()
        {
            // References are dropped when the object is destroyed.
            Icons = null;
            FocusGuild = null;
        }

        public void Refresh()
        {
            Refresh(string.Empty);
        }

        public void Refresh(string inSearchName)
        {
            // Both branches send through the same helper; only the title differs, 0 for an empty
            // name and 1 for a named search.
            if (string.IsNullOrEmpty(inSearchName))
            {
                SendSearchingGuildToServer(inSearchName);
                UIHelper.SetEnum(TitleText, 0);
            }
            else
            {
                SendSearchingGuildToServer(inSearchName);
                UIHelper.SetEnum(TitleText, 1);
            }
        }

        private void Refresh(List<GuildNetworkData> inData)
        {
            // With no results the hint switches to its second text and ConnectingHint stays
            // visible; with results the hint object is hidden.
            if (inData.Count == 0)
            {
                UIHelper.SetEnum(SearingHintText, 1);
            }
            else
            {
                 UIHelper.SetActive(ConnectingHint, false);
            }
            if (GuildContainer == null || GuildIcon == null)
            {
                UIHelper.SetInteractable(ApplyButton, false);
                return;
            }

            // The loop below indexes inData by Icons.Count, so the list returned here must not be
            // longer than inData.
            Icons = GuildContainer.GetComponentsInChildren<GuildUnit>(GuildIcon, inData.Count);

            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].Refresh(inData[i]);
            }

            // The first unit is focused automatically, which also sets the apply button.
            if (Icons.Count > 0)
                OnGuildUnitUpdate(Icons[0]);

            if (ScrollEffect != null)
                ScrollEffect.Refresh();
        }

        public void OnButtonGuildClicked(GuildUnit inGuild)
        {
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            OnGuildUnitUpdate(inGuild);
        }

        private void OnGuildUnitUpdate(GuildUnit inGuild)
        {
            if (Icons == null)
            {
                UIHelper.SetInteractable(ApplyButton, false);
                return;
            }

            // When Icons exists, inGuild must not be null, because RefreshApplyButtonInformation
            // reads FocusGuild.
            FocusGuild = inGuild;

            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].SetFocus(Icons[i] == inGuild);
            }

            RefreshApplyButtonInformation();
        }

        public void OnButtonApplyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            if (FocusGuild == null)
                return;

            ManagerConnect.Guild.RequestRegister(FocusGuild.Uuid, (ret, response) =>
            {
                // The button and every unit are redrawn before ret is checked, so they show the
                // saved application state whether or not the request succeeded.
                RefreshApplyButtonInformation();
                for (int i = 0; i < Icons.Count; i++)
                {
                    Icons[i].OnRefresh();
                }
                if (!ret)
                {
                    MessageBoxHelper.ShowServerErrorCode(response.error.Code);
                    return;
                }
                MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Infomation, "GuildPanel_ApplySuccess");
                GuildHelper.GALog("RegisterGuild", FocusGuild.GuidName);
            });
        }


        public void OnButtonSearchClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            // A missing input field counts as an empty name and so loads the default list.
            string inSearchName = (SearchTargetText != null ? SearchTargetText.text : string.Empty);

            Debug.Log("Search Name: " + inSearchName);

            Refresh(inSearchName);
        }

        private void SendSearchingGuildToServer(string inGuildName)
        {
            UIHelper.SetEnum(SearingHintText, 0);
            UIHelper.SetActive(ConnectingHint, true);

            UIHelper.SetInteractable(SearchButton, false);
            // Unity's Invoke finds the method by its name string, so renaming
            // SetSearchButtonInteractive would leave the button disabled.
            Invoke("SetSearchButtonInteractive", SearchCdTime);

            // Old results are cleared before the request, so the list is empty while waiting.
            ClearSearching();

            if (string.IsNullOrEmpty(inGuildName))
            {
                // An empty name requests the default list and any other name requests a search. On
                // failure the reply is ignored and the waiting hint stays up.
                ManagerConnect.Guild.RequestPetition((bool ret, ResponseSearchGuild response) =>
                {
                    if (!ret)
                        return;

                    Refresh(response.GuildList);
                });
            }
            else
            {
                ManagerConnect.Guild.RequestSearch(inGuildName, (bool ret, ResponseSearchGuild response) =>
                {
                    if (!ret)
                        return;

                    Refresh(response.GuildList);
                });
            }

        }

        private void SetSearchButtonInteractive()
        {
            UIHelper.SetInteractable(SearchButton, true);
        }

        private void RefreshApplyButtonInformation()
        {
            var alreadyApply = ManagerSave.Player.GuildInfo.IsAlreadyApply(FocusGuild.Uuid);
            // Text index 2 means already applied, 1 means full and 0 means open, and already
            // applied wins over full. The button is interactable only in the open case; for
            // example, a full guild already applied to shows text 2 with a disabled button.
            UIHelper.SetEnum(ApplyText, alreadyApply ? 2 : (FocusGuild.IsFull ? 1 : 0));
            UIHelper.SetInteractable(ApplyButton, !alreadyApply && !FocusGuild.IsFull);
        }

        private void ClearSearching()
        {
            if (GuildContainer == null || GuildIcon == null)
                return;

            // Asks for zero units, emptying the visible list; the returned list is not kept, so
            // Icons still holds the previous list until the reply arrives.
            GuildContainer.GetComponentsInChildren<GuildUnit>(GuildIcon, 0);
        }
    }

}
