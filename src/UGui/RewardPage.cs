/*
 * Shows the end-of-battle reward list: lottery rewards already won, followed by dropped items,
 * over the battle's background and star conditions. Show builds one GiftBox per reward and starts
 * ProcessDropPerform. That coroutine makes each dropped item appear from the bag at fixed
 * intervals while counting down the bag total. FinishShowDrop skips the sequence, and the OK
 * button, once shown, hands control back through the callback.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class RewardPage : MonoBehaviour
    {
        public Image BackgroundImage;
        public Sprite DefaultBgSprite;

        public Button OkButton;

        public GameObject GiftContainer;
        public GiftBox GiftBoxObject;
        public List<GiftBox> GiftList;
        public float DropGiftDuration = 0.5f;

        public Transform BagTran;
        public Text DropCountText;

        public Button SkipButton;

        public BattleConditionText ConditionText;

        Action Callback;
        Coroutine tempCoroutine;
        /// <summary>
        /// Number of leading list entries that are opened lottery boxes; entries from this index on
        /// are drops.
        /// </summary>
        int _openBoxCount = 0;

        private void OnDestroy()
        {
            Callback = null;
            tempCoroutine = null;
        }

        private void Awake()
        {
        }

        public void Show(List<RewardInfo> inDropList, List<RewardInfo> inOpenBoxList, Action inCallback)
        {
            Callback = inCallback;

            int mBattleID = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            eBattleDifficulty mDifficulty = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            unitBattleInfo _battleInfo = ManagerData.GameData.GetNewBattleInfo(mBattleID, mDifficulty);

            if (!string.IsNullOrEmpty(_battleInfo.Background))
            {
                ManagerBundle.GameBundle.GetSpriteAsync(_battleInfo.Background, E_BundleKind.Chapters, BackgroundImage, false);
            }
            else
            {
                BackgroundImage.sprite = DefaultBgSprite;
            }

            List<RewardInfo> rewardList = new List<RewardInfo>();
            // The order matters: opened boxes take the first indices and drops follow, and
            // _openBoxCount marks the split that both the drop loop and the skip rely on.
            _openBoxCount = inOpenBoxList.Count;
            rewardList.AddRange(inOpenBoxList);
            rewardList.AddRange(inDropList);
            GiftList = GiftContainer.GetComponentsInChildren<GiftBox>(GiftBoxObject, rewardList.Count);
            for (int i = 0; i < GiftList.Count; ++i)
            {
                GiftList[i].SetGift(rewardList[i]);
                GiftList[i].ShowGift(true);

                //用來切換狀態
                if (i >= _openBoxCount)
                {
                    // Drop items start at zero scale so the bag effect can make them appear one by
                    // one.
                    GiftList[i].DoScale(0, 0);
                }
            }

            SetDropCount(inDropList.Count);
            ShowBag(inDropList.Count > 0);
            ShowOkButton(false);

            if (ConditionText != null)
            {
                ConditionText.Refresh(_battleInfo.Stars);
                ConditionText.UpdateStar(ManagerSave.Flags.GetBattleFlag(mBattleID, mDifficulty).BattleStarList, mDifficulty);
            }

            // The handle is kept so FinishShowDrop can stop the sequence.
            tempCoroutine = StartCoroutine(ProcessDropPerform());
        }

        private IEnumerator ProcessDropPerform()
        {
            yield return new WaitForSeconds(0.5f);

            for (int i = _openBoxCount; i < GiftList.Count; ++i)
            {
                GiftList[i].PlayEffect(BagTran.position, () =>
                {
                });

                // Shows how many drops remain in the bag after this one. With 2 opened boxes and 5
                // entries, i = 2 shows 2 and i = 4 shows 0.
                SetDropCount(GiftList.Count - i - 1);

                yield return new WaitForSeconds(DropGiftDuration);
            }

            ShowOkButton(true);
        }

        public void FinishShowDrop()
        {
            if (tempCoroutine != null)
            {
                StopCoroutine(tempCoroutine);
            }

            for (int i = _openBoxCount; i < GiftList.Count; ++i)
            {
                // Snaps every drop icon to full size at once, whether or not its effect has
                // already run.
                GiftList[i].DoScale(1, 0);
            }

            ShowOkButton(true);
        }

        private void ShowOkButton(bool bShow)
        {
            UIHelper.SetActive(OkButton, bShow);
            // The skip button and the bag are always shown opposite to the OK button.
            ShowSkipButton(!bShow);
            ShowBag(!bShow);
        }

        private void ShowSkipButton(bool bShow)
        {
            UIHelper.SetActive(SkipButton, bShow);
        }

        private void ShowBag(bool bShow)
        {
            UIHelper.SetActive(BagTran, bShow);
        }

        private void SetDropCount(int inCount)
        {
            UIHelper.SetText(DropCountText, inCount.ToString());
        }

        public void OnOkClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            UIHelper.SetActive(OkButton, false);
            if (Callback != null)
            {
                Callback();
                // Cleared after the call so a repeat click cannot fire the callback twice.
                Callback = null;
            }
        }
    }
}
