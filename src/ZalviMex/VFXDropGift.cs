/*
 * Moves a pooled drop from inPos to where inTarget stands at the time of the call, after inDelay.
 * It then runs the optional callback and returns itself to the object pool.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace ZalviMex
{
    /// <summary>
    /// 敵人掉落的寶物: 延遲後飛向掉落計數的位置, 到達時通知並回收
    /// </summary>
    public class VFXDropGift : MonoBehaviour
    {
        public void Play(Vector3 inPos, Transform inTarget, float inDuration, float inDelay, Action inCallback)
        {
            transform.position = inPos;
            transform.DOMove(inTarget.position, inDuration).SetDelay(inDelay).OnComplete(() =>
            {
                if (inCallback != null)
                    inCallback();
                ObjectPoolManager.DestroyPooled(gameObject);
            });
        }
    }
}
