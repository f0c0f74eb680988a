/*
 * Defines a battle's per-difficulty settings (unitBattleInfo), the waves inside each level
 * (unitWave) and the star conditions. Each class has a copy constructor that SetData fills, and
 * unitBattle uses these to deep-copy its levels. Description and wave text keys combine the battle
 * id, wave index and difficulty, so ReIndex must be run after reordering waves or changing the
 * level's ID or difficulty, or the keys point at other texts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class unitWave
{
    /// <summary>
    /// BattleId 7, WaveId 3 and difficulty 1 give "7_03_1_Text". The old key leaves out the
    /// difficulty and gives "7_03_Text".
    /// </summary>
    public const string LocalizeKeyText = "{0}_{1:00}_{2}_Text";
    public const string LocalizeKeyTextOld = "{0}_{1:00}_Text";

    public baseLocalMessage LocalizeText;

    public int BattleId;
    public int WaveId;
    public eBattleDifficulty eDifficulty;
    public bool IsRun;
    public bool IsTalk;
    public int BossIdx;
    public List<baseEnemy> Enemys;
    public int PreChatID;
    public int AftChatID;

    public unitWave()
    {
        Init();
    }
    public unitWave(unitWave inOther)
    {
        // Init is not called. Every field comes from inOther, and the enemy list is copied into a
        // new list.
        SetData(inOther);
    }

    public string KeyTextOld
    {
        get { return string.Format(LocalizeKeyTextOld, BattleId, WaveId); }
    }
    public string KeyText
    {
        get { return string.Format(LocalizeKeyText, BattleId, WaveId, Difficulty); }
    }

    public string Text { get { return LocalizeText.GetMessage(); } }

    public int Difficulty { get { return (int)eDifficulty; } }

    public void SetData(unitWave inOther)
    {
        BattleId = inOther.BattleId;
        WaveId = inOther.WaveId;
        eDifficulty = inOther.eDifficulty;
        IsRun = inOther.IsRun;
        IsTalk = inOther.IsTalk;
        BossIdx = inOther.BossIdx;
        PreChatID = inOther.PreChatID;
        AftChatID = inOther.AftChatID;
        LocalizeText = inOther.LocalizeText;
        Enemys = new List<baseEnemy>(inOther.Enemys);
    }

    public void Init()
    {
        BattleId = 0;
        WaveId = 0;
        IsRun = true;
        IsTalk = false;
        // New waves start with IsRun true, BossIdx -1 and both chat ids -1. Init never sets
        // eDifficulty.
        BossIdx = -1;
        Enemys = new List<baseEnemy>();
        PreChatID = -1;
        AftChatID = -1;
        LocalizeText = new baseLocalMessage();
    }
}

[System.Serializable]
public class StarCondition
{
    public E_BattleEndCondition EndType;
    public int ConditionValue;

    public StarCondition(){}
    public StarCondition(StarCondition inOther) 
    {
        this.EndType = inOther.EndType;
        this.ConditionValue = inOther.ConditionValue;
    }
}

[System.Serializable]
public class unitBattleInfo {

    public const int AdviceItemCount = 5;
	public const int StarCount = 3;
    public const int LotteryCount = 4;
    /// <summary>
    /// ID 7 at difficulty 2 gives "7_2_Description". The old key gives "7_Description".
    /// </summary>
    public const string LocalizeKeyDescription = "{0}_{1}_Description";
    public const string LocalizeKeyDescriptionOld = "{0}_Description";

    public baseLocalMessage LocalizeDescription;

    public bool Enable;
    public int ID;
	public eBattleDifficulty	eDifficulty;
    public int Biscuit;
    public int TicketId;
    public int Exp;
    public int Coin;
    public int CreativePoint;
    public int ActivityBattleWinScoreMax;
    public int ActivityBattleWinScoreMin;
    public int ActivityBattleUseItemScorePower;
    public int AdviceLevel;
    public string SceneryID;
    public string Background;
    public string BGM;
    public E_SkillKind_Target[] AdviceItemsKind;
    public List<StarCondition> Stars;
    public List<baseGift> GiftList;
    public List<int> Lotterys;
    public List<unitWave> Waves;

	public unitBattleInfo() {
		Init();
	}
    public unitBattleInfo(unitBattleInfo inInfo) {
        SetData(inInfo);
    }

    public string KeyDescriptionOld
    {
        get { return string.Format(LocalizeKeyDescriptionOld, ID); }
    }
    public string KeyDescription
    {
        get { return string.Format(LocalizeKeyDescription, ID, Difficulty); }
    }

    public string Description { get { return LocalizeDescription.GetMessage(); } }

    public int Difficulty
    {
        get { return (int)eDifficulty; }
        set { eDifficulty = (eBattleDifficulty)value; }
    }

    public void ReIndex()
    {
        if(Waves != null)
        {
            for(int i = 0; i < Waves.Count; ++i)
            {
                var wave = Waves[i];
                wave.BattleId = this.ID;
                // Each wave takes its list position as WaveId, and this level's ID and difficulty.
                wave.WaveId = i;
                wave.eDifficulty = this.eDifficulty;
                Waves[i] = wave;
            }
        }
    }

    public void SetData(unitBattleInfo inOther)
    {
        Enable = inOther.Enable;
        ID = inOther.ID;
        eDifficulty = inOther.eDifficulty;
        Biscuit = inOther.Biscuit;
        TicketId = inOther.TicketId;
        Exp = inOther.Exp;
        Coin = inOther.Coin;
        CreativePoint = inOther.CreativePoint;
        ActivityBattleWinScoreMax = inOther.ActivityBattleWinScoreMax;
        ActivityBattleWinScoreMin = inOther.ActivityBattleWinScoreMin;
        ActivityBattleUseItemScorePower = inOther.ActivityBattleUseItemScorePower;
        AdviceLevel = inOther.AdviceLevel;
        SceneryID = inOther.SceneryID;
        Background = inOther.Background;
        BGM = inOther.BGM;
        // The array is assigned, not copied, so both objects share the same advice kinds.
        AdviceItemsKind = inOther.AdviceItemsKind;
        // Stars and waves are copied element by element. GiftList and Lotterys become new lists
        // holding the same elements.
        Stars = inOther.Stars.ConvertAll(x=>new StarCondition(x));
        GiftList = new List<baseGift>(inOther.GiftList);
        Lotterys = new List<int>(inOther.Lotterys);
        Waves = inOther.Waves.ConvertAll(x => new unitWave(x));
        LocalizeDescription = inOther.LocalizeDescription;
    }

	public void Init() {
        Enable = true;
        ID = 0;
		Biscuit = Exp = Coin = CreativePoint = 0;
        ActivityBattleWinScoreMax = 0;
        ActivityBattleWinScoreMin = 0;
        ActivityBattleUseItemScorePower = 0;
        AdviceLevel = 0;
        // Five advice slots are created. The first defaults to TotalHP, the last to Damage, and
        // the middle three keep the enum's default value.
        AdviceItemsKind = new E_SkillKind_Target[AdviceItemCount];
        AdviceItemsKind[0] = E_SkillKind_Target.TotalHP; //AdviceItemsKind set Default
        AdviceItemsKind[AdviceItemCount - 1] = E_SkillKind_Target.Damage;
        GiftList = new List<baseGift>();
        Waves = new List<unitWave>();
        Lotterys = new List<int>();
        // Four lottery slots start at 0, and three blank star conditions follow.
        for (int i = 0; i < LotteryCount; ++i) Lotterys.Add(0);
        Stars = new List<StarCondition>();
		for(int i = 0; i < StarCount; ++i) Stars.Add(new StarCondition());
        SceneryID = string.Empty;
        Background = string.Empty;
        BGM = string.Empty;
        LocalizeDescription = new baseLocalMessage();
	}
}
