/*
 * Runs one battle fighter: its stats and the buffs and debuffs that modify them, its AP gauge
 * (Mp), its charge timer, and the coroutines that animate and resolve its attacks. SetInfo loads a
 * character and starts ProcessSetInfo, which computes stats, rebuilds the buff maps and
 * initialises the Spine skeleton. Once ChargeBattleTime reports the timer full, OnAttack queues
 * skill IDs in AttackOrder and ProcessAttack plays them one by one, choosing targets through
 * SelectSkillTargets. Skeleton animation events call back into ReceiveAttackEvent and
 * ReceiveProjectileEvent, which spawn effects and apply damage through UpdateHitPoint on each
 * target; NotifyAttackEvent then closes the turn. OnStartRound and OnEndRound tick debuffs, buffs
 * and their round counters, and the private events let UI and other fighters react. The static
 * BattlePositionData and the two last-target fields are shared by every fighter, so
 * SetBattlePositionData must run before any movement or projectile code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex
{
    /// <summary>
    /// Unity adds a FighterBehavior automatically when this component is attached; Awake fetches it
    /// into MyBehavior, and every animation and movement call goes through it.
    /// </summary>
    [RequireComponent(typeof(FighterBehavior))]
    public class FighterCommander : MonoBehaviour
    {
        //Fly Flags
        public bool IsFriend = false;
        /// <summary>
        /// IsBoss is only read by IsCurrentTargetBoss and IsFinalTargetHaveBoss. IsTeamLeader is
        /// copied into BaseInfo.IsLeader each time SetInfo runs.
        /// </summary>
        public bool IsBoss = false;
        public bool IsTeamLeader = false;

        /// <summary>
        /// Shader property names written on the skeleton renderer's material: the fade value drives
        /// the hit flash and the Disable reset, and the colour drives the Invisible tint.
        /// </summary>
        private static string strMatFade = "_TextureFade";
        private static string strMatColor = "_Color";

        #region Status Functions
        public bool IsDead { get { return bDead; } }
        public bool IsDying { get { return bDying; } }
        public bool IsAttacking { get { return bAttacking; } }
        public bool IsReadyAtk { get { return bReadyAtk; } }
        public bool IsSkillAtk { get { return bSkillAtk; } }
        public bool IsCritical { get { return bCritical; } }
        public bool IsRunning { get { return bRunning; } }
        public bool IsIdiot { get { return bIdiot; } }
        /// <summary>
        /// IsPassive reports bTalentSkill, which is true while a non-normal, non-active skill
        /// (talent or enemy AI skill) is being performed.
        /// </summary>
        public bool IsPassive { get { return bTalentSkill; } }
        public bool IsEmpty { get { return bEmpty; } }
        public bool IsLastAtkSkill { get { return bLastAtkSkill; } }
        public bool IsComboAtk { get { return bComboAtk; } }
        public eBattleType BattleType { get; protected set; }
        /// <summary>
        /// AddAngryValue and LaunchActiveSkill return at once when this is false, so a fighter with
        /// no enabled active skill never gains or spends AP.
        /// </summary>
        public bool HaveActiveSkill { get { return ActiveSkill.Enable; } }
        public bool IsPlayer { get { return MySide == E_Side.Player; } }

        public SkeletonAnimation SkeletonAnim { get { return SKAnim; } }
        public Renderer SkeletonRenderer { get { return _skComp; } }
        public float BoundX { get { return meshBoundX; } }
        public float BoundY { get { return meshBoundY; } }
        public float BoundSizeY { get { return meshSizeY; } }
        public float BoundSizeX { get { return meshSizeX; } }
        public Transform GetTransform() { return MyTransform; }
        public float NowChargeTime { get { return curChargeTime; } }
        public int MyRound { get { return mRound; } }
        public bool UseEnemyAI { get; protected set; }
        /// <summary>
        /// Static and shared by every fighter. It stays unset until SetBattlePositionData is
        /// called, and movement, projectile and rotation code all read it.
        /// </summary>
        public static FighterPositionData PositionData { get { return BattlePositionData; } }
        /// <summary>
        /// Leader-skill bonuses in the PlusBuff getters compare this fighter's own LeaderData type
        /// against the bonus kind before adding that bonus.
        /// </summary>
        public eLeaderSkill LeaderType { get { return LeaderData.eType; } }

        /// <summary>
        /// Toggles CheatSuperMan. While it is set, UpdateHitPoint clamps Hp to a minimum of 1
        /// instead of 0, so the fighter cannot drop to zero HP.
        /// </summary>
        public void SetSuperManCheat()
        {
            CheatSuperMan = !CheatSuperMan;
        }

        public void SetSuperManCheat(bool bActive)
        {
            CheatSuperMan = bActive;
        }

        /// <summary>
        /// Toggles CheatWoodMan. While it is set, OnAttack takes the same path as a disabled
        /// fighter: it plays ProcessDebuff and ends the turn without attacking.
        /// </summary>
        public void SetWoodManCheat()
        {
            CheatWoodMan = !CheatWoodMan;
        }

        public void SetWoodManCheat(bool bActive)
        {
            CheatWoodMan = bActive;
        }
        #endregion

        #region Event Declare
        /// <summary>
        /// Each event is private and has an Add and Remove pair. Every raise site checks the event
        /// for null first, because any of them may have no subscribers.
        /// </summary>
        private event DelegateFighterAction AttackEvent;
        public void AddOnAttackEvent(DelegateFighterAction inEvent) { AttackEvent += inEvent; }
        public void RemoveOnAttackEvent(DelegateFighterAction inEvent) { AttackEvent -= inEvent; }

        private event DelegateFighterAction DeadEvent;
        public void AddOnDeadEvent(DelegateFighterAction inEvent) { DeadEvent += inEvent; }
        public void RemoveOnDeadEvent(DelegateFighterAction inEvent) { DeadEvent -= inEvent; }

        private event DelegateHitPointChanged HitPointEvent;
        public void AddHitPointEvent(DelegateHitPointChanged inEvent) { HitPointEvent += inEvent; }
        public void RemoveHitPointEvent(DelegateHitPointChanged inEvent) { HitPointEvent -= inEvent; }

        private event DelegateAngryChanged AngryEvent;
        public void AddAngryEvent(DelegateAngryChanged inEvent) { AngryEvent += inEvent; }
        public void RemoveAngryEvent(DelegateAngryChanged inEvent) { AngryEvent -= inEvent; }

        private event DelegateFighterAction SkillStartEvent;
        public void AddOnSkillEvent(DelegateFighterAction inEvent) { SkillStartEvent += inEvent; }
        public void RemoveOnSkillEvent(DelegateFighterAction inEvent) { SkillStartEvent -= inEvent; }

        private event DelegateFighterAction SkillEndEvent;
        public void AddSkillEndEvent(DelegateFighterAction inEvent) { SkillEndEvent += inEvent; }
        public void RemoveSkillEndEvent(DelegateFighterAction inEvent) { SkillEndEvent -= inEvent; }

        private event DelegateFighterBuff AddBuffEvent;
        public void AddAddBuffEvent(DelegateFighterBuff inEvent) { AddBuffEvent += inEvent; }
        public void RemoveAddBuffEvent(DelegateFighterBuff inEvent) { AddBuffEvent -= inEvent; }

        private event DelegateFighterBuff RemoveBuffEvent;
        public void AddRemoveBuffEvent(DelegateFighterBuff inEvent) { RemoveBuffEvent += inEvent; }
        public void RemoveRemoveBuffEvent(DelegateFighterBuff inEvent) { RemoveBuffEvent -= inEvent; }

        private event DelegateFighterAction ProertyEvent;
        public void AddPropertyEvent(DelegateFighterAction inEvent) { ProertyEvent += inEvent; }
        public void RemovePropertyEvent(DelegateFighterAction inEvent) { ProertyEvent -= inEvent; }

        private event DelegateFighterAction TalentSkillEvent;
        public void AddTalentSkillEvent(DelegateFighterAction inEvent) { TalentSkillEvent += inEvent; }
        public void RemoveTalentSkillEvent(DelegateFighterAction inEvent) { TalentSkillEvent -= inEvent; }

        private event DelegateSkillBuffNotify BuffNotifyEvent;
        public void AddSkillBuffEvent(DelegateSkillBuffNotify inEvent) { BuffNotifyEvent += inEvent; }
        public void RemoveSkillBuffEvent(DelegateSkillBuffNotify inEvent) { BuffNotifyEvent -= inEvent; }

        private event DelegateFighterAction IdiotEvent;
        public void AddIdiotEvent(DelegateFighterAction inEvent) { IdiotEvent += inEvent; }
        public void RemoveIdiotEvent(DelegateFighterAction inEvent) { IdiotEvent -= inEvent; }

        private event DelegateFighterAction LaunchSkillEvent;
        public void AddLaunchSkillEvent(DelegateFighterAction inEvent) { LaunchSkillEvent += inEvent; }
        public void RemoveLaunchSkillEvent(DelegateFighterAction inEvent) { LaunchSkillEvent -= inEvent; }

        private event DelegateFighterAction LastAttackEvent;
        public void AddLastAttackEvent(DelegateFighterAction inEvent) { LastAttackEvent += inEvent; }
        public void RemoveLastAttackEvent(DelegateFighterAction inEvent) { LastAttackEvent -= inEvent; }

        private event DelegateFighterAction ReviveEvent;
        public void AddReviveEvent(DelegateFighterAction inEvent) { ReviveEvent += inEvent; }
        public void RemoveReviveEvent(DelegateFighterAction inEvent) { ReviveEvent -= inEvent; }

        /// <summary>
        /// Drops every subscriber list when the GameObject is destroyed, so this fighter stops
        /// holding references to UI or teammate handlers that registered with it.
        /// </summary>
        private void OnDestroy()
        {
            AttackEvent = null;
            DeadEvent = null;
            HitPointEvent = null;
            AngryEvent = null;
            SkillStartEvent = null;
            SkillEndEvent = null;
            AddBuffEvent = null;
            RemoveBuffEvent = null;
            ProertyEvent = null;
            TalentSkillEvent = null;
            BuffNotifyEvent = null;
            IdiotEvent = null;
            LaunchSkillEvent = null;
            LastAttackEvent = null;
            ReviveEvent = null;
        }
        #endregion

        #region Serialize Data
        public unitCharacter BaseInfo;  //角色基礎資訊
        public E_Side MySide = E_Side.Player;   //角色的陣營

        public eCharacterSize MySize;
        public eCreatureType MyCreatureType;
        public E_Property Property = E_Property.Physical;   //角色的屬性
        public ECharMood MyMood;    //角色的性格為何

        /// <summary>
        /// Hp is clamped by UpdateHitPoint to the range from 0 (or 1 with CheatSuperMan) up to
        /// TempTotalHP.
        /// </summary>
        public int Hp;  //角色目前的Hp
        /// <summary>
        /// Mp is the AP gauge. ProcessAddAngryValue clamps it to 0 to 100, and a value of 100
        /// counts as full for every active-skill check.
        /// </summary>
        public int Mp;  //角色目前的ap
        public int MpSpeed; //角色ap表的速度
        /// <summary>
        /// ATBSpeed is the base charge rate. MySpeedPlusBuff applies buffs to it and clamps the
        /// result to 0 to 100 before ChargeBattleTime multiplies by it.
        /// </summary>
        public int ATBSpeed;    //角色ATB表的速度
        public int Atk; //角色整體加算後的Atk
        public int Def; //角色整體加算後的Def
        public int HitRate; //角色整體加算後的命中機率
        public int EvasionRate; //角色整體加算後的閃避機率
        public int CriticalRate;    //角色整體加算後的爆擊機率

        public unitEquip EquipInfo; //角色目前使用裝備為何

        /// <summary>
        /// A fighter is marked dying when HpRate is at or below this value. For example, 300 of
        /// 1000 HP gives 0.3, which counts as dying and plays the Weak idle.
        /// </summary>
        public static float sWeakThreshold = 0.3F;   //角色瀕死的Hp機率
        public static float ShowSkillTextDuration = 1.0F;    //放出技能時顯示技能名稱的時間

        public baseSkill NormalAttack = new baseSkill();    //普通攻擊
        public baseSkill ActiveSkill = new baseSkill();    //主動技能
        public baseSkill NowSkill;   //目前攻擊所使用的技能
        public List<baseSkill> Talents = new List<baseSkill>();  //才能技
        public int NormalAttackID;
        #endregion

        #region Private Data
        int CurAtkCount = 0;
        /// <summary>
        /// AttackCount is the number of attack events in the current skill animation, read from the
        /// skeleton in ProcessAttack. CurAtkCount counts events received, and damage resolves only
        /// when the two are equal.
        /// </summary>
        int AttackCount = 1;    //普通攻擊會有幾Hit的值，Insert auto create
        CriticalInfo CriticalData;
        AttackInfo AttackOrder;
        CosplayAbility CosplayBuff;
        SkeletonAnimation SKAnim;
        Renderer _skComp;
        /// <summary>
        /// The renderer's resting sorting order. It is captured in Awake and restored by
        /// SetSortOrder(true) after a forward move has raised the fighter above its target.
        /// </summary>
        public int _orinSortOrder;

        MeshFilter FighterMesh;

        float meshBoundX;
        float meshBoundY;
        float meshSizeY;
        public float meshSizeX;
        float CharScale = 1;

        public ArtSources Sources = new ArtSources();  //角色的Art資訊與模組
        #endregion

        #region Effect and Visible Anchors
        public ParticleSystem SkillBoostVFX;   //當開始技能畫面時的粒子特效
        public GameObject SkillReadyVFX;   //蓄力到可使用技能時出現的特效
        public GameObject ChargeVFX;    //攻擊時的特效
        public GameObject Highlight;    //攻擊時角色腳下出現的高亮光
        public TweenScale HighlightTween;   //高亮光的Tween動畫

        public GameObject ApMaxVfx;    //AP滿時的VFX    
        public GameObject DeadVfx;    //死亡時特效
        public GameObject VfxHangUp;
        #endregion

        #region Private Data
        FighterBehavior MyBehavior;
        Transform MyTransform;
        /// <summary>
        /// Accumulated ATB charge. The fighter may act once it reaches 100. ResetChargetTime sets
        /// it back to 0, which OnAttack does on every non-combo attack.
        /// </summary>
        float curChargeTime = 0;    //目前為止ATB蓄力的累積時間
        float mJumpDuration = 0.5F;
        bool bDead = false; //角色是否死亡
        bool bDying = false;    //角色是否瀕死
        bool bAttacking = false;    //角色是否在攻擊狀態
        bool bReadyAtk = false; //角色是否蓄力完全(可攻擊)
        bool bSkillAtk = false; //角色是否使用主動技能(必殺技)
        bool bCritical = false; //普通攻擊是否Critical
        bool bRunning = false;  //角色是否Running動畫
        bool bIdiot = false;    //角色這回合是否變成呆瓜
        bool bTalentSkill = false;  //角色這回合是否使用Passive動畫
        bool bEmpty = false;    //角色欄位是否為空(fixed form數量)
        bool bLastAtkSkill = false; //角色最後Atk技能是否為Active
        bool bComboAtk = false; //角色是否使用Combo技能
        /// <summary>
        /// Counts OnAttack calls. It is reset to 0 only in ProcessSetInfo, not at round start.
        /// </summary>
        public int AttackCountRound = 0;   //回合內後復攻幾次
        int mRound = 0; //角色進入戰鬥的回合次數
        public unitAI AIInfo = null;
        /// <summary>
        /// Scratch result of ApplyEnemyAI. It is re-initialised on every call and then read by
        /// OnAttack for the skill list and the specified target.
        /// </summary>
        EnemyAIModule TempAIModule;
        /// <summary>
        /// Life-steal accumulated over all targets during ReceiveAttackEvent. ProcessAttack heals
        /// it back after each skill entry and then sets it to 0.
        /// </summary>
        int BloodSuckNumber = 0;    //吸血數值

        /// <summary>
        /// Both lists are assigned from outside this class and start null. SelectSkillTargets,
        /// Fascination, Register/UnRegisterTeammateEvent and the AI code all read them.
        /// </summary>
        public List<FighterCommander> TeamList = null;  //角色自己是哪一方的列表
        public List<FighterCommander> EnemyList = null; //角色敵對方的列表
        public FighterCommander CurrentTarget = null;   //Normal Atk的目標
        /// <summary>
        /// ProkedTarget is set when a Provoke debuff lands and GuardTarget when a Guard buff lands.
        /// SpeficyTarget is chosen afresh on every OnAttack.
        /// </summary>
        public FighterCommander ProkedTarget = null;
        public FighterCommander GuardTarget = null;
        public FighterCommander SpeficyTarget = null;
        /// <summary>
        /// When true, only the normal attack is queued and SelectSkillTargets must use
        /// SpeficyTarget whatever its side. Combo, Fascination and Provoke all set it.
        /// </summary>
        bool IsForceChangeTarget = false;
        public List<FighterCommander> FinalTargetList = null;

        static FighterPositionData BattlePositionData; //BattleManager的位置/節點資訊
        /// <summary>
        /// Static, one slot per side. ProcessAttack records the most recent single, opposing target
        /// here, and ClearLastAttackFighter empties both slots.
        /// </summary>
        public static FighterCommander LastPlayerTarget = null; //上次我方攻擊的目標
        public static FighterCommander LastEnemyTarget = null;  //上次敵方攻擊的目標
        #endregion

        #region Game Data
        public LeaderSkillData LeaderData;   //Team Leader需要使用的資料
        /// <summary>
        /// The maps are keyed by effect kind, so a fighter holds at most one buff and one debuff of
        /// each kind. Re-applying a kind only changes its remaining rounds.
        /// </summary>
        public Dictionary<E_SkillKind_Target,SkillBuff> BuffMap = null;    //角色目前身上Buff
        public Dictionary<E_SkillKind_Target, SkillBuff> DeBuffMap = null;    //角色目前身上DeBuff
        #endregion
        
        #region Cheat Data
        public bool CheatSuperMan = false;  //金鋼身
        public bool CheatWoodMan = false;   //木頭人
        /// <summary>
        /// Max HP used for the Hp clamp, heal caps and HpRate. ProcessSetInfo raises it to at least
        /// 1, so HpRate never divides by zero.
        /// </summary>
        public int TempTotalHP = 0; //接管的Total HP
        #endregion

        #region Call By Engine(Cycle)
        /// <summary>
        /// Caches the components, then turns every effect object off so a freshly spawned fighter
        /// shows no charge, skill, AP or death effects.
        /// </summary>
        void Awake()
        {
            MyBehavior = GetComponent<FighterBehavior>();
            MyTransform = transform;
            SKAnim = GetComponentInChildren<SkeletonAnimation>();
            if(SKAnim != null)
            {
                // The renderer is looked up under the skeleton's GameObject. Sort-order and
                // material helpers later use it without a null check.
                _skComp = SKAnim.GetComponentInChildren<Renderer>();
                if(_skComp != null)
                {
                    _orinSortOrder = _skComp.sortingOrder;
                }
            }
            FighterMesh = GetComponentInChildren<MeshFilter>();
            CriticalData = new CriticalInfo();
            AttackOrder = new AttackInfo();
            SetSkillReady(false);
            SetSkillBoost(false);
            SetChargeEffect(false);
            SetHighlightEffect(false);
            SetApMaxEffect(false);
            SetDeadEffect(false);
        }
        #endregion

        #region Extra Works
        /// <summary>
        /// Returns true once the charge is full. The full check comes before the add, so the frame
        /// that crosses 100 still returns false. For example, speed 50, rate 1 and deltaTime 0.02
        /// add 1 per frame. A speed of 0 never charges.
        /// </summary>
        public bool ChargeBattleTime(float fRate = 1F)
        {
            if(curChargeTime >= 100F)
                return true;
            curChargeTime += Time.deltaTime * MySpeedPlusBuff * fRate;
            return false;
        }

        /// <summary>
        /// Enters the looping Charge pose once. It does nothing when already ready, or while Freeze
        /// or Disable stops animation.
        /// </summary>
        public void PlayChargeAction()
        {
            if(!bReadyAtk && !CheckStopAnim())
            {
                bReadyAtk = true;
                MyBehavior.PlayAction(E_Anim.Charge, true);
            }
        }

        void ResetChargetTime()
        {
            curChargeTime = 0;
            bReadyAtk = false;
        }

        /// <summary>
        /// Also clears bDead and bEmpty, so SetInfo reuses a slot that SetVaild(false) or a
        /// previous death had marked.
        /// </summary>
        void ResetFlags()
        {
            bDead = bDying = bReadyAtk = bAttacking = bSkillAtk = bCritical = bRunning = bIdiot = bTalentSkill = bEmpty = bLastAtkSkill = bComboAtk = false;
        }

        /// <summary>
        /// Turning a slot off also marks it dead and empty, so Revive refuses it and
        /// RecoverNormalAnimation treats it as dead.
        /// </summary>
        public void SetVaild(bool bValid)
        {
            this.gameObject.SetActive(bValid);
            if(!bValid)
            {
                bDead = true;
                bEmpty = true;
            }
        }

        /// <summary>
        /// The GameObject must be active before StartCoroutine runs at the end, because Unity
        /// cannot start a coroutine on an inactive object. SetVaild(true) therefore comes first,
        /// and ResetFlags then undoes the dead and empty marks.
        /// </summary>
        public void SetInfo(unitCharacter _info, unitEquip _equip = null)
        {
            BaseInfo = _info;
            // A missing equipment record is replaced with an empty unitEquip, so the Total*
            // getters and Property always have something to read.
            EquipInfo = _equip != null ? _equip : new unitEquip();
            SetVaild(true);
            ResetChargetTime();
            ResetFlags();
            #region Set Field
            Property = EquipInfo.Property;
            // Property comes from equipment, and None falls back to Physical.
            if(Property == E_Property.None)
                Property = E_Property.Physical;
            MyMood = BaseInfo.Mood;
            // NormalAttack and NowSkill start as the same skill.
            NormalAttack = this.NowSkill = BaseInfo.NewNormalAttack;
            NormalAttackID = BaseInfo.NormalAttackID;
            BaseInfo.IsLeader = IsTeamLeader;
            // Players and enemies draw from different talent lists on the same character record.
            Talents = IsPlayer ? BaseInfo.TalentsForPlayer : BaseInfo.TalentsForEnemy;
            #endregion
            // Unity runs the coroutine at once up to its first yield. Stats, buff maps and
            // skeleton setup are therefore done before SetInfo returns, while bounds and jump
            // duration arrive a second later.
            this.StartCoroutine(ProcessSetInfo());
        }

        IEnumerator ProcessSetInfo()
        {
            AttackCountRound = 0;
            // FinalTargetList must already hold a list here, because it is cleared rather than
            // created.
            FinalTargetList.Clear();
            CurrentTarget = null;
            ProkedTarget = null;
            GuardTarget = null;
            #region Pick Active Skill
            // The first Initiative talent in list order becomes ActiveSkill. If no talent is
            // Initiative, ActiveSkill keeps whatever value it held before.
            for(int i = 0; i < Talents.Count; i++)
            {
                baseSkill cur = Talents[i];
                if(cur.SkillStartup == E_Skill_Startup.Initiative)
                {
                    ActiveSkill = Talents[i];
                    break;
                }
            }
            #endregion
            #region Buff Data
            // The maps are created on the first setup and only emptied on later ones, so
            // subscribers and references to the map objects survive a SetInfo.
            if(BuffMap == null)     BuffMap   = new Dictionary<E_SkillKind_Target, SkillBuff>();
            if(DeBuffMap == null)   DeBuffMap = new Dictionary<E_SkillKind_Target, SkillBuff>();
            ClearAllBuff();
            #endregion
            #region Body Set
            baseSpineModule b = BaseInfo.Module;
            // A module data name containing "(R)" makes FighterBehavior use the right-facing
            // skeleton data.
            bool bReverseData = b.sData.Contains("(R)");
            MyBehavior.SetRightSkeletonData(bReverseData);
            #endregion
            #region Attr Set
            // Hp starts at full. If TotalHP is 0, the max is forced to 1 while Hp stays 0.
            Hp          = TempTotalHP = TotalHP;
            Atk         = TotalATK;
            Def         = TotalDEF;
            if(TempTotalHP == 0)
                TempTotalHP = 1;
            // AP always restarts at 0 for a newly loaded character.
            Mp          = 0;
            MpSpeed     = BaseInfo.Angry;
            ATBSpeed    = BaseInfo.Speed;
            HitRate     = BaseInfo.HitRate;
            EvasionRate = BaseInfo.EvasionRate;
            CriticalRate= BaseInfo.CriticalRate;

            MySize          = BaseInfo.MySize;
            MyCreatureType  = BaseInfo.CreatureType;

            Sources     = unitCharacterHelper.CosplayArtSource(BaseInfo);
            CosplayBuff = unitCharacterHelper.CosplayBuff(BaseInfo);
            #endregion
            #region Skeleton Alive If Exist
            /* SkeletonAnimation使用ManagedMonoBehavior做為LateUpdate/Update/FixedUpdate的callback地點，所以必須使用
             * SKAnim.Clear()清空模組，否則前一個character的animation會維持在沿用的物件上
             */
            if(SKAnim.skeletonDataAsset != null)
                SKAnim.Clear();
            // Init loads the costume's skeleton and skin. The two callbacks mean the animation's
            // attack and projectile events call ReceiveAttackEvent and ReceiveProjectileEvent on
            // this fighter.
            SKAnim.Init(Sources.Module.SData, Sources.Module.SkinName);
            SKAnim.SetAtkEvent(ReceiveAttackEvent);
            SKAnim.SetProjectileEvent(ReceiveProjectileEvent);
            // The player side is drawn as the left side.
            SKAnim.IsLeftSide = IsPlayer ? true : false;
            #endregion
            #region Body Refine Process
            // The one-second wait gives the new skeleton time to build its mesh. RefreshBound
            // returns without change while the mesh bounds are still empty.
            yield return new WaitForSeconds(1.0F);
            RefreshBound();
            // The jump clip length is cached for GetMovingDuration, which sizes forward and
            // backward jump moves.
            mJumpDuration = SKAnim.GetAnimationDuration(ManagerInfo.Animation(E_Anim.Jump));
            #endregion
            yield return 0;
        }
        #endregion

        #region Part Party Attr Status
        /// <summary>
        /// Final HP equals base HP plus the equipment's FinalHP. For example, base 1000 and
        /// equipment 200 give 1200.
        /// </summary>
        public int TotalHP
        {
            get
            {
                int iTempFinalValue = 0;
                iTempFinalValue += BaseHp + (EquipInfo != null ? EquipInfo.FinalHP : 0);
                return iTempFinalValue;
            }
        }

        /// <summary>
        /// Players read BaseHP and enemies read HPforEnemy at their GrowClass. The costume bonus
        /// and the leader-skill bonus are both computed from the unmodified iBaseValue, so they add
        /// together rather than compound.
        /// </summary>
        public int BaseHp
        {
            get
            {
                int iBaseValue = IsPlayer ? BaseInfo.BaseHP : BaseInfo.HPforEnemy(BaseInfo.GrowClass);
                int iTempValue = iBaseValue;

                if(CosplayBuff != null) iTempValue += BattleHelper.TransferValueAmount(iBaseValue, CosplayBuff.HpRate, E_Skill_Amount.Percent);

                //Leader Skill
                iTempValue += Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.AddBaseHp, this, iBaseValue, IsPlayer);

                return iTempValue;
            }
        }

        /// <summary>
        /// Float ratio of current to max HP. It feeds bDying, and CheckIsFullAp and similar checks
        /// build on the same fields.
        /// </summary>
        public float HpRate { get { return (float)Hp / (float)TempTotalHP; } }

        /// <summary>
        /// Final attack equals base attack plus the equipment's FinalAtk, the same pattern as
        /// TotalHP.
        /// </summary>
        public int TotalATK
        {
            get
            {
                int iTempFinalValue = 0;
                iTempFinalValue += BaseATK + (EquipInfo != null ? EquipInfo.FinalAtk : 0);
                return iTempFinalValue;
            }
        }

        /// <summary>
        /// Same layering as BaseHp: base value by side, plus the costume attack bonus and the
        /// AddBaseAttack leader skill, each taken from the raw base.
        /// </summary>
        public int BaseATK
        {
            get
            {
                int iBaseValue = IsPlayer ? BaseInfo.BaseAtk : BaseInfo.AtkforEnemy(BaseInfo.GrowClass);
                int iTempValue = iBaseValue;
                if(CosplayBuff != null) iTempValue += BattleHelper.TransferValueAmount(iBaseValue, CosplayBuff.AttackRate, E_Skill_Amount.Percent);

                //Leader Skill
                iTempValue += Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.AddBaseAttack, this, iBaseValue, IsPlayer);

                return iTempValue;
            }
        }

        /// <summary>
        /// Final defence equals base defence plus the equipment's FinalDef.
        /// </summary>
        public int TotalDEF
        {
            get
            {
                int iTempFinalValue = 0;
                iTempFinalValue += BaseDEF + (EquipInfo != null ? EquipInfo.FinalDef : 0);
                return iTempFinalValue;
            }
        }

        /// <summary>
        /// Same layering as BaseHp and BaseATK, using the costume defence rate and the
        /// AddBaseDefence leader skill.
        /// </summary>
        public int BaseDEF
        {
            get
            {
                int iBaseValue = IsPlayer ? BaseInfo.BaseDef : BaseInfo.DefforEnemy(BaseInfo.GrowClass);
                int iTempValue = iBaseValue;
                if(CosplayBuff != null) iTempValue += BattleHelper.TransferValueAmount(iBaseValue, CosplayBuff.DefenceRate, E_Skill_Amount.Percent);

                //Leader Skill
                iTempValue += Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.AddBaseDefence, this, iBaseValue, IsPlayer);

                return iTempValue;
            }
        }
        #endregion
        
        #region Part Skill&Buff Status
        /// <summary>
        /// ATK buffs and debuffs scale BaseATK, while TotalATK buffs and debuffs and Depressed
        /// scale the current Atk. All of them are summed into add and minus before being applied to
        /// Atk.
        /// </summary>
        public int TotalATKPlusBuff
        {
            get
            {
                int add = 0, minus = 0, clamp = 0;
                if(IsBuffExist(E_SkillKind_Target.ATK))
                {
                    SkillBuff Buff = BuffMap[E_SkillKind_Target.ATK];
                    int value = Buff.BuffValue;
                    add += BattleHelper.TransferValueAmount(BaseATK, value, Buff.eAmount);
                }
                if(IsBuffExist(E_SkillKind_Target.TotalATK))
                {
                    SkillBuff Buff = BuffMap[E_SkillKind_Target.TotalATK];
                    int value = Buff.BuffValue;
                    add += BattleHelper.TransferValueAmount(Atk, value, Buff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.ATK))
                {
                    SkillBuff Debuff = DeBuffMap[E_SkillKind_Target.ATK];
                    int value = Debuff.BuffValue;
                    minus += BattleHelper.TransferValueAmount(BaseATK, value, Debuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.TotalATK))
                {
                    SkillBuff DeBuff = DeBuffMap[E_SkillKind_Target.TotalATK];
                    int value = DeBuff.BuffValue;
                    minus += BattleHelper.TransferValueAmount(Atk, value, DeBuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.Depressed))
                {
                    SkillBuff DeBuff = DeBuffMap[E_SkillKind_Target.Depressed];
                    int value = DeBuff.BuffValue;
                    minus += BattleHelper.TransferValueAmount(Atk, value, DeBuff.eAmount);
                }

                if(this.LeaderType == eLeaderSkill.UseItemPlusAtk)
                {
                    int iTemp = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.UseItemPlusAtk, IsPlayer);
                    add += BattleHelper.TransferValueAmount(this.BaseATK, iTemp, E_Skill_Amount.Percent);
                }
                // Mathf.Clamp(clamp, 0, clamp) returns 0 for a negative total and the total
                // otherwise. For example, Atk 500 with add 50 and minus 600 gives -50, which
                // becomes 0.
                clamp = Atk + add - minus;
                return Mathf.Clamp(clamp, 0, clamp);
            }
        }

        /// <summary>
        /// Mirrors TotalATKPlusBuff for defence: DEF entries scale BaseDEF, while TotalDEF and
        /// Depressed entries scale Def.
        /// </summary>
        public int TotalDEFPlusBuff
        {
            get
            {
                int add = 0, minus = 0, clamp = 0;
                if(IsBuffExist(E_SkillKind_Target.DEF))
                {
                    SkillBuff Buff = BuffMap[E_SkillKind_Target.DEF];
                    int value = Buff.BuffValue;
                    add += BattleHelper.TransferValueAmount(BaseDEF, value, Buff.eAmount);
                }
                if(IsBuffExist(E_SkillKind_Target.TotalDEF))
                {
                    SkillBuff Buff = BuffMap[E_SkillKind_Target.TotalDEF];
                    int value = Buff.BuffValue;
                    add += BattleHelper.TransferValueAmount(Def, value, Buff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.DEF))
                {
                    SkillBuff Debuff = DeBuffMap[E_SkillKind_Target.DEF];
                    int value = Debuff.BuffValue;
                    minus += BattleHelper.TransferValueAmount(BaseDEF, value, Debuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.TotalDEF))
                {
                    SkillBuff DeBuff = DeBuffMap[E_SkillKind_Target.TotalDEF];
                    int value = DeBuff.BuffValue;
                    minus += BattleHelper.TransferValueAmount(Def, value, DeBuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.Depressed))
                {
                    SkillBuff DeBuff = DeBuffMap[E_SkillKind_Target.Depressed];
                    int value = DeBuff.BuffValue;
                    minus += BattleHelper.TransferValueAmount(Def, value, DeBuff.eAmount);
                }
                // A Disable debuff's value goes into add, so it raises defence rather than
                // lowering it.
                if(IsDebuffExist(E_SkillKind_Target.Disable))
                {
                    SkillBuff DeBuff = DeBuffMap[E_SkillKind_Target.Disable];
                    int value = DeBuff.BuffValue;
                    add += BattleHelper.TransferValueAmount(Def, value, DeBuff.eAmount);
                }

                if(this.LeaderType == eLeaderSkill.DefUpByKind)
                {
                    int iTemp = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.DefUpByKind, IsPlayer);
                    add += BattleHelper.TransferValueAmount(this.BaseDEF, iTemp, E_Skill_Amount.Percent);
                }

                // Floored at 0 with no upper cap, the same as the attack total.
                clamp = Def + add - minus;
                return Mathf.Clamp(clamp, 0, clamp);
            }
        }

        /// <summary>
        /// AP gain rate after buffs, floored at 0 with no cap. A hit target gains this much AP per
        /// hit, and the attacker gains twice this after a normal attack round.
        /// </summary>
        public int MpSpeedPlusBuff
        {
            get
            {
                int MySpeed = MpSpeed;
                if(IsBuffExist(E_SkillKind_Target.Angry))
                {
                    var objBuff = BuffMap[E_SkillKind_Target.Angry];
                    MySpeed += BattleHelper.TransferValueAmount(MpSpeed, objBuff.BuffValue, objBuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.Angry))
                {
                    var objDeBuff = DeBuffMap[E_SkillKind_Target.Angry];
                    MySpeed -= BattleHelper.TransferValueAmount(MpSpeed, objDeBuff.BuffValue, objDeBuff.eAmount);
                }

                if(LeaderType == eLeaderSkill.AngrySpeedUpByProperty)
                {
                    int iTemp = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.AngrySpeedUpByProperty, IsPlayer);
                    MySpeed += BattleHelper.TransferValueAmount(MpSpeed, iTemp, E_Skill_Amount.Percent);
                }

                if(MySpeed < 0) MySpeed = 0;
                return MySpeed;
            }
        }

        /// <summary>
        /// Charge speed after Speed buffs and debuffs, clamped to 0 to 100. For example, ATBSpeed
        /// 80 with a buff adding 40 becomes 100.
        /// </summary>
        public int MySpeedPlusBuff
        {
            get
            {
                int MySpeed = ATBSpeed;
                if(IsBuffExist(E_SkillKind_Target.Speed))
                {
                    var objBuff = BuffMap[E_SkillKind_Target.Speed];
                    MySpeed += BattleHelper.TransferValueAmount(ATBSpeed, objBuff.BuffValue, objBuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.Speed))
                {
                    var objDeBuff = DeBuffMap[E_SkillKind_Target.Speed];
                    MySpeed -= BattleHelper.TransferValueAmount(ATBSpeed, objDeBuff.BuffValue, objDeBuff.eAmount);
                }
                return Mathf.Clamp(MySpeed, 0, 100);
            }
        }

        /// <summary>
        /// Both critical leader skills add a Unit amount, not a percent. The result is clamped to 0
        /// to 100 because ProcessAttack rolls it with RandomRange100.
        /// </summary>
        public int CriticalPlusBuff
        {
            get
            {
                int MyCriticalRate = CriticalRate;
                if(IsBuffExist(E_SkillKind_Target.CriticalRate))
                {
                    var objBuff = BuffMap[E_SkillKind_Target.CriticalRate];
                    MyCriticalRate += BattleHelper.TransferValueAmount(CriticalRate, objBuff.BuffValue, objBuff.eAmount);
                }
                if(IsDebuffExist(E_SkillKind_Target.CriticalRate))
                {
                    var objDeBuff = DeBuffMap[E_SkillKind_Target.CriticalRate];
                    MyCriticalRate -= BattleHelper.TransferValueAmount(CriticalRate, objDeBuff.BuffValue, objDeBuff.eAmount);
                }

                if(this.LeaderType == eLeaderSkill.CriticalUp)
                {
                    int iTemp = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.CriticalUp, IsPlayer);
                    MyCriticalRate += BattleHelper.TransferValueAmount(CriticalRate, iTemp, E_Skill_Amount.Unit);
                }

                if(this.LeaderType == eLeaderSkill.CriticalUpCondition)
                {
                    int iTemp = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.CriticalUpCondition, IsPlayer);
                    MyCriticalRate += BattleHelper.TransferValueAmount(CriticalRate, iTemp, E_Skill_Amount.Unit);
                }
                return Mathf.Clamp(MyCriticalRate, 0, 100);
            }
        }
        #endregion

        #region Interface Function

        #region Set Data Function
        /// <summary>
        /// A null AI turns enemy AI off but leaves any previous AIInfo in place. ApplyEnemyAI never
        /// reads it while UseEnemyAI is false.
        /// </summary>
        public void SetAI(unitAI inAI)
        {
            if(inAI == null)
            {
                UseEnemyAI = false;
                return;
            }
            AIInfo = inAI;
            UseEnemyAI = true;
        }
        #endregion

        #region Damage/Animation Processing
        /// <summary>
        /// Damage is positive and healing is negative, since Hp -= inDamage. For a heal the caller
        /// may pass either sign; the value is made absolute, capped at the missing HP, then
        /// negated.
        /// </summary>
        public void UpdateHitPoint( int inDamage, bool isHeal = false, bool isCritical = false, bool bNotify = true, bool byFighter = false)
        {
            if(isHeal)
            {
                Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.AddApByExtraHeal, this, inDamage);
                //回血吸血的Leader Skill
                if(Singleton<LeaderSkillSingleton>.Instance.IsConditionOK(eLeaderSkill.HealUpByAttacked, this, IsPlayer))
                {
                    inDamage = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.HealUpByAttacked, this, inDamage, IsPlayer);
                }
                if(Singleton<LeaderSkillSingleton>.Instance.IsConditionOK(eLeaderSkill.HealMoreHp, this, IsPlayer))
                {
                    inDamage = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.HealMoreHp, this, inDamage, IsPlayer);
                    isCritical = true;
                }

                //檢查是否已經滿Hp以及回血可允許的範圍
                int iNeedHp = TempTotalHP - Hp;     //目前可以補血到最大值的能力差為多少
                inDamage = Mathf.Abs(inDamage);
                if(inDamage > iNeedHp)  //如果目前要扣打的Hp(回血也是走扣Hp數學)大於可補血的能力差就以此能力差值當輸出傷害
                {
                    inDamage -= (inDamage - iNeedHp);
                }
                inDamage = -inDamage;   //結算計算之後的絕對值轉為回血扣血公轉，保持caller可以送入時序式的補血值(EX: 補300ex)
                // A dead fighter cannot be healed. Revive clears bDead first for exactly this
                // reason.
                if(bDead) //檢查是否已死亡是否是復活再無法回血
                {
                    return;
                }
            }
            else
            {
                //Invincible
                if(inDamage > 0 && IsBuffExist(E_SkillKind_Target.Invincible))
                {
                    inDamage = 0;
                }

                // Only hits from another fighter's attack (byFighter) can be redirected to a
                // guardian. Debuff ticks and self effects are never redirected.
                if(byFighter) inDamage = ShareDamageToGuardTarget(inDamage, isCritical);

                //Normal attack, damage
                if(Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.CantWithoutYou, this, inDamage))
                {
                    inDamage = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.CantWithoutYou, this, inDamage, IsPlayer);
                }
            }
            Hp -= inDamage;
            // Lower bound 1 with CheatSuperMan, otherwise 0. Upper bound is TempTotalHP.
            Hp = Mathf.Clamp(Hp, CheatSuperMan ? 1 : 0, TempTotalHP);

            #region Animation

            #region HitAnimation
            // Reactions play only when the fighter is not frozen or disabled, not running and not
            // attacking. Hp, the event and the death check below still run either way.
            if(CheckCouldChangeAnimation())
            {
                if(inDamage > 0)
                {
                    MyBehavior.PlayAction(isCritical ? E_Anim.BeCritHit : E_Anim.BeHit, RecoverNormalAnimation, false);
                    StartCoroutine(FlashSelf());
                }
                else if(inDamage < 0 && !bNotify) //Play buff anim
                {                
                    MyBehavior.PlayAction(E_Anim.Buff, RecoverNormalAnimation, false);
                }
                else
                {
                    // A zero-damage hit that is not a heal plays Jump. A notified heal plays
                    // nothing, as the inline note explains.
                    if(!isHeal)
                        MyBehavior.PlayAction(E_Anim.Jump, RecoverNormalAnimation, false);
                    /*
                     * inDamage < 0 且 bNotify 是由persistance skill造成的回血，弱化角色回血的特效是不必要的
                     * 額外說明，補血的Damege是必為負，因為Hp與Damage是做-=的運算
                     */
                }
            }
            #endregion

            #region Dying
            // Recomputed on every change, so healing above the threshold clears the dying state.
            bDying = HpRate <= sWeakThreshold;
            #endregion

            #region HitPoint Event
            // Listeners receive the adjusted value: negative for heals, positive for damage.
            if(HitPointEvent != null && bNotify == true)
                HitPointEvent(this, inDamage, isCritical, isHeal);
            #endregion

            #region Check Dead
            // Checked after the event, so HP listeners see the final hit before any death
            // handling.
            ProcessDead();
            #endregion

            #endregion
        }

        /// <summary>
        /// Deferred while the fighter is running or attacking. NotifyAttackEvent calls it again at
        /// the end of the turn, so a death during an attack resolves then. Only the first call with
        /// Hp at 0 or below sets bDead and raises DeadEvent.
        /// </summary>
        void ProcessDead()
        {
            if(Hp > 0)
                return;
            if(IsRunning || IsAttacking)
                return;
            if(bDead)
            {
                MyBehavior.PlayAction(E_Anim.Die, false);   //已經死亡的情況，由於ProcessDead為週期性呼叫，因此每次都需要確認一次動畫狀態。例如有延遲事件導致Death事件(HP<0)遲滯
                return ;
            }
            // Pending skill and AP effects are cleared so a fighter that dies mid-cast leaves none
            // behind. IsDead AI and passives then fire before DeadEvent.
            bDead = true;
            MyBehavior.PlayAction(E_Anim.Die, false);
            SetDeadEffect(true);
            //若死亡要將角色的表演狀態都清除，否則若是在施放時死亡或不當狀態下死亡，瀕死與AP Max VFX會殘留
            SetSkillReady(false);
            SetSkillBoost(false);
            SetApMaxEffect(false);
            AddAngryValue(-100);
            ApplyAI(E_LaunchTiming.IsDead);
            if(DeadEvent != null)
            {
                DeadEvent(this);
            }
        }

        /// <summary>
        /// 在Attack Function中有設置AnimationEvent，
        /// 也就是說施放的技能如果有延遲的特效發送，
        /// 可以發送ProjectileEvent展示
        /// </summary>
        /// <param name="strVFXcode">字串參數，包含vfx路徑，bezire曲線類型，飛行軌道類型</param>
        /// <param name="inPos">Skeleton的bone position，個別VFX的目標或生成點</param>
        /// <param name="inRot">Skeleton的bone Rotation，個別VFX的方向</param>
        public void ReceiveProjectileEvent(string strVFXcode, Vector3 inPos, Vector3 inRot, float lifetime)
        {
            // Plays one projectile effect from an animation event. A lifetime of 0 means the
            // skeleton's configured lifetime is used, divided by battle speed, while the tween
            // itself runs for the unscaled overtime.
            string strPath;
            eEffectMoveType PMvType;
            eProjectilePosition ProjectileType;
            Vector3 Target = Vector3.zero;
            float overtime = SKAnim.GetProjectileLifetime(NowSkill.SkillAnim.ToString());
            if(lifetime == 0) lifetime = overtime;
            lifetime /= BattleHelper.GetNowSpeed;
            BattleHelper.DecodeProjectileEvent(strVFXcode, out strPath, out PMvType, out ProjectileType);
            // The default case falls through to Bone: the effect spawns at the bone and tweens to
            // the target, to a side's middle point for All-range skills, or to the battle middle
            // when there is no target.
            switch(ProjectileType)
            {
                default:
                case eProjectilePosition.Bone:
                    {
                        GameObject vfx = BattleHelper.PlayEffectOnFighter(this, strPath, NowSkill.SpawnPositionType, inPos, inRot, lifetime);
                        if(vfx == null) return;
                        if(CurrentTarget != null && NowSkill.SkillTarget != E_Skill_Target.None)
                        {
                            if(NowSkill.SkillRange == E_Skill_Range.All)
                            {
                                if(NowSkill.SkillTarget == E_Skill_Target.OurSide)
                                    Target = IsPlayer ? BattlePositionData.PlayerMiddle.position : BattlePositionData.EnemyMiddle.position;
                                else
                                    Target = IsPlayer ? BattlePositionData.EnemyMiddle.position : BattlePositionData.PlayerMiddle.position;
                            }
                            else
                            {
                                Target = CurrentTarget.GetTransform().position;
                                // Single targets are aimed at a height offset derived from the
                                // target's mesh height and the skill's spawn position type.
                                Target.y += BattleHelper.GetSkillSpawnTypeOffset(CurrentTarget.BoundSizeY, NowSkill.SpawnPositionType);
                            }
                        }
                        else
                        {
                            Target = BattlePositionData.MiddlePosition.position;
                        }
                        BattleHelper.ProcessProjectileTween(vfx, inPos, Target, overtime, PMvType);
                        break;
                    }
                case eProjectilePosition.Target:
                    {
                        // One effect per final target, spawned at and tweened to that target's
                        // position.
                        for(int i = 0; i < FinalTargetList.Count; i++)
                        {
                            GameObject vfx = BattleHelper.PlayEffectOnFighter(FinalTargetList[i], strPath, NowSkill.SpawnPositionType, FinalTargetList[i].GetTransform().position, inRot, lifetime);
                            Target = FinalTargetList[i].GetTransform().position;
                            if(vfx != null)
                                BattleHelper.ProcessProjectileTween(vfx, inPos, Target, overtime, PMvType);
                        }
                        break;
                    }
                case eProjectilePosition.TargetSingle:
                    {
                        // Whole-side skills with targets use one point from
                        // GetBattlePositionDataBySkillTarget, so a single effect plays there
                        // instead of one per target.
                        if((NowSkill.SkillRange == E_Skill_Range.All) && FinalTargetList.Count > 0)
                            Target = BattleHelper.GetBattlePositionDataBySkillTarget(this, NowSkill.SkillTarget);  //修改合體技(ALL)施放特效時會重疊的問題；
                        else
                            Target = CurrentTarget != null ? CurrentTarget.GetTransform().position : BattlePositionData.MiddlePosition.position;

                        GameObject vfx = BattleHelper.PlayEffectOnFighter(this, strPath, NowSkill.SpawnPositionType, Target, inRot, lifetime);
                        if(vfx != null)
                            BattleHelper.ProcessProjectileTween(vfx, inPos, Target, overtime, PMvType);
                        break;
                    }
                case eProjectilePosition.Far:
                    {
                        GameObject vfx = BattleHelper.PlayEffectOnFighter(this, strPath, NowSkill.SpawnPositionType, inPos, inRot, lifetime);
                        if(vfx == null) return;
                        // Far effects cross the field between the two outside points, flying from
                        // the enemy side when the current target is an enemy and from the player
                        // side otherwise.
                        if(CurrentTarget != null && !CurrentTarget.IsPlayer)
                        {
                            inPos = BattlePositionData.EnemyOutSide.position;
                            Target = BattlePositionData.PlayerOutSide.position;
                        }
                        else
                        {
                            inPos = BattlePositionData.PlayerOutSide.position;
                            Target = BattlePositionData.EnemyOutSide.position;
                        }
                        BattleHelper.ProcessProjectileTween(vfx, inPos, Target, overtime, PMvType);
                        break;
                    }
            }
        }

        /// <summary>
        /// Called once per attack event in the playing animation. For example, with AttackCount 3,
        /// events 1 and 2 only play effects and hit reactions, and event 3 computes damage, AI,
        /// extra effects and AP before CurAtkCount returns to 0.
        /// </summary>
        public void ReceiveAttackEvent()
        {
            CurAtkCount++;
            if(BattleHelper.IsMainSkillDamageType(ref NowSkill))
            {
                // Active and talent skills use the skill's effect at its level. Normal attacks use
                // a loop prefab chosen by this fighter's property.
                string EffectPath = (bSkillAtk || bTalentSkill) ?
                                    BattleHelper.GetEffectWithLevelName(NowSkill.EffectID, NowSkill.LevelParam.Level) : // E_SkillMainType.Skill
                                    ManagerData.GameData.GetSkillLoopPrefab(BattleHelper.TransferSkillProperty(Property));

                //Critical設定Switch
                if(CurAtkCount == 1)
                    Singleton<LeaderSkillSingleton>.Instance.IsConditionOK(eLeaderSkill.ShareDamageBySameCreature, this, CurrentTarget != null ? CurrentTarget.IsPlayer : false);
                if(AttackCount == CurAtkCount)
                {
                    // CriticalData is filled just before damage is computed, carrying the critical
                    // roll and the CriticalDamageUp swap rate into DamageFormula.
                    CriticalData.IsCritical = IsCritical;
                    CriticalData.IsSwap = Singleton<LeaderSkillSingleton>.Instance.IsConditionOK(eLeaderSkill.CriticalDamageUp, this, IsPlayer);
                    CriticalData.SwapRate = Singleton<LeaderSkillSingleton>.Instance.GetFloatValue(eLeaderSkill.CriticalDamageUp, IsPlayer);
                }

                for(int i = 0; i < FinalTargetList.Count; i++)
                {
                    BattleHelper.PlayEffectOnFighter(FinalTargetList[i], EffectPath, NowSkill.SpawnPositionType, true, true);
                    // Hit reactions play only on non-final events, never on the attacker itself,
                    // and only when the target may change animation.
                    if(AttackCount > CurAtkCount && FinalTargetList[i] != this &&
                        FinalTargetList[i].CheckCouldChangeAnimation()) //非本體且無攻擊權，繼續播放攻擊效果並且受擊者檢查允許切換所有狀態並播放
                    {
                        //受擊者執行承攻效果
                        FinalTargetList[i].MyBehavior.PlayAction(bCritical ? E_Anim.BeCritHit : E_Anim.BeHit, FinalTargetList[i].RecoverNormalAnimation, false);
                    }
                    if(AttackCount == CurAtkCount)    //本體且已經結束連攻(不含推撞連攻，補上推撞攻擊中斷的傷害表顯示)
                    {
                        // IsExtraToSelf is true when the skill's extra effect targets the hit
                        // fighter rather than the caster, is not deferred until after the attack,
                        // and its condition passes for this target.
                        bool IsExtraToSelf = !NowSkill.IsExtraEffectToSelf && !NowSkill.UseEffectAfterAttack && BattleHelper.SkillConditionCheck(NowSkill.ExtraEffectCondition, this, FinalTargetList[i]);
                        int FinalDamage = 0;
                        // A skill that disables its main damage when the extra effect applies
                        // deals 0. The target's AI, extra effect and AP gain below still run.
                        if(NowSkill.IsDisableMainSkill && IsExtraToSelf)
                        {
                            FinalDamage = 0;
                        }
                        else
                        {
                            int DMGV = BattleHelper.DamageValue(ref NowSkill, IsExtraToSelf, FinalTargetList[i]);
                            FinalDamage = BattleHelper.DamageFormula(this, FinalTargetList[i], DMGV, CriticalData);
                            //檢查共療與分傷的特技
                            if(Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.ShareDamageBySameCreature, FinalTargetList[i], FinalDamage))
                            {
                                FinalDamage = Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.ShareDamageBySameCreature, FinalTargetList[i], FinalDamage, FinalTargetList[i].IsPlayer);
                            }
                            FinalTargetList[i].UpdateHitPoint(FinalDamage, false, bCritical, true, true);
                            // Life-steal from each target is added up and paid back once, in
                            // ProcessAttack.
                            BloodSuckNumber += BattleHelper.BloodSuckFormula(this, FinalDamage, IsExtraToSelf, FinalTargetList[i]);
                        }
                        // The target's BeingAttacked AI receives the final damage, which may be 0.
                        FinalTargetList[i].ApplyAI(E_LaunchTiming.BeingAttacked, this, FinalDamage);    //檢查目標會不會在被攻擊時後面行動
                        if(NowSkill.ID == NormalAttackID)
                        {
                            ApplyAI(E_LaunchTiming.NormalAttacking, FinalTargetList[i]);
                        }
                        if(IsExtraToSelf)  //若不是發動者身上發動，即對受招者處理
                        {
                            FinalTargetList[i].AddionalEffect(ref NowSkill, this);
                        }
                        // Each hit target gains AP equal to its own buffed AP speed.
                        FinalTargetList[i].AddAngryValue(FinalTargetList[i].MpSpeedPlusBuff);
                    }
                }
                if(AttackCount == CurAtkCount)    //本體且已經結束連攻(不含推撞連攻，補上推撞攻擊中斷的傷害表顯示)
                {
                    // Self-directed extra effects are checked once against CurrentTarget, after
                    // all targets are processed.
                    if(NowSkill.IsExtraEffectToSelf && !NowSkill.UseEffectAfterAttack && BattleHelper.SkillConditionCheck(NowSkill.ExtraEffectCondition, this, CurrentTarget))
                    {
                        AddionalEffect(ref NowSkill);
                    }
                }
            }
            else  //Auto Calculate
            {
                // Skills that are not main-damage types skip the per-target loop and are resolved
                // as a whole on the last event.
                if(AttackCount == CurAtkCount)
                    BattleHelper.ProcessSkillEffect(NowSkill, FinalTargetList, Property, this);
            }
            // Sub-effects and camera shake run on every event, not only the last.
            BattleHelper.PlaySubEffectRangeAll(ref NowSkill, this);
            BattleCameraHelper.CameraShakeByType(NowSkill.CamShakeType);
            if(AttackCount == CurAtkCount)
            {
                // Resetting here lets a replayed animation, such as the double attack, count its
                // events from 1 again.
                CurAtkCount = 0;
                if(LastAttackEvent != null)
                {
                    LastAttackEvent(this);
                }
            }
        }

        /// <summary>
        /// bComboAtk must be set before OnAttack. It forces the given target and keeps the charge
        /// timer from resetting.
        /// </summary>
        public void OnComboAttack(FighterCommander specifyTarget)
        {
            bComboAtk = true;
            OnAttack(specifyTarget);
        }

        /// <summary>
        /// Sets the turn flags, then takes one of three exits: skip (disabled or CheatWoodMan),
        /// idiot, or a normal attack queued into AttackOrder and played by ProcessAttack.
        /// </summary>
        public void OnAttack(FighterCommander specifyTarget = null)
        {
            bAttacking = true;
            bReadyAtk = false;
            bCritical = false;
            bLastAtkSkill = false;
            AttackCountRound++;
            SpeficyTarget = specifyTarget;
            IsForceChangeTarget = bComboAtk ? true : false;
            if(!bComboAtk) ResetChargetTime();

            bool bSkipAttack = false;
            // Confusion, Paralysis, Freeze, Disable or CheatWoodMan skip the attack entirely.
            // ProcessDebuff still ends the turn through NotifyAttackEvent.
            if(CheckDisable() || CheatWoodMan)
            {
                bSkipAttack = true;
            }
            else if(IsDebuffExist(E_SkillKind_Target.Fascination))
            {
                IsForceChangeTarget = true;
                List<FighterCommander> aliveCarracters = BattleHelper.PickAvailableFighter(TeamList);
                SpeficyTarget = aliveCarracters[UnityEngine.Random.Range(0, aliveCarracters.Count)];
            }
            else if(IsDebuffExist(E_SkillKind_Target.Provoke) && ProkedTarget != null && !ProkedTarget.IsDead)
            {
                IsForceChangeTarget = true;
                SpeficyTarget = ProkedTarget;
            }

            if(!bSkipAttack)
            {
                SetChargeEffect(true);
                Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(InfoSP.SfxStartAttack, 0F, BattleHelper.GetNowPitch);
            }

            if(bSkipAttack)    //直接降速後回傳
            {
                StartCoroutine(ProcessDebuff());
                return;
            }

            // A dazed fighter wastes its turn unless an active skill is pending or the target was
            // forced.
            if(bIdiot && !bSkillAtk && !IsForceChangeTarget)
            {
                StartCoroutine(ProcessIdiot());
                return;
            }

            AttackOrder.Reset();
            // A forced target cancels any pending active skill and queues only the normal attack.
            if(IsForceChangeTarget)
            {
                bSkillAtk = false;
                SetSkillReady(false);
                AttackOrder.AddAttack(NormalAttackID);
            }
            else
            {
                #region Pick Attack Skill
                // Enemy AI takes priority over a pending active skill here. Permanent AI entries
                // fill TempAIModule.SkillList, and bTalentSkill then keeps the passive pick below
                // from running.
                if(UseEnemyAI)   //如果有敵人AI，使用敵人AI_Module新增的技能
                {
                    ApplyEnemyAI(E_LaunchTiming.Permanent);
                    if(TempAIModule.SkillList.Count > 0)
                    {
                        SpeficyTarget = TempAIModule.UseSpecify ? TempAIModule.SpecifyTarget : null;
                        AttackOrder.AddAttack(TempAIModule.SkillList);
                        AttackOrder.SetIsEnemyAI(true);
                        bTalentSkill = true;
                    }
                }
                else if(bSkillAtk) //初始化必殺技(bSkillAtk)
                {
                    SetSkillBoost(false);
                    SetSkillReady(false);   //不管是否boostVFX是否啟動，必殺技READY永遠關閉
                    bLastAtkSkill = true;
                    AttackOrder.AddAttack(FighterCommanderHelper.PickActiveSkillId(this));
                }
                // Reached also when enemy AI produced no skills, in which case the helper's
                // passive picks are queued.
                if(!bSkillAtk && !bTalentSkill) //初始化Talent技+屬性補正
                {
                    AttackOrder.AddAttack(FighterCommanderHelper.PickPassiveSkillIdList(this, specifyTarget));   //原有valid怪物idle auto加入isValid檢控
                }
                #endregion
            }

            SetApMaxEffect(false);
            SetHangUpVisable(false);
            StartCoroutine(ProcessAttack());
        }

        /// <summary>
        /// Plays every queued skill in order. Each entry picks its skill, targets and animation,
        /// moves, plays, waits, then resolves deferred effects and life-steal. Only the last entry
        /// walks back.
        /// </summary>
        IEnumerator ProcessAttack()
        {
            int attackSkillCount = AttackOrder.OrderList.Count;
            int idx = 0;
            while(idx < attackSkillCount)
            {
                if(this.AttackOrder.IsEnemyAI)  //敵人AI如果使用技能做<baseSkill>的轉型
                {
                    // Enemy AI entries are raw skill IDs looked up in game data, while player
                    // entries are resolved to talents by the helper.
                    this.NowSkill = ManagerData.GameData.GetSkill(this.AttackOrder.OrderList[idx]);
                }
                else  //玩家AI使用FighterCommanderHelper挑選NowSkill
                {
                    this.NowSkill = FighterCommanderHelper.GetNowTalent(this, AttackOrder.OrderList[idx]);
                }
                // Only the normal attack can crit. Skills are never flagged critical here.
                bCritical = NowSkill.ID == NormalAttackID && BattleHelper.RandomRange100(CriticalPlusBuff);
                bTalentSkill = NowSkill.ID != NormalAttackID && !bSkillAtk;
                FinalTargetList = SelectSkillTargets(NowSkill, SpeficyTarget, IsForceChangeTarget);
                CurrentTarget = (FinalTargetList.Count > 0 ? FinalTargetList[0] : null);
                // Normal attacks pick E_Anim value 0 or 1 with equal chance. Skills use their
                // level-specific animation name.
                string strAnim = (bSkillAtk || bTalentSkill) ? BattleHelper.GetNowSkillAnimationLevelName(SKAnim, NowSkill.SkillAnim.ToString(), NowSkill.LevelParam.Level) :
                                                               ManagerInfo.Animation((E_Anim)(UnityEngine.Random.Range(0, 2) > 0 ? 1 : 0));     //attack/idle
                bool bNeedMove = BattleHelper.IsSkillNeedMove(NowSkill.SkillPos, this, CurrentTarget);
                bool bNeedShift = BattleHelper.IsSkillShifting(NowSkill.AttackShiftingType);
                // Must be set before the animation plays, because ReceiveAttackEvent compares
                // against it.
                AttackCount = SKAnim.GetAttackEventCount(strAnim);
                yield return new WaitForEndOfFrame();

                // With no valid target, or with this fighter's HP gone, the remaining entries are
                // abandoned. The AP gain and last-target cache after the loop do not run either.
                if(CurrentTarget == null || Hp <= 0)  //可能在推動攻擊過程被對方中斷，需要在此補上檢查
                {
                    if(MyTransform.position != GetSkeletonTransform().position)   //移動回原點
                    {
                        yield return this.StartCoroutine(ProcessMovingBackward(true));
                        RecoverNormalAnimation();
                    }
                    NotifyAttackEvent();
                    yield break;
                }

                // SkillStartEvent fires only for the active skill. TalentSkillEvent fires for
                // talents and the active skill alike.
                if(this.bSkillAtk)
                {
                    if(this.SkillStartEvent != null)
                    {
                        this.SkillStartEvent(this);
                    }
                    yield return new WaitForEndOfFrame();
                }

                if(this.bTalentSkill || this.bSkillAtk)
                {
                    if(this.TalentSkillEvent != null)
                    {
                        this.TalentSkillEvent(this);
                    }
                    yield return new WaitForEndOfFrame();
                }

                yield return this.StartCoroutine(ProcessMovingForward(bNeedMove));

                #region Processing Start Action
                // When shifting, the skeleton's slide is timed to reach its spot at the first
                // attack event.
                this.MyBehavior.PlayAction(strAnim, false, true);
                if(bNeedShift)
                {
                    float attackTime = SKAnim.GetAttackEventTiming(strAnim);
                    this.MyBehavior.DoMoveSkeletion(BattleHelper.GetShiftingPosition(NowSkill.SkillPos, NowSkill.AttackShiftingType, CurrentTarget, BattlePositionData), attackTime);
                }
                #endregion
                // Waits the clip length plus 0.1 s, scaled by battle speed. For example, a 1.2 s
                // clip at speed 2 waits 0.65 s.
                float skillAnimTime = MyBehavior.GetAnimationDutaion(strAnim) + 0.1F;
                yield return new WaitForSeconds(skillAnimTime / BattleHelper.GetNowSpeed);

                #region NormalAttack (Two_Time_Attack)
                // AtkTwiceByFullAngry or an AttackTwice buff replays the normal attack animation
                // and waits the same time again.
                if(this.NormalAttackID == NowSkill.ID && this.Hp > 0)    //普通攻擊判定是否發動double attack
                {
                    if(Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.AtkTwiceByFullAngry, this) || this.IsBuffExist(E_SkillKind_Target.AttackTwice))
                    {
                        MyBehavior.PlayAction(strAnim, false, true);
                        yield return new WaitForSeconds(skillAnimTime / BattleHelper.GetNowSpeed);
                    }
                }
                #endregion

                #region Processing End Action
                //Move Skeleton 依此攻擊回合的技能檢查是否要讓Forward位移的Sk回到OutSide
                if(idx + 1 >= attackSkillCount)
                {
                    bNeedMove = BattleHelper.IsSkillNeedMove(NowSkill.SkillPos, this, CurrentTarget);
                    yield return this.StartCoroutine(ProcessMovingBackward(bNeedMove || bNeedShift));
                }
                #endregion
                #region Set ExtraEffect
                // Deferred extra effects are skipped when the attacker's HP is gone.
                if(NowSkill.UseEffectAfterAttack && this.Hp > 0)  //加上if Hp>0是由于如果被中斷攻擊，Skill表不會執行，但並不會通知Skill檢查中斷的事件
                {                        
                    if(NowSkill.IsExtraEffectToSelf && BattleHelper.SkillConditionCheck(NowSkill.LaunchCondition, this, CurrentTarget))
                    {
                        this.AddionalEffect(ref NowSkill);
                    }
                    else
                    {
                        //發動技能後發動本體追加效果
                        for(int i = 0; i < this.FinalTargetList.Count; i++)
                        {
                            if(BattleHelper.SkillConditionCheck(NowSkill.ExtraEffectCondition, this, this.FinalTargetList[i]))
                            {
                                this.FinalTargetList[i].AddionalEffect(ref NowSkill, this);
                            }
                        }
                    }
                }
                //The End Of Normal Attack, Apply Enemy AI, Launch NormalAttackEnd timing
                if(NowSkill.ID == NormalAttackID)
                {
                    ApplyAI(E_LaunchTiming.NormalAttackEnd, this);
                }
                #endregion
                //Recover Idle or Dying Or Weak Animation
                RecoverNormalAnimation();
                //Blood Suck Point
                if(BloodSuckNumber != 0 && this.Hp > 0)
                {
                    UpdateHitPoint(-BloodSuckNumber, true);
                    if(this.BuffNotifyEvent != null) this.BuffNotifyEvent(this, E_SkillKind_Target.BloodSucking, E_SkillKind.Promotion, BloodSuckNumber, E_Skill_Amount.Unit, 100);

                    BattleHelper.PlayPromoteEffectOnFighter(this, E_SkillKind_Target.HP);
                    BloodSuckNumber = 0;
                    yield return new WaitForSeconds(0.3F / BattleHelper.GetNowSpeed);
                }
                idx++;
            }

            #region OutLine Attack
            // A normal attack round grants twice the AP speed. For example, an MpSpeedPlusBuff of
            // 15 gives 30. Active skills and combos grant nothing here.
            if(!bSkillAtk && !bComboAtk)
            {
                //Angry Speed
                AddAngryValue(MpSpeedPlusBuff * 2);
            }
            #endregion

            #region Cache Last Attack Target
            // Only single-target attacks on the other side are remembered. The count of 1
            // guarantees that CurrentTarget is set.
            if(FinalTargetList.Count == 1 && CurrentTarget.MySide != MySide)    //Check this character's side, record the last attack target
            {
                if(IsPlayer)    LastPlayerTarget = CurrentTarget;
                else            LastEnemyTarget = CurrentTarget;
            }
            #endregion

            NotifyAttackEvent();    //結束此攻擊流程
            // Called after the turn closes, so a full AP gauge can queue the active skill for the
            // next action.
            LaunchActiveSkillAuto();    //確認是否發動active skill
        }

        /// <summary>
        /// Uses Daze1, else Daze2, else Dizzy2, waits the clip length, then ends the turn without
        /// attacking.
        /// </summary>
        IEnumerator ProcessIdiot()
        {
            if(IdiotEvent != null)
            {
                IdiotEvent(this);
            }
            bool bExist1 = SKAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze1));
            bool bExist2 = SKAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze2));
            E_Anim idiotAnim = bExist1 ? E_Anim.Daze1 : bExist2 ? E_Anim.Daze2 : E_Anim.Dizzy2;
            MyBehavior.PlayAction(idiotAnim, false);
            yield return new WaitForSeconds(MyBehavior.GetAnimationDutaion(idiotAnim) / BattleHelper.GetNowSpeed);
            RecoverNormalAnimation();
            NotifyAttackEvent();
        }

        /// <summary>
        /// Clears any pending skill and AP effects. A frozen or disabled fighter just waits 0.3 s
        /// unscaled. Otherwise the Debuff clip plays, or Weak with a warning if the skeleton has no
        /// Debuff animation.
        /// </summary>
        IEnumerator ProcessDebuff()
        {
            #region Stop ActSkill
            SetSkillBoost(false);
            SetSkillReady(false);
            SetApMaxEffect(false);
            #endregion
            #region Action and Wait
            if(CheckStopAnim())
            {
                yield return new WaitForSeconds(0.3F);
            }
            else if(SKAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Debuff)))
            {
                MyBehavior.PlayAction(E_Anim.Debuff, false);
                yield return new WaitForSeconds(MyBehavior.GetAnimationDutaion(E_Anim.Debuff) / BattleHelper.GetNowSpeed);
            }
            else
            {
                Debug.LogWarning("Character Debuff animation not found: " + BaseInfo.Module.sData);
                MyBehavior.PlayAction(E_Anim.Weak, false);
                yield return new WaitForSeconds(MyBehavior.GetAnimationDutaion(E_Anim.Weak) / BattleHelper.GetNowSpeed);
            }
            #endregion
            RecoverNormalAnimation();
            NotifyAttackEvent();
        }

        /// <summary>
        /// Moves the skeleton child, not the root transform, to the skill's position. Sorting is
        /// raised above the target and the wait runs even when no move was needed; afterwards the
        /// skeleton faces the target.
        /// </summary>
        IEnumerator ProcessMovingForward(bool bNeedMove)
        {
            #region Skeleton Forward Move
            if(bNeedMove)
            {
                Vector3 tweenPos = BattleHelper.FindSkillPosition(NowSkill.SkillPos, this, CurrentTarget, BattlePositionData);

                E_Anim moveAnimation = BattleHelper.GetAnimByMovingType(NowSkill.ForwardMovingType);
                float duration = BattleHelper.GetMovingDuration(NowSkill.ForwardMovingType, mJumpDuration, 1.5F, 3.0F);
                if(tweenPos != GetSkeletonTransform().position) //確認依技能決定的位置和目前battleManager算出的middle node相等與否
                {
                    MyBehavior.MovingSkeleton(moveAnimation, tweenPos, duration / BattleHelper.GetNowSpeed, true);
                }
                SetSortOrder(false, CurrentTarget);
                yield return new WaitForSeconds(duration / BattleHelper.GetNowSpeed);
                if(CurrentTarget != null)
                    MyBehavior.RotateSkeletonDirection(CurrentTarget.GetSkeletonTransform().position);
            }
            #endregion
        }

        /// <summary>
        /// Walks the skeleton back to the root transform's position. Some moving types first snap
        /// it to this side's outside point. It always ends facing the spawn root.
        /// </summary>
        IEnumerator ProcessMovingBackward(bool bNeedMove)
        {
            if(bNeedMove)
            {
                Vector3 tweenPos = MyTransform.position;

                E_Anim backAnimation = BattleHelper.GetAnimByMovingType(NowSkill.BackMovingType);
                float duration = BattleHelper.GetMovingDuration(NowSkill.BackMovingType, mJumpDuration, 1.5F, 3.0F);
                duration /= BattleHelper.GetNowSpeed;
                bool bChangeSkeletonPos = BattleHelper.NeedChangePosByMovingType(NowSkill.BackMovingType);
                if(bChangeSkeletonPos) MyBehavior.SetSkeletonPosition(IsPlayer ? BattlePositionData.PlayerOutSide.position : BattlePositionData.EnemyOutSide.position);
                MyBehavior.MovingSkeleton(backAnimation, tweenPos, duration, ((NowSkill.BackMovingType != eAttackMovingType.WalkMoon)));
                SetSortOrder(true);
                yield return new WaitForSeconds(duration);
            }
            MyBehavior.RotateSkeletonDirection(BattlePositionData.SpawnPointRoot.position);
        }

        /// <summary>
        /// SkillEndEvent is raised before bSkillAtk is cleared. Attacking-timed buffs tick down
        /// only after plain attacks. ProcessDead then resolves any death deferred while bAttacking
        /// was set.
        /// </summary>
        void NotifyAttackEvent()
        {
            if(bSkillAtk && SkillEndEvent != null)
            {
                SkillEndEvent(this);
            }
            SetHangUpVisable(true);
            if(Mp >= 100 && CheckAngryPossible())
            {
                SetApMaxEffect(true);
            }
            CurAtkCount = 0;
            bool bReduceAtkBuff = !bSkillAtk && !bComboAtk;
            bAttacking = bSkillAtk = bIdiot = bTalentSkill = bComboAtk = false;
            if(bReduceAtkBuff)    //只有當沒有原地技能時發動
            {
                ReduceBuffAvaliableByTiming(eSkillActiveTiming.Attacking);
            }
            ProcessDead();
            if(AttackEvent != null)
            {
                AttackEvent(this);
            }
        }

        /// <summary>
        /// A destroyed-then-pooled fighter is not null-checked here; the active flag is tested
        /// instead, because Unity refuses to start a coroutine on an inactive object.
        /// </summary>
        public void PlayRunning(Vector3 inTarget, float inDuration)
        {
            //不能用空值判斷-改檢查gameObject的activeSelf屬性
            if(!this.gameObject.activeSelf) return;
            StartCoroutine(ProcessRunning(inTarget, inDuration));
        }

        /// <summary>
        /// bRunning stays set for the full duration. It blocks death processing, hit reactions and
        /// LaunchActiveSkill.
        /// </summary>
        IEnumerator ProcessRunning(Vector3 inTarget, float inDuration)
        {
            bRunning = true;
            MyBehavior.Running(inTarget, inDuration);
            yield return new WaitForSeconds(inDuration);
            bRunning = false;
        }

        public void PlayJump(Vector3 inTarget, float inDuration)
        {
            StartCoroutine(ProcessJump(inTarget, inDuration));
        }

        /// <summary>
        /// After the jump, the fighter returns to its resting animation and faces the battle
        /// middle.
        /// </summary>
        IEnumerator ProcessJump(Vector3 inTarget, float inDuration)
        {
            MyBehavior.Jump(inTarget, inDuration);
            yield return new WaitForSeconds(inDuration);
            RecoverNormalAnimation();
            MyBehavior.RotateSkeletonDirection(BattlePositionData.MiddlePosition.position);
        }

        /// <summary>
        /// Priority is dead, then frozen or disabled (animation stopped), then charged, then Weak,
        /// then Idle. This overload also turns to face inDir.
        /// </summary>
        public void RecoverNormalAnimation(Vector3 inDir)
        {
            if(bDead)
            {
                MyBehavior.PlayAction(E_Anim.Die, inDir, false);
                SetDeadEffect(true);
            }
            else if(CheckStopAnim())
            {
                MyBehavior.StopAction();
            }
            else if(bReadyAtk)
            {
                MyBehavior.PlayAction(E_Anim.Charge, inDir, true);
            }
            else if(bDying || (DeBuffMap.Count > 0 && CheckWeak()))
            {
                // Weak plays when HP is at or below the threshold, or when a weakening debuff from
                // CheckWeak is present.
                MyBehavior.PlayAction(E_Anim.Weak, inDir, true);

            }
            else
            {
                MyBehavior.PlayAction(E_Anim.Idle, inDir, true);
            }
        }

        /// <summary>
        /// Same priority as the overload above, without changing direction. It is also passed as
        /// the completion callback of one-shot actions.
        /// </summary>
        public void RecoverNormalAnimation()
        {
            if(bDead)
            {
                MyBehavior.PlayAction(E_Anim.Die, false);
                SetDeadEffect(true);
            }
            else if(CheckStopAnim())
            {
                MyBehavior.StopAction();
            }
            else if(bReadyAtk)
            {
                MyBehavior.PlayAction(E_Anim.Charge, true);
            }
            else if(bDying || (DeBuffMap.Count > 0 && CheckWeak()))
            {
                MyBehavior.PlayAction(E_Anim.Weak, true);
            }
            else
            {
                MyBehavior.PlayAction(E_Anim.Idle, true);
            }
        }

        public void PlaySpecifyAnimation(E_Anim inAnim, bool bLoop)
        {
            MyBehavior.PlayAction(inAnim, bLoop);
        }

        public void PlaySpecifyAnimation(E_Anim inAnim, bool bLoop, Vector3 inRot)
        {
            MyBehavior.PlayAction(inAnim, inRot, bLoop);
        }

        public void PlaySpecifyAnimation(E_Anim inAnim, bool bLoop, System.Action inCallback)
        {
            MyBehavior.PlayAction(inAnim, inCallback, bLoop);
        }

        /// <summary>
        /// Plays a one-shot clip and returns to the resting animation when it finishes.
        /// </summary>
        public void PlaySpecifyAnimationRecovery(E_Anim inAnim)
        {
            MyBehavior.PlayAction(inAnim, RecoverNormalAnimation, false);
        }

        public float GetAnimationDuration(E_Anim inAnim)
        {
            return MyBehavior.GetAnimationDutaion(inAnim);
        }
        #endregion

        /// <summary>
        /// Only player fighters roll the daze chance, from mood and mold. Everyone turns to the
        /// middle and resizes the highlight ring.
        /// </summary>
        public void OnStartRound(int inRound)
        {
            if(IsPlayer)
            {
                bIdiot = BattleHelper.WillBecomeAnIdiot(MyMood, BaseInfo.Mold);
            }
            RecoverNormalAnimation(BattlePositionData.MiddlePosition.position);
            mRound = inRound;

            UpdateHightlightSize();
        }

        /// <summary>
        /// Order matters. Debuff ticks deal damage first; buff ticks heal only if the fighter
        /// survived; a dead fighter's maps are cleared; then RoundEnd-timed counters tick down.
        /// </summary>
        public void OnEndRound()
        {
            ResetChargetTime();
            ApplyAllDebuff();
            ApplyAllBuff();
            if(bDead) ClearAllBuff();
            ReduceBuffAvaliableByTiming(eSkillActiveTiming.RoundEnd);
        }

        /// <summary>
        /// Called when any fighter falls. Provoke and Guard tied to that fighter are removed.
        /// </summary>
        public void OnFighterDown(FighterCommander inFighter)
        {
            if(inFighter == ProkedTarget)
            {
                RemoveDeBuff(E_SkillKind_Target.Provoke);
            }
            if(inFighter == GuardTarget)
            {
                RemoveBuff(E_SkillKind_Target.Guard);
            }
            // Invisible is removed when another fighter falls and the helper reports only one
            // living member left in this team.
            if(IsBuffExist(E_SkillKind_Target.Invisible) && inFighter != this && BattleHelper.CheckFighterAliveCount(TeamList) == 1)     //dirty ctrl to remove invisible
            {
                RemoveBuff(E_SkillKind_Target.Invisible);
            }
        }

        public static void ClearLastAttackFighter()
        {
            LastEnemyTarget = null;
            LastPlayerTarget = null;
        }

        #region Pick Skill Targets
        /// <summary>
        /// Builds a new list on every call. Self returns only this fighter. All collects enemies
        /// first, then allies when the skill's side is None. Two, Three and Four shuffle the
        /// candidates and take up to that many.
        /// </summary>
        public List<FighterCommander> SelectSkillTargets(baseSkill refSkill, FighterCommander specifyTarget = null, bool bForceUseSpecify = false)
        {
            List<FighterCommander> tempList = new List<FighterCommander>();
            switch(refSkill.SkillRange)
            {
                case E_Skill_Range.Self:
                    {
                        tempList.Add(this);
                        break;
                    }
                case E_Skill_Range.All:
                    {
                        if(refSkill.SkillTarget == E_Skill_Target.OtherSide || refSkill.SkillTarget == E_Skill_Target.None)
                        {
                            List<FighterCommander> targets = BattleHelper.PickAvailableFighter(EnemyList);
                            for(int i = 0; i < targets.Count; i++)
                            {
                                tempList.Add(targets[i]);
                            }
                        }

                        if(refSkill.SkillTarget == E_Skill_Target.OurSide || refSkill.SkillTarget == E_Skill_Target.None)
                        {
                            List<FighterCommander> targets = BattleHelper.PickAvailableFighter(TeamList);
                            for(int i = 0; i < targets.Count; i++)
                            {
                                tempList.Add(targets[i]);
                            }
                        }
                        break;
                    }
                case E_Skill_Range.Two:
                case E_Skill_Range.Three:
                case E_Skill_Range.Four:
                    {
                        List<FighterCommander> tempFighters = new List<FighterCommander>();
                        if(refSkill.SkillTarget == E_Skill_Target.OtherSide || refSkill.SkillTarget == E_Skill_Target.None)
                        {
                            List<FighterCommander> targets = BattleHelper.PickAvailableFighter(EnemyList);
                            for(int i = 0; i < targets.Count; i++)
                            {
                                tempFighters.Add(targets[i]);
                            }
                        }

                        if(refSkill.SkillTarget == E_Skill_Target.OurSide || refSkill.SkillTarget == E_Skill_Target.None)
                        {
                            List<FighterCommander> targets = BattleHelper.PickAvailableFighter(TeamList);
                            for(int i = 0; i < targets.Count; i++)
                            {
                                tempFighters.Add(targets[i]);
                            }
                        }

                        System.Random rnd = new System.Random();
                        tempFighters = tempFighters.OrderBy(x => rnd.Next()).ToList();
                        int num = 2;
                        if(refSkill.SkillRange == E_Skill_Range.Three) num = 3;
                        if(refSkill.SkillRange == E_Skill_Range.Four) num = 4;
                        // With fewer candidates than the count, all are taken. For example, a
                        // Three skill with 2 living enemies hits both.
                        for(int i = 0; i < tempFighters.Count && i < num; i++)
                        {
                            tempList.Add(tempFighters[i]);
                        }

                        break;
                    }
                default:
                    {
                        // Without forcing, the given target is used only if its side matches the
                        // skill's OurSide or OtherSide setting. A None-side skill never uses it
                        // and falls to the smart pick.
                        if(specifyTarget != null)
                        {
                            if(bForceUseSpecify == true)
                            {
                                tempList.Add(specifyTarget);
                            }
                            else
                            {
                                bool bIsMyTeam = MySide == specifyTarget.MySide;

                                if(((bIsMyTeam && refSkill.SkillTarget == E_Skill_Target.OurSide) ||
                                    (!bIsMyTeam && refSkill.SkillTarget == E_Skill_Target.OtherSide)))
                                {
                                    tempList.Add(specifyTarget);
                                }
                            }
                        }
                        if(tempList.Count == 0)
                        {
                            FighterCommander pickFighter = BattleHelper.SelectSmartSingleTarget(this, ref refSkill);
                            if(pickFighter != null)
                            {
                                tempList.Add(pickFighter);
                            }
                        }
                        break;
                    }
            }
            return tempList;
        }
        #endregion

        #region ActiveSkill Properties
        /// <summary>
        /// Guards run in order: no active skill, gain while full, Imprison, dead. Imprison blocks
        /// both gain and drain. The coroutine has no yield before its changes, so Mp is updated
        /// before this method returns.
        /// </summary>
        public void AddAngryValue(int inMana, bool bBuffNotify = false)     //角色增減ap值的fun
        {
            if(!HaveActiveSkill)    //無ActSkill時ap()略過
                return;
            if(inMana > 0 && Mp >= 100) //角色ap滿且是增加指令時略過
                return;
            if(this.IsDebuffExist(E_SkillKind_Target.Imprison)) //受addAp忽略狀態影響角色ap()可加但不實際增加
                return;
            if(this.Hp <= 0)    //角色死亡ap()略過
                return;
            if(bBuffNotify && BuffNotifyEvent != null) BuffNotifyEvent(this, E_SkillKind_Target.MP, (inMana > 0 ? E_SkillKind.Promotion : E_SkillKind.Reduction), Mathf.Abs(inMana), E_Skill_Amount.Unit, 0);
            this.StartCoroutine(ProcessAddAngryValue(inMana));//開始ap()個體內運算
        }

        /// <summary>
        /// Clamps to 0 to 100. Reaching 100 with no blocking debuff lights the AP effect and may
        /// launch the active skill at once.
        /// </summary>
        IEnumerator ProcessAddAngryValue(int inMana)
        {
            Mp += inMana;
            Mp = Mathf.Clamp(Mp, 0, 100);
            if(Mp >= 100 && CheckAngryPossible())    //ap&&非Debuff()效果
            {
                SetApMaxEffect(true);
                LaunchActiveSkillAuto();
            }
            else
            {
                SetApMaxEffect(false);
            }
            if(AngryEvent != null)
            {
                AngryEvent(this, Mp, 100);
            }
            yield return null;
        }

        /// <summary>
        /// Marks the active skill as pending for the next OnAttack rather than attacking now. Every
        /// guard must pass: full AP, not busy, not dead, not imprisoned and controllable.
        /// </summary>
        public void LaunchActiveSkill()
        {
            if(!HaveActiveSkill)    //曾無ActSkill略過: 配合active skill/passive skill功能，用於passive skill發動active/resusitation/ap()操作
                return;
            if(Mp < 100)    //曾無滿ap略過: 配合active skill/passive skill功能，用於passive skill發動active/resusitation/ap()操作
                return;
            if(bSkillAtk || bDead || bAttacking || bRunning)    //狀態限制: 1.曾發動必殺技略過 2.死亡不加回 3.目前正在攻擊/跑位中不加回
                return;
            if(this.IsDebuffExist(E_SkillKind_Target.Imprison)) //AP Effect Control
                return;
            if(!CheckControlable())
                return;
            if(Hp <= 0) //曾死亡略過: 配合active skill/passive skill功能，用於passive skill發動active/resusitation操作
                return;
            bSkillAtk = true;
            // Spending the full 100 AP also turns the AP-max effect off through
            // ProcessAddAngryValue.
            AddAngryValue(-100);
            if(bIdiot)
            {
                bIdiot = false;
                RecoverNormalAnimation();
            }
            //由此行起執行發動必殺技
            SetSkillReady(true);
            SetSkillBoost(true);
            if(LaunchSkillEvent != null)
            {
                LaunchSkillEvent(this);
            }
            //檢查是否有Launch VFX，此處是其他fighter伴隨特效
            List<FighterCommander> TargetList = BattleHelper.PickAvailableFighter(TeamList);
            for(int i = 0; i < TargetList.Count; i++)
            {
                TargetList[i].ApplyAI(E_LaunchTiming.UsingSkills, this);
            }
        }
        #endregion

        #region Effect/Vfx Function
        public void SetSkillReady(bool bActive)
        {
            if(SkillReadyVFX != null)
            {
                SkillReadyVFX.SetActive(bActive);
            }
        }

        public void SetSkillBoost(bool bActive)
        {
            if(SkillBoostVFX == null)
                return;
            if(bActive)
            {
                SkillBoostVFX.Play();
            }
            else
            {
                SkillBoostVFX.Stop();
            }
        }

        /// <summary>
        /// Turning the charge effect on also schedules LateChargeEffectOff one second later by
        /// name, so the effect turns itself off.
        /// </summary>
        public void SetChargeEffect(bool bActive)
        {
            if(ChargeVFX == null)
                return;
            if(bActive)
            {
                Invoke("LateChargeEffectOff", 1F);
            }
            ChargeVFX.SetActive(bActive);
        }

        void LateChargeEffectOff()
        {
            if(ChargeVFX != null)
            {
                ChargeVFX.SetActive(false);
            }
        }

        public void SetHighlightEffect(bool bActive)
        {
            if(Highlight != null)
            {
                Highlight.SetActive(bActive);
            }
        }

        /// <summary>
        /// Scales the ring from BoundX. For example, BoundX 0.5 gives a start of (2, 1.5, 1) and an
        /// end 10% larger, (2.2, 1.65, 1.1).
        /// </summary>
        public void UpdateHightlightSize()      //紅圈依角色大小變化
        {
            if(HighlightTween == null) return;    //增加highlight無存在檢查，確保下行為空物件時不發生
            float fMax = Mathf.Clamp(BoundX * 4F, 0.5F, 4F);
            float fMin = Mathf.Clamp(BoundX * 2F, 1.5F, 2F);
            HighlightTween.from = new Vector3(fMax, fMin, 1F);
            HighlightTween.to = HighlightTween.from * 1.1F;
        }

        public void SetApMaxEffect(bool bActive)
        {
            if(ApMaxVfx != null)
            {
                ApMaxVfx.SetActive(bActive);
            }
        }

        public void SetDeadEffect(bool bActive)
        {
            if(DeadVfx != null)
            {
                DeadVfx.SetActive(bActive);
            }
        }

        /// <summary>
        /// Changes both the current order and the stored resting order, so a later reset returns
        /// here.
        /// </summary>
        public void SetSortOrder(int inOrder)
        {
            _orinSortOrder = _skComp.sortingOrder = inOrder;
        }

        public int GetSortOrder()
        {
            return _skComp.sortingOrder;
        }

        /// <summary>
        /// A forward move draws the attacker one order above its target. A reset restores the
        /// stored order.
        /// </summary>
        public void SetSortOrder(bool bReset, FighterCommander inTarget = null)     //只有重設SortOrder動作(結尾)或是前進動作時目標是Move目的的特技，會發動
        {
            if(bReset)
            {
                _skComp.sortingOrder = _orinSortOrder;
            }
            else
            {
                if(inTarget != null)
                    _skComp.sortingOrder = inTarget.GetSortOrder() + 1;
            }
        }

        /// <summary>
        /// Does not update _orinSortOrder, so SetSortOrder(true) still returns to the previously
        /// stored order.
        /// </summary>
        public void SetSorting(int inOrder, int inID)
        {
            _skComp.sortingOrder = inOrder;
            _skComp.sortingLayerID = inID;
        }

        #region BattleWindow Auto Function
        public static void SetBattlePositionData(FighterPositionData inData)
        {
            BattlePositionData = inData;
        }
        #endregion

        public void SetRendererVisable(bool bVisable)
        {
            if(_skComp != null)
            {
                _skComp.enabled = bVisable;
            }
            SetVfxVisable(bVisable);
        }

        /// <summary>
        /// The skill-ready effect is touched only while an active skill is pending. The AP and dead
        /// effects follow the current state, so hiding and then showing restores the right set.
        /// </summary>
        public void SetVfxVisable(bool bVisable)
        {
            if(bSkillAtk && !IsDead)
            {
                SetSkillReady(bVisable);
            }
            SetApMaxEffect(bVisable && CheckIsFullAp() && !IsDead);
            SetDeadEffect(bVisable && bDead);
            SetHangUpVisable(bVisable);
        }
        #region Unit-HangUI
        public void SetVfxHangUp(GameObject inVfx)
        {
            //目前統一由BattleWindow()指定prefab，Fighter只負責setParent
            if(VfxHangUp != null && inVfx != null)
            {
                inVfx.transform.SetParent(VfxHangUp.transform);
            }
        }

        public void SetHangUpVisable(bool bVisable)
        {
            if(VfxHangUp != null)
            {
                VfxHangUp.SetActive(bVisable);
            }
        }
        #endregion
        #endregion
        #region Skill Function
        /// <summary>
        /// 角色依照現在技能屬性
        /// </summary>
        baseSkill PickActiveSkill()
        {
            // Picks uniformly among the Initiative talents.
            List<int> actives = new List<int>();
            int choicedIndex = 0;
            for(int i = 0; i < Talents.Count; i++)
            {
                if(Talents[i].SkillStartup == E_Skill_Startup.Initiative)    //active
                {
                    actives.Add(i);
                }
            }
            if(actives.Count > 1)
            {
                choicedIndex = UnityEngine.Random.Range(0, actives.Count);
            }
            return Talents[actives[choicedIndex]];
        }

        baseSkill PickPassiveSkill(FighterCommander inFighter = null)
        {
            // Imprison falls back to the normal attack.
            if(IsDebuffExist(E_SkillKind_Target.Imprison))  //abnormal condition
            {
                return NormalAttack;
            }

            List<int> addList = new List<int>();
            // Each Permanent passive rolls its own chance, then its launch condition. One survivor
            // is chosen uniformly, or the normal attack if none survive.
            for(int i = 0; i < Talents.Count; i++)
            {
                if(Talents[i].SkillStartup == E_Skill_Startup.Passive)    //passive
                {
                    baseSkill cur = Talents[i];
                    if(cur.LaunchCondition.Timing == E_LaunchTiming.Permanent)
                    {
                        if(BattleHelper.RandomRange100(Talents[i].UseChance))
                        {
                            if(BattleHelper.SkillConditionCheck(Talents[i].LaunchCondition, this, inFighter))
                            {
                                addList.Add(i);
                            }
                        }
                    }
                }
            }

            if(addList.Count == 0)
            {
                return NormalAttack;
            }
            else if(addList.Count == 1)
            {
                return Talents[addList[0]];
            }
            else
            {
                return Talents[addList[UnityEngine.Random.Range(0, addList.Count)]];
            }
        }
        #endregion

        #region Support Funcion
        public Transform GetSkeletonTransform() { return SKAnim.transform; }

        /// <summary>
        /// Pulses the fade to 0.9 three times over about 0.45 s, unscaled by battle speed, and
        /// always ends at 0.
        /// </summary>
        IEnumerator FlashSelf()
        {
            yield return new WaitForSeconds(0.02f);
            SetMaterialFade(0.9f);
            yield return new WaitForSeconds(0.08f);
            SetMaterialFade(0f);
            yield return new WaitForSeconds(0.05f);
            SetMaterialFade(0.9f);
            yield return new WaitForSeconds(0.05f);
            SetMaterialFade(0f);
            yield return new WaitForSeconds(0.05f);
            SetMaterialFade(0.9f);
            yield return new WaitForSeconds(0.2f);
            SetMaterialFade(0f);
        }

        void SetMaterialFade(float inValue)
        {
            // Renderer.material gives this renderer its own material instance, so the flash and
            // tint affect only this fighter.
            _skComp.material.SetFloat(strMatFade, inValue);
        }

        void SetMaterialColor(Color inColor)
        {
            _skComp.material.SetColor(strMatColor, inColor);
        }
        #endregion

        #region Skill and Buff
        /// <summary>
        /// 發動分支的主方法，依照不同Process Type讓該角色自體或接受(對抗)技能的Processing
        /// </summary>
        public void AddionalEffect(ref baseSkill refSkill, FighterCommander inFighter = null)
        {
            // Nothing happens when there is no effect kind or the target is dead. Otherwise the
            // effect lands only if the EffectSuccess roll passes.
            if(refSkill.EffectKind == E_SkillKind.nData || bDead) return;

            if(!BattleHelper.RandomRange100(refSkill.EffectSuccess)) return;

            if(refSkill.EffectKind == E_SkillKind.Condition) //Set Idiot State
            {
                // Condition effects change status directly and never enter the buff maps.
                StatusChange(refSkill.EffectKindTraget);
                if(refSkill.IsRemoveMark)
                    RemoveDeBuff(E_SkillKind_Target.MarkSymbol);
                return;
            }

            #region ProcessType BuffProcess
            //if this skill effect type is promotion, add idle animation event callback
            if(refSkill.EffectKind == E_SkillKind.Promotion)
            {
                AddBuff(ref refSkill, inFighter);
            }
            else if(refSkill.EffectKind == E_SkillKind.Reduction)
            {
                AddDebuff(ref refSkill, inFighter);
            }
            else if(refSkill.EffectKind == E_SkillKind.Instant)
            {
                InstantEffect(ref refSkill, inFighter);
            }
            //mark symbol attack processing
            if(refSkill.IsRemoveMark)   //若有紀錄標記需要移除
            {
                // The mark debuff is removed after the effect is applied.
                RemoveDeBuff(E_SkillKind_Target.MarkSymbol);
            }
            #endregion
        }

        /// <summary>
        /// Applies a one-off effect. HP kinds heal a share of max HP, Damage hurts, and MP changes
        /// AP relative to the base AP speed.
        /// </summary>
        public void InstantEffect(ref baseSkill refSkill, FighterCommander inFighter = null)
        {
            switch(refSkill.EffectKindTraget)
            {
                case E_SkillKind_Target.HP:
                case E_SkillKind_Target.TotalHP:
                case E_SkillKind_Target.NowHP:
                    // Skipped when the main skill is already a heal type, so the heal is not
                    // applied twice.
                    if(BattleHelper.IsMainSkillHealType(ref refSkill)) return;
                    {
                        int UseValue = FighterCommanderHelper.GetEffectValueByMark(this, refSkill.EffectValue, refSkill.EffectValueByMark);             //mark attack
                        int EffectValue = BattleHelper.TransferValueAmount(TempTotalHP, UseValue, refSkill.EffectValueAmount);
                        UpdateHitPoint(-EffectValue, true);
                    }
                    break;
                case E_SkillKind_Target.Damage:
                    // Skipped when the main skill already deals damage. With an attacker, the
                    // damage goes through DamageFormula and can be redirected by Guard.
                    if(BattleHelper.IsMainSkillDamageType(ref refSkill)) return;
                    {
                        int UseValue = FighterCommanderHelper.GetEffectValueByMark(this, refSkill.EffectValue, refSkill.EffectValueByMark);             //mark attack
                        int EffectValue = inFighter != null ?
                                          BattleHelper.DamageFormula(inFighter, this, UseValue, CriticalData) :
                                          BattleHelper.TransferValueAmount(TempTotalHP, UseValue, refSkill.EffectValueAmount);
                        UpdateHitPoint(EffectValue, false, (inFighter != null ? inFighter.IsCritical : false), true, inFighter != null);
                    }
                    break;
                case E_SkillKind_Target.MP:
                    {
                        int UseValue = FighterCommanderHelper.GetEffectValueByMark(this, refSkill.EffectValue, refSkill.EffectValueByMark);             //mark attack
                        int EffectValue = BattleHelper.TransferValueAmount(MpSpeed, UseValue, refSkill.EffectValueAmount);
                        AddAngryValue(EffectValue);
                        break;
                    }
                case E_SkillKind_Target.BloodSucking: break;    //Build-In BloodSuck, Do noting
                default:
                    Debug.LogWarning("Instant effect failed by given type: " + refSkill.EffectKindTraget);
                    break;
            }
        }

        /// <summary>
        /// 增益類式的Buff計算方法，Key維持原Key(ATK->ATK)避免調乾坤大挪移
        /// </summary>
        public void AddBuff(ref baseSkill refSkill, FighterCommander inFighter = null)
        {
            // Invalid-type buffs strip the matching debuff, then are stored as buffs themselves,
            // which makes AddDebuff reject that debuff while they last. ControlInvalid strips six
            // control debuffs at once.
            switch(refSkill.EffectKindTraget)
            {
                case E_SkillKind_Target.SilenceInvalid: RemoveDeBuff(E_SkillKind_Target.Silence); break;
                case E_SkillKind_Target.ConfusionInvalid: RemoveDeBuff(E_SkillKind_Target.Confusion); break;
                case E_SkillKind_Target.FascinationInvalid: RemoveDeBuff(E_SkillKind_Target.Fascination); break;
                case E_SkillKind_Target.PoisonInvalid: RemoveDeBuff(E_SkillKind_Target.Poison); break;
                case E_SkillKind_Target.AttackSelfInvalid: RemoveDeBuff(E_SkillKind_Target.AttackSelf); break;
                case E_SkillKind_Target.ParalysisInvalid: RemoveDeBuff(E_SkillKind_Target.Paralysis); break;
                case E_SkillKind_Target.DepressedInvalid: RemoveDeBuff(E_SkillKind_Target.Depressed); break;
                case E_SkillKind_Target.ImprisonInvalid: RemoveDeBuff(E_SkillKind_Target.Imprison); break;
                case E_SkillKind_Target.CurseInvalid: RemoveDeBuff(E_SkillKind_Target.Curse); break;
                case E_SkillKind_Target.FreezeInvalid: RemoveDeBuff(E_SkillKind_Target.Freeze); break;
                case E_SkillKind_Target.BurnInvalid: RemoveDeBuff(E_SkillKind_Target.Burn); break;
                case E_SkillKind_Target.DisableInvalid: RemoveDeBuff(E_SkillKind_Target.Disable); break;
                case E_SkillKind_Target.ControlInvalid:
                    RemoveDeBuff(E_SkillKind_Target.Confusion);
                    RemoveDeBuff(E_SkillKind_Target.Fascination);
                    RemoveDeBuff(E_SkillKind_Target.AttackSelf);
                    RemoveDeBuff(E_SkillKind_Target.Paralysis);
                    RemoveDeBuff(E_SkillKind_Target.Freeze);
                    RemoveDeBuff(E_SkillKind_Target.Disable);
                    break;
                case E_SkillKind_Target.Guard:
                    // Guard aimed at oneself is ignored before any sound, effect or map change.
                    if(inFighter == this)   //不可對自身觸發guard
                        return;
                    GuardTarget = inFighter;
                    break;
                case E_SkillKind_Target.AtkDownInvalid: RemoveDeBuff(E_SkillKind_Target.ATK); break;
                case E_SkillKind_Target.DefDownInvalid: RemoveDeBuff(E_SkillKind_Target.DEF); break;
                case E_SkillKind_Target.Invisible:
                    SetMaterialColor(new Color(0.7f, 0.7f, 0.7f, 0.7f));
                    break;
                default:break;
            }
            Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(InfoSP.SfxBuff, 0F, BattleHelper.GetNowPitch);
            BattleHelper.PlayPromoteEffectOnFighter(this, refSkill.EffectKindTraget);

            int UseValue = FighterCommanderHelper.GetEffectValueByMark(this, refSkill.EffectValue, refSkill.EffectValueByMark);             //mark attack
            SkillBuff Buff = null;
            // An existing buff keeps its first value and amount type. Replace resets the rounds,
            // and any other add type extends them; for example, 2 remaining plus 3 gives 5.
            if(BuffMap.ContainsKey(refSkill.EffectKindTraget) == true)
            {
                Buff = BuffMap[refSkill.EffectKindTraget];
                Buff.AvaliableCount = refSkill.EffectAddType == eSkillAddType.Replace ? refSkill.EffectRound : refSkill.EffectRound + Buff.AvaliableCount;
            }
            else
            {
                Buff = new SkillBuff();
                Buff.AvaliableCount = refSkill.EffectRound;
                Buff.eAmount = refSkill.EffectValueAmount;
                Buff.BuffValue = UseValue;
                Buff.eTiming = BattleHelper.GetSkillTiming(refSkill.EffectKindTraget);
                BuffMap.Add(refSkill.EffectKindTraget, Buff);
            }

            if(AddBuffEvent != null)
            {
                // Raised for refreshes as well as new buffs, carrying the remaining rounds.
                AddBuffEvent(this, refSkill.EffectKindTraget, true, Buff.AvaliableCount);
            }
            if(BuffNotifyEvent != null)
                BuffNotifyEvent(this, refSkill.EffectKindTraget, refSkill.EffectKind, UseValue, refSkill.EffectValueAmount, refSkill.EffectRound);
        }

        /// <summary>
        /// 減益類式的Buff計算方法，依照BuffKey修正的定義規格Buff or DeBuff or ControlBuff
        /// </summary>
        public void AddDebuff(ref baseSkill refSkill, FighterCommander inFighter = null, bool bNotify = true)
        {
            // Sound and effect play before the immunity checks, so they play even when the debuff
            // is rejected.
            Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(InfoSP.SfxDebuff, 0F, BattleHelper.GetNowPitch);
            BattleHelper.PlayReduceEffectOnFighter(this, refSkill.EffectKindTraget);
            switch(refSkill.EffectKindTraget)
            {
                case E_SkillKind_Target.Silence:
                    if(IsBuffExist(E_SkillKind_Target.SilenceInvalid)) return;
                    break;
                case E_SkillKind_Target.Confusion:
                    if(IsBuffExist(E_SkillKind_Target.ConfusionInvalid) || IsBuffExist(E_SkillKind_Target.ControlInvalid)) return;
                    break;
                case E_SkillKind_Target.Fascination:
                    if(IsBuffExist(E_SkillKind_Target.FascinationInvalid) || IsBuffExist(E_SkillKind_Target.ControlInvalid)) return;
                    break;
                case E_SkillKind_Target.AttackSelf:
                    if(IsBuffExist(E_SkillKind_Target.AttackSelfInvalid) || IsBuffExist(E_SkillKind_Target.ControlInvalid)) return;
                    break;
                case E_SkillKind_Target.Paralysis:
                    if(IsBuffExist(E_SkillKind_Target.ParalysisInvalid) || IsBuffExist(E_SkillKind_Target.ControlInvalid)) return;
                    break;
                case E_SkillKind_Target.Imprison:
                    if(IsBuffExist(E_SkillKind_Target.ImprisonInvalid)) return;
                    break;
                case E_SkillKind_Target.Curse:
                    if(IsBuffExist(E_SkillKind_Target.CurseInvalid)) return;
                    break;
                case E_SkillKind_Target.Freeze:
                    if(IsBuffExist(E_SkillKind_Target.FreezeInvalid) || IsBuffExist(E_SkillKind_Target.ControlInvalid)) return;
                    break;
                case E_SkillKind_Target.Disable:
                    if(IsBuffExist(E_SkillKind_Target.DisableInvalid) || IsBuffExist(E_SkillKind_Target.ControlInvalid)) return;
                    break;
                case E_SkillKind_Target.Burn:
                    if(IsBuffExist(E_SkillKind_Target.BurnInvalid)) return;
                    break;
                case E_SkillKind_Target.Poison:
                    if(IsBuffExist(E_SkillKind_Target.PoisonInvalid)) return;
                    break;
                case E_SkillKind_Target.Provoke:
                    // Provoke records who provoked, and OnAttack later forces attacks onto that
                    // fighter.
                    ProkedTarget = inFighter;
                    break;
                case E_SkillKind_Target.ATK:
                    if(IsBuffExist(E_SkillKind_Target.AtkDownInvalid)) return;
                    break;
                case E_SkillKind_Target.DEF:
                    if(IsBuffExist(E_SkillKind_Target.DefDownInvalid)) return;
                    break;
                default:break;
            }

            int UseValue = FighterCommanderHelper.GetEffectValueByMark(this, refSkill.EffectValue, refSkill.EffectValueByMark);
            SkillBuff Buff = null;
            if(DeBuffMap.ContainsKey(refSkill.EffectKindTraget) == true)
            {
                Buff = DeBuffMap[refSkill.EffectKindTraget];
                Buff.AvaliableCount = refSkill.EffectAddType == eSkillAddType.Replace ? refSkill.EffectRound : refSkill.EffectRound + Buff.AvaliableCount;
                //亂紋的回合次數處理
                if(refSkill.EffectKindTraget == E_SkillKind_Target.MarkSymbol && Buff.AvaliableCount > BattleHelper.MarkSymbolLimit)
                {
                    Buff.AvaliableCount = BattleHelper.MarkSymbolLimit;
                    bNotify = false;
                }
            }
            else
            {
                Buff = new SkillBuff();
                Buff.AvaliableCount = refSkill.EffectRound;
                Buff.eAmount = refSkill.EffectValueAmount;
                Buff.BuffValue = UseValue;
                Buff.eTiming = BattleHelper.GetSkillTiming(refSkill.EffectKindTraget);
                DeBuffMap.Add(refSkill.EffectKindTraget, Buff);
            }

            #region Debuff Kind Process
            // Freeze or Disable halts the current animation immediately.
            if(CheckStopAnim()) //Trance State
                MyBehavior.StopAction();
            #endregion
            #region Debuff Event Call
            //Process Current Fighter Update Event
            if(AddBuffEvent != null)
            {
                AddBuffEvent(this, refSkill.EffectKindTraget, false, Buff.AvaliableCount);
            }
            // A debuff that blocks AP use cancels a pending active skill and its effects while AP
            // stays at 100.
            if(Mp >= 100 && !CheckAngryPossible())    //Canceled AP by Skill
            {
                this.bSkillAtk = false;
                this.SetSkillBoost(false);
                this.SetSkillReady(false);
                this.SetApMaxEffect(false);
            }

            if(this.BuffNotifyEvent != null && bNotify == true)
                this.BuffNotifyEvent(this, refSkill.EffectKindTraget, refSkill.EffectKind, UseValue, refSkill.EffectValueAmount, refSkill.EffectRound);
            #endregion
        }

        /// <summary>
        /// Property changes return early, without notifying, when the property is unchanged or
        /// SwitchPropertyInvalid is active. Remove* kinds cure one matching debuff.
        /// </summary>
        public void StatusChange(E_SkillKind_Target eType)
        {
            BattleHelper.PlayPromoteEffectOnFighter(this, eType);
            switch(eType)
            {
                //Property Change
                case E_SkillKind_Target.Thunder:
                case E_SkillKind_Target.Ice:
                case E_SkillKind_Target.Fire:
                case E_SkillKind_Target.Earth:
                case E_SkillKind_Target.Physical:
                    if(!SwitchProperty(BattleHelper.TransferProperty(eType))) return;
                    break;
                //Abnormal Invalid
                case E_SkillKind_Target.RemoveSilence:
                    RemoveDeBuff(E_SkillKind_Target.Silence);
                    break;
                case E_SkillKind_Target.RemoveConfusion:
                    RemoveDeBuff(E_SkillKind_Target.Confusion);
                    break;
                case E_SkillKind_Target.RemoveFascination:
                    RemoveDeBuff(E_SkillKind_Target.Fascination);
                    break;
                case E_SkillKind_Target.RemovePoison:
                    RemoveDeBuff(E_SkillKind_Target.Poison);
                    break;
                case E_SkillKind_Target.RemoveAttackSelf:
                    RemoveDeBuff(E_SkillKind_Target.AttackSelf);
                    break;
                case E_SkillKind_Target.RemoveParalysis:
                    RemoveDeBuff(E_SkillKind_Target.Paralysis);
                    break;
                case E_SkillKind_Target.RemoveDepressed:
                    RemoveDeBuff(E_SkillKind_Target.Depressed);
                    break;
                case E_SkillKind_Target.RemoveImprison:
                    RemoveDeBuff(E_SkillKind_Target.Imprison);
                    break;
                case E_SkillKind_Target.RemoveCurse:
                    RemoveDeBuff(E_SkillKind_Target.Curse);
                    break;
                case E_SkillKind_Target.RemoveFreeze:
                    RemoveDeBuff(E_SkillKind_Target.Freeze);
                    break;
                case E_SkillKind_Target.RemoveBurn:
                    RemoveDeBuff(E_SkillKind_Target.Burn);
                    break;
                case E_SkillKind_Target.RemoveDisable:
                    RemoveDeBuff(E_SkillKind_Target.Disable);
                    break;
                case E_SkillKind_Target.RandomProperty:
                    if(!SwitchProperty(BattleHelper.RandomProperty(Property))) return;
                    break;
                case E_SkillKind_Target.RemoveAllBuff:
                    FighterCommanderHelper.RemoveAllBuffExceptInvalidType(this);
                    break;
                case E_SkillKind_Target.RemoveAtkDown:
                    RemoveDeBuff(E_SkillKind_Target.ATK);
                    break;
                case E_SkillKind_Target.RemoveDefDown:
                    RemoveDeBuff(E_SkillKind_Target.DEF);
                    break;
                default:
                    Debug.LogWarning("StatusChange do nothing by given type: " + eType.ToString());
                    break;
            }
            if(BuffNotifyEvent != null)
                BuffNotifyEvent(this, eType, E_SkillKind.None, 0, E_Skill_Amount.Unit, 0);
        }

        /// <summary>
        /// call by behavior or like way remove gameObject
        /// </summary>
        public bool RemoveBuff(E_SkillKind_Target eType)
        {
            // Returns whether anything was removed. Removing Invisible restores the white tint.
            if(BuffMap.ContainsKey(eType) == true)
            {
                BuffMap.Remove(eType);
                if(eType == E_SkillKind_Target.Invisible)
                {
                    SetMaterialColor(Color.white);
                }
                if(RemoveBuffEvent != null)
                {
                    RemoveBuffEvent(this, eType, true, 0);
                }
                return true;
            }
            return false;
        }

        public bool RemoveDeBuff(E_SkillKind_Target eType)
        {
            // Removing the last debuff returns an idle fighter to its resting animation. Full AP
            // that was blocked is re-lit and may launch the active skill.
            if(DeBuffMap.ContainsKey(eType) == true)
            {
                Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(InfoSP.SfxRemoveDebuff, 0F, BattleHelper.GetNowPitch);
                DeBuffMap.Remove(eType);
                if(RemoveBuffEvent != null)
                {
                    RemoveBuffEvent(this, eType, false, 0);
                }
                if(eType == E_SkillKind_Target.Disable)
                {
                    // Clears any fade left on the material by the disabled state.
                    SetMaterialFade(0f);
                }
                if(DeBuffMap.Count == 0 && !IsAttacking)
                {
                    RecoverNormalAnimation();
                }
                if(Mp >= 100 && !bSkillAtk && CheckAngryPossible())    //An debuff process after the round calc, but allow ap up outside
                {
                    SetApMaxEffect(true);
                    LaunchActiveSkillAuto();
                }
                return true;
            }
            return false;
        }

        void ClearAllBuff()
        {
            // Empties both maps directly, without raising RemoveBuffEvent or the per-kind cleanup
            // that RemoveBuff and RemoveDeBuff perform.
            DeBuffMap.Clear();
            BuffMap.Clear();
        }

        /// <summary>
        /// Returns false when the property is unchanged or switching is blocked, which StatusChange
        /// uses to skip its notification.
        /// </summary>
        public bool SwitchProperty(E_Property inProperty)
        {
            if(this.Property == inProperty) return false;
            if(IsBuffExist(E_SkillKind_Target.SwitchPropertyInvalid)) return false;
            this.Property = inProperty;
            if(ProertyEvent != null)
                ProertyEvent(this);
            return true;
        }

        /// <summary>
        /// 當specify timing到， do function()
        /// </summary>
        void ReduceBuffAvaliableByTiming(eSkillActiveTiming inTiming)
        {
            // UseOnceAndCheckIsEmpty is evaluated only for entries whose timing matches, because
            // && short-circuits. ToArray collects the expired entries before removal, so the
            // dictionary is not modified while it is being enumerated.
            KeyValuePair<E_SkillKind_Target, SkillBuff>[] expiredBuff = BuffMap.Where(x => x.Value.eTiming == inTiming && x.Value.UseOnceAndCheckIsEmpty()).ToArray();
            foreach(KeyValuePair<E_SkillKind_Target, SkillBuff> kvp in expiredBuff)
            {
                RemoveBuff(kvp.Key);
            }
            KeyValuePair<E_SkillKind_Target, SkillBuff>[] expiredDebuff = DeBuffMap.Where(x => x.Value.eTiming == inTiming && x.Value.UseOnceAndCheckIsEmpty()).ToArray();
            foreach(KeyValuePair<E_SkillKind_Target, SkillBuff> kvp in expiredDebuff)
            {
                RemoveDeBuff(kvp.Key);
            }

            #region Update Buff Icon
            // Surviving entries of this timing are re-announced through AddBuffEvent so their
            // icons show the new counts.
            foreach(KeyValuePair<E_SkillKind_Target, SkillBuff> kvp in BuffMap)
            {
                if(kvp.Value.eTiming == inTiming && AddBuffEvent != null)
                {
                    AddBuffEvent(this, kvp.Key, true, kvp.Value.AvaliableCount);
                }
            }

            foreach(KeyValuePair<E_SkillKind_Target, SkillBuff> kvp in DeBuffMap)
            {
                if(kvp.Value.eTiming == inTiming && AddBuffEvent != null)
                {
                    AddBuffEvent(this, kvp.Key, false, kvp.Value.AvaliableCount);
                }
            }
            #endregion
        }

        /// <summary>
        /// Each damaging debuff deals one tick through UpdateHitPoint. These hits are not from a
        /// fighter, so Guard never redirects them.
        /// </summary>
        void ApplyAllDebuff()
        {
            if(bDead)   //If is dead, no more add debuff effect
                return;
            foreach(KeyValuePair<E_SkillKind_Target, SkillBuff> kvp in DeBuffMap)
            {
                switch(kvp.Key)
                {
                    case E_SkillKind_Target.HP:
                        {
                            int value = BattleHelper.TransferValueAmount(BaseInfo.BaseHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            UpdateHitPoint(value);
                            break;
                        }
                    case E_SkillKind_Target.TotalHP:
                        {
                            int value = BattleHelper.TransferValueAmount(TempTotalHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            UpdateHitPoint(value);
                            break;
                        }
                    case E_SkillKind_Target.NowHP:
                        {
                            int value = BattleHelper.TransferValueAmount(Hp, kvp.Value.BuffValue, kvp.Value.eAmount);
                            UpdateHitPoint(value);
                            break;
                        }
                    case E_SkillKind_Target.Damage:
                    case E_SkillKind_Target.Poison:
                        {
                            int value = BattleHelper.TransferValueAmount(TempTotalHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            UpdateHitPoint(value);
                            break;
                        }
                    case E_SkillKind_Target.Burn:
                        {
                            // Anti buffs reduce the tick by their value in percent, clamped to 0
                            // to 100. For example, 200 damage with AntiFire 30 gives floor(200 ×
                            // 0.7) = 140.
                            int value = BattleHelper.TransferValueAmount(TempTotalHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            //Burn增加反制平衡
                            if(IsBuffExist(E_SkillKind_Target.AntiFire))
                            {
                                SkillBuff anti = BuffMap[E_SkillKind_Target.AntiFire];
                                value = Mathf.FloorToInt(value * (1 - Mathf.Clamp(anti.BuffValue, 0, 100) / 100f));
                            }
                            UpdateHitPoint(value);
                            break;
                        }
                    case E_SkillKind_Target.Freeze:
                        {
                            int value = BattleHelper.TransferValueAmount(TempTotalHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            //Freeze增加反制平衡
                            if(IsBuffExist(E_SkillKind_Target.AntiIce))
                            {
                                SkillBuff anti = BuffMap[E_SkillKind_Target.AntiIce];
                                value = Mathf.FloorToInt(value * (1 - Mathf.Clamp(anti.BuffValue, 0, 100) / 100f));
                            }
                            UpdateHitPoint(value);
                            break;
                        }
                    case E_SkillKind_Target.MP:
                        {
                            int value = BattleHelper.TransferValueAmount(MpSpeed, kvp.Value.BuffValue, kvp.Value.eAmount);
                            // MP debuffs drain AP each round, sized from the base AP speed.
                            AddAngryValue(-value);
                            break;
                        }
                    default: break;
                }
            }
        }

        /// <summary>
        /// HP buffs and the RecoveryHpRound leader skill are summed into one heal, applied only if
        /// positive. MP buffs add AP one by one.
        /// </summary>
        void ApplyAllBuff()
        {
            if(bDead)   //If is dead, no more add Buff effect
                return;
            int iTempAmount = 0;
            foreach(KeyValuePair<E_SkillKind_Target, SkillBuff> kvp in BuffMap)
            {
                switch(kvp.Key)
                {
                    case E_SkillKind_Target.HP:
                        {
                            iTempAmount += BattleHelper.TransferValueAmount(BaseInfo.BaseHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            break;
                        }
                    case E_SkillKind_Target.TotalHP:
                        {
                            iTempAmount += BattleHelper.TransferValueAmount(TempTotalHP, kvp.Value.BuffValue, kvp.Value.eAmount);
                            break;
                        }
                    case E_SkillKind_Target.NowHP:
                        {
                            iTempAmount += BattleHelper.TransferValueAmount(Hp, kvp.Value.BuffValue, kvp.Value.eAmount);
                            break;
                        }
                    case E_SkillKind_Target.MP:
                        {
                            int value = BattleHelper.TransferValueAmount(MpSpeed, kvp.Value.BuffValue, kvp.Value.eAmount);
                            AddAngryValue(value);
                            break;
                        }
                    default: break;
                }
            }

            //回合回血增加
            iTempAmount += Singleton<LeaderSkillSingleton>.Instance.GetData(eLeaderSkill.RecoveryHpRound, this, TempTotalHP, IsPlayer);
            if(iTempAmount > 0)
            {
                UpdateHitPoint(-iTempAmount, true);
                BattleHelper.PlayPromoteEffectOnFighter(this, E_SkillKind_Target.HP);
            }
        }

        public bool IsBuffExist(E_SkillKind_Target eType)
        {
            return BuffMap.ContainsKey(eType);
        }

        public bool IsDebuffExist(E_SkillKind_Target eType)
        {
            return DeBuffMap.ContainsKey(eType);
        }

        /// <summary>
        /// Returns null when the buff is absent. The count getters below return 0 in that case.
        /// </summary>
        public SkillBuff GetBuffStatus(E_SkillKind_Target eType)
        {
            if(!IsBuffExist(eType))
                return null;
            return BuffMap[eType];
        }

        public SkillBuff GetDebuffStatus(E_SkillKind_Target eType)
        {
            if(!IsDebuffExist(eType))
                return null;
            return DeBuffMap[eType];
        }

        public int GetBuffStatusCount(E_SkillKind_Target eType)
        {
            if(!IsBuffExist(eType))
                return 0;
            return BuffMap[eType].AvaliableCount;
        }

        public int GetDebuffStatusCount(E_SkillKind_Target eType)
        {
            if(!IsDebuffExist(eType))
                return 0;
            return DeBuffMap[eType].AvaliableCount;
        }
        #endregion


        /// <summary>
        /// Arms or clears the pending active skill. Arming also shows the ready effect; clearing
        /// leaves it on.
        /// </summary>
        public void SetSkillAttack(bool bSet)
        {
            bSkillAtk = bSet;
            if(bSet)
            {
                SetSkillReady(true);
            }
        }

        #region AI Function
        /// <summary>
        /// Enemy-AI fighters use their AI table and all others use their talent passives, for the
        /// same launch timing.
        /// </summary>
        public void ApplyAI(E_LaunchTiming eTiming, FighterCommander inFighter = null, int inDamage = 0)
        {
            if(UseEnemyAI)
            {
                ApplyEnemyAI(eTiming, inFighter, inDamage);
            }
            else
            {
                ApplyPlayerPassive(eTiming, inFighter, inDamage);
            }
        }

        public void ApplyEnemyAI(E_LaunchTiming eTiming, FighterCommander inFighter = null, int inDamage = 0)
        {
            if(!UseEnemyAI)
                return;
            // The module is cleared before the Imprison check, so an imprisoned enemy leaves it
            // empty and OnAttack falls back to passives.
            TempAIModule.Init();
            if(this.DeBuffMap.ContainsKey(E_SkillKind_Target.Imprison))
                return;
            // Entries are tried in list order. The first one that passes timing, remaining uses,
            // chance and condition is spent once, and the loop breaks.
            for(int i = 0; i < AIInfo.AIList.Count; i++)
            {
                AI curAI = AIInfo.AIList[i];
                if(curAI.LaunchCondition.Timing != eTiming)
                    continue;
                if(AIInfo.RemainTimes(i) <= 0)
                    continue;
                if(BattleHelper.RandomRange100(AIInfo.AIList[i].Chances) == false)
                    continue;
                if(BattleHelper.SkillConditionCheck(AIInfo.AIList[i].LaunchCondition, this, inFighter, inDamage) == false)
                    continue;

                #region Calc Specific Target
                AI cur_AI = AIInfo.AIList[i];
                if(cur_AI.LaunchCondition.Detail == E_LaunchDetail.SpecificTarget)
                {
                    if(AIInfo.AIList[i].LaunchSpecificTarget)
                    {
                        AI cur_AI_inlineLV2 = AIInfo.AIList[i];
                        TempAIModule.SpecifyTarget = BattleHelper.GetTargetWithSpecificID(cur_AI_inlineLV2.LaunchCondition._DetailTargetID, EnemyList);
                        TempAIModule.UseSpecify = TempAIModule.SpecifyTarget != null ? true : false;
                    }
                }
                else if(cur_AI.LaunchCondition.Detail == E_LaunchDetail.Target ||
                        cur_AI.LaunchCondition.Detail == E_LaunchDetail.LaunchTarget)
                {
                    List<FighterCommander> AliveEnemys = BattleHelper.PickAvailableFighter(EnemyList);
                    AI cur_AI_inlineLV2 = AIInfo.AIList[i];
                    TempAIModule.SpecifyTarget = BattleHelper.PickAIConditionTarget(AliveEnemys, cur_AI_inlineLV2.LaunchCondition.TargetParameter);
                    TempAIModule.UseSpecify = TempAIModule.SpecifyTarget != null ? true : false;
                }
                #endregion

                #region Add Skill To Launch List
                // Non-Permanent timings fire their skills immediately, with no animation.
                // Permanent timing only stores IDs for OnAttack to animate.
                if(cur_AI.LaunchCondition.Timing != E_LaunchTiming.Permanent)
                {
                    List<FighterCommander> curSkillTargetList = null;
                    switch(AIInfo.AIList[i].LaunchMode)
                    {
                        case E_AISkillLaunchMode.All:
                            for(int skc = 0; skc < AIInfo.AIList[i].Skills.Count; skc++)
                            {
                                int CurrentSkillID = AIInfo.AIList[i].Skills[skc];
                                TempAIModule.LaunchSkill = ManagerData.GameData.GetSkill(CurrentSkillID);
                                curSkillTargetList = SelectSkillTargets(TempAIModule.LaunchSkill, TempAIModule.SpecifyTarget);
                                //直接發動
                                BattleHelper.ProcessSkillEffect(TempAIModule.LaunchSkill, curSkillTargetList);
                            }
                            break;
                        case E_AISkillLaunchMode.RandomOne:
                            int random_num = UnityEngine.Random.Range(0, AIInfo.AIList[i].Skills.Count);
                            int random_ID = AIInfo.AIList[i].Skills[random_num];
                            TempAIModule.LaunchSkill = ManagerData.GameData.GetSkill(random_ID);
                            curSkillTargetList = SelectSkillTargets(TempAIModule.LaunchSkill, TempAIModule.SpecifyTarget);
                            //直接發動
                            BattleHelper.ProcessSkillEffect(TempAIModule.LaunchSkill, curSkillTargetList);
                            break;
                        case E_AISkillLaunchMode.SequentialCycle:
                            int cur_num = AIInfo.NextSkill(i);
                            int cur_id = AIInfo.AIList[i].Skills[cur_num];
                            TempAIModule.LaunchSkill = ManagerData.GameData.GetSkill(cur_id);
                            curSkillTargetList = SelectSkillTargets(TempAIModule.LaunchSkill, TempAIModule.SpecifyTarget);
                            //直接發動
                            BattleHelper.ProcessSkillEffect(TempAIModule.LaunchSkill, curSkillTargetList);
                            break;
                    }
                }
                else//要再發動時再算目標
                {
                    switch(AIInfo.AIList[i].LaunchMode)
                    {
                        case E_AISkillLaunchMode.All:
                            AI cur_AI_inlineLV2 = AIInfo.AIList[i];
                            // All replaces the stored list with every skill of the entry. The
                            // other modes append one ID.
                            TempAIModule.SkillList = cur_AI_inlineLV2.Skills.ToList();
                            break;
                        case E_AISkillLaunchMode.SequentialCycle:
                            int cur_num = AIInfo.NextSkill(i);
                            TempAIModule.SkillList.Add(AIInfo.AIList[i].Skills[cur_num]);
                            break;
                        default:
                            int random_num = UnityEngine.Random.Range(0, AIInfo.AIList[i].Skills.Count);
                            TempAIModule.SkillList.Add(AIInfo.AIList[i].Skills[random_num]);
                            break;
                    }
                    TempAIModule.IsSuperSkill = AIInfo.AIList[i].IsSuperSkill;
                }
                #endregion
                AIInfo.SpendOnce(i);
                break;
            }
        }

        /// <summary>
        /// Unlike enemy AI, every qualifying talent fires on the same trigger, not just the first.
        /// </summary>
        public void ApplyPlayerPassive(E_LaunchTiming eTiming, FighterCommander inFighter = null, int inDamage = 0)
        {
            #region Apply Launch Timing Check
            for(int i = 0; i < Talents.Count; i++)
            {
                baseSkill curTalent = Talents[i];
                if(curTalent.LaunchCondition.Timing != eTiming)
                    continue;
                if(!BattleHelper.RandomRange100(Talents[i].UseChance))
                    continue;
                if(!BattleHelper.SkillConditionCheck(Talents[i].LaunchCondition, this, inFighter, inDamage))
                    continue;

                #region Decide Launch Fighter [if specific target->get aliveEnemy with specific id]
                FighterCommander TempSpecificTarget = null;
                switch(Talents[i].LaunchCondition.Detail)
                {
                    case E_LaunchDetail.SpecificTarget:
                        TempSpecificTarget = BattleHelper.GetTargetWithSpecificID(Talents[i].LaunchCondition._DetailTargetID, EnemyList);
                        break;
                    case E_LaunchDetail.LaunchTarget:
                    case E_LaunchDetail.Target:
                        TempSpecificTarget = inFighter;
                        break;
                    default:
                        break;
                }
                #endregion

                List<FighterCommander> curSkillTargetList = null;
                // Talents resolve through ProcessSkillEffect with no property override, with this
                // fighter as the caster.
                curSkillTargetList = SelectSkillTargets(Talents[i], TempSpecificTarget);   //passive skill 自身發動無法無法設限
                BattleHelper.ProcessSkillEffect(Talents[i], curSkillTargetList, E_Property.None, this);
            }
            #endregion
        }
        #endregion

        #region Battle Item Function
        #region Revive Character
        public void Revive()
        {
            // Only a dead, non-empty slot can be revived.
            if(!bDead || IsEmpty)
                return;
            // bDead must be cleared before the heal, because UpdateHitPoint ignores heals on dead
            // fighters.
            bDead = false;
            ClearAllBuff();
            SetDeadEffect(false);
            // A silent full heal from 0: bNotify false keeps the damage UI quiet, and the heal is
            // capped at TempTotalHP.
            UpdateHitPoint(-TempTotalHP, true, false, false);                             //邏輯操作
            AddAngryValue(-100);                       //ap刷新命令
            //進行復活動畫
            MyBehavior.PlayAction(E_Anim.Raise, RecoverNormalAnimation, false);
            BattleHelper.PlayPromoteEffectOnFighter(this, E_SkillKind_Target.Revive);
            if(this.ReviveEvent != null)
            {
                this.ReviveEvent(this);
            }
        }
        #endregion
        #endregion

        #region Scale Part
        /// <summary>
        /// Scales only X and Y of the skeleton and remembers the factor for RefreshBound.
        /// </summary>
        public void SetScale(float fscale)
        {
            if(SKAnim)
            {
                SKAnim.transform.localScale = new Vector3(fscale, fscale, SKAnim.transform.localScale.z);
                CharScale = fscale;
            }
        }

        /// <summary>
        /// Reads half-extents and top corner of the mesh. Only scales above 1 stretch them; for
        /// example, extents (0.4, 0.9) at scale 1.5 become (0.6, 1.35). Zero height means the mesh
        /// is not ready, and nothing is updated.
        /// </summary>
        public void RefreshBound()
        {
            if(FighterMesh == null || FighterMesh.sharedMesh == null)
                return;
            float fBoundStretch = 1F;
            if(CharScale > 1F)
                fBoundStretch = CharScale; //取得此mesh的體積後乘上角色該次體積，數值方面配合scale的設定
            Vector3 v3BoundC = FighterMesh.sharedMesh.bounds.extents * fBoundStretch;
            if(v3BoundC.y <= 0)
                return;
            meshBoundX = v3BoundC.x;
            meshBoundY = v3BoundC.y;
            meshSizeY = FighterMesh.sharedMesh.bounds.max.y * fBoundStretch; //此Bounder.max為角色立姿的高度
            meshSizeX = FighterMesh.sharedMesh.bounds.max.x * fBoundStretch;

            RefreshVfxScale();
        }

        /// <summary>
        /// Matches effect sorting to the skeleton, sizes effects from the mesh height, and moves
        /// the death effect to half height.
        /// </summary>
        public void RefreshVfxScale()
        {
            BattleHelper.UpdateSortingLayer(ApMaxVfx, this, true);
            BattleHelper.UpdateSortingLayer(SkillReadyVFX, this, true);
            Vector3 v3vfxSizeA = BattleHelper.CalculateVfxScale(meshSizeY);
            if(ChargeVFX != null)
            {
                ChargeVFX.transform.localScale = v3vfxSizeA;
            }
            if(DeadVfx != null)
            {
                //死亡vfx位置推至角色中點(=1/2Sk)
                DeadVfx.transform.localPosition = new Vector3(0F, meshSizeY / 2f , 0F);
                //依此角色大小修正vfx大小
                DeadVfx.transform.localScale = v3vfxSizeA;
                Obrivel.VFXSortHelper vfxHelper = DeadVfx.GetComponent<Obrivel.VFXSortHelper>();
                if(vfxHelper)
                {
                    Renderer _rderCmp = this.SkeletonRenderer;
                    if(_rderCmp)
                    {
                        vfxHelper.UpdateSortingLayer(_rderCmp.sortingLayerName, _rderCmp.sortingOrder, _rderCmp.gameObject.layer);
                    }
                }
            }
        }
        #endregion

        #region Check Function
        public bool IsCurrentTargetBoss()
        {
            if(CurrentTarget == null)
                return false;
            return CurrentTarget.IsBoss;
        }

        public bool IsFinalTargetHaveBoss()
        {
            bool bEnemyHasBoss = false;
            if(FinalTargetList == null) return false;
            for(int i = 0; i < FinalTargetList.Count; i++)
            {
                if(FinalTargetList[i].IsBoss)
                {
                    bEnemyHasBoss = true;
                    break;
                }
            }
            return bEnemyHasBoss;
        }

        /// <summary>
        /// Any of these seven debuffs blocks use of a full AP gauge.
        /// </summary>
        public bool CheckAngryPossible()
        {
            //1.有Debuff狀態，且是Imprison/Confusion/Fascination/Paralysis/Freeze/Disable/Provoke
            if(DeBuffMap.Count > 0)
            {
                if(this.DeBuffMap.ContainsKey(E_SkillKind_Target.Imprison) ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Confusion) ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Fascination) ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Paralysis) ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Freeze) ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Disable) ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Provoke)
                    )
                    return false;
            }
            return true;
        }

        public bool CheckIsFullAp()
        {
            if(Mp >= 100 && !bSkillAtk && CheckAngryPossible())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fascination, Provoke or any disable debuff makes the fighter uncontrollable, which stops
        /// LaunchActiveSkill.
        /// </summary>
        public bool CheckControlable()
        {
            if(DeBuffMap.Count > 0)
            {
                if(this.DeBuffMap.ContainsKey(E_SkillKind_Target.Fascination) ||
                    CheckDisable() ||
                    this.DeBuffMap.ContainsKey(E_SkillKind_Target.Provoke)
                    )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// These four debuffs make OnAttack skip the turn.
        /// </summary>
        bool CheckDisable()
        {
            if(
                this.DeBuffMap.ContainsKey(E_SkillKind_Target.Confusion) ||
                this.DeBuffMap.ContainsKey(E_SkillKind_Target.Paralysis) ||
                this.DeBuffMap.ContainsKey(E_SkillKind_Target.Freeze) ||
                this.DeBuffMap.ContainsKey(E_SkillKind_Target.Disable)
                )
                return true;
            return false;
        }

        /// <summary>
        /// Freeze and Disable halt animation entirely. Many callers skip poses while this is true.
        /// </summary>
        bool CheckStopAnim()
        {
            if(this.DeBuffMap.ContainsKey(E_SkillKind_Target.Freeze) ||
                this.DeBuffMap.ContainsKey(E_SkillKind_Target.Disable))
                return true;
            return false;
        }

        bool CheckWeak()
        {
            if(
                this.DeBuffMap.ContainsKey(E_SkillKind_Target.Imprison)
                || this.DeBuffMap.ContainsKey(E_SkillKind_Target.Fascination)
                || this.DeBuffMap.ContainsKey(E_SkillKind_Target.Confusion)
                || this.DeBuffMap.ContainsKey(E_SkillKind_Target.Paralysis)
                || this.DeBuffMap.ContainsKey(E_SkillKind_Target.Poison)
                || this.DeBuffMap.ContainsKey(E_SkillKind_Target.Burn)
                )
                return true;
            return false;
        }

        /// <summary>
        /// 視角色有無異常狀況(N_BUFF)，不允許表演，用於角色嚴重debuff狀況下
        /// </summary>
        public bool CheckCouldChangeAnimation()
        {
            // False while animation is halted, running or attacking. Hit reactions check this
            // before playing.
            return !CheckStopAnim() && !IsRunning && !IsAttacking;
        }

        /// <summary>
        /// 檢查是否為我方角色，如果為我方實作AutoSkill的L.Op自動卷軸功能(若勾選)
        /// </summary>
        public void LaunchActiveSkillAuto()
        {
            // Players launch automatically only when the auto-skill option is on. Enemies always
            // try.
            if(IsPlayer)
            {
                if(BattleHelper.IsAutoSkill)
                    LaunchActiveSkill();
            }
            else
            {
                LaunchActiveSkill();
            }
        }

        #endregion


        /// <summary>
        /// With an active Guard and a living guardian, the guardian takes the whole hit and this
        /// fighter takes 0. The guardian's own call passes byFighter false, so the hit is not
        /// redirected again.
        /// </summary>
        public int ShareDamageToGuardTarget(int inDamage, bool bCritical)
        {
            if(IsBuffExist(E_SkillKind_Target.Guard) && inDamage > 0 && GuardTarget != null && !GuardTarget.IsDead)
            {
                GuardTarget.UpdateHitPoint(inDamage, false, bCritical);
                inDamage = 0;
            }
            return inDamage;
        }

        /// <summary>
        /// Subscribes to each teammate's death so a guard tied to that teammate is dropped. Must be
        /// paired with UnRegisterTeammateEvent on the same TeamList.
        /// </summary>
        public void RegisterTeammateEvent()
        {
            for(int i = 0; i < TeamList.Count; i++)
            {
                if(TeamList[i] == this)
                    continue;
                TeamList[i].AddOnDeadEvent(OnTeammateDead);
            }
        }

        public void UnRegisterTeammateEvent()
        {
            for(int i = 0; i < TeamList.Count; i++)
            {
                if(TeamList[i] == this)
                    continue;
                TeamList[i].RemoveOnDeadEvent(OnTeammateDead);
            }
        }

        void OnTeammateDead(FighterCommander inFighter)
        {
            // Clears the guardian reference before removing the buff.
            if(inFighter == GuardTarget)
            {
                GuardTarget = null;
                RemoveBuff(E_SkillKind_Target.Guard);
            }
        }

        public void SetGameMode(eBattleType inType)
        {
            // Stores the battle type for outside readers.
            BattleType = inType;
        }
        #endregion
    }
}
