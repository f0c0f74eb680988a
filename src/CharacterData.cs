/*
 * Serializable per-character progress record: level, experience, equip string, appetite, mood,
 * training rank and a list of skill ranks.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CharacterData
{
    public int character_id;
    public int character_level;
    public int character_exp;
    public int character_allexp;
    public string character_equip;

    public int character_appetite;
    public int character_mood;

    public int character_rank_lv;
    public List<int> character_rank_skill;
}
