/*
 * Marks a clickable entry point in the event scene. When triggered, it teleports the characters
 * and camera within the scene, changes map, or enters the main game scene. It acts only in the
 * MainEvent scene. There it registers with TeleportSingleton in Awake. Start then either shows the
 * teleport panel at once or builds an NGUI input field, under a shared "EventInput" root, whose
 * callback is TeleportAction. LateUpdate keeps that field over the entry's world position.
 * TeleportAction refuses while another event object is acting, before tutorial MainPart2 is
 * finished, or while the NavigationPanel is visible, and otherwise dispatches on Type.
 */
using UnityEngine;
using UGui;

namespace ZalviMex
{
    /// <summary>
    /// 此物件會綁在進行傳送功能的進入點
    /// </summary>
    public class EventTeleport : MonoBehaviour
    {
        /// <summary> 相關效果資源  </summary>
        public const string DoorSpritePath = "prefab/DoorOpenSprite";
        /// <summary> 傳送模式 </summary>
        public enum eTeleportType { Teleport = 0, ChangeMap = 1, SecretBase = 2 }

        [Header("一進場景就要顯示可離開的介面")]
        public bool IsOpenUI;
        /// <summary>
        /// Only root entries are recorded by TeleportSingleton.SaveEntryInfo; other entries leave
        /// the saved entry unchanged.
        /// </summary>
        [Header("保存傳送點")]
        public bool IsRootEntry = true;
        /// <summary>
        /// Matched by TeleportSingleton.GetTeleport when a cached teleport is restored.
        /// </summary>
        [Header("傳送點ID 用來存檔或給Mission指定")]
        public int TeleportId;
        [Header("傳送類型")]
        public eTeleportType Type;
        /// <summary>
        /// Treated as half-extents: the gizmo draws a box twice this size, so (1, 1) shows a 2 × 2
        /// area. It is also passed to InputField.Init.
        /// </summary>
        [Header("傳送點點擊範圍")]
        public Vector2 ColliderScale = Vector2.one;
        [Header("傳送時淡出/入時間")]
        public float FadeDuration = 0.5f;
        [Header("傳送目標鏡頭中心點")]
        public Transform TeleportTraget;
        [Header("安迪出生點位")]
        public Transform AvatarTran;
        [Header("縮放角色比例")]
        public float AvatarScale = 1.1f;
        /// <summary>
        /// When false, LoadTeleportInfo negates the avatar's target x and places Choko on the other
        /// side.
        /// </summary>
        [Header("角色看右邊？")]
        public bool AvatarLookRight = true; 
        [Header("轉換場景時地圖ID")]
        public string MapId;
        [Header("進室內景後回上一頁名稱")]
        public string TeleportMessage;
        [Header("室內景名稱")]
        public string LocalizeMapName;
        /// <summary>
        /// x is the minimum and y the maximum; the pair is passed to SetControlRange after
        /// teleporting.
        /// </summary>
        [Header("可控制鏡頭範圍")]
        public Vector2 CameraRange;
        /// <summary>
        /// Once set, InitInputField returns early, so only one field is built per entry.
        /// </summary>
        [HideInInspector]
        public EventInputField InputField;
        [Header("開門效果圖的位移量")]
        public Vector3 DoorOffset;

        private Transform InputRootTran;
        private Transform InputFieldTran;
        private EventManager EventMgr;

        private void OnDestroy()
        {
            InputRootTran = null;
            InputFieldTran = null;
        }

        private void Awake()
        {
            // Outside MainEvent, Awake and Start both return, so the entry is neither registered
            // nor clickable.
            if (!Util.SceneHelper.CheckScene(E_Scene.MainEvent)) return;

            TeleportSingleton.Instance.AddTeleport(this);
            // Requires a scene object named "EventManager" carrying an EventManager component.
            EventMgr = GameObject.Find("EventManager").GetComponent<EventManager>();
        }

        private void Start()
        {
            if (!Util.SceneHelper.CheckScene(E_Scene.MainEvent))
                return;
            if (IsOpenUI)
                InitTeleportUI();
            else
                InitInputField();
        }

        private void LateUpdate()
        {
            RepositionInputField();
        }

        /// <summary> 外部呼叫執行傳送行為 </summary>
        public void TeleportAction()
        {
            // EventMgr is assigned only in MainEvent, hence the null check.
            if(EventMgr != null && EventMgr.CheckHasEventObjectActioning())
            {
                ManagerInfo.BuhoLog("TeleportAction", name + " do nothing: have other event object processing.", ManagerInfo.LogType.Normal);
                return;
            }
            var tutorial = Util.FrameworkManager.GetFramework<TutorialManager>();
            if (!tutorial.IsTutorialFinished(E_TutorialFlag.MainPart2))
            {
                return;
            }
            var naviPanel = UGui.CanvasControl.Instance.FindPanel<NavigationPanel>();
            // The EventScrollController camera glide hides this panel when it finishes, so
            // teleporting is blocked until then.
            if (naviPanel != null && naviPanel.gameObject.activeSelf)
            {
                return;
            }
            switch(Type)
            {
                case eTeleportType.ChangeMap:
                    ProcessChangeMap();
                    break;
                case eTeleportType.SecretBase:
                    ProcessGoToBase();
                    break;
                case eTeleportType.Teleport:
                    ProcessTeleport();
                    break;
                default:
                    ProcessTeleport();
                    break;
            }


        }

