/*
 * Drives the main-battle chapter screen. Refresh(chapter, difficulty) rebuilds, in order, the
 * chapter header, the difficulty toggles, one stage entry per chapter event placed on the
 * StagePositionList slots, the star-reward block and the focused-stage panel. ManagerSave flags
 * decide what is cleared, open or affordable, and ManagerData tables supply stage and reward data.
 * The fields CurrentChapter, CurrentDifficulty, FocusStage and _starRewardData carry state between
 * Refresh and the button handlers. Chapter, difficulty and stage clicks feed back into Refresh or
 * RefreshFocusStageInfo. Sweep and star-reward claims go to the server through ManagerConnect and
 * redraw only after a successful reply.
 */
using System;
using System.Collections.Generic;
using UGui;
using UGui.Showcase;
using DG.Tweening;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using TempServerAMF;

public class MainBattleStageUI : MonoBehaviour
{
    public Image ChapterBg;
    public Image BossImage;
    public Text StageLocalName;
    public Text ChapterName;
    public Text ChapterSlogan1;
    public Text ChapterSlogan2;
    /// <summary>
    /// Template for the stage entries; its name is cached in _prefabName and used to rename every
    /// entry built in Refresh.
    /// </summary>
    public StageEntryHandler StageEntryPrefab;

    /// <summary>
    /// Parallel to StageEntryList: entry i is moved onto slot i, and slot i's GameObject is shown
    /// only for stages already cleared or passed.
    /// </summary>
    public List<Transform> StagePositionList;

    /// <summary>
    /// Filled once from StageEntryPrefab.name on the first Refresh, then reused as the base of each
    /// entry's "name_i" label.
    /// </summary>
    private string _prefabName = string.Empty;
    private unitEvent _data;
    /// <summary>
    /// Chapter shown by the previous Refresh. Refresh compares its ID to skip reloading the boss
    /// and background sprites, and the star-reward reply reads its CharterIndex to redraw the star
    /// block.
    /// </summary>
    private baseEvent event_ChapterFirstStage;

    /// <summary>
    /// Rebuilt on each Refresh in ascending nStageIndex order, one entry per chapter event. The
    /// next-stage, focus and auto-focus lookups search this list.
    /// </summary>
    private List<StageEntryHandler> StageEntryList;

    /// <summary>
    /// The chapter's first-stage event. Prev/next and the difficulty toggles pass it back into
    /// Refresh, and CheckButtons measures neighbours from it.
    /// </summary>
    public baseEvent CurrentChapter { get; protected set; }

    #region MainBattleStageUi
    public BattleMenuNewPanel Panel;
    public BattleGiftGrid GiftUI;

    /// <summary>
    /// Currently selected stage entry, or null. Null makes RefreshFocusStageInfo hide the gift and
    /// cost widgets. RefreshSweep and OnButtonSweepClicked dereference it without a check, so they
    /// rely on it being set.
    /// </summary>
    public StageEntryHandler FocusStage;

    public Text BisuitCost;
    public Text SweepCost;
    public Text BisuitAgainCost;
    /// <summary>
    /// Colour index for the cost text: set to 1 when the player's biscuits are below the cost, 0
    /// otherwise.
    /// </summary>
    public EnumColor BisuitCostColor;

    public Button LanuchMainBattleButton;
    public Text LanuchMainBattleText;

    public GameObject CostBisuit;

    //star 區塊
    public Text StarCount;
    public EnumIcon StarRewardImage;
    public EnumIcon StarImage;
    public EnumIcon StarRewareTypeImage;

    public Image StarFragmentFrame;
    public Image StarFragmentMask;

    public Button ButtonGetStarReward;
    public Text StarMidCount;
    public Text StarMaxCount;
    public Slider StarSlider;

    public ParticleSystem StarParticle;
    /// <summary>
    /// Looping bob animation on StarIconBg; it is killed and replaced each time the reward button
    /// is re-enabled, so only one runs at a time.
    /// </summary>
    private Tweener StarButtonTweener;
    public GameObject StarIconBg;
    /// <summary>
    /// First unclaimed star reward for the current chapter and difficulty, chosen by
    /// SetTotalBattleStar; null when none remains, which makes the claim button do nothing.
    /// </summary>
    private unitNewStarReward _starRewardData;

    public MainBattlePage Page;

    public Button ButtonPrev;
    public Button ButtonNext;
    public Button ButtonSweep;

    /// <summary>
    /// Indexed by the numeric value of eBattleDifficulty: toggle i stands for difficulty i, as
    /// SetDifficultyToggleFocus and Refresh both assume.
    /// </summary>
    public Toggle[] DifficultyToggle;

    private eBattleDifficulty CurrentDifficulty;

    #endregion

    public Text TextBisuitCountdown;
    public TimerUI TimerUiSweep;
    public Text SweepCount;
    public Text ButtonSweepText;

    public BiscuitUI BiscuitUi;

