/*
 * Effect settings for a skill. It holds prefab names for the looping effect and for element rises
 * and drops, a spawn position, and a localized hint name whose key is built from Id.
 */
using System;

/// <summary>
/// エフェクト出現情報
/// </summary>
[Serializable]
public struct SkillSettingData
{
    /// <summary>
    /// 名称（英語）キー
    /// </summary>
    public const string LocalizeKeyHintName = "{0}_HintName";

    /// <summary>
    /// 名称（翻訳）
    /// </summary>
    public baseLocalMessage     LocalizeHintName;

    public int                              Id;             // データベースID
    public string                           PrefabLoop;     // ループエフェクトプレファブ
    public string                           PrefabPromote;  // 上がるエレメント変化時のエフェクトプレファブ
    public string                           PrefabReduce;   // 下がるエレメント変化時のエフェクトプレファブ
    public ZalviMex.eEffectSpawnPos       eSpawnPos;      // エフェクト出現位置
    
    /// <summary>
    /// 名称のローカライズキーを取得
    /// </summary>
    public string KeyHintName
    {
        get
        {
            // Id 3 gives "3_HintName".
            return string.Format( LocalizeKeyHintName, Id );
        }
    }
    
    /// <summary>
    /// ヒント名
    /// </summary>
    public string HintName
    {
        get
        {
            return LocalizeHintName.GetMessage();
        }
    }
    
    /// <summary>
    /// Clears the prefab names and spawn position only; Id and LocalizeHintName keep their values.
    /// </summary>
    public void Init()
    {
        PrefabLoop = PrefabPromote = PrefabReduce = "";
        eSpawnPos = ZalviMex.eEffectSpawnPos.None;
    }
}