        /// <summary> 傳送到相同場景不同地點 </summary>
        private void ProcessTeleport()
        {
            if(TeleportTraget == null)
            {
                Debug.LogWarning("TeleportAction failed because have no target.");
                return;
            }

            // The entry is recorded first so the singleton knows which entry started the teleport;
            // non-root entries are ignored there.
            TeleportSingleton.Instance.SaveEntryInfo(this);

            // Camera drag is disabled for the fade. The second callback below turns it back on.
            TeleportSingleton.Instance.SetControlActive(false);
            var panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel", null);
            if(panel != null)
            {
                // The first callback moves the characters and camera to this entry's settings. The
                // second shows the teleport panel and restores drag.
                panel.Play(FadeDuration, 
                    () =>
                    {
                        TeleportSingleton.Instance.LoadTeleportInfo(this);
                    }, 
                    () =>
                    {
                        CanvasControl.Instance.ShowPanel<EventTeleportPanel>(EventTeleportPanel.Name, null);
                        TeleportSingleton.Instance.SetControlActive(true);
                    }, FullScreenPanel.eFullScreenColor.Black, false);
            }
        }

        /// <summary> 換地圖 </summary>
        private void ProcessChangeMap()
        {
            ManagerMain.GameMain.ChangeEventScene(MapId, null);
        }

        /// <summary> 進入秘密基地 </summary>
        private void ProcessGoToBase()
        {
            // The event cache is initialised before leaving for the main game scene.
            ManagerTempInfo.Temp.EventCache.Init();
            ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
        }

        private void InitTeleportUI()
        {
            // Records the entry and shows the teleport panel without waiting for a click.
            TeleportSingleton.Instance.SaveEntryInfo(this);
            CanvasControl.Instance.ShowPanel<EventTeleportPanel>(EventTeleportPanel.Name, null);
        }

        private void InitInputField()
        {
            // All entries share one "EventInput" root, created under "UI Root" by the first entry
            // that finds none.
            if (!InputRootTran)
            {
                if (!GameObject.Find("EventInput"))
                {
                    InputRootTran = NGUITools.AddChild(GameObject.Find("UI Root")).transform;
                    InputRootTran.name = "EventInput";
                }
                else
                {
                    InputRootTran = GameObject.Find("EventInput").transform;
                }
            }

            if (InputField != null)
                return;

            var prefab = Resources.Load<GameObject>("prefab/InputField");
            var go = NGUITools.AddChild(InputRootTran.gameObject, prefab);

            var tran = Resources.Load<GameObject>(DoorSpritePath);
            // The field is positioned before Init so that it starts over the entry.
            go.transform.position = CalFieldPosition();
            InputField = go.GetComponent<EventInputField>();
            if (InputField != null)
            {
                InputField.Init(TeleportAction, ColliderScale);
                InputField.AddDepth(-1);               
            }
            if(tran != null && go != null)
            {
                var child = GameObject.Instantiate(tran);
                if(child!=null)
                {
                    var childTran = child.transform;
                    // worldPositionStays false keeps the door sprite's local transform, so
                    // DoorOffset is relative to the field.
                    childTran.SetParent(go.transform, false);
                    childTran.localPosition = DoorOffset;
                }
            }          
            // Setting this enables the per-frame repositioning in LateUpdate.
            InputFieldTran = go.transform;
        }

        /// <summary> Calculate the (NGUI) interactive object position from world position </summary>
        private Vector3 CalFieldPosition()
        {
            Vector3 pos = Vector3.zero;
            pos = GeneralUtility.WorldToNGUIPoint(transform);
            // The z coordinate is forced to 1, whatever the converted point's depth.
            pos = new Vector3(pos.x, pos.y, 1);
            return pos;
        }

        /// <summary> Force the interactive object follow the world position </summary>
        private void RepositionInputField()
        {
            if (InputFieldTran == null)
                return;

            InputFieldTran.position = CalFieldPosition();
        }

        private void OnDrawGizmos()
        {
            // Teleport touch region
            Gizmos.color = Color.yellow;
            // ColliderScale is doubled to draw the full click area; depth is fixed at 0.5.
            Vector3 size = new Vector3(ColliderScale.x * 2, ColliderScale.y * 2, 0.5f);
            Gizmos.DrawWireCube(transform.position, size);
            switch(Type)
            {
                case eTeleportType.ChangeMap:
                    break;
                case eTeleportType.SecretBase:
                    break;
                case eTeleportType.Teleport:
                default:
                    // target position for camera and Andy
                    if (TeleportTraget != null)
                    {
                        Gizmos.DrawLine(transform.position, TeleportTraget.position);
                        Gizmos.DrawSphere(TeleportTraget.position, 0.7f);
                        if(AvatarTran != null)
                        {
                            // AvaterTran
                            Gizmos.color = Color.red;
                            Gizmos.DrawSphere(AvatarTran.position, 0.7f);
                        }
                    }
                    break;
            }
        }
    }
}
