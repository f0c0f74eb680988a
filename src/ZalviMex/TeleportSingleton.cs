/*
 * Holds the registry of EventTeleport entries in the scene and the state of the last teleport, and
 * moves the two event characters and the main camera when teleporting or returning. EventTeleport
 * registers itself here. SaveEntryInfo records a root entry in mTeleportEvent and SaveData.
 * LoadTeleportInfo places characters and camera from an entry's settings. LoadEntryInfo returns
 * them to default positions at the entry's x and clears mTeleportEvent. SaveData can be persisted
 * as JSON in PlayerPrefs, and LoadLocalCache reads it once, deletes it and reapplies the teleport.
 * Camera drag and range go through EventScrollController.Controller.
 */
using UnityEngine;
using System.Collections.Generic;
using UGui;

namespace ZalviMex
{
    /// <summary> 世界冒險場景的傳送功能有別於主場景 </summary>
    public class TeleportSingleton : Singleton<TeleportSingleton>
    {
        /// <summary>
        /// PlayerPrefs key for the JSON form of SaveData.
        /// </summary>
        public const string TeleportPref = "TeleportCache";

        /// <summary> 安迪出場點 </summary>
        public Vector3 AndyDefaultPos = new Vector3(0f, -1.6f, 23f);
        /// <summary> 安迪預設比例 </summary>
        public float AndyDefaultScale = 1.1f;
        /// <summary> 相機出場點 </summary>
        public Vector3 CameraDefaultPos = new Vector3(0f, 2.8f, -3.5f);
        /// <summary> 允許在場景內控制相機左右滑動幅度 </summary>
        public Vector2 CameraDefaultRange = new Vector2(-31f, 31f);

        protected List<EventTeleport> mTeleportList;
        /// <summary>
        /// Set by SaveEntryInfo and LoadLocalCache and cleared by LoadEntryInfo, which dereferences
        /// it; a teleport must be recorded before LoadEntryInfo is called.
        /// </summary>
        protected EventTeleport mTeleportEvent; // which trigger the teleport event
        /// <summary>
        /// Cached scene lookups, refetched by name when missing or destroyed.
        /// </summary>
        protected GameObject AndyObject;
        protected GameObject ChokoObject;
        protected TeleportSaveData mSaveData;

        protected TeleportSingleton()
        {
        }

        protected List<EventTeleport> TeleportList { get { return mTeleportList ?? (mTeleportList = new List<EventTeleport>()); } }
        
        public EventTeleport GetEventTeleport()
        {
            return mTeleportEvent;
        }

        public EventTeleport.eTeleportType SaveType
        {
            // Casts the stored int back to the enum; unknown values cast without a check.
            get { return (EventTeleport.eTeleportType)SaveData.TeleportType; }
            protected set { SaveData.TeleportType = (int)value; }
        }

        public class TeleportSaveData
        {
            public int TeleportID;
            public int TeleportType;
            public string MapId;
        }

        /// <summary>
        /// Created lazily; LoadLocalCache replaces it with the deserialized copy.
        /// </summary>
        public TeleportSaveData SaveData { get { return mSaveData ?? (mSaveData = new TeleportSaveData()); } set { mSaveData = value; } }

        /// <summary> 新增傳送門到場景內 </summary>
        public void AddTeleport(EventTeleport inEntry)
        {
            TeleportList.Add(inEntry);
        }

        /// <summary> 離開場景時移除 </summary>
        public void RemoveTeleport(EventTeleport inEntry)
        {
            TeleportList.Remove(inEntry);
        }

        /// <summary> 換地圖時必須清空資料 </summary>
        public void ClearTeleport()
        {
            TeleportList.Clear();
        }

        /// <summary> 檢視場景內的傳送門 </summary>
        public EventTeleport GetTeleport(int inID)
        {
            // Returns the first entry registered with the ID, or null if none matches.
            return TeleportList.Find(x => x.TeleportId == inID);
        }

        /// <summary> 保存當前進入狀態 </summary>
        public void SaveEntryInfo(EventTeleport inTeleport)
        {
            // Null and non-root entries leave the current record untouched.
            if (inTeleport == null || !inTeleport.IsRootEntry)
                return;

            mTeleportEvent = inTeleport;
            SaveData.TeleportID = mTeleportEvent.TeleportId;
            SaveData.TeleportType = (int)mTeleportEvent.Type;
            SaveData.MapId = mTeleportEvent.MapId;
        }

        /// <summary> 特殊情況有些時候會開門但是卻沒有經過指定傳送點秀出UI,我們需要存檔 </summary>
        public void SaveTeleportId(int inId)
        {
            // Negative IDs are ignored. Unlike SaveLocalCache, this writes to PlayerPrefs at once,
            // whatever the teleport type.
            if (inId < 0) return;
            SaveData.TeleportID = inId;
            PlayerPrefs.SetString(TeleportPref, JsonUtility.ToJson(SaveData));
        }