    /// <summary>
    /// Re-layers the reward particle and icon whenever the owning panel re-sorts its canvases.
    /// Without this they could draw under the panel's new sort order.
    /// </summary>
    void Start()
    {
        if (this.Page != null && this.Page.Panel != null)
        {
            this.Page.Panel.OnAfterResorted += this.Resorted;
        }
    }

    /// <summary>
    /// Starts a once-per-second refresh of the biscuit countdown text, beginning immediately; the
    /// IsInvoking check keeps repeated enables from stacking a second repeat.
    /// </summary>
    void OnEnable()
    {
        if (!IsInvoking("UpdateCountdown"))
        {
            InvokeRepeating("UpdateCountdown", 0, 1);
        }
    }

    /// <summary>
    /// Stops the countdown repeat while the object is inactive; OnEnable restarts it.
    /// </summary>
    void OnDisable()
    {
        if (IsInvoking("UpdateCountdown"))
        {
            CancelInvoke("UpdateCountdown");
        }
    }

    void UpdateCountdown()
    {
        UIHelper.SetText(TextBisuitCountdown, BiscuitUI.BiscuitCountdownString);
    }

    /// <summary>
    /// Shortcut that always opens the chapter on Easy.
    /// </summary>
    public void Refresh(baseEvent ChapterFirstStage)
    {

        this.Refresh(ChapterFirstStage, eBattleDifficulty.Easy);
    }

    /// <summary>
    /// Rebuilds the whole screen for a chapter at a difficulty. The difficulty falls back to Easy
    /// when the requested one is not unlocked. Focus is chosen last, because AutoFocusStage and
    /// RefreshFocusStageInfo read StageEntryList and CurrentDifficulty, which are set earlier in
    /// this method.
    /// </summary>
    public void Refresh(baseEvent ChapterFirstStage, eBattleDifficulty inType)
    {
        // Must be stored before CheckButtons, and before any toggle or chapter handler re-enters
        // Refresh with CurrentChapter.
        this.CurrentChapter = ChapterFirstStage;
        
        this.CheckButtons(this.CurrentChapter);
        
        if (string.IsNullOrEmpty(this._prefabName))
        {
            this._prefabName = StageEntryPrefab.name;
        }

        // Hides every position slot first, so the loop below only needs to switch on the ones that
        // qualify.
        this.CloseAllStagePosDisplay();

        StageLocalName.text = Util.EventHelper.GetSceneryName(ChapterFirstStage);
        ChapterName.text = Util.EventHelper.GetChapterTitle(ChapterFirstStage) + " " + Util.EventHelper.GetChapterName(ChapterFirstStage);
        ChapterSlogan1.text = Util.EventHelper.GetStageSlogan1(ChapterFirstStage);
        ChapterSlogan2.text = Util.EventHelper.GetStageSlogan2(ChapterFirstStage);

        // Boss and background sprites load asynchronously only when the chapter actually changes.
        // Switching difficulty on the same chapter keeps the images already shown.
        if (this.event_ChapterFirstStage.ID != ChapterFirstStage.ID)
        {		
		  ManagerBundle.GameBundle.GetSpriteAsync(ChapterFirstStage.Facial, E_BundleKind.Characters, this.BossImage, true);
          ManagerBundle.GameBundle.GetSpriteAsyncNoDefault(ChapterFirstStage.ChapterBackGround, E_BundleKind.Chapters, this.ChapterBg);
        }

        this.event_ChapterFirstStage = ChapterFirstStage;

        int chapterindex = 1;
        // If CharterIndex does not parse, TryParse writes 0 into chapterindex.
        Int32.TryParse(ChapterFirstStage.CharterIndex, out chapterindex);
        var normalEvents = ManagerData.GameData.GetMainBattleEventsByChapterIndex(chapterindex);

        // Sorting by nStageIndex ascending makes list position match stage order. The placement
        // loop and OnButtonNextBattleStageLaunchClicked depend on that order.
        SortOption sortOption = new SortOption
        {
            FieldNames = new[] {"nStageIndex"}
        };

        normalEvents = SortHelper.Sort<baseEvent>(normalEvents, sortOption, ESortDirection.Asc);

        // Each element says whether that difficulty's toggle is shown. Toggles beyond the returned
        // count are hidden.
        var difficultyOpen = CheckDifficultyOpen(normalEvents);
        for (int i = 0; i < DifficultyToggle.Length; i++)
        {
            if (difficultyOpen.Count > i)
            {
                UIHelper.SetActive(DifficultyToggle[i], difficultyOpen[i]);
            }
            else
            {
                UIHelper.SetActive(DifficultyToggle[i], false);
            }
        }

        // Example: Hard requested, but the chapter's Easy battles are not all cleared, so
        // difficultyOpen[1] is false and the screen opens on Easy instead.
        if (!difficultyOpen[(int)inType])
        {
            inType = eBattleDifficulty.Easy;
        }

        SetDifficultyToggleFocus(inType);

        // Assigned after the toggles are set, so anything triggered by changing the toggles still
        // sees the previous difficulty.
        CurrentDifficulty = inType;

        // Requests normalEvents.Count entries built from StageEntryPrefab. The loop pairs entry i
        // with normalEvents[i] and StagePositionList[i], so both lists need at least that many
        // elements.
        this.StageEntryList = GameObjectExtensions.GetComponentsInChildren<StageEntryHandler>(this.gameObject, this.StageEntryPrefab, normalEvents.Count);

        for (int i = 0; i < this.StageEntryList.Count; i++)
        {
            this.StageEntryList[i].transform.position = this.StagePositionList[i].position;
            this.StageEntryList[i].name = this._prefabName + "_" + i;
            // The last entry never switches on its slot here; only entries before it do.
            if (i < StageEntryList.Count - 1)
            {
                // A slot shows when the stage has a battle flag on this difficulty, or when it is
                // a battle-less stage whose mission reached step 1, or when it is event 101011 on
                // any difficulty but Easy. && binds tighter than ||, so the 101011 test is one
                // whole alternative.
                if (ManagerSave.Flags.HasBattleFlag(normalEvents[i].BattleID, inType) ||
                    this.IsLockStagePass(normalEvents[i]) ||
                    normalEvents[i].ID == 101011 && inType != eBattleDifficulty.Easy) //20150122新手關卡難度處理
                {
                    this.StagePositionList[i].gameObject.SetActive(true);
                }
            }

            this.StageEntryList[i].Refresh(normalEvents[i], inType);
        }

        // The star block depends on inType because stars and rewards are tracked per difficulty.
        SetTotalBattleStar(chapterindex, inType);

        // May set FocusStage. When it finds nothing, the previous value stays, or null after a
        // chapter change.
        AutoFocusStage(ChapterFirstStage, inType);

        RefreshFocusStageInfo(inType);

        UIHelper.SetEnum(StarImage, (int)inType);
    }

