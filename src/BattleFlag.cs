/*
 * Keeps one battle's record: its ID, a difficulty stored as the int Type behind the Difficulty
 * property, and three star flags, whose array exists only after Init.
 */
using System.Collections.Generic;
using System.Linq;

public struct BattleFlag
{
    public const string Key = "flags_battle";

    public int BattleID;
    public bool[] BattleStar;		//3Star Check Point

    public int Type;
    public eBattleDifficulty Difficulty
    {
        get { return (eBattleDifficulty)Type; }
        set { Type = (int)value; }
    }

    public void Init()
    {
        BattleID = 0;
        Difficulty = eBattleDifficulty.Easy;
        BattleStar = new bool[3];		//3Star value false;
    }

    public bool[] BattleStarArray
    {
        get
        {
            return BattleStar;
        }
    }

    public List<bool> BattleStarList
    {
        get
        {
            // A null array, as in a default struct without Init, yields three false flags;
            // otherwise ToList returns a new list.
            if (BattleStar != null)
                return BattleStar.ToList();
            else
                return new List<bool>() { false, false, false };
        }
    }

    /// <summary>
    /// 별 3개가 모두 체크되어 있으면 true 
    /// </summary>
    public bool IsFullStar
    {
        get
        {
            // Null or empty counts as not full.
            if (BattleStar == null || BattleStar.Length == 0) return false;
            for (int i = 0; i < BattleStar.Length; i++)
            {
                if (BattleStar[i] != true) return false;
            }
            return true;
        }
    }
}
