/*
 * Right-side panel of the room screen. The most recently awakened instance is reachable through
 * Instance until destroyed; Start shows all child buttons and refreshes every toy place, and the
 * click handlers open the battle menu, quest hint and item-mix panels. Update runs a cooldown that
 * sets bCanSyncServer back to true after SyncTimeGap seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using ZalviMex.StaticData_;
using Store;




namespace UGui
{
    public class RightRoomPanel : MonoBehaviour
    {
        public ToyPlaceManager ToyPlaceManager;
        float ftimestamp;
        bool _interactable;
        public bool bCanSyncServer = true;
        public float SyncTimeGap = 60;

        public static RightRoomPanel Instance { get; protected set; }
        #region 生命周期
        void OnDestroy()
        {
            Instance = null;
        }
        void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            Interactable = true;
            ToyPlaceManager.RefrershAll();

        }
        #endregion

        #region 控制相关


        public bool Active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public bool Interactable
        {
            get { return _interactable; }
            set
            {
                _interactable = value;

                // Passing true includes inactive children, so hidden buttons are found and shown
                // again; whole GameObjects are toggled, not the buttons' interactable state.
                var aButtons = GetComponentsInChildren<Button>(true);
                foreach (var vButton in aButtons)
                {
                    vButton.gameObject.SetActive(_interactable);
                }
            }
        }
        #endregion

        #region 导航
        public void OnClickBattleMenu()
        {
            // A locked main-quest switch shows the lock message and keeps the battle menu closed.
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.MainQuest))
            {
                SystemSwitchHelper.ShowLockMessage(null);
                return;
            }
            var aPanel = CanvasControl.Instance.ShowPanel<BattleMenuNewPanel>("UGuiPrefabs/BattleMenuNewPanel");
            aPanel.Refresh();
        }
        public void OnClickGameQuestHint()
        {
            var aPanel = CanvasControl.Instance.ShowPanel<GameQuestHintPanel>("UGuiPrefabs/GameQuestHintPanel");

            aPanel.SetDefaultPage(3);
        }
        public void OnClickMixItem()
        {

            var aPanel = CanvasControl.Instance.ShowPanel<MixItemPanel>("UGuiPrefabs/MixItemPanel");
            aPanel.Refresh();
        }
        #endregion

        #region Update
        void Update()
        {
            // Counts up while the flag is false; with a 60-second gap it turns true about 60
            // seconds after being cleared, and while true the timer is reset every frame.
            if (bCanSyncServer == false && ftimestamp < SyncTimeGap)
            {
                ftimestamp += Time.deltaTime;
            }
            else
            {

                bCanSyncServer = true;
                ftimestamp = 0;
            }
        }
        #endregion
    }
}