    private void SetDifficultyToggleFocus(eBattleDifficulty inType)
    {
        for (int i = 0; i < DifficultyToggle.Length; i++)
        {
            DifficultyToggle[i].isOn = (i == (int)inType);
        }
    }

    /// <summary>
    /// Returns one bool per eBattleDifficulty value. Difficulty 0 is open when the chapter has any
    /// events. Each later difficulty opens only if every event with BattleID &gt; 0 has a flag on
    /// all lower difficulties. Example with three difficulties: Easy fully cleared, one Hard battle
    /// missing gives [true, true, false].
    /// </summary>
    public static List<bool> CheckDifficultyOpen(List<baseEvent> inEvents)
    {
        bool isShow = inEvents.Count > 0 ? true : false; 
        List<bool> diffIsShow = new List<bool>();
        var diffCount = Enum.GetNames(typeof (eBattleDifficulty)).Length;
        for (int i = 0; i < diffCount; i++)
        {
            // The value added is the result of checking the previous difficulty; the check below
            // then decides the next element.
            diffIsShow.Add(isShow);
            if (isShow)
            {
                foreach (var inEvent in inEvents)
                {
                    // Battle-less stages (BattleID <= 0) never block unlocking a higher
                    // difficulty.
                    if (inEvent.BattleID <= 0)
                    {
                        continue;
                    }
                    if (!ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, (eBattleDifficulty) i))
                    {
                        // Once false, isShow stays false, so every later difficulty is closed too.
                        isShow = false;
                        break;
                    }
                }
            }
        }

