/*
 * Plays a story conversation as either a full main talk or a speech bubble, and hides the dock,
 * the inspect panel and room labels while it runs. Play checks the static IsPlayDialogue flag and
 * keeps the caller's callback. It shows only the matching child UI and hands that UI EndPlay as
 * its finish hook. EndPlay clears the flag, restores the other UI, runs the callback once and
 * hides this panel.
 */
using UnityEngine;
using System;
using Util;
using UnityEngine.UI;
using DG.Tweening;
using ZalviMex.Resource;
using ZalviMex.Audio;
using ZalviMex.NetworkData;

namespace UGui
{
    public class TalkPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/TalkPanel";
        public TalkNormalUI NormalUI;
        public TalkBubbleUI BubbleUI;

        /// <summary>
        /// Static, so it is shared by every instance; while it is true, any further Play call only
        /// runs its callback and returns.
        /// </summary>
        public static bool IsPlayDialogue { get; protected set; }

        Action OnPlayComplete;

        void OnDestroy()
        {
            OnPlayComplete = null;
        }

        public void OnPanelClose()
        {
            ClosePanel(null);
        }

        public override void OnBackButtonClicked()
        {
            //強制劇情不能跳出
        }

        public void Play(int inTalkId, Action inCallback)
        {
            // Looks the conversation up by ID, then goes through the full overload with no event
            // transform.
            baseConversation data = ManagerData.GameData.GetConversation(inTalkId);
            Play(data, inCallback, null);
        }


        public void Play(baseConversation inTalk, Action inCallback = null, Transform inEventObj = null)
        {
            // A rejected request still runs the callback at once, so the caller's flow goes on
            // even though nothing is shown. A request is rejected when a dialogue is already
            // playing, the conversation is disabled, or its ID is zero or below.
            if (IsPlayDialogue || !inTalk.Enable || inTalk.ID<=0)
            {
                if (inCallback != null)
                {
                    inCallback();
                }
                return;
            }
            IsPlayDialogue = true;
            OnPlayComplete = inCallback;
            // MainTalk shows NormalUI and BubbleTalk shows BubbleUI; the other child is
            // deactivated.
            UIHelper.SetActive(NormalUI,inTalk.TType == E_TalkType.MainTalk);
            UIHelper.SetActive(BubbleUI, inTalk.TType == E_TalkType.BubbleTalk);
            if(inTalk.TType == E_TalkType.BubbleTalk)
            {
                BubbleUI.Play(inTalk,EndPlay, inEventObj);
            }
            else
            {
                NormalUI.Play(inTalk, EndPlay);
            }
            ShowOtherUI(false);
        }

        /// <summary>
        /// Called by the child UI when its dialogue ends.
        /// </summary>
        void EndPlay()
        {
            IsPlayDialogue = false;
            ShowOtherUI(true);
            if(OnPlayComplete!=null)
            {
                OnPlayComplete();
                // Cleared after the call so a repeated EndPlay cannot run the same callback twice.
                OnPlayComplete = null;
            }
            CanvasControl.Instance.HidePanel<TalkPanel>();
        }


        /// <summary>
        /// Each target is looked up at call time, and any that is missing is skipped.
        /// </summary>
        void ShowOtherUI(bool bShow)
        {
            DockPanel dock = CanvasControl.Instance.FindPanel<DockPanel>();
            if(dock!=null)
            {
                if(bShow)
                {
                    dock.ShowDock(dock.DockRoom);
                }
                else
                {
                    dock.HideDock();
                }
            }

            InspectPanel inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
            if(inspect!=null)
            {
                inspect.Show = bShow;
            }

            GameObject roomL = GameObject.Find("Room_L");
            if(roomL!=null)
            {
                Text[] texts = roomL.GetComponentsInChildren<Text>();
                for (int i = 0; i < texts.Length; i++)
                {
                    UIHelper.SetEnable(texts[i], bShow);
                }
            }
        }

    }
}
