/*
 * Dialog for the event teleport the player is standing at. BeforeOpen caches the current teleport
 * from TeleportSingleton and sets the exit text from its message key, or from DefaultExitText when
 * there is none. AfterOpen closes the panel when there is no teleport. The exit button hides the
 * panel and turns player control off. It then either fades the screen while entry info is
 * reloaded, or changes the event scene to the teleport's map.
 */
using ObriVel.LitJson;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EventTeleportPanel : BaseUiPanel
    {
        public static string Name = "UGuiPrefabs/EventTeleportPanel";

        /// <summary>
        /// Localization key used when the teleport has no message of its own.
        /// </summary>
        public string DefaultExitText;

        public float FadeDuration = 0.5f;

        public Text ExitText;
        public FullScreenPanel.eFullScreenColor FadeColor;

        protected EventTeleport mTeleport;

        public override void BeforeOpen()
        {
            // Cached here, so later clicks use this value rather than querying again.
            mTeleport = Singleton<TeleportSingleton>.Instance.GetEventTeleport();
            UIHelper.SetText(ExitText,
                (mTeleport == null || string.IsNullOrEmpty(mTeleport.TeleportMessage))
                    ? LocalizeManager.Instance.GetMessage(DefaultExitText)
                    : LocalizeManager.Instance.GetMessage(mTeleport.TeleportMessage));
        }

        public override void AfterOpen()
        {
            if (mTeleport == null)
            {
                Debug.LogWarning("EventTeleportPanel open failed, teleport not found.");
                ClosePanel(null);
                return;
            }
        }

        public void OnExitClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            if (mTeleport == null)
            {
                Debug.LogWarning("OnExitClick failed because teleport info not found.");
                return;
            }

            CanvasControl.Instance.HidePanel<EventTeleportPanel>();

            // Control is turned off before either branch, so input stays blocked during the fade
            // or scene change.
            Singleton<TeleportSingleton>.Instance.SetControlActive(false);

            switch (mTeleport.Type)
            {
                case EventTeleport.eTeleportType.Teleport:
                    ProcessTeleport();
                    break;
                case EventTeleport.eTeleportType.ChangeMap:
                    ProcessChangeScene();
                    break;
            }
        }

        private void ProcessTeleport()
        {
            FullScreenPanel panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            if (panel != null)
            {
                // The first callback reloads entry info; the second gives control back to the
                // player.
                panel.Play(FadeDuration, () => { Singleton<TeleportSingleton>.Instance.LoadEntryInfo(); },
                    () =>
                    {
                        Singleton<TeleportSingleton>.Instance.SetControlActive(true);
                    }, FadeColor);
            }
        }

        private void ProcessChangeScene()
        {
            // Control is not re-enabled here; the scene change takes over.
            ManagerMain.GameMain.ChangeEventScene(mTeleport.MapId);
        }

        public override void OnBackButtonClicked()
        {
        }
    }
}
