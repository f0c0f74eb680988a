/*
 * Static battle toolkit with shared state. It holds the speed-up and auto-skill switches, plus
 * tunable values that InitParameter overwrites from the Parameter table. Value helpers convert
 * skill amounts, properties and fighter stats. Pick helpers filter fighter lists by empty, dead,
 * leader and friend flags. Skill-effect helpers apply a skill's main and extra effects and compute
 * damage and life steal. Effect helpers spawn visual effects on a fighter and sort them next to
 * its skeleton renderer. Until InitParameter runs, the defaults written here are in force.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Obrivel;

namespace ZalviMex
{
    /// <summary>
    /// 戰鬥共用: 速度與自動設定, 挑選角色, 技能效果與傷害公式, 特效生成
    /// </summary>
    public static class BattleHelper
    {
        /// <summary>
        /// The live switches are IsSpeedUp and IsAutoSkill; these keys only remember them across
        /// sessions, through the separate getters and setters below.
        /// </summary>
        const string PrefSpeedUp = "BattleSpeedUp";
        const string PrefAuto = "BattleAutoSkill";

        public static bool IsSpeedUp { get; set; }
        public static bool IsAutoSkill { get; set; }
        public static float CriticalRate = 1.5f;    //爆擊傷害倍率
        public static int MarkSymbolLimit = 5;      //亂紋的回合上限
        /// <summary>
        /// Default speed-up multiplier; InitParameter can replace it with BattleSpeedUpRate.
        /// </summary>
        static float SpeedUpRate = 2f;
        static float SpeedUpPitch = 1.2f;
        /// <summary>
        /// Indexed by (int)ECharMood. A mood past these three entries gets rate 0 in
        /// WillBecomeAnIdiot.
        /// </summary>
        static int[] IdiotRates = { 20, 5, 0 };    //依性格(ECharMood)變呆的機率

        /// <summary>
        /// Duration multiplier: ProcessProjectileTween divides by it, so a 1 s flight takes 0.5 s
        /// at the default rate of 2.
        /// </summary>
        public static float GetNowSpeed { get { return IsSpeedUp ? SpeedUpRate : 1f; } }
        public static float GetNowPitch { get { return IsSpeedUp ? SpeedUpPitch : 1f; } }

        /// <summary>
        /// 讀取 Parameter 表的戰鬥參數
        /// </summary>
        public static void InitParameter()
        {
            // Each lookup passes the current value as the fallback, so a parameter missing from
            // the table keeps the default above.
            CriticalRate = ManagerData.GameData.GetParameterValue("CriticalRate", CriticalRate);
            MarkSymbolLimit = ManagerData.GameData.GetParameterInt("MarkSymbolLimit", MarkSymbolLimit);
            SpeedUpRate = ManagerData.GameData.GetParameterValue("BattleSpeedUpRate", SpeedUpRate);
            SpeedUpPitch = ManagerData.GameData.GetParameterValue("BattleSpeedUpPitch", SpeedUpPitch);
            // Keys IdiotRate_0 to IdiotRate_2 line up with the array positions.
            for (int i = 0; i < IdiotRates.Length; i++)
                IdiotRates[i] = ManagerData.GameData.GetParameterInt("IdiotRate_" + i, IdiotRates[i]);
        }

        #region PlayerPrefs
        /// <summary>
        /// A missing key reads as 0, so both switches start off. The setters do not call
        /// PlayerPrefs.Save.
        /// </summary>
        public static bool IsPlayerPrefSpeedUp() { return PlayerPrefs.GetInt(PrefSpeedUp, 0) == 1; }
        public static void SetPlayerPrefSpeedUp(bool bSpeedUp) { PlayerPrefs.SetInt(PrefSpeedUp, bSpeedUp ? 1 : 0); }
        public static bool IsPlayerPrefAuto() { return PlayerPrefs.GetInt(PrefAuto, 0) == 1; }
        public static void SetPlayerPrefAuto(bool bAuto) { PlayerPrefs.SetInt(PrefAuto, bAuto ? 1 : 0); }
        #endregion

        #region Values
        public static bool RandomRange100(int inRate)
        {
            // The integer Random.Range excludes 100, so rolls run from 0 to 99. A rate of 0 never
            // succeeds, a rate of 100 or more always does, and rate 20 succeeds on 20 of the 100
            // values.
            return Random.Range(0, 100) < inRate;
        }

        public static int TransferValueAmount(int inBase, int inValue, E_Skill_Amount inAmount)
        {
            // Percent means a floored share of inBase: base 350 with value 15 gives floor(52.5) =
            // 52. Any other amount type returns inValue unchanged.
            return inAmount == E_Skill_Amount.Percent ? Mathf.FloorToInt(inBase * inValue / 100f) : inValue;
        }

        public static E_Property TransferProperty(E_SkillKind_Target inType)
        {
            E_Property tProperty;
            // Matches by member name: a target kind with the same name as an E_Property member
            // maps to it, and any other kind gives None.
            return System.Enum.TryParse(inType.ToString(), out tProperty) ? tProperty : E_Property.None;
        }

        /// <summary>
        /// 輪盤小遊戲的結果對應屬性 (Bad: 火, Good: 冰, Great: 土, Perfect: 雷)
        /// </summary>
        public static E_Property TransferProperty(eLittleGameResult inResult)
        {
            // Adds the result's integer value to Fire, so E_Property must list Fire, Ice, Earth
            // and Thunder in a row, and the result enum must count from 0 in the same order.
            return E_Property.Fire + (int)inResult;
        }

        public static E_SkillKind_Target TransferSkillProperty(E_Property inProperty)
        {
            E_SkillKind_Target tType;
            // The reverse name match; a property with no target kind of the same name gives None.
            return System.Enum.TryParse(inProperty.ToString(), out tType) ? tType : E_SkillKind_Target.None;
        }

        public static E_Property RandomProperty(E_Property inExcept)
        {
            // There are five candidates. Removing inExcept leaves four, picked uniformly. An
            // inExcept that is not in the list, such as None, leaves all five.
            List<E_Property> tList = new List<E_Property> { E_Property.Physical, E_Property.Fire, E_Property.Ice, E_Property.Earth, E_Property.Thunder };
            tList.Remove(inExcept);
            return tList[Random.Range(0, tList.Count)];
        }

        public static bool WillBecomeAnIdiot(ECharMood inMood, E_Mold inMold)
        {
            // A mood index past the table counts as rate 0.
            int tRate = (int)inMood < IdiotRates.Length ? IdiotRates[(int)inMood] : 0;
            // Impulse doubles the rate: mood 0 at the default 20 becomes a 40 in 100 chance.
            return RandomRange100(inMold == E_Mold.Impulse ? tRate * 2 : tRate);
        }

        /// <summary>
        /// 角色的某項數值 (Percent 時為佔最大值的百分比)
        /// </summary>
        static int FighterParameter(FighterCommander inFighter, E_SkillKind_Target inType, E_Skill_Amount inAmount, int inDamage)
        {
            bool bPercent = inAmount == E_Skill_Amount.Percent;
            switch (inType)
            {
                case E_SkillKind_Target.HP:
                // For HP kinds, Percent returns HpRate × 100 floored, so 0.456 gives 45; otherwise
                // it returns the current Hp.
                case E_SkillKind_Target.NowHP: return bPercent ? Mathf.FloorToInt(inFighter.HpRate * 100) : inFighter.Hp;
                case E_SkillKind_Target.TotalHP: return inFighter.TempTotalHP;
                case E_SkillKind_Target.MP:
                case E_SkillKind_Target.Angry: return inFighter.Mp;
                case E_SkillKind_Target.ATK:
                case E_SkillKind_Target.TotalATK: return inFighter.TotalATKPlusBuff;
                case E_SkillKind_Target.DEF:
                case E_SkillKind_Target.TotalDEF: return inFighter.TotalDEFPlusBuff;
                case E_SkillKind_Target.Speed: return inFighter.MySpeedPlusBuff;
                case E_SkillKind_Target.CriticalRate: return inFighter.CriticalPlusBuff;
                // In Percent mode, damage is expressed as an integer share of max HP: 120 damage
                // on 500 HP gives 24. Max(1, …) keeps the divisor from being zero.
                case E_SkillKind_Target.Damage: return bPercent ? inDamage * 100 / Mathf.Max(1, inFighter.TempTotalHP) : inDamage;
                // Any other kind is read as a status, and its value is the count of matching buffs
                // plus matching debuffs.
                default: return inFighter.GetBuffStatusCount(inType) + inFighter.GetDebuffStatusCount(inType);
            }
        }

        /// <summary>
        /// 技能發動條件: 依 Detail 決定檢查的角色, 以 CompareOperator 比較其 TargetParameter 與 SpecifiedValue
        /// </summary>
        public static bool SkillConditionCheck(LaunchCondition inCondition, FighterCommander inLauncher, FighterCommander inTarget, int inDamage = 0)
        {
            // A condition with no target parameter always passes.
            if (inCondition.TargetParameter == E_SkillKind_Target.None)
                return true;
            FighterCommander tFighter;
            switch (inCondition.Detail)
            {
                case E_LaunchDetail.Target:
                case E_LaunchDetail.LaunchTarget: tFighter = inTarget; break;
                // SpecificTarget searches the launcher's enemies for the data id _DetailTargetID;
                // without a launcher there is no fighter, and the check fails.
                case E_LaunchDetail.SpecificTarget: tFighter = inLauncher == null ? null : GetTargetWithSpecificID(inCondition._DetailTargetID, inLauncher.EnemyList); break;
                default: tFighter = inLauncher; break;
            }
            // If no fighter to inspect can be found, the condition fails.
            if (tFighter == null)
                return false;
            int tValue = FighterParameter(tFighter, inCondition.TargetParameter, inCondition.ValueUnit, inDamage);
            switch (inCondition.CompareOperator)
            {
                case E_CompareOperator.Equal: return tValue == inCondition.SpecifiedValue;
                case E_CompareOperator.GreaterThan: return tValue > inCondition.SpecifiedValue;
                case E_CompareOperator.LessThan: return tValue < inCondition.SpecifiedValue;
                // Any other operator only requires a positive value.
                default: return tValue > 0;
            }
        }

        public static eSkillActiveTiming GetSkillTiming(E_SkillKind_Target inType)
        {
            switch (inType)
            {
                case E_SkillKind_Target.ATK:
                case E_SkillKind_Target.TotalATK:
                case E_SkillKind_Target.CriticalRate:
                case E_SkillKind_Target.AttackTwice:
                // These kinds act during the attack itself; all other kinds act at round end.
                case E_SkillKind_Target.BloodSucking: return eSkillActiveTiming.Attacking;
                default: return eSkillActiveTiming.RoundEnd;
            }
        }
        #endregion

        #region Skill Type
        public static bool IsSkillHealType(E_SkillKind_Target inType)
        {
            // Covers all three HP kinds, which IsItemHaveTarget, ProcessSkillEffect and
            // ExtraHealValue all treat as heals.
            return inType == E_SkillKind_Target.HP || inType == E_SkillKind_Target.TotalHP || inType == E_SkillKind_Target.NowHP;
        }

        public static bool IsSkillHealType(ref baseSkill inSkill)
        {
            // A skill heals if its main part heals, or if its extra part is a Promotion or Instant
            // effect on an HP kind.
            return IsMainSkillHealType(ref inSkill) || ((inSkill.EffectKind == E_SkillKind.Promotion || inSkill.EffectKind == E_SkillKind.Instant) && IsSkillHealType(inSkill.EffectKindTraget));
        }

        public static bool IsMainSkillHealType(ref baseSkill inSkill)
        {
            return (inSkill.SkillKind == E_SkillKind.Promotion || inSkill.SkillKind == E_SkillKind.Instant) && IsSkillHealType(inSkill.SkillKindTraget);
        }

        public static bool IsMainSkillDamageType(ref baseSkill inSkill)
        {
            // Only the main target kind matters here; the skill kind is not checked.
            return inSkill.SkillKindTraget == E_SkillKind_Target.Damage;
        }

        /// <summary>
        /// 建議帶入戰鬥的道具效果
        /// </summary>
        public static bool IsSkillAdviceType(E_SkillKind_Target inType)
        {
            // Item effects worth bringing into battle: the HP heals, MP, Revive and Damage.
            return IsSkillHealType(inType) || inType == E_SkillKind_Target.MP || inType == E_SkillKind_Target.Revive || inType == E_SkillKind_Target.Damage;
        }

        public static bool IsSkillNeedMove(E_SkillCharPos inPos, FighterCommander inSelf, FighterCommander inTarget)
        {
            // Moving is needed only when the skill plays at the target's position and the target
            // is on the other side.
            return inPos == E_SkillCharPos.TargetPos && inTarget != null && inTarget.MySide != inSelf.MySide;
        }

        public static bool IsSkillShifting(eAttackShiftingType inType)
        {
            return inType != eAttackShiftingType.None;
        }

        public static bool NeedChangePosByMovingType(eAttackMovingType inType)
        {
            // None and WalkMoon keep the fighter's position; every other moving type changes it.
            return inType != eAttackMovingType.None && inType != eAttackMovingType.WalkMoon;
        }

        public static E_Anim GetAnimByMovingType(eAttackMovingType inType)
        {
            // WalkMoon walks; every other type, None included, maps to the jump animation.
            return inType == eAttackMovingType.WalkMoon ? E_Anim.Walk : E_Anim.Jump;
        }

        public static float GetMovingDuration(eAttackMovingType inType, float inJump, float inWalk, float inMax)
        {
            // The chosen duration is capped at inMax: with jump 1.2, walk 0.8 and max 1.0, a jump
            // takes 1.0 and WalkMoon takes 0.8.
            return Mathf.Min(inType == eAttackMovingType.WalkMoon ? inWalk : inJump, inMax);
        }
        #endregion

        #region Pick Fighter
        public static List<FighterCommander> PickAvailableFighter(List<FighterCommander> inList)
        {
            // A null list gives a new empty list, and null, empty-slot and dead entries are
            // dropped.
            return inList == null ? new List<FighterCommander>() : inList.FindAll(x => x != null && !x.IsEmpty && !x.IsDead);
        }

        public static List<FighterCommander> GetFighterPlayCount(List<FighterCommander> inList)
        {
            // Keeps occupied slots, living or dead. Unlike PickAvailableFighter, it needs a
            // non-null list without null entries.
            return inList.FindAll(x => !x.IsEmpty);
        }

        public static int CheckFighterPlayCount(List<FighterCommander> inList)
        {
            return GetFighterPlayCount(inList).Count;
        }

        public static List<FighterCommander> PickItemCanUseFighter(List<FighterCommander> inList)
        {
            // Dead fighters stay in the result, because IsItemHaveTarget lets Revive items act on
            // them.
            return GetFighterPlayCount(inList);
        }

        public static List<FighterCommander> GetMember(List<FighterCommander> inList)
        {
            // Members are occupied slots other than the team leader.
            return inList.FindAll(x => !x.IsEmpty && !x.IsTeamLeader);
        }

        public static List<FighterCommander> GetMemberAwake(List<FighterCommander> inList)
        {
            // Awake members are alive, not attacking, and pass CheckControlable.
            return GetMember(inList).FindAll(x => !x.IsDead && !x.IsAttacking && x.CheckControlable());
        }

        public static List<FighterCommander> PickPlayerFighter(List<FighterCommander> inList)
        {
            return inList.FindAll(x => !x.IsEmpty && !x.IsFriend);
        }

        public static List<FighterCommander> PickFriendFighter(List<FighterCommander> inList)
        {
            return inList.FindAll(x => !x.IsEmpty && x.IsFriend);
        }

        public static FighterCommander GetTeamLeader(List<FighterCommander> inList)
        {
            // The first occupied slot flagged as leader, or null when the list is null or has
            // none.
            return inList == null ? null : inList.Find(x => x.IsTeamLeader && !x.IsEmpty);
        }

        public static FighterCommander GetTargetWithSpecificID(int inID, List<FighterCommander> inList)
        {
            // Matched on BaseInfo.DataID, so with duplicates the first occupied slot wins.
            return inList.Find(x => !x.IsEmpty && x.BaseInfo.DataID == inID);
        }

        public static bool CheckFighterIsRunning(List<FighterCommander> inList)
        {
            return inList.Exists(x => x.IsRunning);
        }

        public static bool CheckFighterAllDead(List<FighterCommander> inList)
        {
            // TrueForAll returns true for an empty list, and empty slots count by their own IsDead
            // value.
            return inList.TrueForAll(x => x.IsDead);
        }

        public static bool CheckFighterAnyDead(List<FighterCommander> inList)
        {
            // Only occupied slots count here, unlike CheckFighterAllDead.
            return inList.Exists(x => x.IsDead && !x.IsEmpty);
        }

        public static int CheckFighterAliveCount(List<FighterCommander> inList)
        {
            return PickAvailableFighter(inList).Count;
        }

        public static bool CheckBossExist(List<FighterCommander> inList)
        {
            // A null list means no boss, and a dead boss does not count.
            return inList != null && inList.Exists(x => x.IsBoss && !x.IsDead);
        }

        public static void SetFighterSuperMan(List<FighterCommander> inList, bool bActive)
        {
            inList.ForEach(x => x.SetSuperManCheat(bActive));
        }

        public static void ResetAttackCountRound(List<FighterCommander> inList)
        {
            inList.ForEach(x => x.AttackCountRound = 0);
        }

        static FighterCommander PickRandom(List<FighterCommander> inList)
        {
            // An empty list gives null; otherwise the pick is uniform over every entry.
            return inList.Count == 0 ? null : inList[Random.Range(0, inList.Count)];
        }

        /// <summary>
        /// 單體技能的目標: 我方優先補血最少者, 敵方優先上次的目標且避開隱身者
        /// </summary>
        public static FighterCommander SelectSmartSingleTarget(FighterCommander inSelf, ref baseSkill inSkill)
        {
            // For own-side skills, heals go to the living ally with the lowest HpRate, and other
            // skills go to a random living ally.
            if (inSkill.SkillTarget == E_Skill_Target.OurSide)
            {
                List<FighterCommander> tTeam = PickAvailableFighter(inSelf.TeamList);
                return IsMainSkillHealType(ref inSkill) ? tTeam.OrderBy(x => x.HpRate).FirstOrDefault() : PickRandom(tTeam);
            }
            List<FighterCommander> tEnemy = PickAvailableFighter(inSelf.EnemyList);
            // Invisible enemies are ignored unless every available enemy is invisible, in which
            // case all of them stay eligible.
            List<FighterCommander> tVisible = tEnemy.FindAll(x => !x.IsBuffExist(E_SkillKind_Target.Invisible));
            if (tVisible.Count > 0)
                tEnemy = tVisible;
            // The side's last target is kept while it is still a candidate, so single-target
            // attacks stay on one enemy until it dies or turns invisible while others remain
            // visible.
            FighterCommander tLast = inSelf.IsPlayer ? FighterCommander.LastPlayerTarget : FighterCommander.LastEnemyTarget;
            return tEnemy.Contains(tLast) ? tLast : PickRandom(tEnemy);
        }

        /// <summary>
        /// AI 指定目標: 身上有該狀態者, 否則該數值最低者
        /// </summary>
        public static FighterCommander PickAIConditionTarget(List<FighterCommander> inList, E_SkillKind_Target inType)
        {
            // Returns the first fighter carrying the status as a buff or debuff. Failing that, it
            // returns the one with the lowest value in Percent terms, for example the lowest
            // HpRate for HP. An empty list gives null.
            FighterCommander tFighter = inList.Find(x => x.IsBuffExist(inType) || x.IsDebuffExist(inType));
            return tFighter != null ? tFighter : inList.OrderBy(x => FighterParameter(x, inType, E_Skill_Amount.Percent, 0)).FirstOrDefault();
        }
        #endregion

        #region Item Target
        public static List<FighterCommander> SelectItemPossibleTargets(E_Skill_Target inTarget, List<FighterCommander> inPlayers, List<FighterCommander> inEnemies)
        {
            switch (inTarget)
            {
                case E_Skill_Target.OurSide: return PickItemCanUseFighter(inPlayers);
                case E_Skill_Target.OtherSide: return PickItemCanUseFighter(inEnemies);
                // Any other target kind combines both sides, players first.
                default: return PickItemCanUseFighter(inPlayers).Concat(PickItemCanUseFighter(inEnemies)).ToList();
            }
        }

        /// <summary>
        /// 道具效果對此角色是否有作用
        /// </summary>
        public static bool IsItemHaveTarget(E_SkillKind_Target inType, FighterCommander inFighter)
        {
            eItemMessageType tType;
            return IsItemHaveTarget(inType, inFighter, out tType);
        }

        public static bool IsItemHaveTarget(E_SkillKind_Target inType, FighterCommander inFighter, out eItemMessageType outType)
        {
            bool bHave;
            // Checked in this order. None or an empty slot never qualifies. Revive only suits the
            // dead, and every other kind rules the dead out. Heal kinds need Hp below TempTotalHP.
            // MP needs an active skill and Mp under 100. Kinds whose name starts with "Remove"
            // need at least one debuff. Anything else qualifies.
            if (inType == E_SkillKind_Target.None || inFighter.IsEmpty)
                bHave = false;
            else if (inType == E_SkillKind_Target.Revive)
                bHave = inFighter.IsDead;
            else if (inFighter.IsDead)
                bHave = false;
            else if (IsSkillHealType(inType))
                bHave = inFighter.Hp < inFighter.TempTotalHP;
            else if (inType == E_SkillKind_Target.MP)
                bHave = inFighter.HaveActiveSkill && inFighter.Mp < 100;
            else if (inType.ToString().StartsWith("Remove"))
                bHave = inFighter.DeBuffMap.Count > 0;
            else
                bHave = true;
            outType = bHave ? eItemMessageType.OK : eItemMessageType.NoTarget;
            return bHave;
        }

        /// <summary>
        /// 篩出道具有作用的角色; 非全體道具只取一位 (優先指定的角色)
        /// </summary>
        public static List<FighterCommander> ProcessItemAvaiableTarget(E_Skill_Range inRange, E_SkillKind_Target inSkillType, E_SkillKind_Target inEffectType, List<FighterCommander> inList, out eItemMessageType outType, FighterCommander inAttendant)
        {
            // A fighter is kept if either the item's main effect or its extra effect would act on
            // it.
            List<FighterCommander> tList = inList.FindAll(x => IsItemHaveTarget(inSkillType, x) || IsItemHaveTarget(inEffectType, x));
            // A non-All item with several candidates keeps inAttendant if that fighter qualifies,
            // and otherwise the lowest HpRate. For example, from candidates at 0.8 and 0.3 without
            // the attendant, it keeps the 0.3 one.
            if (inRange != E_Skill_Range.All && tList.Count > 1)
                tList = new List<FighterCommander> { tList.Contains(inAttendant) ? inAttendant : tList.OrderBy(x => x.HpRate).First() };
            outType = tList.Count > 0 ? eItemMessageType.OK : eItemMessageType.NoTarget;
            return tList;
        }
        #endregion

        #region Skill Effect
        /// <summary>
        /// 技能主效果 (補血/傷害/加減益) 與追加效果作用於目標
        /// </summary>
        public static void ProcessSkillEffect(baseSkill inSkill, List<FighterCommander> inTargets, E_Property inProperty = E_Property.None, FighterCommander inCaster = null)
        {
            if (inTargets == null)
                return;
            // When the skill has no EffectID and a property is given, the loop prefab for the
            // matching skill kind is played instead.
            string tEffect = string.IsNullOrEmpty(inSkill.EffectID) && inProperty != E_Property.None ? ManagerData.GameData.GetSkillLoopPrefab(TransferSkillProperty(inProperty)) : inSkill.EffectID;
            baseSkill tMain = new baseSkill();     //主效果以追加效果的形式作用 (新建以免改到原技能的參數表)
            tMain.EffectKind = inSkill.SkillKind;
            tMain.EffectKindTraget = inSkill.SkillKindTraget;
            tMain.EffectValue = inSkill.SkillValue;
            tMain.EffectValueAmount = inSkill.SkillValueAmount;
            tMain.EffectRound = inSkill.EffectRound;
            // Success is fixed at 100 instead of being copied, while the round count and add type
            // come from the skill.
            tMain.EffectSuccess = 100;
            tMain.EffectAddType = inSkill.EffectAddType;
            // The loop runs over a copy, so changes to inTargets during the loop do not break the
            // enumeration.
            foreach (FighterCommander tTarget in inTargets.ToList())
            {
                // Dead targets are skipped unless the skill revives.
                if (tTarget.IsDead && inSkill.SkillKindTraget != E_SkillKind_Target.Revive)
                    continue;
                PlayEffectOnFighter(tTarget, tEffect, inSkill.SpawnPositionType, true, true);
                // The main effect is chosen in this order. Revive comes first. A heal uses the
                // skill value plus any Instant heal extra, passed negated: 20% of 500 plus 30
                // gives -130. Damage goes through DamageFormula when there is a caster, and
                // otherwise it is the skill value taken from the target's max HP. Anything else is
                // added through tMain.
                if (inSkill.SkillKindTraget == E_SkillKind_Target.Revive)
                    tTarget.Revive();
                else if (IsMainSkillHealType(ref inSkill))
                    tTarget.UpdateHitPoint(-(TransferValueAmount(tTarget.TempTotalHP, inSkill.SkillValue, inSkill.SkillValueAmount) + ExtraHealValue(ref inSkill, tTarget)), true);
                else if (IsMainSkillDamageType(ref inSkill))
                    tTarget.UpdateHitPoint(inCaster != null ? DamageFormula(inCaster, tTarget, DamageValue(ref inSkill, true, tTarget), null) : TransferValueAmount(tTarget.TempTotalHP, inSkill.SkillValue, inSkill.SkillValueAmount), false, false, true, inCaster != null);
                else
                    tTarget.AddionalEffect(ref tMain, inCaster);
                // The extra effect goes to each target only if it is not meant for the caster or
                // for after the attack, and ExtraEffectCondition holds.
                if (!inSkill.IsExtraEffectToSelf && !inSkill.UseEffectAfterAttack && SkillConditionCheck(inSkill.ExtraEffectCondition, inCaster, tTarget))
                    tTarget.AddionalEffect(ref inSkill, inCaster);
            }
            // An extra effect meant for the caster is applied once, after the loop, with its
            // condition checked against the caster's current target.
            if (inCaster != null && inSkill.IsExtraEffectToSelf && !inSkill.UseEffectAfterAttack && SkillConditionCheck(inSkill.ExtraEffectCondition, inCaster, inCaster.CurrentTarget))
                inCaster.AddionalEffect(ref inSkill);
        }

        static int ExtraHealValue(ref baseSkill inSkill, FighterCommander inTarget)
        {
            // Returns an Instant HP extra effect's value, adjusted by the target's marks, as an
            // amount of the target's max HP; otherwise it returns 0.
            return inSkill.EffectKind == E_SkillKind.Instant && IsSkillHealType(inSkill.EffectKindTraget) ? TransferValueAmount(inTarget.TempTotalHP, inTarget.GetEffectValueByMark(inSkill.EffectValue, inSkill.EffectValueByMark), inSkill.EffectValueAmount) : 0;
        }

        /// <summary>
        /// 傷害技的傷害率 (%), 追加效果為即時傷害時併入
        /// </summary>
        public static int DamageValue(ref baseSkill inSkill, bool bExtra, FighterCommander inTarget)
        {
            int tValue = inSkill.SkillValue;
            // Only with bExtra and an Instant Damage extra effect is the mark-adjusted extra value
            // added: 150 plus 30 gives a 180% rate.
            if (bExtra && inSkill.EffectKind == E_SkillKind.Instant && inSkill.EffectKindTraget == E_SkillKind_Target.Damage)
                tValue += inTarget.GetEffectValueByMark(inSkill.EffectValue, inSkill.EffectValueByMark);
            return tValue;
        }

        /// <summary>
        /// 傷害 = 攻擊力 x 傷害率 x 攻/(攻+防) x 爆擊倍率; 閃避時為 0
        /// </summary>
        public static int DamageFormula(FighterCommander inAttacker, FighterCommander inTarget, int inValue, CriticalInfo inCritical)
        {
            // A miss needs both rolls to go the target's way: evasion must succeed and the
            // attacker's hit must fail. With evasion 30 and hit 50, that happens 0.3 × 0.5 = 15%
            // of the time.
            if (RandomRange100(inTarget.EvasionRate) && !RandomRange100(inAttacker.HitRate))
                return 0;
            float tAtk = inAttacker.TotalATKPlusBuff;
            // Worked example: ATK 200, rate 150 and DEF 100 give 200 × 1.5 × 200 / 300 = 200, and
            // a CriticalInfo with rate 1.5 raises it to 300. The Max keeps the divisor from being
            // zero.
            float tDamage = tAtk * inValue / 100f * tAtk / Mathf.Max(1f, tAtk + inTarget.TotalDEFPlusBuff);
            if (inCritical != null)
                tDamage *= inCritical.CriticalRate;
            // Rounded, and a hit that connects never does less than 1.
            return Mathf.Max(1, Mathf.RoundToInt(tDamage));
        }

        /// <summary>
        /// 吸血量: 吸血 Buff 與即時吸血的追加效果
        /// </summary>
        public static int BloodSuckFormula(FighterCommander inAttacker, int inDamage, bool bExtra, FighterCommander inTarget)
        {
            int tValue = 0;
            // The BloodSucking buff contributes its share of the damage: a 20 Percent buff on 250
            // damage gives 50.
            SkillBuff tBuff = inAttacker.GetBuffStatus(E_SkillKind_Target.BloodSucking);
            if (tBuff != null)
                tValue += TransferValueAmount(inDamage, tBuff.BuffValue, tBuff.eAmount);
            baseSkill tSkill = inAttacker.NowSkill;
            // With bExtra, an Instant BloodSucking extra effect on the attacker's NowSkill adds
            // its own mark-adjusted share on top.
            if (bExtra && tSkill.EffectKind == E_SkillKind.Instant && tSkill.EffectKindTraget == E_SkillKind_Target.BloodSucking)
                tValue += TransferValueAmount(inDamage, inTarget.GetEffectValueByMark(tSkill.EffectValue, tSkill.EffectValueByMark), tSkill.EffectValueAmount);
            return tValue;
        }

        /// <summary>
        /// 以存檔的 Buff 資料重建角色身上的 Buff/Debuff
        /// </summary>
        public static void AddBuffByData(FighterCommander inFighter, SkillBuff inData, E_SkillKind_Target inType, bool bBuff)
        {
            // A blank skill carries only the saved kind, value, amount and remaining rounds. A
            // debuff is re-added with a null second argument and false.
            baseSkill tSkill = new baseSkill();
            tSkill.EffectKindTraget = inType;
            tSkill.EffectValue = inData.BuffValue;
            tSkill.EffectValueAmount = inData.eAmount;
            tSkill.EffectRound = inData.AvaliableCount;
            if (bBuff)
                inFighter.AddBuff(ref tSkill);
            else
                inFighter.AddDebuff(ref tSkill, null, false);
        }
        #endregion

        #region Effect
        public static GameObject PlayEffectOnFighter(FighterCommander inFighter, string inName, eEffectSpawnPos inPos, bool bScale, bool bAutoKill)
        {
            // The effect spawns at the skeleton transform, raised by half the bound height for
            // Body spawns: height 3 adds 1.5.
            Vector3 tPos = inFighter.GetSkeletonTransform().position;
            tPos.y += GetSkillSpawnTypeOffset(inFighter.BoundSizeY, inPos);
            GameObject tVfx = Singleton<VisualEffectSingleton>.Instance.Play(inName, tPos, Vector3.zero, bAutoKill);
            // Scale is height / 2 clamped to 0.5 to 2, so height 3 gives 1.5 and height 6 gives 2.
            if (tVfx != null && bScale)
                tVfx.transform.localScale = CalculateVfxScale(inFighter.BoundSizeY);
            // Called even when the spawn failed; UpdateSortingLayer returns early on a null
            // effect.
            UpdateSortingLayer(tVfx, inFighter, true);
            return tVfx;
        }

        public static GameObject PlayEffectOnFighter(FighterCommander inFighter, string inName, eEffectSpawnPos inPos, Vector3 inPosition, Vector3 inRot, float inLifetime)
        {
            // The given position and rotation are used as they are, and the effect is removed
            // after inLifetime.
            GameObject tVfx = Singleton<VisualEffectSingleton>.Instance.Play(inName, inPosition, inRot, true, inLifetime);
            UpdateSortingLayer(tVfx, inFighter, true);
            return tVfx;
        }

        public static GameObject PlayEffectOnFighter(FighterCommander inFighter, eLeaderSkill inType)
        {
            return PlayEffectOnFighter(inFighter, ManagerData.GameData.GetLeaderSkillEffectPrefab(inType), ManagerData.GameData.GetLeaderSkillEffectPos(inType), true, true);
        }

        public static GameObject PlayLoopEffectOnFighter(FighterCommander inFighter, string inName, eEffectSpawnPos inPos, float inDuration, bool bScale, bool bAutoKill)
        {
            GameObject tVfx = PlayEffectOnFighter(inFighter, inName, inPos, bScale, bAutoKill);
            // A lifetime is set only when the spawned effect carries a PlayVfxObject.
            PlayVfxObject tLife = tVfx == null ? null : tVfx.GetComponent<PlayVfxObject>();
            if (tLife != null)
                tLife.SetLifeTime(inDuration);
            return tVfx;
        }

        public static void PlayPromoteEffectOnFighter(FighterCommander inFighter, E_SkillKind_Target inType)
        {
            PlayEffectOnFighter(inFighter, ManagerData.GameData.GetSkillPromotePrefab(inType), ManagerData.GameData.GetSkillKindDataSpawn(inType), true, true);
        }

        public static void PlayReduceEffectOnFighter(FighterCommander inFighter, E_SkillKind_Target inType)
        {
            PlayEffectOnFighter(inFighter, ManagerData.GameData.GetSkillReducePrefab(inType), ManagerData.GameData.GetSkillKindDataSpawn(inType), true, true);
        }

        /// <summary>
        /// 全體技能的副特效, 播在目標方的中央
        /// </summary>
        public static void PlaySubEffectRangeAll(ref baseSkill inSkill, FighterCommander inCaster)
        {
            // Applies only to All-range skills that have a SubEffectID.
            if (inSkill.SkillRange != E_Skill_Range.All || string.IsNullOrEmpty(inSkill.SubEffectID))
                return;
            Singleton<VisualEffectSingleton>.Instance.Play(inSkill.SubEffectID, GetBattlePositionDataBySkillTarget(inCaster, inSkill.SkillTarget), Vector3.zero, true);
        }

        public static Vector3 GetBattlePositionDataBySkillTarget(FighterCommander inCaster, E_Skill_Target inTarget)
        {
            FighterPositionData tData = FighterCommander.PositionData;
            if (inTarget == E_Skill_Target.None)
                return tData.MiddlePosition.position;
            // OurSide cast by a player, or any other target kind cast by an enemy, resolves to the
            // player middle; all other cases resolve to the enemy middle. For example, an enemy
            // casting on OtherSide hits the player middle.
            return (inCaster.IsPlayer == (inTarget == E_Skill_Target.OurSide)) ? tData.PlayerMiddle.position : tData.EnemyMiddle.position;
        }

        public static float GetSkillSpawnTypeOffset(float inSizeY, eEffectSpawnPos inPos)
        {
            // Body spawns sit at half height; every other position stays at the skeleton origin.
            return inPos == eEffectSpawnPos.Body ? inSizeY * 0.5f : 0f;
        }

        public static Vector3 CalculateVfxScale(float inSizeY)
        {
            // For example, a height of 0.6 gives 0.3, which is raised to the 0.5 floor.
            return Vector3.one * Mathf.Clamp(inSizeY / 2f, 0.5f, 2f);
        }

        public static void UpdateSortingLayer(GameObject inVfx, FighterCommander inFighter, bool bFront)
        {
            Renderer tRenderer = inFighter.SkeletonRenderer;
            if (inVfx == null || tRenderer == null)
                return;
            VFXSortHelper tHelper = inVfx.GetComponent<VFXSortHelper>();
            // Adds a VFXSortHelper on first use and reuses it on later calls.
            if (tHelper == null)
                tHelper = inVfx.AddComponent<VFXSortHelper>();
            // An order one above the skeleton renderer draws the effect in front of it, and one
            // below draws it behind. The renderer's sorting layer and object layer are also
            // copied.
            tHelper.UpdateSortingLayer(tRenderer.sortingLayerName, tRenderer.sortingOrder + (bFront ? 1 : -1), tRenderer.gameObject.layer);
        }

        public static string GetEffectWithLevelName(string inEffect, int inLevel)
        {
            string tName = inEffect + "_" + inLevel;
            // Uses the level variant if it exists, for example name Fire at level 2 tries Fire_2,
            // and falls back to the base name otherwise.
            return Singleton<VisualEffectSingleton>.Instance.IsEffectExist(tName) ? tName : inEffect;
        }

        public static string GetNowSkillAnimationLevelName(SkeletonAnimation inAnim, string inName, int inLevel)
        {
            string tName = inName + "_" + inLevel;
            // Same fallback for skeleton animations: name_level if the skeleton has it, else the
            // base name.
            return inAnim.IsAnimationExist(tName) ? tName : inName;
        }

        /// <summary>
        /// 投射物事件字串: "特效路徑,飛行方式,投射位置" (後兩項可省略)
        /// </summary>
        public static void DecodeProjectileEvent(string inCode, out string outPath, out eEffectMoveType outMove, out eProjectilePosition outPos)
        {
            // Comma, semicolon or pipe can separate the parts. A missing or unparseable part falls
            // back to Line and Bone, so "Fx/Arrow;Line;Target" yields the Target position.
            string[] tParts = inCode.Split(',', ';', '|');
            outPath = tParts[0].Trim();
            if (tParts.Length < 2 || !System.Enum.TryParse(tParts[1].Trim(), out outMove))
                outMove = eEffectMoveType.Line;
            if (tParts.Length < 3 || !System.Enum.TryParse(tParts[2].Trim(), out outPos))
                outPos = eProjectilePosition.Bone;
        }

        public static void ProcessProjectileTween(GameObject inVfx, Vector3 inFrom, Vector3 inTo, float inDuration, eEffectMoveType inType)
        {
            inVfx.transform.position = inFrom;
            // The flight is linear, and its duration is divided by the current speed, so 0.6 s
            // becomes 0.3 s at 2x.
            inVfx.transform.DOMove(inTo, inDuration / GetNowSpeed).SetEase(Ease.Linear);
        }
        #endregion

        #region Position
        /// <summary>
        /// 近身技能時移動到目標的前方
        /// </summary>
        public static Vector3 FindSkillPosition(E_SkillCharPos inPos, FighterCommander inSelf, FighterCommander inTarget, FighterPositionData inData)
        {
            // Without a target, the fighter goes to the battle's middle position.
            if (inTarget == null)
                return inData.MiddlePosition.position;
            Vector3 tPos = inTarget.GetSkeletonTransform().position;
            // Offset by the sum of both BoundX values toward the mover's side: players stop at
            // lower x than the target and enemies at higher x. BoundX 0.5 and 0.7 give 1.2 units.
            tPos.x += (inSelf.IsPlayer ? -1f : 1f) * (inTarget.BoundX + inSelf.BoundX);
            return tPos;
        }

        public static Vector3 GetShiftingPosition(E_SkillCharPos inPos, eAttackShiftingType inType, FighterCommander inTarget, FighterPositionData inData)
        {
            // Shifting goes to the target's skeleton position, or to the middle when there is no
            // target.
            return inTarget != null ? inTarget.GetSkeletonTransform().position : inData.MiddlePosition.position;
        }

        /// <summary>
        /// 依角色大小 (介於 inMin 與 inMax 之間) 內插鏡頭偏移
        /// </summary>
        public static Vector3 CalculateCameraOffset(Vector2 inSize, Vector2 inMin, Vector2 inMax, Vector3 inBase, Vector3 inDelta)
        {
            // Takes the larger normalized size across the two axes, with InverseLerp clamped to
            // 0–1. With min (1,1), max (3,5) and size (2,2), that is max(0.5, 0.25) = 0.5, so half
            // of inDelta is added.
            float tRate = Mathf.Max(Mathf.InverseLerp(inMin.x, inMax.x, inSize.x), Mathf.InverseLerp(inMin.y, inMax.y, inSize.y));
            return inBase + inDelta * tRate;
        }
        #endregion
    }
}