        /// <summary> 傳送行為結束後的位置設定 </summary>
        public void LoadEntryInfo()
        {
            var afterPos = AndyDefaultPos;
            afterPos.x = mTeleportEvent.transform.position.x;
            var choko = afterPos;
            // Choko stands 2 units farther from x = 0 than Andy: an entry at x 5 gives Choko 7, at
            // -5 gives -7, and at 0 gives -2.
            choko.x += (afterPos.x > 0f) ? 2f : -2f;
            var main = GetEventCharacter();
            if(main != null)
            {
                main.transform.position = afterPos;
                main.transform.localScale = AndyDefaultScale * Vector3.one;
                var mainChar = main.GetComponent<EventCharacter>();
                if (mainChar != null)
                {
                    // The component's stored scale is kept in step with the transform scale.
                    mainChar._tranScale = AndyDefaultScale * Vector3.one;
                }
            }
            var sub = GetEventChokoCharacter();
            if (sub != null)
            {
                sub.transform.position = choko;
            }
            var camPos = CameraDefaultPos;
            // The camera x is clamped to the default range, so an entry at x 40 puts the camera at
            // 31.
            camPos.x = Mathf.Clamp(mTeleportEvent.transform.position.x, CameraDefaultRange.x, CameraDefaultRange.y);   
            Camera.main.transform.position = camPos;
            SetControlRange(CameraDefaultRange);
            mTeleportEvent = null;
        }

        /// <summary> 套用此次繁星的資訊 </summary>
        public void LoadTeleportInfo(EventTeleport inTeleport)
        {
            var main = GetEventCharacter();
            if (main != null)
            {
                var targetPos = (inTeleport.AvatarTran != null) ? inTeleport.AvatarTran.position : inTeleport.transform.position;
                targetPos.z = main.transform.position.z;   
                // With AvatarTran at x 3 and AvatarLookRight false, Andy is placed at x -3. The z
                // coordinate always stays at Andy's current depth.
                targetPos.x *= (inTeleport.AvatarLookRight) ? 1f : -1f;    
                main.transform.position = targetPos;       
                main.transform.localScale = inTeleport.AvatarScale * Vector3.one;
                var mainChar = main.GetComponent<EventCharacter>();
                if (mainChar != null)
                {
                    mainChar.FollowOffsetX = 0;
                    mainChar._tranScale = inTeleport.AvatarScale * Vector3.one;
                }
            }
            var sub = GetEventChokoCharacter();
            if(sub != null)
            {
                var choko = main.transform.position;
                // Choko stands 2 units behind the facing direction: left of Andy when he looks
                // right, right of him otherwise.
                choko.x += (inTeleport.AvatarLookRight) ? -2f : 2f;
                sub.transform.position = choko;
            }
            if(inTeleport.TeleportTraget != null)
            {
                var camPos = inTeleport.TeleportTraget.position;
                // Only x and y come from the target, so the camera keeps its depth.
                camPos.z = Camera.main.transform.position.z; ;
                Camera.main.transform.position = camPos;
            }
            // The entry's CameraRange becomes the new drag range, replacing any earlier limits.
            SetControlRange(inTeleport.CameraRange);
        }

        /// <summary> 控制安迪 </summary>
        public GameObject GetEventCharacter()
        {
            if (AndyObject == null)
            {
                AndyObject = GameObject.Find("EventCharacter");
            }
            return AndyObject;
        }

        /// <summary> 控制Choko </summary>
        public GameObject GetEventChokoCharacter()
        {
            if (ChokoObject == null)
            {
                ChokoObject = GameObject.Find("EventCharacterChoko");
            }
            return ChokoObject;
        }

        /// <summary> 設定控制鏡頭拖曳狀態 </summary>
        public void SetControlActive(bool bActive)
        {
            // Without a scroll controller in the scene, this and the range setters do nothing.
            if (EventScrollController.Controller == null)
                return;

            EventScrollController.Controller.CanDrag = bActive;
        }

        /// <summary> 調整控制鏡頭拖曳範圍 </summary>
        public void SetControlRange(Vector2 inVec2)
        {
            if (EventScrollController.Controller == null)
                return;

            EventScrollController.Controller._camRange.min = inVec2.x;
            EventScrollController.Controller._camRange.max = inVec2.y;
        }

        /// <summary> 取回當前控制相機的座標上限  </summary>
        public Vector2 GetControlRange()
        {
            // Returns zero when no scroll controller exists.
            if (EventScrollController.Controller == null)
                return Vector2.zero;

            return new Vector2(EventScrollController.Controller._camRange.min, EventScrollController.Controller._camRange.max);
        }

        /// <summary> 保存當前傳送門進場資訊 </summary>
        public void SaveLocalCache()
        {
            if (mTeleportEvent == null)
                return;
            // Only in-scene Teleport entries are persisted; map changes and base visits are not.
            if (mTeleportEvent.Type != EventTeleport.eTeleportType.Teleport)
                return;

            PlayerPrefs.SetString(TeleportPref, JsonUtility.ToJson(SaveData));
        }

        /// <summary> 讀取並執行傳送功能 </summary>
        public void LoadLocalCache()
        {
            if (!PlayerPrefs.HasKey(TeleportPref))
                return;
            
            SaveData = JsonUtility.FromJson<TeleportSaveData>(PlayerPrefs.GetString(TeleportPref));
            // The key is deleted right after reading, so a cached teleport is restored at most
            // once.
            DeleteLocalCache();
            // Entries register in their Awake, so this lookup finds the entry only after they have
            // run.
            mTeleportEvent = GetTeleport(SaveData.TeleportID);
            if(mTeleportEvent!=null)
            {
                LoadTeleportInfo(mTeleportEvent);
                CanvasControl.Instance.ShowPanel<EventTeleportPanel>(EventTeleportPanel.Name, null);
            }
            else
            {
                Debug.LogWarning("Load teleport cache failed by given id: " + SaveData.TeleportID);
            }
        }

        /// <summary> 移除傳送功能存檔 </summary>
        public void DeleteLocalCache()
        {
            if (PlayerPrefs.HasKey(TeleportPref))
                PlayerPrefs.DeleteKey(TeleportPref);
        } 
    }
}
