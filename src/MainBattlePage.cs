/*
 * Switches the main-battle menu between a chapter list and a stage list. Refresh fills the chapter
 * list from a cached list of each chapter's first event. A chapter bar click, or a direct jump
 * from another screen, hides the chapter list and opens the stage list for one chapter. Closing
 * hands off to the owning panel, which also calls ResetMainBattleUI before Refresh so the chapter
 * list is the visible one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UGui;

public class MainBattlePage : MonoBehaviour
{
    public MainBattleChapterUI MBChapterUi;
    public MainBattleStageUI MBStageUi;

    public BattleMenuNewPanel Panel;

    private List<baseEvent> _charpterEventList = null;

    public enum eMainBattlePage
    {
		MainBattleCharterPage = 0,
		MainBattleStagePage = 1
	}

    public eMainBattlePage CurrentPage
    {
        get;
        protected set;
    }

    public List<baseEvent> CharpterEventList
    {
        // Built on first read and then cached, so a later change in the chapter count is not
        // picked up. Chapters are 1-based in the lookup: a maximum of 3 yields the stage-1 events
        // of chapters 1, 2 and 3 at indices 0 to 2.
        get
        {
            if (this._charpterEventList != null)
            {
                return this._charpterEventList;
            }

            this._charpterEventList = new List<baseEvent>();
            var charpterIndexMax = 1;
            charpterIndexMax = ManagerData.GameData.GetMainBattleEventMaxChapterIndex();

            //撈取每個關卡的第一個Event
            for (int index = 0; index < charpterIndexMax; index++)
            {
                var targetEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(index + 1, 1);
                this._charpterEventList.Add(targetEvent);
            }

            return this._charpterEventList;
        }
    }

    public void ResetMainBattleUI()
    {
        this.MBChapterUi.gameObject.SetActive(true);
        this.MBStageUi.gameObject.SetActive(false);
    }

    //初始化主關卡章節目錄
    public void Refresh()
    {
        this.MBChapterUi.Refresh(CharpterEventList);
    }

    /// <summary>
    /// 從章節節點掛勾，開啟關卡列表
    /// </summary>
    public void OnButtonMainBattleCharterUIClicked(GeneralChapterBar inBar)
    {
        // 執行聲音
        UIAudioHelper.Play(eAudioType.Select);
    
        // A null bar only plays the select sound. FocusStage is cleared so a focus set by
        // GoMainBattleStagePage is not carried into a plain chapter open.
        if (inBar != null)
        {
            this.MBChapterUi.gameObject.SetActive(false);
            this.MBStageUi.gameObject.SetActive(true);
            MBStageUi.FocusStage = null;
            this.MBStageUi.Refresh(inBar.ChapterFirstStage);
        }
    }

    public void OnButtonMainBattleCharterUIClose()
    {
        Panel.OnClosePanel();
    }

    //以下是因應要直接從寶石倉庫來到對應關卡的作法所設
    public void GoMainBattleStagePage(baseEvent inEvent, eBattleDifficulty inType)
    {
        //撈取對應的章節Event
        int targetCharterIndex = int.Parse(inEvent.CharterIndex);
        // int.Parse throws on a non-numeric CharterIndex. The stage list is refreshed from the
        // chapter's first stage with the difficulty before the target stage is focused.
        baseEvent firstEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(targetCharterIndex, 1);

        //導到關卡列表
        this.MBChapterUi.gameObject.SetActive(false);
        this.MBStageUi.gameObject.SetActive(true);
        this.MBStageUi.Refresh(firstEvent, inType);
        this.MBStageUi.SetFocusStage(inEvent, inType);
    }    
}
