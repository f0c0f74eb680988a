/*
 * Holds the data that defines a skill. LaunchCondition says when a skill or its extra effect
 * fires. SkillLevelParam holds the unlock level and the current level. SkillParam holds one
 * level's values and round-trips them through JSON. baseSkill gathers all of these and keeps one
 * SkillParam per level; its current-level properties copy the entry at LevelParam.Level - 1 out,
 * change it and store it back. Descriptions are localized format strings filled with the chosen
 * level's values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルが発動する条件
/// </summary>
[Serializable]
public struct LaunchCondition
{
    /// <summary>
    /// 発動条件のタイミング
    /// </summary>
    public E_LaunchTiming       Timing;

    /// <summary>
    /// 発動条件の詳細
    /// </summary>
    public E_LaunchDetail       Detail;

    /// <summary>
    /// 発動条件詳細の取得対象ID
    /// </summary>
    public int                  _DetailTargetID;

    /// <summary>
    /// 発動条件詳細の取得対象
    /// </summary>
    public E_LaunchDetailType   DetailType;

    /// <summary>
    /// 取得対象をとるパラメータ
    /// </summary>
    public E_SkillKind_Target   TargetParameter;

    /// <summary>
    /// 発動条件の大小関係
    /// </summary>
    public E_CompareOperator    CompareOperator;

    /// <summary>
    /// 発動条件の比較対象
    /// </summary>
    public int                  SpecifiedValue;

    /// <summary>
    /// 発動条件の比較対象の単位
    /// </summary>
    public E_Skill_Amount       ValueUnit;

    /// <summary>
    /// 発動条件の比較対象をとるパラメータ
    /// </summary>
    public E_SkillKind_Target   TargetParamValue;

    /// <summary>
    /// 発動条件がの対象のタイプ
    /// </summary>
    public E_LaunchTargetType   LaunchTarget;

    /// <summary>
    /// 発動条件の対象ID
    /// </summary>
    public int                  _LaunchTargetID;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Resets every field. ValueUnit goes to Unit, the same amount unit InitSkill and
        // InitEffect give the skill and the extra effect.
        Timing = E_LaunchTiming.None;
        Detail = E_LaunchDetail.None;
        _DetailTargetID = 0;
        DetailType = E_LaunchDetailType.None;
        TargetParameter = E_SkillKind_Target.None;
        CompareOperator = E_CompareOperator.None;
        SpecifiedValue = 0;
        ValueUnit = E_Skill_Amount.Unit;
        TargetParamValue = E_SkillKind_Target.None;
        LaunchTarget = E_LaunchTargetType.None;
        _LaunchTargetID = 0;
    }
}

/// <summary>
/// スキルレベルの上限と解放条件
/// </summary>
[Serializable]
public class SkillLevelParam
{
    /// <summary>
    /// スキル解放に必要なキャラレベル
    /// </summary>
    public int UnlockLevel;
    
    /// <summary>
    /// スキル最大レベル
    /// </summary>
    public int MaxLevel = 5;
    
    /// <summary>
    /// 現在のスキルレベル
    /// </summary>
    public int Level = 1;

    /// <summary>
    /// ロック状態を確認する
    /// </summary>
    /// <param name="inCharacterLevel">キャラクターレベル</param>
    /// <returns>解放条件を満たして居ない場合はtrue</returns>
    public bool IsLock( int inCharacterLevel )
    {
        // Equal levels count as unlocked: UnlockLevel 10 with character level 10 returns false,
        // and with level 9 returns true.
        return UnlockLevel > inCharacterLevel;
    }
}

/// <summary>
/// スキル効果のレベル毎の値
/// </summary>
[Serializable]
public struct SkillParam
{
    /// <summary>
    /// スキルの範囲
    /// </summary>
    public E_Skill_Range        Range;
    
    /// <summary>
    /// スキル効果値
    /// </summary>
    public int                  SkillValue;
    
    /// <summary>
    /// パッシブ発動の可能性
    /// </summary>
    public int                  PassiveUseChance;
    
    /// <summary>
    /// スキル追加効果値
    /// </summary>
    public int                  EffectValue;

    /// <summary>
    /// 残りが何ターン
    /// </summary>
    public int                  EffectRound;
    
    /// <summary>
    /// 残り数
    /// </summary>
    public int                  EffectSuccess;

    /// <summary>
    /// スキル範囲名
    /// </summary>
    public string               RangeName
    {
        get
        {
            // The key is "SkillRange_" plus the enum's integer value, so a Range whose value is 2
            // reads the message "SkillRange_2".
            return LocalizeManager.Instance.GetMessage( "SkillRange_" + (int)Range );
        }
    }

    /// <summary>
    /// 設定値からデータをロード
    /// </summary>
    /// <param name="inJson">設定値</param>
    public void FromJson( JSONObject inJson )
    {
        // Reads the same six key names that ToJson writes, so one round-trips through the other.
        // Renaming a key on one side only loses that value.
        Range               = (E_Skill_Range)inJson.GetIntValue( "Range" );
        SkillValue          = inJson.GetIntValue( "SkillValue" );
        PassiveUseChance    = inJson.GetIntValue( "PassiveUseChance" );
        EffectValue         = inJson.GetIntValue( "EffectValue" );
        EffectRound         = inJson.GetIntValue( "EffectRound" );
        EffectSuccess       = inJson.GetIntValue( "EffectSuccess" );
    }

    /// <summary>
    /// 設定値に保存
    /// </summary>
    /// <returns>保存結果</returns>
    public JSONObject ToJson()
    {
        JSONObject lJson = new JSONObject();
        // Range is written as its integer value, which FromJson casts back to the enum.
        lJson.AddField( "Range",            (int)Range );
        lJson.AddField( "SkillValue",       SkillValue );
        lJson.AddField( "PassiveUseChance", PassiveUseChance );
        lJson.AddField( "EffectValue",      EffectValue );
        lJson.AddField( "EffectRound",      EffectRound );
        lJson.AddField( "EffectSuccess",    EffectSuccess );
        return lJson;
    }
}

/// <summary>
///スキル情報
/// </summary>
[Serializable]
public struct baseSkill
{
    /// <summary>
    /// 名称（英語）キー
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";

    /// <summary>
    /// 説明文（英語）キー
    /// </summary>
    public const string LocalizeKeyDescription = "{0}_Description";

    /// <summary>
    /// 簡易説明文（英語）キー
    /// </summary>
    public const string LocalizeKeySimpleDesc = "{0}_SimpleDesc";
    
    // データベースID
    public int                  ID;
    
    /// <summary>
    /// 名称、説明文（翻訳）
    /// </summary>
    public baseLocalMessage     LocalizeName;
    /// <summary>
    /// Its message is the format string for GetLevelDesc and ShowDescription, and
    /// LocalizeSimpleDesc plays the same part for GetLevelSimpleDesc. Placeholders are {0} range
    /// name, {1} SkillValue, {2} PassiveUseChance, {3} EffectValue, {4} EffectRound, {5}
    /// EffectSuccess, and, in ShowDescription only, {6} LaunchCondition.SpecifiedValue.
    /// </summary>
    public baseLocalMessage     LocalizeDescription;
    public baseLocalMessage     LocalizeSimpleDesc;
    
    /// <summary>
    /// スキルレベル
    /// </summary>
    private SkillLevelParam     _levelParam;
    /// <summary>
    /// 可能レベル値
    /// </summary>
    [SerializeField]
    private List<SkillParam>    _Params;
    
    /// <summary>
    /// スキルの基本種類
    /// </summary>
    public E_SkillBaseKind      SkillBaseKind;
    
    /// <summary>
    /// スキルの種類
    /// </summary>
    public E_SkillKind          SkillKind;

    /// <summary>
    /// 指定したスキルがアクティブスキルかパッシブスキルかを判別する
    /// </summary>
    public E_Skill_Startup      SkillStartup;

    /// <summary>
    /// 効く側
    /// </summary>
    public E_Skill_Target       SkillTarget;
    
    /// <summary>
    /// 効果を上げるキャラのモーションをとるキャラクターの場所
    /// </summary>
    public E_SkillCharPos       SkillPos;

    /// <summary>
    /// 効果を上げるキャラのモーション
    /// </summary>
    public E_SkillCharAnim      SkillAnim;

    /// <summary>
    /// モーションの効果
    /// </summary>
    public string               EffectID;

    /// <summary>
    /// モーションの効果を出現する場所
    /// </summary>
    public string               SubEffectID;
    
    /// <summary>
    /// スキルのタゲット
    /// </summary>
    public E_SkillKind_Target   SkillKindTraget;

    /// <summary>
    /// スキルの値
    /// </summary>
    public E_Skill_Amount       SkillValueAmount;

    /// <summary>
    /// CD時間（アクティブスキルしか使われない）
    /// </summary>
    public int                  SkillCDTime;
    
    /// <summary>
    /// 再び使用可使用までの残りターン値
    /// </summary>
    public E_Skill_CDAmount     SkillCDTimeAmount;

    /// <summary>
    /// 効果継続して回数
    /// </summary>
    public bool                 UseEffectRound;
    
    /// <summary>
    /// 効果結果してキャラ数
    /// </summary>
    public bool                 UseEffectSuccess;
    
    /// <summary>
    /// スキルの発動条件
    /// </summary>
    public LaunchCondition      LaunchCondition;

    /// <summary>
    /// アニメーションに合わせる追加効果タイプ
    /// </summary>
    public E_SkillKind          EffectKind;

    /// <summary>
    /// 追加効果のタゲット
    /// </summary>
    public E_SkillKind_Target   EffectKindTraget;

    /// <summary>
    /// 追加効果の値
    /// </summary>
    public E_Skill_Amount       EffectValueAmount;

    /// <summary>
    /// 追加効果の発動条件
    /// </summary>
    public LaunchCondition      ExtraEffectCondition;

    /// <summary>
    /// ミニゲーム条件などの設定(EXCEL上は一列のみです、Unity上はClassで処理する)
    /// </summary>
    [Serializable]
    public struct AddFunction
    {
        // ミニゲーム発動タイプ（1・ミニゲーム、2・ムービーミニゲーム）
        public int  Type;

        // 発動タイプ：1・ミニゲーム「バルーンゲーム」 or 2・ムービーミニゲーム「画像差分ゲーム」
        public int Value1;

        // 画像差分ゲームのスキップ秒数制限
        public int Value2;

        // 画像差分ゲームのヒント制限
        public int Value3;
    }
    /// <summary>
    /// Read by LittleGameType, which turns Type into a zero-based enum value.
    /// </summary>
    public AddFunction AddFunc;

    /// <summary>
    /// 有効・無効
    /// </summary>
    public bool                 Enable;

    public eCameraMovementType      CamMoveType;        // カメラ移動タイプ
    public ZalviMex.eEffectSpawnPos          SpawnPositionType;  // 効果出現場所タイプ
    public ZalviMex.eCameraShakeType         CamShakeType;       // カメラ振動
    public eAttackShiftingType      AttackShiftingType; // 攻撃中の敵のずれるように
    public eAttackMovingType        ForwardMovingType;  // 攻撃する時に前に動かないタイププ
    public eAttackMovingType        BackMovingType;     // ダメージを食らう時、後ろに退けるタイプ
    public bool                     IsExtraEffectToSelf;    // 追加効果になるキャラはスキルユーザー自身か
    public eSkillAddType            EffectAddType;      // エフェクトの追加加算方法
    public bool                     IsDisableMainSkill; // 本来のスキルを発動しないかどうか
    public bool                     UseEffectAfterAttack;// 攻撃の後で、効果を発動
    public bool                     IsRemoveMark;       // マークを削除するかどうか
    public int                      EffectValueByMark;  // マークにより動的に変更される追加効果値
    
    /// <summary>
    /// 名称の取得
    /// </summary>
    public string Name
    {
        get
        {
            return LocalizeName.GetMessage();
        }
    }

    /// <summary>
    /// 名称のローカライズキーを取得
    /// </summary>
    public string KeyName
    {
        get
        {
            // Fills the template with the database ID: ID 1001 gives "1001_Name".
            return string.Format( LocalizeKeyName, ID );
        }
    }

    /// <summary>
    /// 説明文の取得
    /// </summary>
    public string Description
    {
        get
        {
            return LocalizeDescription.GetMessage();
        }
    }

    /// <summary>
    /// 説明文のローカライズキーを取得
    /// </summary>
    public string KeyDescription
    {
        get
        {
            return string.Format( LocalizeKeyDescription, ID );
        }
    }

    /// <summary>
    /// 簡易説明文の取得
    /// </summary>
    public string SimpleDescription
    {
        get
        {
            return LocalizeSimpleDesc.GetMessage();
        }
    }

    /// <summary>
    /// 説明文のローカライズキーを取得
    /// </summary>
    public string KeySimpleDesc
    {
        get
        {
            return string.Format( LocalizeKeySimpleDesc, ID );
        }
    }

    /// <summary>
    /// 指定レベルの説明文を返します。
    /// </summary>
    /// <param name="inLevel">表示したいスキルレベル</param>
    /// <returns>指定レベルの説明文</returns>
    public string GetLevelDesc( int inLevel )
    {
        SkillParam lPara = GetLevelParam( inLevel );
        // The level goes through GetLevelParam, so an out-of-range level is clamped before the
        // values are read. A placeholder above {5} in the message would make string.Format throw
        // here.
        return string.Format( Description, lPara.RangeName, lPara.SkillValue, lPara.PassiveUseChance, lPara.EffectValue, lPara.EffectRound, lPara.EffectSuccess);
    }

    /// <summary>
    /// 指定レベルの球手説明文を返します。
    /// </summary>
    /// <param name="inLevel">表示したいスキルレベル</param>
    /// <returns>指定レベルの簡易説明文</returns>
    public string GetLevelSimpleDesc( int inLevel )
    {
        SkillParam lPara = GetLevelParam( inLevel );
        // Uses the same argument order as GetLevelDesc, applied to the short description.
        return string.Format( SimpleDescription, lPara.RangeName, lPara.SkillValue, lPara.PassiveUseChance, lPara.EffectValue, lPara.EffectRound, lPara.EffectSuccess);
    }

    /// <summary>
    /// 現在のレベルの説明文
    /// </summary>
    public string LevelDesc
    {
        get
        {
            // LevelParam creates a level-1 default when none is set, so this never reads a null
            // level object.
            return GetLevelDesc( LevelParam.Level );
        }
    }

    /// <summary>
    /// 現在のレベルの簡易説明文
    /// </summary>
    public string LevelSimpleDesc
    {
        get
        {
            return GetLevelSimpleDesc( LevelParam.Level );
        }
    }

    /// <summary>
    /// 本アカウントに対してのレベルレベル設定
    /// </summary>
    public SkillLevelParam     LevelParam
    {
         get
         {
             // Creates a SkillLevelParam with MaxLevel 5 and Level 1 on the first read. baseSkill
             // is a struct, so the object is stored only in the copy whose getter ran.
             return _levelParam ?? (_levelParam = new SkillLevelParam());
         }

        set
        {
            _levelParam = value;
        }
    }

    /// <summary>
    /// スキル全レベルのパラメータ
    /// </summary>
    public List<SkillParam> Params
    {
        get
        {
            // Creates five default entries on the first read, one per level, so levels 1 to 5 map
            // to indexes 0 to 4. Like LevelParam, the list is stored only in the struct copy being
            // read.
            return _Params ?? (_Params = new List<SkillParam>()
            {
                new SkillParam(),
                new SkillParam(),
                new SkillParam(),
                new SkillParam(),
                new SkillParam(),
            });
        }
    }

    /// <summary>
    /// 現在のスキルパラメータ
    /// </summary>
    public SkillParam       CurrentParam
    {
        get
        {
            return GetLevelParam( LevelParam.Level );
        }
    }

    /// <summary>
    /// 指定したレベルのスキルパラメータ
    /// </summary>
    /// <param name="inLevel">スキルレベル</param>
    /// <returns>指定したレベルのスキルパラメータ</returns>
    public SkillParam       GetLevelParam( int inLevel )
    {
        // Clamps to 1..TrainingData.MaxMaxLevel and then turns the level into a zero-based index.
        // Level 0 reads Params[0] and level 3 reads Params[2].
        int lLevel = Mathf.Clamp( inLevel, 1, TrainingData.MaxMaxLevel );

        return Params[lLevel - 1];
    }

    /// <summary>
    /// 現在レベルの効果発動範囲
    /// </summary>
    public E_Skill_Range    SkillRange
    {
        get
        {
            return CurrentParam.Range;
        }
        set
        {
            // SkillParam is a struct, so CurrentParam hands back a copy, and the change is lost
            // unless written back into Params. The write index is LevelParam.Level - 1 without the
            // read's clamp, so Level must lie within 1..Params.Count.
            SkillParam lLevel = CurrentParam;
            lLevel.Range = value;
            Params[LevelParam.Level - 1] = lLevel;
        }
    }

    /// <summary>
    /// 現在レベルのスキル効果値
    /// </summary>
    public int              SkillValue
    {
        get
        {
            return CurrentParam.SkillValue;
        }
        set
        {
            // Same copy, change and store-back as SkillRange, with the same index precondition.
            SkillParam lLevel = CurrentParam;
            lLevel.SkillValue = value;
            Params[LevelParam.Level - 1] = lLevel;
        }
    }

    /// <summary>
    /// 現在レベルのパッシブ発動可能性
    /// </summary>
    public int              UseChance
    {
        get
        {
            return CurrentParam.PassiveUseChance;
        }
        set
        {
            // Same pattern as SkillRange. The property is named UseChance but stores
            // PassiveUseChance.
            SkillParam lLevel = CurrentParam;
            lLevel.PassiveUseChance = value;
            Params[LevelParam.Level - 1] = lLevel;
        }
    }

    /// <summary>
    /// 現在レベルのスキルの追加効果値
    /// </summary>
    public int              EffectValue
    {
        get
        {
            return CurrentParam.EffectValue;
        }
        set
        {
            // Same store-back as SkillRange; this is the value GetLevelDesc formats as {3}.
            SkillParam lLevel = CurrentParam;
            lLevel.EffectValue = value;
            Params[LevelParam.Level - 1] = lLevel;
        }
    }

    /// <summary>
    /// 現在レベルの残りが何ターン
    /// </summary>
    public int              EffectRound
    {
        get
        {
            return CurrentParam.EffectRound;
        }
        set
        {
            // Same store-back as SkillRange, for the round count.
            SkillParam lLevel = CurrentParam;
            lLevel.EffectRound = value;
            Params[LevelParam.Level - 1] = lLevel;
        }
    }

    /// <summary>
    /// 現在レベルの残り数
    /// </summary>
    public int              EffectSuccess
    {
        get
        {
            return CurrentParam.EffectSuccess;
        }
        set
        {
            // Same store-back as SkillRange, for the remaining count.
            SkillParam lLevel = CurrentParam;
            lLevel.EffectSuccess = value;
            Params[LevelParam.Level - 1] = lLevel;
        }
    }
    
    /// <summary>
    /// 説明文（プレイヤー向け：とりわけ名前の繰り返しを仕分けしろ）
    /// </summary>
    public string ShowDescription
    {
        get
        {
            string strRegist = string.Empty;
            if( !string.IsNullOrEmpty( Description ) ){
                // Uses the current level's values and adds LaunchCondition.SpecifiedValue as
                // placeholder {6}. With no description, strRegist stays empty and the marker pass
                // below is skipped.
                strRegist = string.Format( Description, CurrentParam.RangeName, SkillValue, UseChance, EffectValue, EffectRound, EffectSuccess, LaunchCondition.SpecifiedValue );
            }
            
            string outStr = strRegist;
            string tmp = string.Empty;
            if( !string.IsNullOrEmpty( outStr ) ){
                strRegist = string.Empty;
                // Alternates between cutting at "[c]" and "[/c]". The piece before "[c]" is
                // appended unchanged, and the piece before "[/c]" is parsed as a character ID and
                // replaced by that character's Name. "Hi [c]11001[/c]!" becomes "Hi ", then
                // character 11001's name, then "!". The text between the markers must be an
                // integer, or int.Parse throws a FormatException.
                do{
                    //--- 不要な部分までバッファリング
                    strRegist += valvatecCryptography.CutStrBeforeKey( ref outStr, "[c]" );
                    // Stops when nothing is left after the plain piece, so text with no "[c]" ends
                    // after one pass.
                    if( string.IsNullOrEmpty( outStr ) ){
                        break;
                    }
                    tmp      = valvatecCryptography.CutStrBeforeKey( ref outStr, "[/c]" );
                    strRegist += ManagerData.GameData.GetCharacter( int.Parse( tmp ) ).Name;
                }while( !string.IsNullOrEmpty( outStr ) );

                // Runs after the name pass and replaces only the exact "[s]playname[/s]" tag with
                // the player's name.
                strRegist = strRegist.Replace( "[s]playname[/s]", ManagerSave.Player.PlayerName );
            }
            
            return strRegist;
        }
    }

    public E_AddFuncType LittleGameType
    {
        get
        {
            // Type 1 maps to enum value 0 and Type 2 to 1. A Type of 0 gives the value -1.
            return (E_AddFuncType)(AddFunc.Type - 1);
        }
    }

    public void Init()
    {
        // Resets the display and behaviour settings. ID, Params and LevelParam keep their values.
        SkillBaseKind   = E_SkillBaseKind.Attack;
        SkillStartup    = E_Skill_Startup.Initiative;
        SkillTarget     = E_Skill_Target.OtherSide;
        SkillPos        = E_SkillCharPos.TargetPos;
        SkillAnim       = E_SkillCharAnim.Skill_01;
        EffectID        = string.Empty;
        SubEffectID     = string.Empty;
        SkillCDTime     = 0;
        SkillCDTimeAmount = E_Skill_CDAmount.Round;
        UseEffectRound      = false;
        UseEffectSuccess    = false;
        // Calls Init on the field itself, which resets it in place because the call is not made on
        // a copy.
        LaunchCondition.Init();

        // The skill half and the extra-effect half each have their own reset, and both can also be
        // called on their own.
        InitSkill();
        InitEffect();

        Enable          = true;
        // The localized messages go back to default; the Name and Description getters then call
        // GetMessage on these default values.
        LocalizeName            = default(baseLocalMessage);
        LocalizeDescription     = default(baseLocalMessage);
        LocalizeSimpleDesc      = default(baseLocalMessage);
    }

    /// <summary>
    /// スキルの設定を初期化
    /// </summary>
    public void InitSkill()
    {
        // Resets only the main skill's kind, target and amount unit, plus the camera and movement
        // settings.
        SkillKind           = E_SkillKind.None;
        SkillKindTraget     = E_SkillKind_Target.None;
        SkillValueAmount    = E_Skill_Amount.Unit;

        CamMoveType         = eCameraMovementType.None;
        SpawnPositionType   = ZalviMex.eEffectSpawnPos.None;
        CamShakeType        = ZalviMex.eCameraShakeType.None;
        AttackShiftingType  = eAttackShiftingType.None;
        ForwardMovingType   = eAttackMovingType.None;
        BackMovingType      = eAttackMovingType.None;
    }

    /// <summary>
    /// 追加効果の設定を初期化
    /// </summary>
    public void InitEffect()
    {
        // Resets everything that belongs to the extra effect, including its own launch condition
        // and the mark settings.
        EffectKind          = E_SkillKind.None;
        EffectKindTraget    = E_SkillKind_Target.None;
        EffectValueAmount   = E_Skill_Amount.Unit;
        EffectAddType       = eSkillAddType.Replace;
        ExtraEffectCondition.Init();
        IsExtraEffectToSelf = false;
        IsDisableMainSkill  = false;
        UseEffectAfterAttack = false;
        IsRemoveMark        = false;
        EffectValueByMark   = 0;
    }

    /// <summary>
    /// 修行レベル用の値初期化処理
    /// </summary>
    public void InitTraningPara()
    {
        // Reads all six current-level values before the loop overwrites any entry, so every level
        // gets the values the current level had.
        SkillParam lPara;
        lPara               = new SkillParam();
        lPara.Range         = SkillRange;
        lPara.SkillValue    = SkillValue;
        lPara.PassiveUseChance      = UseChance;
        lPara.EffectValue   = EffectValue;
        lPara.EffectRound   = EffectRound;
        lPara.EffectSuccess = EffectSuccess;

        // Runs Params.Count times, which is five when the list was created lazily.
        for( int i = 0; i < Params.Count; ++i ){
            Params[i]   = lPara;
        }
    }
}
