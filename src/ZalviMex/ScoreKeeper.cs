/*
 * Decides which of a battle's star conditions were met when the battle ends. GetBattleStar walks
 * the StarList of the GameBattleMode on the same GameObject and scores each entry with
 * CheckBattleCondition. That method reads battle records such as used items, used skills, victory
 * and fighter state, and reads round counts from the CTBSystem component. Both components are
 * fetched in Awake, so they must sit on this GameObject before stars are requested.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    public class ScoreKeeper : MonoBehaviour
    {
        private GameBattleMode MyGameMode;
        private CTBSystem MyCTBSystem;

        private void OnDestroy()
        {
            // Drops the reference to the battle mode when this component is destroyed.
            MyGameMode = null;
        }

        private void Awake()
        {
            // Both lookups need components on this same GameObject; GetBattleStar and the
            // round-count check use them without null checks.
            MyGameMode = GetComponent<GameBattleMode>();
            MyCTBSystem = GetComponent<CTBSystem>();
        }

        public bool[] GetBattleStar()
        {
            // There are three fixed result slots: entries with no matching star stay false, and
            // star i maps to slot i.
            bool[] result = new bool[3];
            List<StarCondition> StarList = MyGameMode.StarList;
            for (int i = 0; i < StarList.Count; i++)
            {
                StarCondition sstar = StarList[i];
                // A star whose condition type is None counts as met unconditionally.
                if (sstar.EndType == E_BattleEndCondition.None)
                {
                    result[i] = true;
                }
                else
                {
                    result[i] = CheckBattleCondition(sstar.EndType, sstar.ConditionValue);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns whether a single condition holds, using inValue as an ID, a limit or a count,
        /// depending on eType. Any type not listed in the switch yields false.
        /// </summary>
        private bool CheckBattleCondition(E_BattleEndCondition eType, int inValue)
        {
            bool bResult = false;
            switch (eType)
            {
                case E_BattleEndCondition.AllSurvive:
                    bResult = !BattleHelper.CheckFighterAnyDead(MyGameMode.PlayerFighters);
                    break;
                case E_BattleEndCondition.NonItem:
                    bResult = MyGameMode.UseItemList.Count == 0 ? true : false;
                    break;
                case E_BattleEndCondition.BattleWin:
                    bResult = MyGameMode.IsVictory;
                    break;
                case E_BattleEndCondition.SkillKnockDown:
                    bResult = MyGameMode.IsSkillKOLast;
                    break;
                case E_BattleEndCondition.SpecificCharacterOn:
                    // The character only has to be among the player fighters; being dead does not
                    // fail this check.
                    FighterCommander sc = BattleHelper.GetTargetWithSpecificID(inValue, MyGameMode.PlayerFighters);
                    if (sc != null)
                    {
                        bResult = true;
                    }
                    break;
                case E_BattleEndCondition.SpecificCharacterWin:
                    FighterCommander sc2 = BattleHelper.GetTargetWithSpecificID(inValue, MyGameMode.PlayerFighters);
                    // This check needs three things: the character is present, it is still alive,
                    // and the battle was won.
                    if (sc2 != null && !sc2.IsDead && MyGameMode.IsVictory)
                    {
                        bResult = true;
                    }
                    break;
                case E_BattleEndCondition.SpecificSkillLaunched:
                    bResult = MyGameMode.IsSkillEverUse(inValue);
                    break;
                case E_BattleEndCondition.SpecificSkillToBoss:
                    bResult = MyGameMode.IsSkillToBossEverUse(inValue);
                    break;
                case E_BattleEndCondition.SpecificItemUsed:
                    bResult = MyGameMode.IsItemEverUse(inValue);
                    break;
                case E_BattleEndCondition.SpecificItemToBoss:
                    bResult = MyGameMode.IsItemToBossEverUse(inValue);
                    break;
                case E_BattleEndCondition.TeamMemberMore:
                    // The check is strict: with inValue 3, it passes only for 4 or more counted
                    // fighters.
                    bResult = BattleHelper.CheckFighterPlayCount(MyGameMode.PlayerFighters) > inValue? true : false;
                    break;
                case E_BattleEndCondition.TeamMemberLess:
                    // The check is strict: with inValue 3, it passes only for 2 or fewer counted
                    // fighters.
                    bResult = BattleHelper.CheckFighterPlayCount(MyGameMode.PlayerFighters) < inValue ? true : false;
                    break;
                case E_BattleEndCondition.NoneAttackItem:
                    bool atk_item = false;
                    List<int> list_item2 = MyGameMode.UseItemList;
                    // Stops at the first used item whose data is flagged as an attack type; an
                    // empty use list passes.
                    for (int atk_i = 0; atk_i < list_item2.Count; atk_i++)
                    {
                        baseItem item_data = ManagerData.GameData.GetItem(list_item2[atk_i]);
                        if (item_data.IsAttackType)
                        {
                            atk_item = true;
                            break;
                        }
                    }
                    if (!atk_item)
                    {
                        bResult = true;
                    }
                    break;
                case E_BattleEndCondition.NoneHealItem:
                    bool heal_item = false;
                    List<int> list_item = MyGameMode.UseItemList;
                    for (int heal_i = 0; heal_i < list_item.Count; heal_i++)
                    {
                        baseItem item_data = ManagerData.GameData.GetItem(list_item[heal_i]);
                        // Checks every positive skill ID attached to each used item, and any
                        // heal-type skill fails the condition. The inner break only leaves the
                        // skill loop, so the outer loop checks heal_item and breaks as well.
                        for (int sskill_i = 0; sskill_i < item_data.SkillID.Length; sskill_i++)
                        {
                            if (item_data.SkillID[sskill_i] > 0)
                            {
                                baseSkill sskill_data = ManagerData.GameData.GetSkill(item_data.SkillID[sskill_i]);
                                if (BattleHelper.IsSkillHealType(ref sskill_data))
                                {
                                    heal_item = true;
                                    break;
                                }
                            }
                        }
                        if (heal_item)
                        {
                            break;
                        }
                    }
                    if (!heal_item)
                    {
                        bResult = true;
                    }
                    break;
                case E_BattleEndCondition.NoneActiveSkill:
                    if(MyGameMode.UseSkillList.Count == 0)
                    {
                        bResult = true;
                    }
                    break;
                case E_BattleEndCondition.NoneHealSkill:
                    bool heal_skill = false;
                    List<int> list_heal = MyGameMode.UseSkillList;
                    // Fails as soon as any used skill is a heal type; an empty skill list passes.
                    for (int atk_i = 0; atk_i < list_heal.Count; atk_i++)
                    {
                        baseSkill sskill_data = ManagerData.GameData.GetSkill(list_heal[atk_i]);
                        if (BattleHelper.IsSkillHealType(ref sskill_data))
                        {
                            heal_skill = true;
                            break;
                        }
                    }
                    if (!heal_skill)
                    {
                        bResult = true;
                    }
                    break;
                case E_BattleEndCondition.RoundCount:
                    // The check is inclusive: with inValue 5, a battle that took 5 rounds still
                    // passes, and 6 rounds fails.
                    bResult = MyCTBSystem.TotalRound <= inValue;
                    break;
                case E_BattleEndCondition.UseItemCount:
                    // Both count checks are inclusive lower bounds: with inValue 2, exactly 2 uses
                    // passes.
                    bResult = MyGameMode.UseItemCount >= inValue;
                    break;
                case E_BattleEndCondition.UseActiveSkillCount:
                    bResult = MyGameMode.UseSkillCount >= inValue;
                    break;
            }
            return bResult;
        }
    }
}
