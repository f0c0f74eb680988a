/*
 * A pooled popup text placed at a position and returned to the pool after inDuration. Replaying it
 * cancels the earlier pending recycle, so the new duration starts over.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
    /// <summary>
    /// 戰鬥中跳出的文字 (狀態提示, Oops), 顯示一段時間後回收到物件池
    /// </summary>
    public class VFXTextHUD : MonoBehaviour
    {
        public Text MessageText;

        public void PlayText(string inText, float inDuration, Vector3 inPos)
        {
            transform.position = inPos;
            transform.localScale = Vector3.one;
            if (MessageText != null)
                MessageText.text = inText;
            CancelInvoke("Recycle");
            Invoke("Recycle", inDuration);
        }

        void Recycle()
        {
            ObjectPoolManager.DestroyPooled(gameObject);
        }
    }
}
