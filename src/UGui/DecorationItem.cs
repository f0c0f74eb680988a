/*
 * Holds one decoration record for the list, loads its icon, and derives lock, applied and owned
 * state from the player's save data. Refresh must run before IsApplied or IsOwn is read, since
 * both use Data.Id directly. Selected, Focus and Locked keep no field of their own; each is the
 * active state of its marker object.
 */
using UnityEngine;
using UnityEngine.UI;

using ZalviMex.NetworkData;

using Util;

namespace UGui
{
    /// <summary>
    /// 飾品清單中的項目
    /// </summary>
    public class DecorationItem : MonoBehaviour
    {
        public Image ImageIcon;
        public GameObject SelectObject;
        public GameObject FocusObject;
        public GameObject LockObject;

        // 存取方法
        public baseDecoration Data { get; protected set; }
        /// <summary>
        /// A missing marker object always reads as false; writes go through UIHelper.SetActive.
        /// </summary>
        public bool Selected
        {
            get { return SelectObject != null ? SelectObject.activeSelf : false; }
            set { UIHelper.SetActive(SelectObject, value); }
        }
        public bool Focus
        {
            get { return FocusObject != null ? FocusObject.activeSelf : false; }
            set { UIHelper.SetActive(FocusObject, value); }
        }
        public bool Locked
        {
            get { return LockObject != null ? LockObject.activeSelf : false; }
            set { UIHelper.SetActive(LockObject, value); }
        }

        /// <summary>
        /// 更新內容
        /// </summary>
        /// <param name="inData"></param>
        public void Refresh(baseDecoration inData)
        {
            Data = inData;

            // Markers reflect save data at refresh time, so an already applied decoration shows as
            // selected.
            Locked = IsEventLocked;
            Selected = IsApplied;

            ManagerBundle.GameBundle.GetSpriteAsyncNoDefault(inData.IconId, E_BundleKind.Icon_Base, ImageIcon);
        }

        /// <summary>
        /// 是否因為尚未完成某一個前置活動而被鎖定
        /// </summary>
        public bool IsEventLocked
        {
            // Only a positive EventId can lock an item; zero or negative means no prerequisite
            // event.
            get { return (Data != null && Data.EventId > 0 && !EventHelper.CheckEventHasDone(Data.EventId)); }
        }

        /// <summary>
        /// 是否已經配戴
        /// </summary>
        public bool IsApplied
        {
            get { return ManagerSave.Player.ApplyDecorations.Contains(Data.Id); }
        }

        /// <summary>
        /// 是否已經擁有
        /// </summary>
        public bool IsOwn
        {
            get { return ManagerSave.Player.Decorations.Contains(Data.Id); }
        }
    }
}
