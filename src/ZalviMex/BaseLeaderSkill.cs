/*
 * Base MonoBehaviour for leader skills. Awake finds the battle mode, battle view and CTB system in
 * the scene. SetData then stores the skill data and side, and hooks the team leader's death and
 * revive events so the icon and value display follow the leader's state. Subclasses override
 * GetValue, CheckCondition and the OnSkillEvent overloads; the base versions return the first
 * parameter or false. The counter helpers read and write a per-side counter held on
 * GameBattleMode, so every skill on one side shares that count. SetData subscribes only when Awake
 * has already found the battle mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// 隊長技能基底類別, 用於處理隊長技能的實際效果
    /// </summary>
    public class BaseLeaderSkill : MonoBehaviour
    {
        /// <summary>
        /// True for the player's side; it selects which fighter list, leader counter and UI side
        /// every helper below uses.
        /// </summary>
        protected bool IsPlayerSkill;                      //檢查隊長技能是敵方或我方
        /// <summary>
        /// Holds the Parameter array that subclasses read; LeaderType, DataAmount and GetValue
        /// dereference it, so SetData must run before any of them.
        /// </summary>
        protected LeaderSkillData LeaderData;              //技能的資料來源
        protected GameBattleMode MyBattleMode;             //需要使用其中FIGHTER的資料
        protected BattleViewSystem MyBattleView;
        protected CTBSystem MyCTBSystem;

        protected eLeaderSkill LeaderType { get { return LeaderData.eType; } }
        protected E_Skill_Amount DataAmount { get { return LeaderData.eAmount; } }

        /// <summary>
        /// Removes the same two handlers SetData added, finding the leader again through
        /// GetTeamLeader, so the battle mode must still hold its fighter list when this runs.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (MyBattleMode != null)
            {
                FighterCommander tCommander = GetTeamLeader();
                if (tCommander != null)
                {
                    tCommander.RemoveOnDeadEvent(OnLeaderDead);
                    tCommander.RemoveReviveEvent(OnLeaderRevive);
                }
            }
            MyBattleMode = null;
            MyBattleView = null;
            MyCTBSystem = null;
        }

        /// <summary>
        /// Each lookup searches the scene by type and yields null when nothing is found; several
        /// helpers below check for null before use.
        /// </summary>
        protected virtual void Awake()
        {
            MyBattleMode = FindObjectOfType<GameBattleMode>();
            MyBattleView = FindObjectOfType<BattleViewSystem>();
            MyCTBSystem = FindObjectOfType<CTBSystem>();
        }

        /// <summary>
        /// The side is stored before GetTeamLeader is called because that lookup uses IsPlayerSkill
        /// to choose the fighter list.
        /// </summary>
        public void SetData(LeaderSkillData inData, bool bPlayer)
        {
            LeaderData = inData;
            IsPlayerSkill = bPlayer;

            if (MyBattleMode != null)
            {
                FighterCommander tCommander = GetTeamLeader();
                if (tCommander != null)
                {
                    tCommander.AddOnDeadEvent(OnLeaderDead);
                    tCommander.AddReviveEvent(OnLeaderRevive);
                }
            }
        }

        /// <summary>
        /// update leader skill PlayerUI
        /// </summary>
        public virtual void UpdateViewData()
        {
            // Passes 0 as the extra parameter; LS_BINGO and LS_CantWithoutYou override this to
            // pass their limit instead.
            if (MyBattleView != null)
            {
                MyBattleView.UpdateViewData(LeaderData.eType, GetValue(), LeaderData.eAmount, 0, IsPlayerSkill);
            }
        }

        /// <summary>
        /// 取得隊長技能之數值
        /// </summary>
        /// <returns></returns>
        public virtual int GetValue()
        {
            // The cast truncates toward zero, so a parameter of 12.7 yields 12.
            return (int)LeaderData.Parameter[0];
        }

        /// <summary>
        /// The default ignores both arguments; the stat-boost subclasses override it to scale
        /// inPara.
        /// </summary>
        public virtual int GetValue(FighterCommander inFighter, int inPara)     
        {
            return (int)LeaderData.Parameter[0];
        }
        public virtual float GetFloatValue()
        {
            return LeaderData.Parameter[0];
        }

        /// <summary>
        /// 檢查條件是否成立
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckCondition(FighterCommander inFighter = null)
        {
            // Base skills never meet their condition.
            return false;
        }

        /// <summary>
        /// 檢查條件是否成立, 成立的話就執行其效果
        /// </summary>
        /// <returns></returns>
        public virtual bool OnSkillEvent(FighterCommander inFighter = null)
        {
            return false;
        }

        public virtual bool OnSkillEvent(FighterCommander inFighter, int inPara)
        {
            return false;
        }

        /// <summary>
        /// 檢查條件是否成立, 成立的話就執行其效果
        /// </summary>
        /// <returns></returns>
        public virtual bool OnSkillEvent(Transform inTran)
        {
            return false;
        }

        protected virtual void OnLeaderDead(FighterCommander inFighter)
        {
            // Only the player's side refreshes its display here; enemy skills ignore the leader's
            // death.
            if (IsPlayerSkill)
            {
                UpdateViewData();
            }
        }

        protected virtual void OnLeaderRevive(FighterCommander inFighter)
        {
            if (IsPlayerSkill)
            {
                // Showing the icon cancels any pending delayed hide, so a revive inside the hide
                // delay keeps the icon visible; the counter text is then refreshed.
                SetIconActive(true);
                UpdateViewData();      //update counter
            }
        }

        public virtual void OnStartFight()
        {
        }

        /// <summary>
        /// 讓隊長說話
        /// </summary>
        protected void LeaderShowTalk()
        {
            FighterCommander tFighter = GetTeamLeader();

            // The talk is shown only while the leader is alive.
            if (!tFighter.IsDead && MyBattleView != null)
            {
                MyBattleView.ShowLeaderSkillTalk(tFighter);
            }
        }

        /// <summary>
        /// 讓隊長說話
        /// </summary>
        protected void ShowTalk(FighterCommander inFighter)
        {
            if (MyBattleView == null)
            {
                return;
            }
            MyBattleView.ShowLeaderSkillTalk(inFighter);
        }

        protected void LateDisableIcon(float inDuration)
        {
            // Schedules IconDisable by name after inDuration seconds; SetIconActive(true) cancels
            // this, so a later show wins over an earlier hide.
            Invoke("IconDisable", inDuration);
        }

        private void IconDisable()
        {
            SetIconActive(false);
        }

        protected void SetIconActive(bool bActive)
        {
            // Requires MyBattleView to be set; it returns quietly when the view has no icon list.
            if (MyBattleView.BuffIconList == null)
            {
                return;
            }
            if (bActive)
            {
                CancelInvoke("IconDisable");
            }

            // Only the first icon with a matching skill type is toggled.
            LeaderBuffIcon tIcon = MyBattleView.BuffIconList.Find(y => y.SkillType == LeaderData.eType);
            if (tIcon != null)
            {
                tIcon.gameObject.SetActive(bActive);
            }
        }

        /// <summary>
        /// The counter lives per side on GameBattleMode, so every skill instance on that side reads
        /// and writes one shared value.
        /// </summary>
        protected int Counter { get { return IsPlayerSkill ? MyBattleMode.PlayerLeaderData.Counter : MyBattleMode.EnemyLeaderData.Counter; } }

        protected void CounterPlus()
        {
            if (IsPlayerSkill)
            {
                MyBattleMode.PlayerLeaderData.Counter++;
            }
            else
            {
                MyBattleMode.EnemyLeaderData.Counter++;
            }
        }

        protected void CounterMinus()
        {
            if (IsPlayerSkill)
            {
                MyBattleMode.PlayerLeaderData.Counter--;
            }
            else
            {
                MyBattleMode.EnemyLeaderData.Counter--;
            }
        }

        protected void SetCounter(int inCount)
        {
            if (IsPlayerSkill)
            {
                MyBattleMode.PlayerLeaderData.Counter = inCount;
            }
            else
            {
                MyBattleMode.EnemyLeaderData.Counter = inCount;
            }
        }

        /// <summary>
        /// 取得隊長資料
        /// </summary>
        /// <returns></returns>
        protected FighterCommander GetTeamLeader()
        {
            // Picks the leader out of this side's fighter list through BattleHelper.
            return BattleHelper.GetTeamLeader(GetFighters());
        }

        protected List<FighterCommander> GetFighters()
        {
            // Chooses the player or enemy list by IsPlayerSkill; MyBattleMode must be set.
            return IsPlayerSkill ? MyBattleMode.PlayerFighters : MyBattleMode.EnemyFighters;
        }

        /// <summary>
        /// 改變隊長原本的主動技能
        /// </summary>
        private void ChangeLeaderActiveSkill()
        {
            // Only the first talent with Initiative startup is replaced by the skill in
            // LeaderData, and that skill also becomes the active skill; a leader with no
            // Initiative talent is left unchanged.
            FighterCommander tFighter = GetTeamLeader();
            
            for (int i = 0; i < tFighter.Talents.Count; i++)
            {
                if (tFighter.Talents[i].SkillStartup == E_Skill_Startup.Initiative)
                {
                    tFighter.Talents[i] = LeaderData.SkillData;
                    tFighter.ActiveSkill = LeaderData.SkillData;
                    break;
                }
            }
        }

        /// <summary>
        /// 為自己顯示整隊hint
        /// </summary>
        protected void ShowHintTextAll()
        {
            if (MyBattleView == null)
            {
                return;
            }
            
            // The hint text is a format string whose {0} receives GetValue(); for example, a
            // template "+{0}%" with a first parameter of 15 shows "+15%".
            string tText = ManagerData.GameData.GetLeaderSkillHintText(LeaderType);

            if (string.IsNullOrEmpty(tText))
            {
                return;
            }
     
            tText = string.Format(tText, GetValue());
            // Only fighters returned by PickAvailableFighter get the hint and the skill's effect.
            List<FighterCommander> tFighters = BattleHelper.PickAvailableFighter(GetFighters());

            for (int i = 0; i < tFighters.Count; i++)
            {
                MyBattleView.ShowFighterHint(tFighters[i], tText);
                BattleHelper.PlayEffectOnFighter(tFighters[i], LeaderType);
            }
        }
    }
}
