/*
 * Fills a main-story chapter banner and its per-difficulty star counters. The chapter index is
 * parsed from the event. A chapter that is closed or has an index that cannot be parsed is dimmed,
 * its button is disabled, and its difficulty panels are hidden. An open chapter shows each
 * difficulty panel by whether that difficulty is open, with collected and maximum stars. The
 * background sprite and name are set in every case.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using enums;
using Util;

namespace UGui
{
    public class GeneralChapterBar : MonoBehaviour
    {
        public EnumIcon PanelBgImage;

        public Image ChapterBgImage;
        public Button ChapterButton;
        public Text ChapterName;
        public Text ChapterTitle;
        public baseEvent ChapterFirstStage;
        public MainBattlePage MBP;
        public Text[] DifficultyStartCount;
        public GameObject[] DifficultyStartPanel;

        public void RefreshChapterBar(baseEvent inEvent)
        {
            int ContainerIndex = 1;
            // On a parse failure, the background enum is never set, because PanelBgImage is only
            // updated inside CollectionStageEventList.
            if (Int32.TryParse(inEvent.CharterIndex, out ContainerIndex))
            {
                CollectionStageEventList(ContainerIndex);
            }
            else
            {
                SetBarDisable();
                Debug.LogWarning("RefreshChapterBar parse failed by give id: " + inEvent.ID);
            }

            ManagerBundle.GameBundle.GetSpriteAsync(inEvent.ChapterBackGround, E_BundleKind.Chapters, ChapterBgImage);
            ChapterName.text = EventHelper.GetChapterTitle(inEvent) + " " + EventHelper.GetChapterName(inEvent);
            ChapterFirstStage = inEvent;
        }

        private void SetBarDisable()
        {
            ChapterButton.interactable = false;
            // An alpha of 0.3 dims the name, and the open path sets it back to 1.
            ChapterName.color = new Color(1f, 1f, 1f, 0.3f);
            for (int ti = 0; ti < DifficultyStartPanel.Length; ti++)
            {
                UIHelper.SetActive(DifficultyStartPanel[ti], false);
            }
        }

        private void CollectionStageEventList(int ChapterIndex)
        {
            bool bIsChapterOpen = EventHelper.IsChapterOpen(ChapterIndex);
            if (!bIsChapterOpen)
            {
                SetBarDisable();
            }
            else
            {
                ChapterButton.interactable = true;
                ChapterName.color = new Color(1f, 1f, 1f, 1f);
                int DifficultyCount = Enum.GetNames(typeof(eBattleDifficulty)).Length;
                List<bool> IsDifficultyOpen = MainBattleStageUI.CheckDifficultyOpen(ManagerData.GameData.GetMainBattleEventsByChapterIndex(ChapterIndex));

                for (int ti = 0; ti < IsDifficultyOpen.Count; ti++)
                {
                    // A difficulty is filled only if there is a panel, a text and an enum value at
                    // its index. For example, with 3 flags but 2 panels, index 2 is skipped. An
                    // index that has a panel but no text or enum value gets its panel hidden.
                    if (DifficultyStartPanel.Length > ti && DifficultyStartCount.Length > ti && DifficultyCount > ti)
                    {
                        UIHelper.SetActive(DifficultyStartPanel[ti], IsDifficultyOpen[ti]);
                        int currentStar, maxStar;
                        EventHelper.GetStarCount(ChapterIndex, out currentStar, out maxStar, (eBattleDifficulty)ti);
                        UIHelper.SetText(DifficultyStartCount[ti], currentStar + " / " + maxStar);
                    }
                    else if (DifficultyStartPanel.Length > ti)
                    {
                        UIHelper.SetActive(DifficultyStartPanel[ti], false);
                    }
                }
            }
            // Background variant 1 marks an open chapter and variant 0 marks a closed one.
            UIHelper.SetEnum(PanelBgImage, bIsChapterOpen ? 1 : 0);
        }
    }
}
