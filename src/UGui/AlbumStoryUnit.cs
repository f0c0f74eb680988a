/*
 * Drives one album entry that shows a story event's title and replays its conversations. Refresh
 * stores the event id, shows the battle name or a lock string, and enables replay only for
 * unlocked events. A replay click focuses this entry, hides the album, plays the event's first
 * conversation and then its second. RecoveryReplay reopens the album at the end.
 */
using UnityEngine;

namespace UGui
{
    public class AlbumStoryUnit : MonoBehaviour
    {
        public UnityEngine.UI.Text StoryTitle;
        public UnityEngine.UI.Button ReplayButton;
        public UnityEngine.UI.Image ImageNext;
        public GameObject FocusObject;

        public static string sLockString = "？？？";

        /// <summary>
        /// Set only by Refresh. The replay methods re-read the event through this id, so Refresh
        /// must run before a replay click.
        /// </summary>
        private int EventId;

        public void Refresh(int inId)
        {
            EventId = inId;

            baseEvent evt = ManagerData.GameData.GetEvent(EventId);
            bool bActive = ManagerSave.Flags.ChcekEvent(EventId);

            // An unlocked event whose battle has an empty name still shows the lock string.
            if (bActive)
            {
                unitBattle bd = ManagerData.GameData.GetNewBattleData(evt.BattleID);
                UIHelper.SetText(StoryTitle, string.IsNullOrEmpty(bd.Name) ? sLockString : bd.Name);
            }
            else
            {
                // Set Lock
                UIHelper.SetText(StoryTitle, sLockString);
            }

            UIHelper.SetInteractable(ReplayButton, bActive);
        }

        public void ShowNext(bool bShow)
        {
            UIHelper.SetActive(ImageNext, bShow);
        }

        public void SetFocus(bool bActive)
        {
            UIHelper.SetActive(FocusObject, bActive);
        }

        public void OnReplayClick()
        {
            UGui.UIAudioHelper.Play(eAudioType.Select);

            // Clears focus on every entry in the scene so that only the clicked one stays
            // highlighted.
            AlbumStoryUnit[] Objs = FindObjectsOfType<AlbumStoryUnit>();
            for (int i = 0; i < Objs.Length; i++)
            {
                Objs[i].SetFocus(false);
            }
            SetFocus(true);

            {
                baseEvent evt = ManagerData.GameData.GetEvent(EventId);
                // When both ids are zero, this returns before the album is hidden, so the album
                // stays open and nothing plays.
                if (evt.ConversationID[0] == 0 && evt.ConversationID[1] == 0)
                {
                    return;
                }

                baseConversation conver = ManagerData.GameData.GetConversation(evt.ConversationID[0]);
                if (evt.ConversationID[0] > 0 && conver.TType == E_TalkType.MainTalk)
                {
                    TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
                    // Invoke finds the method by its name string, so renaming PlayEndConversation
                    // breaks this call without a compile error.
                    panel.Play(evt.ConversationID[0], () => { Invoke("PlayEndConversation", 0.2f); });
                }
                else
                {
                    Invoke("PlayEndConversation", 0.2f);
                }
            }

            // Close Album
            CanvasControl.Instance.HidePanel<AlbumPanel>();
        }

        private void PlayEndConversation()
        {
            baseEvent evt = ManagerData.GameData.GetEvent(EventId);

            // Both branches end in RecoveryReplay, so the album always returns after the second
            // conversation.
            baseConversation conver = ManagerData.GameData.GetConversation(evt.ConversationID[1]);
            if (evt.ConversationID[1] > 0 && conver.TType == E_TalkType.MainTalk)
            {
                TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
                panel.Play(evt.ConversationID[1], () => { RecoveryReplay(); });
            }
            else
            {
                RecoveryReplay();
            }
        }

        private void RecoveryReplay()
        {
            // Reopen Album
            CanvasControl.Instance.ShowPanel<AlbumPanel>(AlbumPanel.Name);
        }
    }
}
