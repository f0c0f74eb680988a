/*
 * Full-screen reward popup. Refresh stores the reward and callback and prepares the buttons. The
 * icon list reveal starts at once, or from AfterOpen when the panel has an animator, and its
 * finish callback enables confirmation. Confirming closes the panel and runs the caller's callback
 * once, and AfterClose restores the initial button state for reuse.
 */
using Callback;
using ZalviMex.NetworkData;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class RewardPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/RewardPanel";

        public GameObject ParticleCacheRoot;
        public float NextItemDealy;

        public RewardIconList RewardIconListUi;

        public Button ButtonConfirm;
        public Button BlockPanel;

        private Action _finishedCalblack;

        public RewardData Data { get; protected set; }

        public override void OnBackButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // The back button confirms only after the reveal has finished and the confirm button
            // is showing.
            if(ButtonConfirm.GetActive() == true)
            {
                ButtonConfirm.onClick.Invoke();
            }
        }

        public void Refresh(RewardData inRewardData, Action inFinishedCallback = null)
        {
            Data = inRewardData;
            _finishedCalblack = inFinishedCallback;

            ButtonConfirm.SetActive(false);
            this.BlockPanel.SetActive(true);
            RewardIconListUi.Reset();

            // AfterOpen starts the reveal only when an animator exists, so without one it is
            // started here.
            if (PanelAnimator == null)
            {
                ShowReward();
            }
        }

        public override void AfterOpen()
        {
            if (PanelAnimator != null)
            {
                ShowReward();
            }
        }

        protected void ShowReward()
        {
            if(Data == null)
            {
                return;
            }

            RewardIconListUi.Refresh(PanelCanvas, Data, NextItemDealy, () =>
            {
                ButtonConfirm.SetActive(true);
                this.BlockPanel.SetActive(false);

                Util.FrameworkManager.Instance.SendMessage("RewardPanelReady");
            });
        }

        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            ClosePanel();

            if(_finishedCalblack != null)
            {
                _finishedCalblack();
                // Cleared so a second confirm cannot run the callback again.
                _finishedCalblack = null;
            }
        }

        public override void AfterClose()
        {
            RewardIconListUi.Reset();
            ButtonConfirm.SetActive(false);
            this.BlockPanel.SetActive(true);

            // A message is sent only when the reward lists a character with id 12002 and the
            // MainEvent scene is current.
            if (Data.characters != null)
            {
                if (Data.characters.Find((x) => x.character_id == 12002) != null)
                {
                    if (Util.SceneHelper.CheckScene(E_Scene.MainEvent))
                    {
                        Util.FrameworkManager.Instance.SendMessage("EVENT_12002_GET");
                    }
                }
            }
        }

        public void OnBlockPanelClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Tapping the blocker hides it and tells the list to skip, which shortens the
            // remaining timed waits.
            this.BlockPanel.SetActive(false);
            RewardIconListUi.SkipPlay();
        }
    }
}
