/*
 * A pooled popup that shows a damage or heal number at a position and returns itself to the pool
 * after LifeTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
    /// <summary>
    /// 戰鬥中跳出的傷害與補血數字, 時間到回收到物件池
    /// </summary>
    public class VFXHitHUD : MonoBehaviour
    {
        public Text ValueText;
        public Color DamageColor = Color.white;
        public Color CriticalColor = Color.yellow;
        public Color HealColor = Color.green;
        public float LifeTime = 1.2f;

        public void Play(Vector3 inPos, int inValue, bool bCritical = false, bool bHeal = false)
        {
            transform.position = inPos;
            transform.localScale = Vector3.one;
            if (ValueText != null)
            {
                // A zero that isn't a heal shows MISS. Other values show without a sign, e.g. -35
                // shows 35, and a heal of 0 shows 0.
                ValueText.text = inValue == 0 && !bHeal ? "MISS" : Mathf.Abs(inValue).ToString();
                // The heal colour takes priority over the critical colour.
                ValueText.color = bHeal ? HealColor : bCritical ? CriticalColor : DamageColor;
            }
            // Cancelling first lets a reused instance start a fresh timer.
            CancelInvoke("Recycle");
            Invoke("Recycle", LifeTime);
        }

        void Recycle()
        {
            ObjectPoolManager.DestroyPooled(gameObject);
        }
    }
}
