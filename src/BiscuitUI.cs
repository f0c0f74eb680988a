/*
 * Shows the player's biscuit count against the maximum and the time until the next biscuit,
 * refreshing both once per second while the object is enabled. The count is computed on the client
 * from the saved count, the saved biscuit time and the recovery interval from game data, without
 * asking the server. The add button opens the shop on its crystal package page.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using UGui;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BiscuitUI : MonoBehaviour {
    public Button ButtonAdd;
    public Text TextBiscuit;
    public Text TextCountdown;

    /// <summary>
    /// The IsInvoking guard keeps a repeated enable from starting a second one-second timer; the
    /// zero delay fills the texts at once.
    /// </summary>
    private void OnEnable() {
        if (!IsInvoking("UpdateCountdown")) {
            InvokeRepeating("UpdateCountdown", 0f, 1f);
        }
    }

    private void OnDisable() {
        if (IsInvoking("UpdateCountdown")) {
            CancelInvoke("UpdateCountdown");
        }
    }

    private void UpdateCountdown() {
        OnRenewBiscuit();
    }

    public void OnRenewBiscuit() {
        UIHelper.SetText(TextBiscuit, ClientBiscuitCount() + "/" + ManagerSave.Player.MaxBiscuit);
        UIHelper.SetText(TextCountdown, BiscuitCountdownString);
    }

    public void OnButtonAddClicked() {
        UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
        SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage, null);
    }

    /// <summary>
    /// Adds one biscuit per full recovery interval since PlayerBiscuitTime, capped at MaxBiscuit;
    /// e.g. interval 300 s and 700 s elapsed gives floor(2.33) = 2 extra. A saved count already at
    /// or above the maximum is returned unchanged, so it can exceed the cap.
    /// </summary>
    public static int ClientBiscuitCount() {
        int maxBiscuit = ManagerSave.Player.MaxBiscuit;
        if (ManagerSave.Player.Biscuit >= maxBiscuit) {
            return ManagerSave.Player.Biscuit;
        }
        System.TimeSpan elapsed = Util.DateTimeHelper.DateTimeNow - ManagerSave.Player.PlayerBiscuitTime;
        int recovered = Mathf.FloorToInt((float)elapsed.TotalSeconds / ManagerData.GameData.Parameter["BiscuitRecoveryTimer"]);
        // With a minimum of 0 checked first, a negative count from a biscuit time in the future
        // becomes 0.
        recovered = Mathf.Clamp(recovered, 0, recovered);
        return Mathf.Clamp(ManagerSave.Player.Biscuit + recovered, 0, maxBiscuit);
    }

    /// <summary>
    /// Empty when full; otherwise the time left in the current interval, e.g. 700 s elapsed with a
    /// 300 s interval gives 700 % 300 = 100 passed and 200 s remaining.
    /// </summary>
    public static string BiscuitCountdownString {
        get {
            if (ClientBiscuitCount() >= ManagerSave.Player.MaxBiscuit) {
                return string.Empty;
            }
            int recoveryTimer = (int)ManagerData.GameData.Parameter["BiscuitRecoveryTimer"];
            System.TimeSpan elapsed = Util.DateTimeHelper.DateTimeNow - ManagerSave.Player.PlayerBiscuitTime;
            int passedSeconds = Mathf.FloorToInt((float)elapsed.TotalSeconds % recoveryTimer);
            int remainingSeconds = recoveryTimer - passedSeconds;
            return Util.DateTimeHelper.SecondsToMinuteString(remainingSeconds);
        }
    }
}
