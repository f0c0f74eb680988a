/*
 * Category tab that stores one EDecoration value and shows that enum member's name as its label
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// 飾品清單上方分類控制按鈕
    /// </summary>
    public class DecorationMenu : MonoBehaviour
    {
        public Text TextName;

        // 存取方法
        public EDecoration Type { get; protected set; }

        /// <summary>
        /// 更新內容
        /// </summary>
        /// <param name="inType"></param>
        public void Refresh(EDecoration inType)
        {
            Type = inType;

            UIHelper.SetText(TextName, Type.ToString());
        }
    }
}
