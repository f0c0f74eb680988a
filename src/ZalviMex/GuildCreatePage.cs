/*
 * Shows the guild-creation entry page in a locked or unlocked state and opens the creation panel
 * from its button. Refresh has to run before the page shows the current unlock state, because
 * IsUnlocked is set only there.
 */
#region Include
using UnityEngine;
using Util;
using ZalviMex.NetworkData;
using UGui;
#endregion Include

namespace ZalviMex
{
    public class GuildCreatePage : MonoBehaviour
    {
        public const string LockockChapterBgId = "101051";
        public const string UnlockChapterBgId = "104021";

        /// <summary>
        /// Event id checked against the saved flags; once that event is recorded, the page counts
        /// as unlocked.
        /// </summary>
        public int UnlockEventId;
        public bool DebugUnlock;
        public UnityEngine.UI.Button ButtonCreate;
        public GameObject LockGroup;
        public GameObject UnlockGroup;
        public UnityEngine.UI.Image BackgroundImage;
        public UnityEngine.UI.Text DescriptionText;
        public EnumText EnumDescription;

        private bool IsUnlocked;

        #region 刷新區域
        public void Refresh()
        {
            // DebugUnlock forces the unlocked state whatever the saved event says.
            IsUnlocked = ManagerSave.Flags.ChcekEvent(UnlockEventId) || DebugUnlock;
            UIHelper.SetInteractable(ButtonCreate, IsUnlocked);
            UIHelper.SetActive(LockGroup, !IsUnlocked);
            UIHelper.SetActive(UnlockGroup, IsUnlocked);
            // Enum entry 1 is the unlocked description and entry 0 the locked one.
            UIHelper.SetEnum(EnumDescription, IsUnlocked ? 1 : 0);
            ManagerBundle.GameBundle.GetSpriteAsync(IsUnlocked ? UnlockChapterBgId : LockockChapterBgId, E_BundleKind.Chapters, BackgroundImage, true);
        }

        #endregion

        #region 事件區域
        public void OnButtonCreateClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CanvasControl.Instance.ShowPanel<GuildCreatePanel>(GuildCreatePanel.Name);
        }
        #endregion
    }
}
