/*
 * Keeps one leader-skill component per side, added to this GameObject with a type picked from the
 * data's eLeaderSkill, and routes battle calls to the matching side. Init or InitEnemy must run
 * first: until then GetSkill finds nothing, so the queries return false, 0 or 0f, and GetSkillName
 * needs that side's data. Every query goes through GetSkill, which answers only when the side's
 * stored type equals the type asked for.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 依 eLeaderSkill 建立我方與敵方隊長的 LS_* 元件, 並把戰鬥中的呼叫轉給對應一方的元件
    /// </summary>
    public class LeaderSkillSingleton : Singleton<LeaderSkillSingleton>
    {
        BaseLeaderSkill PlayerSkill, EnemySkill;
        LeaderSkillData PlayerData, EnemyData;

        public void Init(LeaderSkillData inData)
        {
            PlayerData = inData;
            // Replaces the component; CreateSkill destroys the previous one.
            PlayerSkill = CreateSkill(PlayerSkill, inData, true);
        }

        public void InitEnemy(LeaderSkillData inData)
        {
            EnemyData = inData;
            EnemySkill = CreateSkill(EnemySkill, inData, false);
        }

        BaseLeaderSkill CreateSkill(BaseLeaderSkill inOld, LeaderSkillData inData, bool bPlayer)
        {
            // Unity defers Destroy to the end of the frame, so the old and new components briefly
            // sit on the GameObject together.
            if (inOld != null)
                Destroy(inOld);
            // Two members map to class names that differ from the member name. The rest are looked
            // up by name, e.g. CriticalUp gives ZalviMex.LS_CriticalUp, and a name with no class
            // falls back to LS_None.
            System.Type tType = inData.eType == eLeaderSkill.AtkTwiceByFullAngry ? typeof(LS_AttackTwice) :
                                inData.eType == eLeaderSkill.RecoveryHpRound ? typeof(LS_RecoveryHp) :
                                System.Type.GetType("ZalviMex.LS_" + inData.eType) ?? typeof(LS_None);
            BaseLeaderSkill tSkill = (BaseLeaderSkill)gameObject.AddComponent(tType);
            tSkill.SetData(inData, bPlayer);
            return tSkill;
        }

        /// <summary>
        /// 該方的隊長技能是此類型時傳回其元件
        /// </summary>
        BaseLeaderSkill GetSkill(eLeaderSkill inType, bool bPlayer)
        {
            BaseLeaderSkill tSkill = bPlayer ? PlayerSkill : EnemySkill;
            // Because of the type check, asking for CriticalUp when the leader has
            // CriticalDamageUp returns null.
            return tSkill != null && (bPlayer ? PlayerData : EnemyData).eType == inType ? tSkill : null;
        }

        /// <summary>
        /// 發動技能; 傳入角色時為該角色一方的技能, 否則為我方 (Transform 為道具按鈕)
        /// </summary>
        public bool OnSkill(eLeaderSkill inType, Component inTarget = null)
        {
            FighterCommander tFighter = inTarget as FighterCommander;
            // A FighterCommander picks its own side; a Transform, any other component or null
            // picks the player side.
            BaseLeaderSkill tSkill = GetSkill(inType, tFighter == null || tFighter.IsPlayer);
            // A target that is neither a fighter nor a Transform reaches the fighter overload as
            // null.
            return tSkill != null && (inTarget is Transform ? tSkill.OnSkillEvent((Transform)inTarget) : tSkill.OnSkillEvent(tFighter));
        }

        public bool OnSkill(eLeaderSkill inType, FighterCommander inFighter, int inPara)
        {
            // Here inFighter is required, because its IsPlayer is read directly.
            BaseLeaderSkill tSkill = GetSkill(inType, inFighter.IsPlayer);
            return tSkill != null && tSkill.OnSkillEvent(inFighter, inPara);
        }

        public bool IsConditionOK(eLeaderSkill inType, FighterCommander inFighter = null)
        {
            return IsConditionOK(inType, inFighter, inFighter == null || inFighter.IsPlayer);
        }

        public bool IsConditionOK(eLeaderSkill inType, FighterCommander inFighter, bool bPlayer)
        {
            BaseLeaderSkill tSkill = GetSkill(inType, bPlayer);
            return tSkill != null && tSkill.CheckCondition(inFighter);
        }

        public int GetData(eLeaderSkill inType, bool bPlayer)
        {
            BaseLeaderSkill tSkill = GetSkill(inType, bPlayer);
            // Returns 0 when the side lacks this skill, and callers cannot tell that apart from a
            // real 0.
            return tSkill != null ? tSkill.GetValue() : 0;
        }

        public int GetData(eLeaderSkill inType, FighterCommander inFighter, int inPara, bool bPlayer)
        {
            BaseLeaderSkill tSkill = GetSkill(inType, bPlayer);
            return tSkill != null ? tSkill.GetValue(inFighter, inPara) : 0;
        }

        public float GetFloatValue(eLeaderSkill inType, bool bPlayer)
        {
            BaseLeaderSkill tSkill = GetSkill(inType, bPlayer);
            return tSkill != null ? tSkill.GetFloatValue() : 0f;
        }

        public void UpdateViewData(eLeaderSkill inType)
        {
            // Always the player's side.
            BaseLeaderSkill tSkill = GetSkill(inType, true);
            if (tSkill != null)
                tSkill.UpdateViewData();
        }

        /// <summary>
        /// 開戰時, 表上設定要提示的隊長技能顯示其提示
        /// </summary>
        public void ShowLeaderHint()
        {
            // The two sides are checked separately, so both hints can show.
            if (PlayerSkill != null && ManagerData.GameData.IsLeaderShowHint(PlayerData.eType))
                PlayerSkill.OnStartFight();
            if (EnemySkill != null && ManagerData.GameData.IsLeaderShowHint(EnemyData.eType))
                EnemySkill.OnStartFight();
        }

        public string GetSkillName(bool bPlayer)
        {
            // Bypasses GetSkill, so it works for any skill type but needs that side's Init to have
            // run.
            return bPlayer ? PlayerData.Name : EnemyData.Name;
        }
    }
}