        return diffIsShow;
    }

    #region bisuit

    /// <summary>
    /// Only battle-less stages (BattleID 0) can count as passed here: they pass when a mission flag
    /// matching MarkFinishedMissionID is at step 1. Any stage with a battle returns false.
    /// </summary>
    private bool IsLockStagePass(baseEvent eventdata)
    {
        if (eventdata.BattleID != 0)
        {
            return false;
        }
        else
        {
            var eventFlags = ManagerSave.Flags.MissionFlags;
            foreach (var unitmission in eventFlags)
            {
                if (unitmission.ID == eventdata.MarkFinishedMissionID && unitmission.Step == 1)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Shows the focused stage's biscuit cost for the current difficulty, or hides the cost group
    /// when nothing is focused or no battle info exists (ID 0). The shop callback also calls this,
    /// so it works without the rest of the focus refresh.
    /// </summary>
    private void RefreshBisuit()
    {
        //新手關卡 紀錄-> 101011
        if (FocusStage == null)
        {
            UIHelper.SetActive(CostBisuit, false);
            return;
        }
        var info = ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID, CurrentDifficulty);
        if (info.ID != 0)
        {
            // The tutorial stage on Easy shows no repeat cost, although the plain and sweep costs
            // are still filled in.
            if (CurrentDifficulty == eBattleDifficulty.Easy && FocusStage.EventData.ID == 101011)
            {
                UIHelper.SetText(BisuitAgainCost, string.Empty);
            }
            else
            {
                UIHelper.SetText(BisuitAgainCost, info.Biscuit.ToString());
            }

            UIHelper.SetActive(CostBisuit, true);
            UIHelper.SetText(BisuitCost, info.Biscuit.ToString());
            UIHelper.SetText(SweepCost, info.Biscuit.ToString());
        }
        else
        {
            UIHelper.SetActive(CostBisuit, false);
        }
    }
    #endregion

    /// <summary>
    /// Overload used by outside callers that keep the current difficulty.
    /// </summary>
    public void RefreshFocusStageInfo()
    {
        RefreshFocusStageInfo(CurrentDifficulty);
    }

    /// <summary>
    /// Updates the gift list, cost, sweep button and launch button for FocusStage at inType. The
    /// launch label runs from "go to map" through join, one more, or not enough biscuits, down to
    /// tutorial or mission complete, depending on flags and biscuit count. Later branches override
    /// the cost visibility set by RefreshBisuit.
    /// </summary>
    public void RefreshFocusStageInfo(eBattleDifficulty inType)
    {
        if (this.FocusStage == null)
        {
            UIHelper.SetActive(GiftUI, false);
            UIHelper.SetActive(CostBisuit, false);
            UIHelper.SetInteractable(LanuchMainBattleButton, true);
            UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("BattleMenuPanel_MainBattle"));
        }
        else
        {
            var info = ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID ,inType);

            //獎勵道具
            UIHelper.SetActive(GiftUI, true);
            // Gifts are redrawn from the battle info even when its ID is 0.
            GiftUI.Refresh(info.GiftList, false);

            RefreshBisuit();

            RefreshSweep();

            // The tutorial event on Easy: before its flag exists the button sends the player to
            // the map. Afterwards the button is disabled with a tutorial label.
            if (inType == eBattleDifficulty.Easy && FocusStage.EventData.ID == 101011)
            {
                if (!ManagerSave.Flags.HasBattleFlag(this.FocusStage.EventData.ID, eBattleDifficulty.Easy))
                {
                    UIHelper.SetActive(CostBisuit, false);
                    UIHelper.SetInteractable(LanuchMainBattleButton, true);
                    UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("MainBattleStageUI_ButtonText_GoMap"));
                }
                else
                {
                    UIHelper.SetInteractable(LanuchMainBattleButton, false);
                    UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("MainBattleStageUI_ButtonText_TutorialStage"));
                }
                return;//新手關不開掃蕩
            }

            if (info.ID != 0)
            {
                // Replays and harder difficulties require the battle to be cleared on Easy. Until
                // then the button sends the player to the story map, matching
                // OnButtonMainBattleStageLaunchClicked.
                if (ManagerSave.Flags.HasBattleFlag(this.FocusStage.EventData.BattleID, eBattleDifficulty.Easy))
                {
                    // Example: cost 6 with 4 biscuits disables launch and colours the cost 1. With
                    // 6 or more biscuits launch stays enabled.
                    if (info.Biscuit > ManagerSave.Player.PlayerBiscuit)
                    {
                        UIHelper.SetEnum(BisuitCostColor, 1);
                        UIHelper.SetInteractable(LanuchMainBattleButton, false);
                        UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("Connect_BetteryNotEnough"));
                    }
                    else
                    {
                        UIHelper.SetEnum(BisuitCostColor, 0);
                        UIHelper.SetInteractable(LanuchMainBattleButton, true);
                        // Easy, or a difficulty already cleared, counts as a replay; an uncleared
                        // Hard or Extreme stage shows Join.
                        if (inType == eBattleDifficulty.Easy || ManagerSave.Flags.HasBattleFlag(this.FocusStage.EventData.BattleID, CurrentDifficulty))
                        {
                            UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("Button_OneMore"));
                        }
                        else
                        {
                            UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("Button_Join"));
                        }
                    }
                }
                else
                {
                    UIHelper.SetEnum(BisuitCostColor, 0);

                    UIHelper.SetActive(CostBisuit, false);
                    UIHelper.SetInteractable(LanuchMainBattleButton, true);

                    UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("MainBattleStageUI_ButtonText_GoMap"));
                }
            }
            else
            {
                UIHelper.SetActive(CostBisuit, false);
                UIHelper.SetInteractable(LanuchMainBattleButton, true);
                var messageKey = "MainBattleStageUI_ButtonText_GoMap";
                // A battle-less stage whose mission is at step 1 is already done, so the button is
                // disabled and labelled as complete instead of going to the map.
                if (FocusStage.EventData.BattleID == 0)
                {
                    var finished_mission =
                        ManagerSave.Flags.MissionFlags.Find(x => x.ID == FocusStage.EventData.MarkFinishedMissionID);
                    if (finished_mission != null && finished_mission.ID != 0 && finished_mission.Step == 1)
                    {
                        UIHelper.SetInteractable(LanuchMainBattleButton, false);
                        messageKey = "GameQuestHintPanel_MissionComplete";
                    }
                }
                UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage(messageKey));
            }
        }
    }

    /// <summary>
    /// Shows the remaining sweep count or a countdown to the next refill, then shows the sweep
    /// button only for full-star clears. Callers must have a non-null FocusStage, which is read
    /// below.
    /// </summary>
    private void RefreshSweep()
    {
        UIHelper.SetText(ButtonSweepText, LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_Hunting"));

        var sweepCount = ManagerSave.Player.GetBattleSweepCount();
        if (sweepCount > 0)
        {
            UIHelper.SetActive(SweepCount, true);
            UIHelper.SetText(SweepCount, string.Format(LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_SweepTime"), sweepCount.ToString()));
            UIHelper.SetActive(TimerUiSweep, false);
        }
        else
        {
            UIHelper.SetActive(SweepCount, false);
            UIHelper.SetActive(TimerUiSweep, true);
            UIHelper.SetText(ButtonSweepText, LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_Hunting"));
            // When the countdown ends, the count is reset to the FastClearance value from the
            // parameter table.
            TimerUiSweep.SetCountdownDateTime(ManagerSave.Player.BattleSweepTime,
                () => { ManagerSave.Player.BattleSweepCount = (int)ManagerData.GameData.Parameter["FastClearance"]; });
        }

        if (CurrentDifficulty == eBattleDifficulty.Easy &&
            FocusStage.EventData.BattleID == 101011)
        {
            UIHelper.SetActive(ButtonSweep, false);
        }
        else if (ManagerSave.Flags.GetBattleFlag(this.FocusStage.EventData.BattleID, CurrentDifficulty).IsFullStar)
        {
            UIHelper.SetActive(ButtonSweep, true);

            var info = ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID, CurrentDifficulty);
            var isBisuitEnough = ManagerSave.Player.PlayerBiscuit >= info.Biscuit;

            if (!isBisuitEnough)
            {
                UIHelper.SetText(ButtonSweepText, LocalizeManager.Instance.GetMessage("Connect_BetteryNotEnough"));
            }

            UIHelper.SetInteractable(ButtonSweep, isBisuitEnough && sweepCount > 0);
        }
        else
        {
            UIHelper.SetActive(ButtonSweep, false);
        }
    }

    /// <summary>
    /// Fills the chapter star counter and slider, then displays the lowest-threshold star reward
    /// not yet claimed on this difficulty and enables the claim button for it. When every reward is
    /// claimed, or none exists, it clears _starRewardData and shows the plain star count.
    /// </summary>
    private void SetTotalBattleStar(int chapterindex, eBattleDifficulty inType)
    {
        var maxStar = 0;
        var curStar = 0;
        Util.EventHelper.GetStarCount(chapterindex, out curStar, out maxStar, inType);

        UIHelper.SetActive(StarFragmentFrame, false);
        // The fragment frame and mask are reset here and switched back on only for a
        // character-fragment reward.
        UIHelper.SetEnable(StarFragmentMask, false);

        UIHelper.SetText(StarCount, curStar.ToString());
        // Midpoint label is half the maximum rounded up: 15 max stars gives 7.5, shown as 8.
        UIHelper.SetText(StarMidCount, Math.Ceiling((maxStar * 0.5f)).ToString());
        UIHelper.SetText(StarMaxCount, maxStar.ToString());
        // Example: 6 of 15 stars sets the slider to 0.4. A chapter with 0 max stars gets 0 instead
        // of dividing by zero.
        this.StarSlider.value = maxStar == 0 ? 0 : curStar * 1f / maxStar;

        var starRewards = ManagerData.GameData.GetNewStarData(chapterindex, curStar);

        if (starRewards.Count > 0)
        {
            // Ascending by StarCount, so the first unclaimed entry found is the nearest threshold.
            starRewards.Sort(
                (x, y) => { return (x.StarCount > y.StarCount) ? 1 : ((x.StarCount == y.StarCount) ? 0 : -1); });

            for (var i = 0; i < starRewards.Count; i++)
            {
                _starRewardData = starRewards[i];

                // Claimed rewards are skipped; the first unclaimed one is shown and the method
                // returns.
                if (ManagerSave.Player.IsBattleRewarded(_starRewardData.ID, inType))
                {
                    continue;
                }

                // Only the first gift of the reward is drawn; its kind picks both the type badge
                // and which table supplies the icon.
                var giftList = _starRewardData.GetReward(inType);

                if (giftList.Count > 0)
                {
                    var gift = giftList[0];
                    UIHelper.SetEnum(StarRewareTypeImage, (int) gift.GiftKind);

                    // MixList gifts use the recipe background scale and a fully opaque type badge;
                    // other kinds use the original scale at half alpha.
                    UIHelper.SetScale(StarRewardImage, gift.GiftKind == E_OwnerKind.MixList ? GeneralIcon.KindBgRecipeScale : GeneralIcon.KindBgOrigiScale);
                    UIHelper.SetAlpha(StarRewareTypeImage, gift.GiftKind == E_OwnerKind.MixList ? 1 : 0.5f);

                    switch (gift.GiftKind)
                    {
                        case E_OwnerKind.CharacterFragment:
                            UIHelper.SetActive(StarRewardImage, (gift.GiftID > 0));
                            UIHelper.SetActive(StarFragmentFrame, true);
                            UIHelper.SetEnable(StarFragmentMask, true);
                            var character = ManagerData.GameData.GetCharacter(gift.GiftID);
                            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, StarRewardImage.MyImage);
                            break;
                        case E_OwnerKind.Equip:
                            UIHelper.SetActive(StarRewardImage, (gift.GiftID > 0));
                            var equip = ManagerData.GameData.GetEquip(gift.GiftID);
                            ManagerBundle.GameBundle.GetSpriteAsync(equip.IconID, E_BundleKind.Icon_Equips, StarRewardImage.MyImage);
                            break;
                        case E_OwnerKind.Item:
                        case E_OwnerKind.MixList:
                            UIHelper.SetActive(StarRewardImage, (gift.GiftID > 0));
                            var item = ManagerData.GameData.GetItem(gift.GiftID);
                            ManagerBundle.GameBundle.GetSpriteAsync(item.IconID, E_BundleKind.Icon_Items, StarRewardImage.MyImage);
                            break;
                        case E_OwnerKind.Material:
                            UIHelper.SetActive(StarRewardImage, (gift.GiftID > 0));
                            var material = ManagerData.GameData.GetMaterial(gift.GiftID);
                            ManagerBundle.GameBundle.GetSpriteAsync(material.IconID, E_BundleKind.Icon_Materials, StarRewardImage.MyImage);
                            break;
                        case E_OwnerKind.ShopItem:
                            UIHelper.SetActive(StarRewardImage, (gift.GiftID > 0));
                            var shopItem = ManagerData.GameData.GetShopItem(gift.GiftID);
                            ManagerBundle.GameBundle.GetSpriteAsync(shopItem.IconID, E_BundleKind.Icon_ShopItem, StarRewardImage.MyImage);
                            break;
                        // Kinds without an icon table fall back to an enum sprite chosen by the
                        // gift kind.
                        default:
                            UIHelper.SetActive(StarRewardImage, true);
                            UIHelper.SetEnum(StarRewardImage, (int) giftList[0].GiftKind);
                            break;
                    }
                }

                // The claim button, particle and type badge follow whether the reward icon ended
                // up visible. A GiftID of 0 hides the icon and so disables claiming.
                UIHelper.SetActive(StarCount, !StarRewardImage.isActiveAndEnabled);
                UIHelper.SetActive(StarRewareTypeImage, StarRewardImage.isActiveAndEnabled);
                SetStarRewardButton(StarRewardImage.isActiveAndEnabled);
                return;
            }
        }

        // Reached only when no unclaimed reward exists, so a later claim click returns early.
        _starRewardData = null;
        UIHelper.SetActive(StarCount, true);
        UIHelper.SetActive(StarRewardImage, false);
        UIHelper.SetActive(StarRewareTypeImage, false);
        SetStarRewardButton(false);
    }

    /// <summary>
    /// Enables or disables the claim button and its particle. Any running bob tween is killed and
    /// StarIconBg is reset to y 58. When enabled, a new endless yoyo between y 58 and 68 over 0.3 s
    /// starts, and the sort orders are re-applied.
    /// </summary>
    private void SetStarRewardButton(bool isEnable)
    {
        UIHelper.SetEnable(ButtonGetStarReward, isEnable);
        UIHelper.SetActive(StarParticle, isEnable);
        if (StarButtonTweener != null)
        {
            StarButtonTweener.Pause();
            StarButtonTweener.Kill();
            StarIconBg.transform.localPosition = new Vector2(0, 58);
        }

        if (isEnable)
        {

            if (this.StarIconBg == null)
            {
                return;
            }

            StarButtonTweener = this.StarIconBg.transform.DOLocalMoveY(68, 0.3f)
                .SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);

            Resorted();
        }
    }

    /// <summary>
    /// Puts the particle one step above the panel's sort order and the reward icon's canvas one
    /// step above that. Example: panel order 10 gives particle 11 and icon 12. Skipped while the
    /// icon is hidden.
    /// </summary>
    private void Resorted()
    {
        if (this.StarRewardImage.isActiveAndEnabled)
        {
            int sortOrder = this.Page.Panel.GetSortOrder();
            CanvasControl.ParticleRendererResort(StarParticle.gameObject, CanvasControl.Instance.gameObject.layer, CanvasControl.Instance.Canvas.sortingLayerName, ++sortOrder);
            StarRewardImage.GetComponent<Canvas>().sortingOrder = ++sortOrder;
        }
    }

    /// <summary>
    /// Selecting the entry already focused only plays the sound; a new entry becomes FocusStage and
    /// the info panel is redrawn.
    /// </summary>
    public void OnButtonMainBattleStageUIClicked(StageEntryHandler inStageEntryHandler)
    {
        UIAudioHelper.Play(eAudioType.Select);

        if (this.FocusStage != inStageEntryHandler)
        {
            FocusStage = inStageEntryHandler;
            FocusStage.Refresh(inStageEntryHandler.EventData ,CurrentDifficulty);
            RefreshFocusStageInfo(CurrentDifficulty);
        }
    }


    /// <summary>
    /// Launches at the current difficulty only when the focused battle is cleared on Easy;
    /// otherwise, or with no focus, it opens the story map.
    /// </summary>
    public void OnButtonMainBattleStageLaunchClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);

        if (FocusStage != null && ManagerSave.Flags.HasBattleFlag(FocusStage.EventData.BattleID, eBattleDifficulty.Easy))
        {
            FocusStage.LaunchMainBattleEvent(this.CurrentDifficulty);
        }
        else
        {
            Util.EventHelper.GotoMainStoryMap(true);
        }
    }

    /// <summary>
    /// Rechecks full-star status, then asks for confirmation showing the biscuit cost. On confirm
    /// it sends the sweep request. A successful reply redraws the focus panel and opens the reward
    /// panel when rewards came back.
    /// </summary>
    public void OnButtonSweepClicked()
    {
        BattleFlag flag = ManagerSave.Flags.GetBattleFlag(this.FocusStage.EventData.BattleID, this.CurrentDifficulty);
        if (!flag.IsFullStar)
        {
            return;
        }
        var battleInfo = ManagerData.GameData.GetNewBattleInfo(this.FocusStage.EventData.BattleID, this.CurrentDifficulty);
        MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_Hunting")
                        , string.Format(LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_HuntingAsk")
                        , battleInfo.Biscuit)
                        , new Action<bool>((inRef) =>
                        {
                            if (inRef)
                            {
                                var sweepData = new RequestSweepData();
                                sweepData.battleid = this.FocusStage.EventData.BattleID;
                                sweepData.type = (int) this.CurrentDifficulty;
                                ManagerConnect.Battle.Sweep(sweepData, (ret, callback) =>
                                {
                                    if (!ret)
                                    {
                                        return;
                                    }

                                    RefreshFocusStageInfo(this.CurrentDifficulty);

                                    if (callback.reward != null)
                                    {
                                        var panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel", null);
                                        panel.Refresh(callback.reward);
                                    }
                                });
                            }
                        })
                        );
    }

    /// <summary>
    /// Uses the focused stage's nStageIndex directly as a list position. Entries are in ascending
    /// nStageIndex order, so when stage indexes run 1, 2, 3… this is the entry after the focused
    /// one. That stage launches only if it is cleared on Easy or its preconditions pass.
    /// </summary>
    public void OnButtonNextBattleStageLaunchClicked()
    {
        if (this.FocusStage != null)
        {
            var stageentryindex = this.FocusStage.EventData.nStageIndex;
            if (stageentryindex < this.StageEntryList.Count)
            {
                if (ManagerSave.Flags.HasBattleFlag(this.StageEntryList[stageentryindex].EventData.BattleID,
                    eBattleDifficulty.Easy) || Util.EventHelper.CheckEventPreCondition(this.StageEntryList[stageentryindex].EventData))
                {
                    this.OnButtonMainBattleStageUIClicked(this.StageEntryList[stageentryindex]);
                    this.FocusStage.LaunchMainBattleEvent(this.CurrentDifficulty);
                }
            }
        }
    }

    /// <summary>
    /// Hides every stage slot and the object of Panel.AndyRenderer before Refresh re-enables the
    /// qualifying slots.
    /// </summary>
    private void CloseAllStagePosDisplay()
    {
        for (var i = 0; i < this.StagePositionList.Count; i++)
        {
            this.StagePositionList[i].gameObject.SetActive(false);
        }

        this.Panel.AndyRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the shop on the crystal package page and hands RefreshBisuit over as the shop's
    /// callback.
    /// </summary>
    public void OnButionBiscuitClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage, this.RefreshBisuit);
    }

    /// <summary>
    /// Focuses the entry whose event ID matches focusevent and redraws it at inType; no match
    /// leaves the focus unchanged.
    /// </summary>
    public void SetFocusStage(baseEvent focusevent, eBattleDifficulty inType)
    {
        foreach (var stageentryhandler in this.StageEntryList)
        {
            if (stageentryhandler.EventData.ID == focusevent.ID)
            {
                FocusStage = stageentryhandler;
                FocusStage.Refresh(focusevent, inType);
                RefreshFocusStageInfo(inType);
                break;
            }
        }
    }

    /// <summary>
    /// Looks at the chapter's highest stage. If it is a passed battle-less stage, focus moves to
    /// stage 3 in chapter 1 or stage 1 elsewhere. If it is cleared on Easy, focus moves to stage 1.
    /// Otherwise FocusStage is left as it was.
    /// </summary>
    private void AutoFocusStage(baseEvent ChapterFirstStage, eBattleDifficulty inType)   //自動focus至最後一關進行中關卡
    {
        int chapterindex = 1;
        Int32.TryParse(ChapterFirstStage.CharterIndex, out chapterindex);
        var maxStageIndexEvent = ManagerData.GameData.GetMainBattleMaxStageIndexEvent(chapterindex);
        if(IsLockStagePass(maxStageIndexEvent))
        {
            foreach (var stage in this.StageEntryList)
            {
                baseEvent targetEvent;
                if (chapterindex == 1)
                {
                    targetEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(chapterindex, 3);
                }
                else
                {
                    targetEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(chapterindex, 1);
                }

                if (stage.EventData.ID == targetEvent.ID)
                {
                    FocusStage = stage;
                    FocusStage.Refresh(targetEvent, inType);
                    RefreshFocusStageInfo(inType);
                    break;
                }
            }
        }
        else if (ManagerSave.Flags.HasBattleFlag(maxStageIndexEvent.BattleID, eBattleDifficulty.Easy))
        {
            foreach (var stage in this.StageEntryList)
            {
                var targetEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(chapterindex, 1);
                if (stage.EventData.ID == targetEvent.ID)
                {
                    FocusStage = stage;
                    FocusStage.Refresh(targetEvent, inType);
                    RefreshFocusStageInfo(inType);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Claims the reward held in _starRewardData for the current difficulty. The callback reads the
    /// field when the reply arrives, then marks it claimed locally and redraws the star block,
    /// which selects the next unclaimed reward.
    /// </summary>
    public void OnButtonGetStarRewardClicked()
    {
        if (this._starRewardData == null)
        {
            return;
        }

        var request = new RequestNewStrtRewardData();
        request.id = this._starRewardData.ID;
        request.type = (int)this.CurrentDifficulty;

        ManagerConnect.Battle.BattleGetNewStarReward(request, (ret, response) =>
        {
            if (!ret)
            {
                return;
            }

            ManagerSave.Player.UpdateNewStarReward(this._starRewardData.ID, (int)this.CurrentDifficulty);

            if (response.reward != null)
            {
                var panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel", null);
                panel.Refresh(response.reward);
            }

            int chapterindex = 1;
            Int32.TryParse(this.event_ChapterFirstStage.CharterIndex, out chapterindex);

            SetTotalBattleStar(chapterindex, this.CurrentDifficulty);
        });
    }

    #region prev/next

    /// <summary>
    /// Enables prev and next only when the neighbouring chapter exists and is open; the looked-up
    /// event itself is discarded.
    /// </summary>
    public void CheckButtons(baseEvent inCurrentEvent)
    {
        baseEvent targetEvent;

        UIHelper.SetInteractable(ButtonPrev, this.GetChapter(inCurrentEvent, -1, out targetEvent));
        UIHelper.SetInteractable(ButtonNext, this.GetChapter(inCurrentEvent, +1, out targetEvent));
    }

    /// <summary>
    /// Finds the chapter's position in Page.CharpterEventList and steps by inIndexAdd. Example:
    /// position 2 with -1 gives position 1. Out of range returns false and leaves a new empty
    /// baseEvent. Otherwise it returns true only if the target's CharterIndex parses and that
    /// chapter is open.
    /// </summary>
    public bool GetChapter(baseEvent inCurrentEvent, int inIndexAdd, out baseEvent outNewEvent)
    {
        outNewEvent = new baseEvent();

        var index = Page.CharpterEventList.FindIndex(x => x.ID == inCurrentEvent.ID);
        index += inIndexAdd;
        if (index < 0 || index >= Page.CharpterEventList.Count)
        {
            return false;
        }

        outNewEvent = Page.CharpterEventList[index];
        int chapter;
        return Int32.TryParse(outNewEvent.CharterIndex, out chapter) && Util.EventHelper.IsChapterOpen(chapter);
    }

    public void OnButtonPrevClicked()
    {
        baseEvent targetEvent;
        if (this.GetChapter(CurrentChapter, -1, out targetEvent))
        {
            // Cleared first so the new chapter does not keep an entry from the old one;
            // AutoFocusStage may pick a new focus during Refresh.
            FocusStage = null;
            Refresh(targetEvent, this.CurrentDifficulty);
        }
    }

    public void OnButtonNextClicked()
    {
        baseEvent targetEvent;
        if (this.GetChapter(CurrentChapter, +1, out targetEvent))
        {
            FocusStage = null;
            Refresh(targetEvent, this.CurrentDifficulty);
        }
    }
    #endregion

    #region Difficulty Toggle

    /// <summary>
    /// The isOn check ignores the toggle being switched off. The difficulty check skips a rebuild
    /// when the toggle for the shown difficulty is switched on again.
    /// </summary>
    public void OnButtonDifficultyEasyCkicked(bool isOn)
    {
        if (isOn && CurrentDifficulty != eBattleDifficulty.Easy)
        {
            Refresh(CurrentChapter, eBattleDifficulty.Easy);
        }
    }

    /// <summary>
    /// Same guard as the Easy handler; Refresh falls back to Easy if Hard is not unlocked.
    /// </summary>
    public void OnButtonDifficultyHardCkicked(bool isOn)
    {
        if (isOn && CurrentDifficulty != eBattleDifficulty.Hard)
        {
            Refresh(CurrentChapter, eBattleDifficulty.Hard);
        }
    }

    /// <summary>
    /// Same guard as the Easy handler; Refresh falls back to Easy if Extreme is not unlocked.
    /// </summary>
    public void OnButtonDifficultyExtremeCkicked(bool isOn)
    {
        if (isOn && CurrentDifficulty != eBattleDifficulty.Extreme)
        {
            Refresh(CurrentChapter, eBattleDifficulty.Extreme);
        }
    }

    #endregion
}
