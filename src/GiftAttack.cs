/*
 * Counts hits on a gift: OnHit adds one, Reset sets zero, and HitCount is readable but set only
 * here. Params gives default thresholds of 5, 10, 20 and 30 hits for Bad, Good, Great and Perfect,
 * which the Inspector can replace.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 打禮物小遊戲的禮物: 記錄被打的次數, Params 依次數由少到多給出結果
/// </summary>
public class GiftAttack : MonoBehaviour
{
    [System.Serializable]
    public class GiftParam
    {
        public int HitCount;
        public ZalviMex.eLittleGameResult Result;
    }

    public List<GiftParam> Params = new List<GiftParam>
    {
        new GiftParam { HitCount = 5, Result = ZalviMex.eLittleGameResult.Bad },
        new GiftParam { HitCount = 10, Result = ZalviMex.eLittleGameResult.Good },
        new GiftParam { HitCount = 20, Result = ZalviMex.eLittleGameResult.Great },
        new GiftParam { HitCount = 30, Result = ZalviMex.eLittleGameResult.Perfect },
    };

    public int HitCount { get; private set; }

    public void OnHit()
    {
        HitCount++;
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        HitCount = 0;
    }
}
