/*
 * Turns a scene object into a trigger for table-driven events. When clicked it plays an opening
 * conversation for the event at CurEventIndex in EventIDs, then dispatches by event kind to battle
 * setup, server event triggers, gifts, lotteries or mission updates. Every frame LateUpdate keeps
 * an NGUI input field over the object, shows or hides hint icons by the main character's
 * horizontal distance, and cycles random bubble talk. _processingAction guards against re-entry:
 * EventAction sets it and the outcome paths clear it, often inside a server callback. During
 * server round trips enabled is set false, and ResetEventObj or RefreshEventFlagAndEndEvent set it
 * back to true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using System.Text.RegularExpressions;
using AdvancedInspector;
using Obrivel;
using Util;
using UGui;
using VisualEffectSingleton = Obrivel.VisualEffectSingleton;

/// <summary>
/// Puts the component under this entry of the editor's Add Component menu.
/// </summary>
[AddComponentMenu("valvatec/EventObj")]
public class EventObj : MonoBehaviour
{

	/// <summary>
	/// Resources path of the prefab that InitInputField instantiates under IFPanel. The prefab must
	/// carry an EventInputField component, otherwise InputField stays null and LateUpdate does
	/// nothing.
	/// </summary>
	public const string InputFieldPath = "prefab/InputField";

	[Title(FontStyle.BoldAndItalic, "Events"), Inspect]
	public List<string> EventIDs = new List<string>();
	/// <summary>
	/// When false, Start and LateUpdate return at once and the reset methods skip the event-flag
	/// refresh. Awake looks up EManager and MainChar only when this is true and the MainEvent scene
	/// is loaded.
	/// </summary>
	public bool EventSceneSystem = true;
	[HideInInspector]
	public bool DynamicEvent = false;

	// 這些不能修改，因為會跟其他腳本關聯
	[ReadOnly]
	public bool UseArtContent = true;//是否使用依附表格的圖片

	[ReadOnly]
	public bool CreateCollider = true;//是否自動建立碰撞體

	[ReadOnly]
	public string Source = string.Empty;//圖片來源路徑!!

	[ReadOnly]
	public bool UseMovement;

	[ReadOnly]
	public float MovTime = 1f;

	/// <summary>
	/// Passed to EventInputField.Init together with EventAction, which becomes the field's click
	/// handler.
	/// </summary>
	[ReadOnly]
	public Vector2 IFScale = Vector2.one;//InputField's Local Scale

	[ReadOnly]
	public Vector3 MovFromPos = Vector3.zero;

	[ReadOnly]
	public Vector3 MovToPos = Vector3.zero;

	/// <summary>
	/// Set by AddSourceLoader. ProcessEventObjFace returns early while it is null, and
	/// CalDisplayHintPosition only latches the hint height once this loader reports IsReady.
	/// </summary>
	[ReadOnly]
	public SourceLoader mSourceLoader;

	[ReadOnly]
	public SourceGroup SGroup;

	[ReadOnly]
	public EventInputField InputField;

	[ReadOnly]
	public float WaitTime;

	/// <summary>
	/// Index into EventIDs used by every lookup after Start. Start itself reads only EventIDs[0].
	/// </summary>
	public int CurEventIndex;
	/// <summary>
	/// A nonzero value makes Awake load the conversation and makes LateUpdate run the bubble
	/// timers. Zero turns random bubble talk off.
	/// </summary>
	public int RandomConversationID = 0;
	/// <summary>
	/// Bounds in seconds for the random gap between bubbles. Awake sets the first gap to the
	/// minimum.
	/// </summary>
	public float RandomBubbleTalkTimeMax = 5f;
	public float RandomBubbleTalkTimeMin = 3f;
	/// <summary>
	/// Seconds a bubble stays visible before LateUpdate hides it.
	/// </summary>
	public float BubbleTalkDisplayTime = 2f;

	/// <summary>
	/// Countdowns that LateUpdate reduces by Time.deltaTime. The 0.5 defaults are replaced in Awake
	/// whenever RandomConversationID is nonzero.
	/// </summary>
	private float randomupdatetime = 0.5f;
	private float displaybubbleupdatetime = 0.5f;

	public EventManager EManager;
	public EventCharacter MainChar;
	public GameObject EventInput;
	public WanderScript wandercontroller;

	private Transform IFPanel;
	private bool _charEvent = false;
	/// <summary>
	/// Re-entry guard. EventAction refuses to start while it is true, and LateUpdate uses it to
	/// stop wandering and hide the bubble.
	/// </summary>
	public bool _processingAction;
	/// <summary>
	/// True while a bubble is shown. ProcessInputField then hides the hints but leaves the field's
	/// collider enabled.
	/// </summary>
	private bool _processingrandombubbletalk;
	private MeshFilter collidermeshfilter;
	private Mesh collidermesh;

	private int _completeTalk = 0;
	/// <summary>
	/// Conversation ID copied from ConversationID[1] of a reciprocation event. When it is 0,
	/// DoReportCompleteTalk calls its callback at once.
	/// </summary>
	private int _reportcompleteTalk = 0;

	/// <summary>
	/// Set in Start when the first event exists and is neither a Gift nor an EventLottery.
	/// ProcessInputField manages hints and the collider only for such objects.
	/// </summary>
	private bool IsMisssionEventObj = false;

	/// <summary>
	/// IsGotObjY latches once a nonzero mesh extent has been seen after the loader is ready. PosY
	/// keeps the mesh half-height used for hint placement.
	/// </summary>
	private bool IsGotObjY = false;
	private float PosY = 0;

	private GameObject _BubbleTalk;
	private baseConversation _RandomBubbletalkData;
	private UILabel RandomBubbleTalkLabel;

	/// <summary>
	/// Localized name for the name bubble. An empty string means ProcessTalkHint creates no name
	/// bubble.
	/// </summary>
	private string NpcName = string.Empty;
	/// <summary>
	/// Results of a reciprocation callback, passed on to ShowQuestCompletePanel and
	/// ResetEventPorcessing, which reset them after use.
	/// </summary>
	private int ReciprocationMisssionID = 0;
	private string ReciprocationMisssionRewardInfo = string.Empty;
	private int ReciprocationRewardCharacterID = 0;

	private SkeletonAnimation SKAnim;
	private Transform MyTransform;
	/// <summary>
	/// Set by DynamicAction. It is invoked when MainBattle finishes an event that has no battle,
	/// and from ResetEventObj.
	/// </summary>
	private Action DynamicCallback;
	/// <summary>
	/// Reward from a server callback. It is kept so that ResetEventPorcessing shows a RewardPanel
	/// before refreshing flags, and it is cleared in that panel's close callback.
	/// </summary>
	private RewardData tempRewardData;
	/// <summary>
	/// Difficulty given to SetEventID and used by MainBattle for the battle cache. ActivityBattle
	/// uses Easy instead.
	/// </summary>
	private eBattleDifficulty BattleType;

	[HideInInspector]
	private bool _talking;

	/// <summary>
	/// Hint objects created lazily by ProcessTalkHint under EventInput. ProcessBubbleHint chooses
	/// which one is visible.
	/// </summary>
	private GameObject _talkhint;
	private GameObject _NPCName;
	private GameObject _eventgethint;
	private GameObject _eventreporthint;
	private GameObject _eventlockhint;
	private GameObject _eventlockdonehint;
	private GameObject _eventmapbattle;

	#region AddSourceLoader
	[Inspect("AddSourceLoaderBtn")]
	public void AddSourceLoader()
	{
		mSourceLoader = gameObject.AddComponent<SourceLoader>();
	}

	bool AddSourceLoaderBtn()
	{
		// The button is visible only when no SourceLoader is attached, so it cannot add a second
		// one.
		bool visible = !gameObject.GetComponent<SourceLoader>();
		return visible;
	}

	public void RemoveSourceLoader()
	{
		if (mSourceLoader == null) return;

		// DestroyImmediate removes the component at once rather than at the end of the frame, and
		// it also works in the editor outside play mode.
		DestroyImmediate(mSourceLoader);
	}
	#endregion // AddSourceLoader

	private void Awake()
	{
		// Caches the transform for the per-frame distance and position reads.
		MyTransform = transform;

		// Scene references are looked up by GameObject name only here. In other scenes EManager
		// stays as assigned, possibly null, and the EManager == null branches further down fall
		// back to EventHelper.
		if ((EventSceneSystem) && (SceneHelper.CheckScene(E_Scene.MainEvent)))
		{
			EManager = GameObject.Find("EventManager").GetComponent<EventManager>();
			MainChar = GameObject.Find("EventCharacter").GetComponent<EventCharacter>();
			wandercontroller = GetComponent<WanderScript>();
			// Primes the timers so that the first bubble appears RandomBubbleTalkTimeMin seconds
			// after the scene starts.
			if (RandomConversationID != 0)
			{
				_RandomBubbletalkData = ManagerData.GameData.GetConversation(RandomConversationID);
				randomupdatetime = RandomBubbleTalkTimeMin;
				displaybubbleupdatetime = BubbleTalkDisplayTime;
			}

			// The localization key joins the scenery name and the object name, so scenery "Town"
			// and object "Npc01" look up "Town_Npc01".
			string objkey = EManager._SceneryName + "_" + MyTransform.name;
			NpcName = LocalizeManager.Instance.GetMessage(objkey);
		}

		// For Spine sources, the character ID is taken from the loader path so that a costume skin
		// can replace the default skin.
		SourceLoader myloader = GetComponent<SourceLoader>();
		if (myloader != null)
		{
			if (myloader.SourceType == SourceLoader.E_SourceType.SpineData)
			{
				// Removes every non-digit: "spine/char_1025" gives "1025", but "a12/b3" gives
				// "123" because all digits are joined. A path with no digits gives an empty
				// string, which TryParse rejects.
				string idstr = Regex.Replace(myloader.SourcePath, "[^0-9]", string.Empty);
				int id;

				if (int.TryParse(idstr, out id))
				{
					unitCharacter cSource = ManagerSave.Player.FindCharacter(id);

					// 檢查人物是否有換場景裝
					if (cSource != null && cSource.CosplayId != 0)
					{
						ArtSources cosSource = unitCharacterHelper.CosplayArtSource(cSource);

						myloader.SkinName = cosSource.Module.SkinName;
					}
				}
			}
		}
	}

	// 成功取得Event資料後，才做某些初始化動作
	public void DoStart()
	{
		// Runs Start again. InitInputField and the IFPanel lookup return early once they have run,
		// so a rerun does not build a second field.
		Start();
	}

	private void Start()
	{
		if (!EventSceneSystem) return;

		// Asks the manager to refresh its event objects before this object sets itself up.
		if (EManager)
		{
			//更新事件腳本
			EManager.UpdateEventObjs();
		}

		// Outside MainGame, all fields share one "EventInput" parent under "UI Root". The first
		// object to get here creates it and later objects find it by name.
		if (!SceneHelper.CheckScene(E_Scene.MainGame))
		{
			if (!IFPanel)
			{
				if (GameObject.Find("EventInput") == null)
				{
					IFPanel = NGUITools.AddChild(GameObject.Find("UI Root")).transform;
					IFPanel.name = "EventInput";
				}
				else
				{
					IFPanel = GameObject.Find("EventInput").transform;
				}
			}

			//這樣可以確定InputField的父物件是IFPanel
			//因為GameObject的名稱在最後場次時會被取代
			//所以要重新抓取InputField物件
			InitInputField();
		}

		// Classifies the object by its first event, e.g. "3012" sets _charEvent. Substring(0, 1)
		// needs a non-empty ID.
		if (EventIDs.Count > 0)
		{
			_charEvent = EventIDs[0].Substring(0, 1).Equals("3");

			// 判斷是否有Event
			baseEvent _e = ManagerData.GameData.GetEvent(int.Parse(EventIDs[0]));

			// An ID of 0 means the lookup found no event, and the object then stays a non-mission
			// object.
			if (_e.ID != 0)
			{
				if ((_e.Kind != E_EventKind.Gift) &&
				    (_e.Kind != E_EventKind.EventLottery))
				{
					IsMisssionEventObj = true;
				}
			}
		}

		// Parent for the hint and bubble objects. ProcessTalkHint returns early while it is null.
		EventInput = GameObject.Find("EventInput");

		if (collidermeshfilter == null)
		{
			collidermeshfilter = GetComponent<MeshFilter>();
		}

		if (SKAnim == null)
		{
			SKAnim = GetComponent<SkeletonAnimation>();
		}
	}

	/// <summary>
	/// Polls every 0.2 s until the UI camera exists, then builds the field so that the projection
	/// in CalFieldPosition has a camera.
	/// </summary>
	private IEnumerator LateInitInputField()
	{
		while (UICamera.currentCamera == null)
		{
			yield return new WaitForSeconds(0.2f);
		}
		InitInputField();
	}

	private void LateUpdate()
	{
		// The object's own active flag is checked first, because SetActive(false) leaves this
		// script attached to an inactive object.
		if (!(MyTransform.gameObject.activeSelf))
		{
			return;
		}

		if (!EventSceneSystem) return;

		// There is no field to position until Start has built one, which does not happen in the
		// MainGame scene.
		if (InputField == null) return;

		if (collidermeshfilter == null)
		{
			collidermeshfilter = GetComponent<MeshFilter>();
		}

		// The mesh reference is refreshed every frame, so the bounds used for the collider and
		// hint positions follow whatever sharedMesh is currently assigned.
		if (collidermeshfilter && collidermeshfilter.sharedMesh)
		{
			collidermesh = collidermeshfilter.sharedMesh;
		}

		RepositionInputField();
		ProcessInputField();

		if (wandercontroller)
		{
			// Wandering stops while an action is processing and resumes once _processingAction
			// clears.
			wandercontroller.SetStopWander(_processingAction);
		}


		// Bubble cycle: while any action runs, the bubble is hidden and the timers pause.
		// Otherwise a visible bubble counts down its display time, and a hidden one counts down to
		// the next show. With Min 3, Max 5 and Display 2, a bubble appears after 3 s, stays 2 s,
		// then the next gap is a random 3–5 s.
		if (RandomConversationID != 0)
		{
			if (_processingAction || EManager.CheckHasEventObjectActioning())
			{
				ProcessBubbleTalk(false);
				return;
			}

			if (_BubbleTalk != null && _BubbleTalk.activeSelf)
			{
				displaybubbleupdatetime -= Time.deltaTime;
				// Called every frame while the bubble is visible, so it follows the object's
				// projected position.
				ProcessBubbleTalk(true);

				if (displaybubbleupdatetime <= 0)
				{
					displaybubbleupdatetime = BubbleTalkDisplayTime;
					ProcessBubbleTalk(false);
				}
			}
			else
			{
				randomupdatetime -= Time.deltaTime;

				if (randomupdatetime < 0)
				{
					// Float Random.Range returns a value between the minimum and maximum, both
					// included.
					randomupdatetime = UnityEngine.Random.Range(RandomBubbleTalkTimeMin, RandomBubbleTalkTimeMax);
					if (!_processingAction)
					{
						GetRandomBubbleTalkData();
						ProcessBubbleTalk(true);
					}
				}
			}
		}

		if (SKAnim == null)
		{
			SKAnim = GetComponent<SkeletonAnimation>();
		}
	}

	/// <summary>
	/// Builds the field only once. IFPanel must already be set, which Start does outside MainGame.
	/// </summary>
	private void InitInputField()
	{
		if (InputField != null) return;

		GameObject ifield = Resources.Load<GameObject>(InputFieldPath);

		GameObject obj = NGUITools.AddChild(IFPanel.gameObject, ifield);
		obj.name = base.name;
		// Sets the starting position only. RepositionInputField moves the field every LateUpdate.
		obj.transform.position = CalFieldPosition();

		InputField = obj.GetComponent<EventInputField>();
		if (InputField != null)
		{
			InputField.Init(EventAction, IFScale);

			int eid;
			if (EventIDs.Count > 0)
			{
				if (int.TryParse(EventIDs[0], out eid))
				{
					if (ManagerData.GameData.GetEvent(eid).Kind == E_EventKind.EventLottery)
					{
						//抽獎事件上到最上層
						InputField.AddDepth(2);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sizes the field's BoxCollider from the mesh half-extents. Extents (1, 2, 0.5) become ×120 =
	/// (120, 240, 60), then y grows by 50 to 290, and the center is moved up by 50 to match.
	/// </summary>
	private void CalMeshColliderBound()
	{
		if (collidermesh)
		{
			Vector3 bounds = collidermesh.bounds.extents;
			// 此數值必須跟調整InputField Scale的數值一致!!!
			BoxCollider bc = InputField.GetComponent<BoxCollider>();

			if (bc != null)
			{
				float FixY = 50f;
				// 數值越大InputField範圍越大(外圍可以給Event觸發探測)
				Vector3 size = bounds * 100 * 1.2f;
				size.y += FixY;

				bc.center = new Vector3(0, FixY);
				bc.size = size;
			}
		}
	}

	// Calculate InputField Position (fit center character)
	private Vector3 CalFieldPosition()
	{
		Vector3 _pos = new Vector3(0, 0, 1);

		if (collidermesh)
		{
			Vector3 ucPoint;
			Vector3 tempPosition = transform.position;
			tempPosition.y += collidermesh.bounds.extents.y;

			Vector3 screenPoint = Camera.main.WorldToScreenPoint(tempPosition);
			Camera cam = (UICamera.currentCamera) ? UICamera.currentCamera : Camera.main;
			ucPoint = cam.ScreenToWorldPoint(screenPoint);
			_pos = new Vector3(ucPoint.x, ucPoint.y, 1);
		}
		else
		{
			_pos = GeneralUtility.WorldToNGUIPoint(transform);
		}

		// Both branches end with z forced to 1.
		_pos = new Vector3(_pos.x, _pos.y, 1);

		return _pos;
	}

	// Calculate Tip Position (fit top of meshrender object --> simple followwalk character)
	private Vector3 CalDisplayHintPosition()
	{
		Vector3 _pos = new Vector3(0, 0, 1);

		if (collidermesh)
		{
			Vector3 ucPoint;
			Vector3 tempPosition = transform.position;

			// Until the latch is set, PosY keeps updating whenever the extent is positive. After
			// the first nonzero extent it is frozen.
			if (!IsGotObjY && mSourceLoader != null && mSourceLoader.IsReady)
			{
				if (collidermesh)
				{
					//有時載入Source Load時collidermesh的值會一直都是0
					if (!collidermesh.bounds.extents.Equals(Vector3.zero))
					{
						IsGotObjY = true;
					}
				}

				if (collidermesh.bounds.extents.y > 0)
				{
					PosY = collidermesh.bounds.extents.y;
				}
			}

			tempPosition.y += PosY * 2.2f;

			Vector3 screenPoint = Camera.main.WorldToScreenPoint(tempPosition);
			Camera cam = (UICamera.currentCamera) ? UICamera.currentCamera : Camera.main;
			ucPoint = cam.ScreenToWorldPoint(screenPoint);
			_pos = new Vector3(ucPoint.x, ucPoint.y, 1);
		}
		else
		{
			_pos = GeneralUtility.WorldToNGUIPoint(transform);
		}

		_pos = new Vector3(_pos.x, _pos.y, 1);

		return _pos;
	}

	private void RepositionInputField()
	{
		if (InputField == null) return;

		InputField.transform.position = CalFieldPosition();
	}

	/// <summary>
	/// Replaces the list with a single ID. CurEventIndex is not changed, so it must be 0 for
	/// lookups to reach the new entry.
	/// </summary>
	public void SetEventID(int _eventID, eBattleDifficulty inType = 0)
	{
		EventIDs.Clear();
		EventIDs.Add(_eventID.ToString());
		BattleType = inType;
	}

	/// <summary>
	/// A null callback leaves any earlier DynamicCallback in place.
	/// </summary>
	public void DynamicAction(Action _callback = null)
	{
		if (_callback != null)
		{
			DynamicCallback = _callback;
		}

		DynamicEvent = true;

		EventAction();
	}

	/// <summary>
	/// Does nothing if the object is inactive, this object is already processing, or the manager
	/// reports that another object is acting.
	/// </summary>
	public void EventAction()
	{
		if (!gameObject.activeSelf || _processingAction) return;

		if (EManager != null)
		{
			if (EManager.CheckHasEventObjectActioning())
			{
				return;
			}
		}

		// The flag is set before the coroutine starts, so a second click in the same frame is
		// ignored.
		_processingAction = true;

		_processingrandombubbletalk = false;
		ProcessEventObjFace();

		StartCoroutine(LateEventAction());
	}

	// Set the real event.
	private IEnumerator LateEventAction()
	{
		// Plays the opening talk, waits for it to end, then dispatches. Mission-like kinds may
		// first ask for confirmation or be skipped depending on flags.
		baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));

		ProcessPreTalk(_event);
		// Waits until CallBattle clears _talking. When ProcessPreTalk plays nothing, _talking is
		// left as it was.
		while (_talking)
		{
			yield return new WaitForEndOfFrame();
		}

		// Branch outcomes: an Activity without a manager dispatches directly. Without a manager,
		// the event dispatches only if its flag is not set yet. With a manager and no flag, it
		// dispatches at once when there is no confirm text, or otherwise after a yes/no box. With
		// a manager and the flag already set, nothing is dispatched.
		if ((_event.Kind == E_EventKind.MixMission) ||
		    (_event.Kind == E_EventKind.Activity) ||
		    (_event.Kind == E_EventKind.Skill) ||
		    (_event.Kind == E_EventKind.Reciprocation) ||
		    (_event.Kind == E_EventKind.MixList))
		{
			if ((_event.Kind == E_EventKind.Activity) && (EManager == null))
			{
				//如果是活動關卡，不需要被主線關卡限制
				SortEvent(_event);
			}
			else if (EManager == null)
			{
				//回交任務時若沒取得任務不要詢問(在寶物物件時回應給使用者Message)
				if (!EventHelper.HasFlag(E_PrerequisitesKind.Event, _event.ID))
				{
					SortEvent(_event);
				}
			}
			else if (!EManager.HasFlag(E_PrerequisitesKind.Event, _event.ID))
			{
				//回交任務時若沒取得任務不要詢問(在寶物物件時回應給使用者Message)
				if (string.IsNullOrEmpty(EventHelper.GetConfirmConversation(_event)))
				{
					SortEvent(_event);
				}
				else
				{
					string _info = string.Equals(EventHelper.GetConfirmConversation(_event), string.Empty)
									   ? LocalizeManager.Instance.GetMessage("RequestMission_Start")
									   : EventHelper.GetConfirmConversation(_event);

					// Yes re-reads and dispatches the event through ProcessGetEvent. No plays the
					// refusal talk.
					MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("EventObj_GetMissionRequest"),
					                              _info,
					                              result =>
					                              {
						                              if (result)
						                              {
							                              ProcessGetEvent();
						                              }

						                              else
						                              {
														  ProcessRefuseEventTalk();
						                              }
					                              }
					                              ,	null);
				}
			}
		}
		else
		{
			SortEvent(_event);
		}

		while (_talking)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	private void ProcessGetEvent()
	{
		// Re-reads the event by CurEventIndex, because the confirm callback carries only the
		// yes/no result.
		baseEvent _mission = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));
		SortEvent(_mission);
	}

	private void ProcessRefuseEventTalk()
	{
		baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));

		// ConversationID[3] is the refusal talk. When it is 0, the action ends immediately.
		// Otherwise CompleteRefuseEventTalk ends it after the talk finishes.
		if (_event.ConversationID[3] != 0)
		{
			_talking = true;

			baseConversation _talk = ManagerData.GameData.GetConversation(_event.ConversationID[3]);
			TalkPanel _talkpanel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel", null);

			if (_talkpanel != null)
			{
				_talkpanel.Play(_talk, CompleteRefuseEventTalk, transform);
			}
		}
		else
		{
			_processingAction = false;
			Debug.Log("ProcessRefuseEventTalk ConversationID Empty!!");
		}
	}

	private void CompleteRefuseEventTalk()
	{
		CallBattle();
		_processingAction = false;
	}

	// 開始事件時的對話
	private void ProcessPreTalk(baseEvent _event)
	{
		// When no opening talk is needed, IsFirstBattle is stored as 0 and CallBattle is scheduled
		// after 0.1 s. This keeps LateEventAction waiting briefly before dispatch.
		if (!IsTalkNeedStart(_event))
		{
			PlayerPrefs.SetInt("IsFirstBattle", 0);
			_talking = true;
			Invoke("CallBattle", 0.1f);
			return;
		}

		PlayerPrefs.SetInt("IsFirstBattle", 1);

		// With no opening conversation, _talking is not set and dispatch follows immediately.
		if (_event.ConversationID[0].Equals(0)) return;

		_talking = true;

		baseConversation _talk = ManagerData.GameData.GetConversation(_event.ConversationID[0]);

		// 若已經取得混合任務且有「未完成後對話」的話
		// 使用「未完成後對話」
		bool IsMixMission = _event.Kind == E_EventKind.MixMission;

		// For a MixMission that has already been taken, ConversationID[2] replaces the opening
		// talk when it is nonzero.
		if (IsMixMission)
		{
			bool m_flag = (EManager == null)
				              ? EventHelper.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID)
				              : EManager.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID);

			if (m_flag)
			{
				if (_event.ConversationID[2] != 0)
				{
					_talk = ManagerData.GameData.GetConversation(_event.ConversationID[2]);
				}
			}
		}

		TalkPanel t = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel", null);

		if (t != null)
		{
			t.Play(_talk, CallBattle, transform);
		}
	}

	private void CallBattle()
	{
		// Only clears _talking. It serves as the completion callback for talk panels and for the
		// Invoke in ProcessPreTalk.
		_talking = false;
	}

	private bool IsTalkNeedStart(baseEvent _event)
	{
		// Kinds other than Battle and Activity always need the talk. A battle needs it only when
		// it has an opening conversation and no Easy clear flag yet. For example, a Battle already
		// cleared on Easy returns false.
		if ((_event.Kind != E_EventKind.Battle) && (_event.Kind != E_EventKind.Activity))
		{
			return true;
		}

		if (_event.ConversationID[0].Equals(0))
		{
			return false;
		}

		if (ManagerSave.Flags.HasBattleFlag(_event.BattleID, eBattleDifficulty.Easy))
		{
			return false;
		}

		return true;
	}

	private void SortEvent(baseEvent _event)
	{
		// Logs the event kind and ID to the analytics singleton before dispatching.
		Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Event.ToString(), _event.Kind.ToString(), _event.ID.ToString(), 0L);

		// Kinds with no case here are not dispatched.
		switch (_event.Kind)
		{
			case E_EventKind.Battle:
				MainBattle(_event);
				break;

			case E_EventKind.Activity:
				ActivityBattle(_event);
				break;

			case E_EventKind.Skill:
				// A Skill event with a battle runs it as a main battle. Without one it only
				// registers the flag with the server.
				if (_event.BattleID != 0)
				{
					MainBattle(_event);
				}
				else
				{
					SimplySignFlag(_event);
				}
				break;

			case E_EventKind.MixMission:
				MixMission(_event);
				break;

			case E_EventKind.Gift:
				Gift(_event);
				break;

			case E_EventKind.Conversation:
				// Conversation and Teaching end here, because their talk already played in
				// ProcessPreTalk.
				FinishEventTrigger();
				break;

			case E_EventKind.Teaching:
				FinishEventTrigger();
				break;

			case E_EventKind.EventLottery:
				EventLottery(_event);
				break;

			case E_EventKind.MixList:
				MixList(_event);
				break;

			case E_EventKind.Course:
				MainBattle(_event);
				break;

			case E_EventKind.Reciprocation:
				Reciprocation(_event);
				break;

			case E_EventKind.UpdateMissionStep:
				UpdateMissionStep(_event);
				break;
		}
	}

	private void FinishEventTrigger()
	{
		_processingAction = false;
	}

	private void MainBattle(baseEvent _event)
	{
		// With no battle, the server is skipped when the player's mission flags already contain
		// MarkFinishedMissionID. Otherwise an event trigger is sent and flags are refreshed on
		// success.
		if (_event.BattleID == 0)
		{
			foreach (unitMission um in ManagerSave.Flags.MissionFlags)
			{
				if (um.ID == _event.MarkFinishedMissionID)
				{
					_processingAction = false;

					if (DynamicCallback != null)
					{
						DynamicCallback();
					}

					return;
				}
			}

			JSONObject jsonSend = new JSONObject();
			jsonSend.AddField("eventkind", (int)_event.Kind);
			jsonSend.AddField("eventid", _event.ID);

			ManagerConnect.Event.DoEventTrigger(
				jsonSend,
			   (JSONObject _callback) => {
				   // A failed server check clears the processing flag and skips the refresh and
				   // the callback.
				   if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback)) { _processingAction = false; return; }

				   UpdateMission();

				   _processingAction = false;

				   if (DynamicCallback != null)
				   {
					   DynamicCallback();
				   }
			   });
		}
		else
		{
			// With a battle, the battle and event caches are saved and the prepare panel opens.
			// The flag clears at once because the battle continues from that panel.
			ManagerTempInfo.Temp.NewBattleCache.Setup(_event.ID, _event.BattleID, BattleType, true, string.Empty);
			ManagerTempInfo.Temp.NewBattleCache.BattleBeginLocalCache();

			ManagerTempInfo.Temp.EventCache.SaveCache();

			BattlePreparePanel panel = CanvasControl.Instance.ShowPanel<BattlePreparePanel>("UGuiPrefabs/BattlePreparePanel", null);
			if (panel != null)
			{
				panel.ShowPage();
			}

			_processingAction = false;
		}
	}

	private void ActivityBattle(baseEvent _event)
	{
		// Activity battles are fixed to Easy and pass the object's name into the battle cache.
		ManagerTempInfo.Temp.NewBattleCache.Setup(_event.ID, _event.BattleID, eBattleDifficulty.Easy, false, transform.name);
		ManagerTempInfo.Temp.NewBattleCache.BattleBeginLocalCache();

		ManagerTempInfo.Temp.EventCache.SaveCache();

		BattlePreparePanel panel = CanvasControl.Instance.ShowPanel<BattlePreparePanel>("UGuiPrefabs/BattlePreparePanel", null);
		if (panel != null)
		{
			panel.ShowPage();
		}

		_processingAction = false;
	}

	private void MixMission(baseEvent _event)
	{
		// Reads the mission flag from EventHelper when there is no manager. If the mission is not
		// taken yet, SimplySignFlag registers it. If it is taken, the action just ends.
		bool flag = true;

		// SP版沒有使用 EventManager
		if (EManager == null)
		{
			flag = EventHelper.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID);
		}
		else
		{
			// 檢查任務有沒有接取
			flag = EManager.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID);
		}

		// 還沒接到任務
		if (!flag)
		{
			SimplySignFlag(_event);
		}
		else
		{
			FinishEventTrigger();
		}
	}

	private void UpdateMissionStep(baseEvent _event)
	{
		// Sends the trigger, then in the callback builds progress text: mission_count 3 with a
		// request count of 5 gives ": 3/5". It also removes consumed items or materials according
		// to TaskKind.
		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("eventkind", (int)_event.Kind);
		jsonSend.AddField("eventid", _event.ID);

		ManagerConnect.Event.DoEventTrigger(
			jsonSend,
			(JSONObject _callback) =>
			{
				if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback)) { _processingAction = false; return; }

				baseMission _mission = ManagerData.GameData.GetMission(_event.MixMissionID);
				string info = string.Empty;

				if (_callback.HasField("mission_count"))
				{
					string ct = _callback["mission_count"].ToString();
					info = ": " + ct + "/" + _mission.MissionRequestCount;
				}
				else
				{
					info = "請洽Server!!";
				}


				if (_callback["take"].Count > 0)
				{
					switch (_event.TaskKind)
					{
						case E_OwnerKind.Item:
							ManagerSave.GameSave.FinishDecItems(_callback);
							break;

						case E_OwnerKind.Material:
							ManagerSave.GameSave.FinishDecMaterials(_callback);
							break;
					}
				}

				// UpdateMission runs before the reward is stored, so this reset refreshes flags
				// with no reward panel. The reward appears when the quest panel's close callback
				// calls ResetEventPorcessing again.
				UpdateMission();

				if (_callback["reward"].Count > 0)
				{
					tempRewardData = ManagerSave.Player.UpdateReward(_callback["reward"], new LogParam { Event = string.Empty, Action = "UpdateMissionStep", Label = string.Empty, Value = 0 });
				}

				ShowQuestUpdatePanel(_event.ID, info);
			});

		// 任務進度更新時，關閉Event的觸發功能
		enabled = false;
	}

	private void UpdateMission()
	{
		ResetEventPorcessing();
	}

	private void Reciprocation(baseEvent _event)
	{
		// Type 1 skips the already-owned-character check in CheckBackPackLimit, leaving only the
		// equipment-slot check.
		UIAudioHelper.Play(eAudioType.Mission);

		if (CheckBackPackLimit(_event, 1))
		{
			_processingAction = false;
			return;
		}

		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("eventkind", (int)_event.Kind);
		jsonSend.AddField("eventid", _event.ID);

		ManagerInfo.ValvatecLog("Do Reciprocation", jsonSend, ManagerInfo.LogType.Normal);
		ManagerInfo.ValvatecLog("myGameObject", gameObject.name, ManagerInfo.LogType.Normal);

		ManagerConnect.Event.DoEventTrigger(
			jsonSend,
			(JSONObject _callback) =>
			{
				if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback)) { _processingAction = false; return; }

				if (_callback["take"].Count > 0)
				{
					switch (_event.TaskKind)
					{
						case E_OwnerKind.Item:
							ManagerSave.GameSave.FinishDecItems(_callback);
							break;

						case E_OwnerKind.Material:
							ManagerSave.GameSave.FinishDecMaterials(_callback);
							break;
					}
				}

				// Kept for ShowQuestCompletePanel and the map-open hint in ResetEventPorcessing.
				ReciprocationMisssionID = _event.ID;
				ReciprocationMisssionRewardInfo = string.Empty;
				_reportcompleteTalk = _event.ConversationID[1];

				if (EventHelper.IsGotCharacter(_callback))
				{
					// A character reward records the first returned character ID for the arrival
					// panel.
					ReciprocationRewardCharacterID = _callback["characters"][0]["character_id"].IntNum;
				}

				if (_callback["reward"].Count > 0)
				{
					tempRewardData = ManagerSave.Player.UpdateReward(_callback["reward"], new LogParam { Event = eTrackerEvent.Event.ToString(), Action = "EventReciprocation", Label = string.Empty, Value = 0 });

					if (tempRewardData.characters_exp != null && tempRewardData.characters_exp.Count > 0)
					{
						// The first character-exp entry supplies the info text for the quest
						// result panel.
						ReciprocationMisssionRewardInfo = tempRewardData.characters_exp[0].GetInfoString();
					}

					DoReportCompleteTalk(ShowQuestCompletePanel);
				}
				else
				{
					DoReportCompleteTalk(ShowQuestCompletePanel);
				}
			});
	}

	private void ShowQuestCompletePanel()
	{
		UIAudioHelper.Play(eAudioType.MissionFinish);

		// A reward character shows the arrival panel, and its callback opens the detail panel for
		// the same character.
		if (ReciprocationRewardCharacterID != 0)
		{
			unitCharacter cha = new unitCharacter();
			cha.Character_SetInfo(ReciprocationRewardCharacterID);

			PetIsComing p = CanvasControl.Instance.ShowPanel<PetIsComing>("UGuiPrefabs/PetIsComing", null);
			p.Refresh(cha, () =>
			{
				CharacterDetailPanel pp = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel", null);
				pp.Refresh(cha);
			});
		}

		baseEvent _mission = ManagerData.GameData.GetEvent(ReciprocationMisssionID);

		QuestResultPanel _qresPanel = CanvasControl.Instance.ShowPanel<QuestResultPanel>("UGuiPrefabs/QuestResultPanel", null);

		// Exp gifts use quest-panel mode 1 with the exp text and play the "Win" animation. Other
		// gifts use mode 0 with no text. ResetEventPorcessing runs when the panel closes.
		if (_mission.Gift.GiftKind == E_OwnerKind.Exp)
		{
			_qresPanel.Refresh(ReciprocationMisssionID, 1, ReciprocationMisssionRewardInfo, ResetEventPorcessing);
			SKAnim.PlayAnim("Win", 1, true);
		}
		else
		{
			_qresPanel.Refresh(ReciprocationMisssionID, 0, string.Empty, ResetEventPorcessing);
		}

		// The info text and character ID are cleared here, but ReciprocationMisssionID stays so
		// that ResetEventPorcessing can use it.
		ReciprocationMisssionRewardInfo = string.Empty;
		ReciprocationRewardCharacterID = 0;
	}

	private void ShowQuestUpdatePanel(int UpdateMissionEventID, string _info)
	{
		UIAudioHelper.Play(eAudioType.Mission);

		QuestResultPanel _qresPanel = CanvasControl.Instance.ShowPanel<QuestResultPanel>("UGuiPrefabs/QuestResultPanel", null);

		// Mode 2 shows the progress text built in UpdateMissionStep.
		_qresPanel.Refresh(UpdateMissionEventID, 2, _info, ResetEventPorcessing);
	}

	private void Gift(baseEvent _event)
	{
		// Type 0 also blocks the gift when its character is already owned.
		if (CheckBackPackLimit(_event))
		{
			_processingAction = false;
			return;
		}

		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("eventkind", (int)_event.Kind);
		jsonSend.AddField("eventid", _event.ID);

		ManagerInfo.ValvatecLog("Send Gift", jsonSend, ManagerInfo.LogType.Normal);
		ManagerInfo.ValvatecLog("myGameObject", gameObject.name, ManagerInfo.LogType.Normal);

		ManagerConnect.Event.DoEventTrigger(
			jsonSend,
			(JSONObject _callback) =>
			{
				if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback)) { _processingAction = false; return; }

				UIAudioHelper.Play(eAudioType.MissionFinish);

				// Refreshes the stage info of an open battle menu so it reflects the gift.
				BattleMenuNewPanel bmnp = CanvasControl.Instance.FindPanel<BattleMenuNewPanel>();
				if (bmnp != null)
				{
					bmnp.MBPage.MBStageUi.RefreshFocusStageInfo(eBattleDifficulty.Easy);
				}

				// With a reward, ResetEventObj waits for the reward panel to close. Otherwise it
				// runs immediately.
				if (_callback.HasField("reward"))
				{
					RewardData _rData = ManagerSave.Player.UpdateReward(_callback["reward"], new LogParam { Event = string.Empty, Action = "EventGift", Label = string.Empty, Value = 0 });

					RewardPanel _reward = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel", null);
					_reward.Refresh(_rData, ResetEventObj);
				}
				else
				{
					ResetEventObj();
				}

				_processingAction = false;
			});

		// Gift不需要改變Event的進度，所以使用Reset的方式讓Event可以重複觸發
		enabled = false;

	}

	private void EventLottery(baseEvent _event)
	{
		// The lottery is unavailable until the MainPart2 tutorial is finished.
		if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
		{
			_processingAction = false;
			return;
		}

		UIAudioHelper.Play(eAudioType.Light);

		if (CheckBackPackLimit(_event, 1))
		{
			_processingAction = false;
			return;
		}

		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("eventkind", (int)_event.Kind);
		// The lottery sends the scenery name as its event ID, so EManager must be set.
		jsonSend.AddField("eventid", EManager._SceneryName);

		ManagerInfo.ValvatecLog("Send Gift", jsonSend, ManagerInfo.LogType.Normal);

		ManagerConnect.Event.DoEventTrigger(
			jsonSend,
			(JSONObject _callback) =>
			{
				if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback)) { _processingAction = false; return; }

				int ev_rewardid = 0;
				// A non-numeric id leaves ev_rewardid at 0.
				int.TryParse(_callback.GetStrValue("id"), out ev_rewardid);
				int ev_rdchance = _callback.GetIntValue("chance");
				int ev_rdcost = _callback.GetIntValue("used");

				ManagerSave.Player.SetMapEventLottery(
					ev_rewardid,
					ev_rdcost,
					ev_rdchance);

				if (_callback.HasField("reward"))
				{
					RewardData _rData = ManagerSave.Player.UpdateReward(_callback["reward"], new LogParam { Event = eTrackerEvent.Event.ToString(), Action = "EventLottery", Label = string.Empty, Value = 0 });

					RewardPanel _reward = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel", null);
					_reward.Refresh(_rData, null);
				}

				// After a draw, the object is registered with the manager, hidden together with
				// its field, and its position is reported to an open EventPanel.
				EManager.LotteryEventObjList.Add(this);

				UIHelper.SetActive(gameObject, false);
				UIHelper.SetActive(InputField, false);

				EventPanel _epanel = CanvasControl.Instance.FindPanel<EventPanel>();

				if (_epanel != null)
				{
					_epanel.ReceiveExploreUpdate(transform.position);
				}

				_processingAction = false;
			});

		enabled = false;
	}

	private void MixList(baseEvent _event)
	{
		SimplySignFlag(_event);
	}

	// 簡單任務跳過Battle Drama(為了避免衝突)
	public void SimplySignFlag(baseEvent _event)
	{
		// Registers the event with the server, then shows a message naming the mission or mix list
		// that was obtained. MixMission also refreshes mission flags, with ResetEventObj as the
		// callback. MixList refreshes mixtable flags.
		JSONObject jsonSend = new JSONObject();
		jsonSend.AddField("eventkind", (int)_event.Kind);
		jsonSend.AddField("eventid", _event.ID);

		ManagerConnect.Event.DoEventTrigger(
			jsonSend,
		   (JSONObject _callback) => {
			   if (!ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback)) { _processingAction = false; return; }

			   UIAudioHelper.Play(eAudioType.Mission);

			   string content = string.Empty;
			   string title = string.Empty;
			   switch (_event.Kind)
			   {
				   case E_EventKind.MixMission:
					   baseMission _mission = ManagerData.GameData.GetMission(_event.MixMissionID);
					   title = LocalizeManager.Instance.GetMessage("EventObj_GetMissionRequest");
					   content += LocalizeManager.Instance.GetMessage("EventObj_Get") + " " + LocalizeManager.Instance.GetMessage("EventObj_GetMissionRequest") + "：\n<b><color=#d6462d>";
					   content += _mission.Name;
					   content += "</color></b>";

					   ManagerSave.Flags.RefreshMissionFlags(ResetEventObj);
					   break;

				   case E_EventKind.MixList:
					   baseMix _mix = ManagerData.GameData.GetMix(_event.MixListID);
					   content += LocalizeManager.Instance.GetMessage("Label_Get") + " " + LocalizeManager.Instance.GetMessage("EventObj_MixList") + "：\n<b><color=#d6462d>";
					   content += _mix.Name;
					   content += "</color></b>";

					   ManagerSave.Flags.RefreshMixtableFlags(null);
					   break;
			   }

			   // Skill events reset without a message. For a non-dynamic MixMission, ResetEventObj
			   // can run both from the flag refresh and from the message box.
			   if (_event.Kind == E_EventKind.Skill)
			   {
				   ResetEventObj();
			   }
			   else
			   {
				   if (!DynamicEvent)
				   {
					   MessageBox.ShowMessage(title, content, ResetEventObj);
				   }
				   else
				   {
					   MessageBox.ShowMessage(string.Empty, content, null);
				   }
			   }

			   _processingAction = false;
		   });

		// 皆跳除記錄後，關閉Event的觸發功能
		// 讓Event暫時不會被重複觸發，因為發送Event到Server需要一定時間
		enabled = false;
	}

	private void ResetEventObj()
	{
		// Re-enables the trigger, refreshes event flags, lets the manager update its objects, and
		// then invokes DynamicCallback. It does not clear _processingAction; callers do that.
		enabled = true;

		if (EventSceneSystem)
		{
			ManagerSave.Flags.RefreshEventFlags(() =>
			{
				EManager.UpdateEventObjs();
			});
		}

		if (DynamicCallback != null)
		{
			DynamicCallback();
		}
	}

	private void RefreshEventFlagAndEndEvent()
	{
		// Unlike ResetEventObj, it clears _processingAction and reshows hints only inside the
		// refresh callback, so when EventSceneSystem is false neither happens here.
		enabled = true;

		if (EventSceneSystem)
		{
			ManagerSave.Flags.RefreshEventFlags(() =>
			{
				EManager.UpdateEventObjs();

				_processingAction = false;
				ProcessBubbleHint(true);
			});
		}
	}

	public void SetActive(bool _active)
	{
		// Activating reruns the Start logic. Deactivating plays a smoke effect, destroys the field
		// and hints, then hides the object.
		if (_active)
		{
			gameObject.SetActive(true);
			DoStart();
		}
		else
		{
			if (!gameObject.activeSelf) return;

			VisualEffectSingleton.Instance.Play("VFX_Smoke01", transform.position, Vector3.zero, true);

			if (InputField != null)
			{
				// Once destroyed, the field compares equal to null in later frames, so a later
				// DoStart builds a new one.
				Destroy(InputField.gameObject);
			}

			if (_talkhint != null)
			{
				Destroy(_talkhint);
			}

			if (_eventgethint != null)
			{
				Destroy(_eventgethint);
			}

			if (_eventreporthint != null)
			{
				Destroy(_eventreporthint);
			}

			if (_eventlockhint != null)
			{
				Destroy(_eventlockhint);
			}

			if (_NPCName != null)
			{
				Destroy(_NPCName);
			}

			if (_eventlockdonehint != null)
			{
				Destroy(_eventlockdonehint);
			}

			gameObject.SetActive(false);

		}
	}

	private void ProcessTalkHint(bool _active)
	{
		// Creates the hint prefabs under EventInput the first time, then switches them all to
		// _active. When active it positions them and lets ProcessBubbleHint keep just the right
		// one visible.
		if (EventInput == null) return;

		// 創造交互圖示
		if (_talkhint == null)
		{
			GameObject tsHint = Resources.Load<GameObject>("prefab/tsEventHintTalk");
			_talkhint = NGUITools.AddChild(EventInput, tsHint);
		}

		if (_eventgethint == null)
		{
			GameObject geHint = Resources.Load<GameObject>("prefab/tsEventGetHint");
			_eventgethint = NGUITools.AddChild(EventInput, geHint);
		}

		if (_eventreporthint == null)
		{
			GameObject rpHint = Resources.Load<GameObject>("prefab/tsEventReportHint");
			_eventreporthint = NGUITools.AddChild(EventInput, rpHint);
		}

		if (_eventlockhint == null)
		{
			GameObject lcHint = Resources.Load<GameObject>("prefab/tsEventLockHint");
			_eventlockhint = NGUITools.AddChild(EventInput, lcHint);
		}

		if (_eventlockdonehint == null)
		{
			GameObject ldHint = Resources.Load<GameObject>("prefab/tsEventLockDoneHint");
			_eventlockdonehint = NGUITools.AddChild(EventInput, ldHint);
		}

		if (_eventmapbattle == null)
		{
			GameObject mbHint = Resources.Load<GameObject>("prefab/tsEventMapBattleHint");
			_eventmapbattle = NGUITools.AddChild(EventInput, mbHint);
		}

		// The name bubble is created only for a non-empty NpcName.
		if (!NpcName.Equals(string.Empty) && _NPCName == null)
		{
			GameObject nmHint = Resources.Load<GameObject>("prefab/BubbleName");
			_NPCName = NGUITools.AddChild(EventInput, nmHint);
			UILabel label = _NPCName.GetComponentInChildren<UILabel>();

			if (label)
			{
				label.text = NpcName;
			}
		}

		// 控制交互圖示Active
		if (_talkhint.activeSelf != _active) _talkhint.SetActive(_active);
		if (_eventgethint.activeSelf != _active) _eventgethint.SetActive(_active);
		if (_eventreporthint.activeSelf != _active) _eventreporthint.SetActive(_active);
		if (_eventlockhint.activeSelf != _active) _eventlockhint.SetActive(_active);
		if (_eventlockdonehint.activeSelf != _active) _eventlockdonehint.SetActive(_active);
		if (_eventmapbattle.activeSelf != _active) _eventmapbattle.SetActive(_active);

		if (_NPCName != null && _NPCName.activeSelf != _active) _NPCName.SetActive(_active);

		if (!_active) return;

		Vector3 position = CalDisplayHintPosition();

		if (_NPCName != null) _NPCName.transform.position = position;
		// The name bubble sits at the computed point, and the other hints sit 0.1 units above it.
		position.y += 0.1f;

		_talkhint.transform.position = position;
		_eventgethint.transform.position = position;
		_eventreporthint.transform.position = position;
		_eventlockhint.transform.position = position;
		_eventlockdonehint.transform.position = position;
		_eventmapbattle.transform.position = position;

		ProcessBubbleHint(_active);
	}

	/// <summary>
	///     更新交互圖標的Active控制
	/// </summary>
	/// <param name="_active"></param>
	public void ProcessBubbleHint(bool _active)
	{
		// Priority: unlock-done hint, lock hint, map-battle for Activity, get for MixMission or
		// UpdateMissionStep, report for Reciprocation, and otherwise talk.
		if (!gameObject.activeSelf)
		{
			return;
		}

		baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));
		if (_event.ID != 0)
		{
			if ((_event.LockEventStatus.Equals("2") && (EventHelper.CheckMissionStep(_event.MarkFinishedMissionID, 2) ||
			     EventHelper.CheckEventPreCondition(_event))))
			{
				if (_active)
				{
					UIHelper.SetActive(_talkhint, false);
					UIHelper.SetActive(_eventreporthint, false);
					UIHelper.SetActive(_eventlockhint, false);
					UIHelper.SetActive(_eventgethint, false);
					UIHelper.SetActive(_eventmapbattle, false);
					UIHelper.SetActive(_eventlockdonehint, _active);
				}
				else
				{
					ResetAllHint();
				}
			}
			else if (_event.Kind == E_EventKind.Battle && (EventHelper.CheckEventPreCondition(_event) && (!EventHelper.CheckEventHasDone(_event.ID))) || _event.LockEventStatus.Equals("1"))
			{
				if (_active)
				{
					UIHelper.SetActive(_talkhint, false);
					UIHelper.SetActive(_eventreporthint, false);
					UIHelper.SetActive(_eventlockhint, _active);
					UIHelper.SetActive(_eventgethint, false);
					UIHelper.SetActive(_eventmapbattle, false);
					UIHelper.SetActive(_eventlockdonehint, false);
				}
				else
				{
					ResetAllHint();
				}
			}
			else if (_event.Kind == E_EventKind.Activity)
			{
				if (_active)
				{
					UIHelper.SetActive(_talkhint, false);
					UIHelper.SetActive(_eventreporthint, false);
					UIHelper.SetActive(_eventlockhint, false);
					UIHelper.SetActive(_eventgethint, false);
					UIHelper.SetActive(_eventmapbattle, _active);
					UIHelper.SetActive(_eventlockdonehint, false);
				}
				else
				{
					ResetAllHint();
				}
			}
			else if (_event.Kind == E_EventKind.MixMission || _event.Kind == E_EventKind.UpdateMissionStep)
			{
				if (_active)
				{
					UIHelper.SetActive(_talkhint, false);
					UIHelper.SetActive(_eventreporthint, false);
					UIHelper.SetActive(_eventlockhint, false);
					UIHelper.SetActive(_eventgethint, _active);
					UIHelper.SetActive(_eventmapbattle, false);
					UIHelper.SetActive(_eventlockdonehint, false);
				}
				else
				{
					ResetAllHint();
				}
			}
			else if (_event.Kind == E_EventKind.Reciprocation)
			{
				if (_active)
				{
					UIHelper.SetActive(_talkhint, false);
					UIHelper.SetActive(_eventreporthint, _active);
					UIHelper.SetActive(_eventlockhint, false);
					UIHelper.SetActive(_eventgethint, false);
					UIHelper.SetActive(_eventmapbattle, false);
					UIHelper.SetActive(_eventlockdonehint, false);
				}
				else
				{
					ResetAllHint();
				}
			}
			else
			{
				// In this default branch the talk hint follows _active and the name bubble is left
				// unchanged, whereas the other branches call ResetAllHint when inactive.
				UIHelper.SetActive(_talkhint, _active);
				UIHelper.SetActive(_eventreporthint, false);
				UIHelper.SetActive(_eventlockhint, false);
				UIHelper.SetActive(_eventgethint, false);
				UIHelper.SetActive(_eventmapbattle, false);
				UIHelper.SetActive(_eventlockdonehint, false);
			}
		}
	}

	private void ResetAllHint()
	{
		// Hides every hint including the name bubble. The objects must already exist, which
		// ProcessTalkHint ensures.
		_talkhint.SetActive(false);
		_eventreporthint.SetActive(false);
		_eventlockhint.SetActive(false);
		_eventgethint.SetActive(false);
		_eventmapbattle.SetActive(false);
		_NPCName.SetActive(false);
		_eventlockdonehint.SetActive(false);
	}

	private void ProcessBubbleTalk(bool _active)
	{
		// Does nothing until GetRandomBubbleTalkData has created the bubble.
		if (_BubbleTalk == null) return;

		_BubbleTalk.SetActive(_active);

		_processingrandombubbletalk = _active;

		if (!_active) return;

		Vector3 position = CalDisplayHintPosition();

		_BubbleTalk.transform.position = position;
	}

	private void GetRandomBubbleTalkData()
	{
		// The bubble is created under EventInput and its label is cached on first use.
		if (_BubbleTalk == null)
		{
			GameObject ObjHint = Resources.Load<GameObject>("prefab/BubbleTalk");
			_BubbleTalk = NGUITools.AddChild(EventInput, ObjHint);

		}

		if (RandomBubbleTalkLabel == null)
		{
			RandomBubbleTalkLabel = _BubbleTalk.GetComponentInChildren<UILabel>();
			if (RandomBubbleTalkLabel == null)
			{
				// Without a label, no text is set.
				return;
			}
		}

		baseTalk _randomtalk;

		if (_RandomBubbletalkData.IsRandomType)
		{
			// Integer Random.Range excludes the maximum, so a Count of 4 picks an index from 0 to
			// 3. Non-random conversations always show the first talk.
			int IDIndex = _RandomBubbletalkData.Talks.Count;
			_randomtalk = _RandomBubbletalkData.Talks[UnityEngine.Random.Range(0, IDIndex)];
		}
		else
		{
			_randomtalk = _RandomBubbletalkData.Talks[0];
		}

		RandomBubbleTalkLabel.text = _randomtalk.Text;
	}

	private void ProcessCompleteTalk()
	{
		// A zero ID plays nothing. Otherwise the talk plays and CallBattle clears _talking when it
		// ends.
		if (_completeTalk == 0) return;
		_talking = true;

		baseConversation _talk = ManagerData.GameData.GetConversation(_completeTalk);

		TalkPanel t = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel", null);

		if (t != null)
		{
			t.Play(_talk, CallBattle, transform);
		}
	}

	private void DoReportCompleteTalk(Action _callback)
	{
		// A zero ID runs the callback immediately. Otherwise the callback runs when the talk panel
		// finishes.
		if (_reportcompleteTalk == 0)
		{
			_callback();
			return;
		}

		_talking = true;

		baseConversation _talk = ManagerData.GameData.GetConversation(_reportcompleteTalk);

		TalkPanel t = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel", null);

		if (t != null)
		{
			t.Play(_talk, _callback, transform);
		}
	}

	private void ResetEventPorcessing()
	{
		// A pending reward is shown first, and the flag refresh and the map-open hint wait for
		// that panel to close. Without a reward they run at once. The ID is zeroed so the hint is
		// checked once per reciprocation.
		if (tempRewardData != null)
		{
			RewardPanel _reward = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel", null);
			_reward.Refresh(tempRewardData, () =>
			{
				tempRewardData = null;

				ManagerSave.Flags.RefreshMissionFlags(RefreshEventFlagAndEndEvent);

				if (ReciprocationMisssionID != 0)
				{
					EventHelper.CheckMapOpenAndShowHint(ReciprocationMisssionID);
					ReciprocationMisssionID = 0;
				}
			});
		}
		else
		{
			ManagerSave.Flags.RefreshMissionFlags(RefreshEventFlagAndEndEvent);

			if (ReciprocationMisssionID != 0)
			{
				EventHelper.CheckMapOpenAndShowHint(ReciprocationMisssionID);
				ReciprocationMisssionID = 0;
			}
		}

		// The Idle animation starts right away, without waiting for the reward panel.
		if (SKAnim != null)
		{
			SKAnim.PlayAnim("Idle", 1, true);
		}
	}

	private void ProcessInputField()
	{
		// While the trigger is disabled during a server round trip, hints stay hidden.
		if (!enabled)
		{
			ProcessTalkHint(false);
			return;
		}

		if (MainChar == null) return;

		if (!IsMisssionEventObj) return;

		if (InputField == null) return;

		if (InputField.GetComponent<Collider>() == null) return;

		// Only horizontal distance counts. With the main character at x = 5 and this object at x =
		// 14, |−9| < 11, so hints show and the collider is enabled.
		float dist = (MainChar.transform.position.x - MyTransform.position.x);

		if (Mathf.Abs(dist) < 11f && !_processingAction && !_processingrandombubbletalk)
		{
			CalMeshColliderBound();

			ProcessTalkHint(true);
			InputField.GetComponent<Collider>().enabled = true;
		}
		else
		{
			ProcessTalkHint(false);

			// While a bubble is visible, hints are hidden but the collider stays clickable.
			if (_processingrandombubbletalk)
			{
				InputField.GetComponent<Collider>().enabled = true;
			}
			else
			{
				InputField.GetComponent<Collider>().enabled = false;
			}
		}
	}

	private void ProcessEventObjFace()
	{
		if (MainChar == null) return;

		if (mSourceLoader == null) return;

		if (MainChar)
		{
			// Records the main character's offset from its follow target before any scale flip.
			MainChar.FollowOffsetX = MainChar.transform.position.x - MainChar._Target.position.x;
		}

		float dist = (MainChar.transform.position.x - MyTransform.position.x);

		// A negative dist means this object is to the right of the main character. With a main
		// character at x = 2 and this object at x = 6, dist is −4: this object gets a positive x
		// scale unless IsReverse is set, and the main character gets a positive x scale. Mathf.Abs
		// keeps the scale magnitudes and changes only the sign.
		if (dist < 0)
		{
			if (mSourceLoader.IsReverse)
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1, transform.localScale.y, transform.localScale.z);
			}
			else
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * 1, transform.localScale.y, transform.localScale.z);
			}

			MainChar.transform.localScale = new Vector3(Mathf.Abs(MainChar.transform.localScale.x) * 1, MainChar.transform.localScale.y, MainChar.transform.localScale.z);
		}
		else
		{
			if (mSourceLoader.IsReverse)
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * 1, transform.localScale.y, transform.localScale.z);
			}
			else
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1, transform.localScale.y, transform.localScale.z);
			}

			MainChar.transform.localScale = new Vector3(Mathf.Abs(MainChar.transform.localScale.x) * -1, MainChar.transform.localScale.y, MainChar.transform.localScale.z);
		}
	}

	private bool CheckBackPackLimit(baseEvent _event, int type = 0)
	{
		// 檢查是不是已經擁有Event Gift的人
		bool IsCharBackPackFull = false;

		String str = string.Empty;

		// Type 0 also checks whether a character gift is already owned. Equipment gifts are
		// blocked when the count has reached the slot limit, e.g. 50 of 50. When both checks
		// match, the equipment message wins. A true return makes the caller end the action.
		if (type == 0 && _event.Gift.GiftKind == E_OwnerKind.Character &&
			 ManagerSave.Player.Characters.FindIndex(x => x.DataID.Equals(_event.Gift.GiftID)) >= 0)
		{
			str = LocalizeManager.Instance.GetMessage("Already_Own_Char");
			IsCharBackPackFull = true;
		}

		if (_event.Gift.GiftKind == E_OwnerKind.Equip && ManagerSave.Player.Equips.Count >= ManagerSave.Player.EquipSlot)
		{
			str = LocalizeManager.Instance.GetMessage("BackBag_Equips_Full");
			IsCharBackPackFull = true;
		}

		if (IsCharBackPackFull)
		{
			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips, str, null);
		}

		return IsCharBackPackFull;
	}

	public float GetMainCameraDistX()
	{
		// Signed difference: positive when the camera is to the right of the object.
		float dist = Camera.main.transform.position.x - MyTransform.position.x;
		return dist;
	}

	public float GetMainCameraDistY()
	{
		// Positive when the camera is above the object.
		float dist = Camera.main.transform.position.y - MyTransform.position.y;
		return dist;
	}

	/// <summary>
	///     傳回事件內容給箭頭使用(回傳值==4被改為LockEventStatus==2，表示也以Lock解除為判斷依據)
	/// </summary>
	/// <returns></returns>
	public int GetHintKind()
	{
		// Follows the same order as ProcessBubbleHint, except that any Battle returns 3 regardless
		// of its precondition or done state. An inactive object or a missing event returns −1.
		int hintkindcode = -1;

		//-1:無任何決定
		//0:活動詢問
		//1:任務取得
		//2:任務回報
		//3:戰鬥鎖定詢問
		//4:任務解除鎖定

		if (!gameObject.activeSelf)
		{
			return hintkindcode;
		}

		baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));

		if (_event.ID != 0)
		{
			if (_event.LockEventStatus.Equals("2") && (EventHelper.CheckMissionStep(_event.MarkFinishedMissionID, 2) ||
			    EventHelper.CheckEventPreCondition(_event)))
			{
				//判斷是否有解鎖任務物件存在
				hintkindcode = 4;
			}
			else if (_event.Kind == E_EventKind.Battle || _event.LockEventStatus.Equals("1"))
			{
				//判斷是否為一般戰鬥物件
				hintkindcode = 3;
			}
			else if (_event.Kind == E_EventKind.Activity)
			{
				//判斷是否為可遠端戰鬥物件
				hintkindcode = 0;
			}
			else if (_event.Kind == E_EventKind.MixMission || _event.Kind == E_EventKind.UpdateMissionStep)
			{
				//判斷是否為取得任務物件
				hintkindcode = 1;
			}
			else if (_event.Kind == E_EventKind.Reciprocation)
			{
				//判斷是否為回報任務物件
				hintkindcode = 2;
			}
			else
			{
				//判斷是否為一般對話物件
				hintkindcode = -1;
			}
		}

		return hintkindcode;
	}

	private void OnDrawGizmos()
	{
		// Draws a white sphere of radius 0.2 at the object's position in the editor scene view.
		Vector3 startPos = transform.position;
		Gizmos.color = Color.white;
		Gizmos.DrawSphere(startPos, 0.2f);
	}


	/// <summary>
	/// Category type of the SGroup field.
	/// </summary>
	public enum SourceGroup
	{
		character,
		profilePic,
		scenery,
		vfx
	}
}
