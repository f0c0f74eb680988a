// 事件、任務、成就、圖鑑與戰鬥關卡資料用的列舉

public enum E_EventKind { Battle, Conversation, Activity, EventLottery, MixMission, MixList, Skill, Teaching, Course, Gift, Reciprocation, UpdateMissionStep }

/// <summary>
/// IsPermanent is 0, so an unset timing reads as permanent.
/// </summary>
public enum E_EventTiming { IsPermanent, NotPermanent }

/// <summary>
/// None is 0; BetweenChapters is 7, the last kind.
/// </summary>
public enum E_PrerequisitesKind { None, Event, Mission, Owner, Achievement, DayOfWeek, DateTime, BetweenChapters }

public enum E_EventRewardEventType { Battle }

public enum E_EventRewardType { Point }

/// <summary>
/// Battle is 0 and TimerReward 1.
/// </summary>
public enum ActivityType { Battle, TimerReward }

public enum ActivityRewardImage { None, Character }

/// <summary>
/// Values run from NewMail 0 to CoinCount 17 in declaration order.
/// </summary>
public enum E_ChocoRemindKind
{
    NewMail, EventOpen, RecruitOpen, NotExplored, ExploreOver, NotFeeding, NotWalking, PetMood, BatteryLow, ToyPlaceIdle, ToyPlaceHarvest,
    EquipMore, MaterialMore, MaterialLow, RecipesPoint, CompanionMisson, CrystalCount, CoinCount
}

/// <summary>
/// Twenty-seven kinds numbered 0 to 26, from DailyAchimentFinishedCount to
/// InteractivePlaceHolderCompleteCount.
/// </summary>
public enum E_AchievementKind
{
    DailyAchimentFinishedCount, CharacterMissionCompleteCount, NPCMissionCompleteCount, MainStoryMissionCompleteCount, EventLotteryCount,
    WinMainBattle, WinActivityBattle, CatWinBattleCount, DogWinBattleCount, BattleUseItemCount, KillEnemyCount, KillBossCount,
    MakeItemCount, Equip_UpgredeCount, Equip_EvolveCount, TeamMemberExChangeCount, InteractiveMemberExChangeCount,
    InteractiveFitCount, InteractiveFitCatCount, InteractiveFitDogCount, InteractiveGiftCount, InteractiveCatGiftCount,
    InteractiveDogGiftCount, InteractiveWalkCount, InteractiveDogWalkCount, InteractivePlaceHolderCount, InteractivePlaceHolderCompleteCount
}

public enum eAlbumType { Combo }

/// <summary>
/// Values follow declaration, not difficulty: Normal is 3, after Extreme at 2.
/// </summary>
public enum eBattleDifficulty { Easy, Hard, Extreme, Normal }

/// <summary>
/// Battle is 0 and Activity 1, so an unset kind reads as Battle.
/// </summary>
public enum E_BattleKind { Battle, Activity }

// 前13項依ManagerInfo._battleEndCondition的順序
public enum E_BattleEndCondition
{
    /// <summary>
    /// TeamMemberLess is 12, closing the ordered block; RoundCount starts the rest at 13, up to
    /// NoneHealSkill at 19.
    /// </summary>
    None, AllSurvive, NonItem, BattleWin, SkillKnockDown, SpecificCharacterOn, SpecificCharacterWin, SpecificSkillLaunched,
    SpecificSkillToBoss, SpecificItemUsed, SpecificItemToBoss, TeamMemberMore, TeamMemberLess,
    RoundCount, UseItemCount, UseActiveSkillCount, NoneAttackItem, NoneHealItem, NoneActiveSkill, NoneHealSkill
}
