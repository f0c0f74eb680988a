/*
 * Offers the player a choice to continue or retreat after a defeat. The opener registers retreat
 * and revive callbacks, and BeforeOpen shows the crystal cost against the player's crystals and
 * enables revive only when it is allowed. Each button plays a sound and ends in NotifyRetreat or
 * NotifyRevive, which run the matching callback at most once and close the panel. The training
 * shortcuts also record in PlayerPrefs which training page to open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class BattleAgainPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattleAgainPanel";
        public const string CrystalFormat = "{0}/{1}";

        public Text CrystalText;
        public Button CostButton;

        public ZalviMex.BaseEventListener EquipLocker;
        public ZalviMex.BaseEventListener ItemLocker;
        public ZalviMex.BaseEventListener FragLocker;

        public RectTransform ChokoTween;
        public Ease KusoEase = Ease.Linear;
        public float KusoDuration = 1.0f;

        private Action RetreatCallback;
        private Action ReviveCallback;

        /// <summary>
        /// Dropping the callbacks releases whatever the registered delegates captured.
        /// </summary>
        private void OnDestroy()
        {
            RetreatCallback = null;
            ReviveCallback = null;
        }

        /// <summary>
        /// Empty override: the back key does nothing, so the player must choose a button.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            //Disable back button
        }

        public override void BeforeOpen()
        {
            // Falls back to 0 when the parameter is missing, in which case every player can pay.
            var lCrystalRequire = ManagerData.GameData.GetParameterInt(ZalviMex.InfoSP.CrystalToContinue, 0);
            var lPlayerCrystal = ManagerSave.Player.PlayerCrystal;

            // Shows required over owned; for example, 30 required with 12 owned reads "30/12".
            UIHelper.SetText(CrystalText, string.Format(CrystalFormat, lCrystalRequire, lPlayerCrystal));

            var lBattleMode = FindObjectOfType<ZalviMex.GameBattleMode>();
            // Standalone battle mode allows revive regardless of crystals; otherwise owned
            // crystals must be at least the requirement.
            bool lCanRevive = (lBattleMode != null && lBattleMode.IsStandaloneMode()) || lPlayerCrystal >= lCrystalRequire;

            UIHelper.SetInteractable(CostButton, lCanRevive);

            if (ChokoTween != null)
            {
                // An endless yoyo loop (-1) swings x and y between 0.95/1.05 and 1.05/0.95 in
                // one-second legs, eased by KusoEase.
                ChokoTween.DOScale(new Vector3(1.05f, 0.95f, KusoDuration), 1f)
                    .SetEase(KusoEase)
                    .ChangeStartValue(new Vector3(0.95f, 1.05f, 1f))
                    .SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void RegisterAgainEvent(Action inRetreat, Action inRevive)
        {
            RegisterRetreatEvent(inRetreat);
            RegisterReviveEvent(inRevive);
        }

        public void RegisterRetreatEvent(Action inRetreat)
        {
            RetreatCallback = inRetreat;
        }

        public void RegisterReviveEvent(Action inRevive)
        {
            ReviveCallback = inRevive;
        }

        public void OnButtonEquipClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // A locked feature only shows its hint and keeps the panel open; nothing is written or
            // notified.
            if (EquipLocker != null && EquipLocker.Locked == true)
            {
                EquipLocker.ShowLockHint();
                return;
            }

            // The values 1, 2 and 3 (equip, item mix, training) are stored before retreating, so
            // later code can read which page to open.
            PlayerPrefs.SetInt("ShowTraningType", 1);

            NotifyRetreat();
        }

        public void OnButtonItemMixClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (ItemLocker != null && ItemLocker.Locked == true)
            {
                ItemLocker.ShowLockHint();
                return;
            }

            PlayerPrefs.SetInt("ShowTraningType", 2);

            NotifyRetreat();
        }

        public void OnButtonTranningClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (FragLocker != null && FragLocker.Locked == true)
            {
                FragLocker.ShowLockHint();
                return;
            }

            PlayerPrefs.SetInt("ShowTraningType", 3);

            NotifyRetreat();
        }

        public void OnButtonRetreatClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            NotifyRetreat();
        }

        public void OnButtonReviveClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            NotifyRevive();
        }

        private void NotifyRetreat()
        {
            // Clearing after the call means a second click cannot fire the callback again; the
            // panel closes even when no callback is registered.
            if (RetreatCallback != null)
            {
                RetreatCallback();
                RetreatCallback = null;
            }

            ClosePanel();
        }

        private void NotifyRevive()
        {
            if (ReviveCallback != null)
            {
                ReviveCallback();
                ReviveCallback = null;
            }

            ClosePanel();
        }
    }
}
