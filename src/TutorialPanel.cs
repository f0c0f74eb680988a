/*
 * Shows one tutorial step at a time over the game UI and advances when the player taps. Refresh
 * stores the step's table row, clears what the previous step left behind and starts a coroutine
 * chain: ProcessSmallRoleAni plays the side character's message intro when the row has a message,
 * and ProcessShowPanel then finds the target object, clones it onto BlockPanel above the dark mask
 * and keeps the clone and the finger on it through ProcessTagObjectPosition.
 * OnTutorialButtonClicked ends the step by putting the source object back, invoking the real
 * button's onClick, destroying the clone and then calling the finish callback. DoSkipTutorial
 * instead marks whole tutorial flags as finished and closes the panel. Steps share _data,
 * TagObject, _sourceTagObject and three coroutine handles, so StopCoroutines must run before a new
 * chain starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ZalviMex;
using Obrivel;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

/// <summary>
/// 教學面板
/// </summary>
public class TutorialPanel : BaseUiPanel
{
	public const string Name = "UGuiPrefabs/TutorialPanel";

	/// <summary>
	/// 指向對象
	/// </summary>
	public GameObject TagObject = null;

	/// <summary>
	/// 左側說明對象
	/// </summary>
	public GameObject LeftSmallRoleUI;

	/// <summary>
	/// 左側說明動畫
	/// </summary>
	public Animator LeftSmallRoleAnimator;

	/// <summary>
	/// 右側說明對象
	/// </summary>
	public GameObject RightSmallRoleUI;

	/// <summary>
	/// 右側說明動畫
	/// </summary>
	public Animator RightSmallRoleAnimator;

	/// <summary>
	/// 左側文字
	/// </summary>
	public Text LeftMessage;

	/// <summary>
	/// 右側文字
	/// </summary>
	public Text RightMessage;

	/// <summary>
	/// 按下按鈕
	/// </summary>
	public Button PanelButton;

	/// <summary>
	/// 螢幕蒙板
	/// </summary>
	public Image DarkBg;

	/// <summary>
	/// 阻擋操作螢幕蒙板
	/// </summary>
	public Image BlockPanel;

	/// <summary>
	/// 指示箭頭
	/// </summary>
	public GameObject FingerPointer;

	/// <summary>
	/// 指示滑動箭頭
	/// </summary>
	public GameObject FingerSlider;

	/// <summary>
	/// 左側下一步提示
	/// </summary>
	public GameObject LeftTapNextArrowUI;

	/// <summary>
	/// 右側下一步提示
	/// </summary>
	public GameObject RightTapNextArrowUI;

	/// <summary>
	/// 通用骨頭圖示
	/// </summary>
	public EnumIcon LeftUIIcon;

	/// <summary>
	/// 角色圖檔資料
	/// </summary>
	public SourceLoader CharacterLoader;

	/// <summary>
	/// 角色渲染器
	/// </summary>
	public MeshRenderer CharacterRenderer;

	/// <summary>
	/// 角色骨骼
	/// </summary>
	public SkeletonAnimation CharacterSkeletion;

	/// <summary>
	/// 角色
	/// </summary>
	public GameObject CharacterRoot;

	/// <summary>
	/// 跳過
	/// </summary>
	public Button ButtonSkip;

	/// <summary>
	/// 圖片提示
	/// </summary>
	public Image ImageTip;

	/// <summary>
	/// 圖片提示們
	/// </summary>
	public List<Sprite> ImageTips;

	/// <summary>
	/// 訊息視窗
	/// </summary>
	public MessageBox SkipMessageBox { get; protected set; }

	/// <summary>
	/// 按鈕通知
	/// </summary>
	public TutorialNotify ButtonNotify { get; protected set; }

	/// <summary>
	/// Called once at the start of the next ProcessShowPanel and then cleared, so a handler set
	/// here fires for one step only.
	/// </summary>
	public Action OnSamllUiShow;

	/// <summary>
	/// 目前案件資料
	/// </summary>
	private TutorialTableData _data;

	/// <summary>
	/// 完成回報
	/// </summary>
	private Action _finishedCallback;

	/// <summary>
	/// 按鈕
	/// </summary>
	private Button _tagButton;

	/// <summary>
	/// 來源對象
	/// </summary>
	private GameObject _sourceTagObject;

	/// <summary>
	/// 來源按鈕
	/// </summary>
	private Button _sourceButton;

	/// <summary>
	/// 來源渲染器
	/// </summary>
	public MeshRenderer SourceRenderer { get; protected set; }

	/// <summary>
	/// 來源對象啟動
	/// </summary>
	private bool _sourceTagObjectActive;

	/// <summary>
	/// 強制隱藏指示手指
	/// </summary>
	private bool _forceHideFinger;

	/// <summary>
	/// 控制出現的Coroutine
	/// </summary>
	private Coroutine _showPanelCoroutine;

	/// <summary>
	/// 左右小角色出現Coroutine
	/// </summary>
	private Coroutine _smallRolCoroutine;

	/// <summary>
	/// 接物件定位Coroutine
	/// </summary>
	private Coroutine _tagObjCoroutine;

	/// <summary>
	/// 返回鍵按下
	/// </summary>
	public override void OnBackButtonClicked()
	{
	}

	/// <summary>
	/// 喚醒時
	/// </summary>
	private void Awake()
	{
		// These stay hidden until a step turns them on.
		UIHelper.SetActive(FingerPointer, false);
		UIHelper.SetActive(FingerSlider, false);
		UIHelper.SetActive(ImageTip, false);
		UIHelper.SetActive(ButtonSkip, false);
	}

	/// <summary>
	/// 增加層級
	/// </summary>
	/// <param name="inLastOrder"></param>
	/// <returns></returns>
	public override int AddSortOrder(int inLastOrder)
	{
		// Each element takes the next order up, so the Spine character draws over the panel canvas
		// and the skip box draws over both. Example: inLastOrder 10 gives canvas 11, character 12,
		// message box 13, and returns 13, or 12 when no skip box is open.
		++inLastOrder;
		PanelCanvas.sortingOrder = inLastOrder;

		++inLastOrder;
		// A MeshRenderer is not sorted by the canvas, so it copies the canvas layer and sorting
		// layer itself.
		CharacterRenderer.gameObject.layer = gameObject.layer;
		CharacterRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
		CharacterRenderer.sortingOrder = inLastOrder;

		if (SkipMessageBox != null)
		{
			++inLastOrder;
			SkipMessageBox.PanelCanvas.sortingOrder = inLastOrder;
		}

		return inLastOrder;
	}

	/// <summary>
	/// 其他面板顯示後
	/// </summary>
	public override void AfterOtherPanelShow()
	{
		// Moves the tutorial back above a panel that has just opened, then lets CanvasControl
		// recompute sort orders.
		transform.SetAsLastSibling();
		CanvasControl.Instance.ResortingPanel();
	}

	/// <summary>
	/// 上一個步驟是否隱藏訊息版
	/// </summary>
	/// <param name="inPrevData"></param>
	/// <param name="inCurData"></param>
	/// <returns></returns>
	private static bool IsHideMessageByPrevData(TutorialTableData inPrevData, TutorialTableData inCurData)
	{
		// The message board carries over from the previous step only when that step asked to keep
		// it, both steps have a message and both use the same alignment. A missing previous row
		// hides it.
		return inPrevData == null ||
			   !inPrevData.KeepMessageBoard ||
			   string.IsNullOrEmpty(inPrevData.MessageKey) ||
			   string.IsNullOrEmpty(inCurData.MessageKey) ||
			   inPrevData.MessageAlign != inCurData.MessageAlign;
	}

	/// <summary>
	/// 下一個步驟是否隱藏訊息版
	/// </summary>
	/// <param name="inNextData"></param>
	/// <param name="inCurData"></param>
	/// <returns></returns>
	private static bool IsHideMessageByNextData(TutorialTableData inNextData, TutorialTableData inCurData)
	{
		// Mirror of the previous check, looking at the step that follows the current one.
		return !inCurData.KeepMessageBoard ||
			   inNextData == null ||
			   string.IsNullOrEmpty(inCurData.MessageKey) ||
			   string.IsNullOrEmpty(inNextData.MessageKey) ||
			   inNextData.MessageAlign != inCurData.MessageAlign;
	}

	/// <summary>
	/// 隱藏全部
	/// </summary>
	private void HideAll()
	{
		// Reads _data, so Refresh assigns the new row before calling this.
		UIHelper.SetActive(FingerSlider, false);
		UIHelper.SetActive(ImageTip, false);
		UIHelper.SetActive(LeftUIIcon, false);
		UIHelper.SetActive(CharacterRoot, false);
		UIHelper.SetInteractable(PanelButton, false);

		// The previous step is the row with the same Flag and Id minus one. For example, step 5
		// looks up step 4.
		var prevData = TutorialTableData.GetTableData(_data.Flag, _data.Id - 1);
		if (IsHideMessageByPrevData(prevData, _data))
		{
			UIHelper.SetActive(LeftSmallRoleUI, false);
			UIHelper.SetActive(RightSmallRoleUI, false);
		}

		// Refresh sets the new step's callback after this returns.
		_finishedCallback = null;

	}

	/// <summary>
	/// 跳過按下
	/// </summary>
	public void OnButtonSkipClicked()
	{
		// No step is loaded, so there is nothing to skip.
		if (_data == null)
		{
			return;
		}
		// SkipMessageBox is kept so AddSortOrder can place it above the panel. It is cleared
		// whatever the answer is.
		SkipMessageBox = MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("Tutorial_Skip_Question"), (bool inResult) =>
		{
			SkipMessageBox = null;
			if (!inResult)
			{
				return;
			}
			DoSkipTutorial();
		});
	}

    /// <summary>
    /// 執行框框跳過
    /// </summary>
    public void DoSkipTutorial()
    {
		var tutMngr = Util.FrameworkManager.GetFramework<TutorialManager>();
		{
			// Main and MainPart2 are skipped as one block, along with EditTeam. All three are
			// marked finished in both the manager and the player save, and a paused battle mode is
			// resumed. Any other flag marks only itself.
			switch (_data.Flag)
			{
				case E_TutorialFlag.Main:
				case E_TutorialFlag.MainPart2:
					tutMngr.SaveFinsihed(E_TutorialFlag.Main);
					tutMngr.SaveFinsihed(E_TutorialFlag.MainPart2);
					tutMngr.SaveFinsihed(E_TutorialFlag.EditTeam);
					ManagerSave.Player.TutorialData.SetFlag(E_TutorialFlag.Main, true);
					ManagerSave.Player.TutorialData.SetFlag(E_TutorialFlag.MainPart2, true);
					ManagerSave.Player.TutorialData.SetFlag(E_TutorialFlag.EditTeam, true);
					var mode = FindObjectOfType<GameBattleMode>();
					if (mode != null)
					{
						mode.IsPause = false;
					}
					break;
				default:
					tutMngr.SaveFinsihed(_data.Flag);
					ManagerSave.Player.TutorialData.SetFlag(_data.Flag, true);
					break;
			}
		}

		// Detaches the clone's click hook so a later tap cannot run OnTutorialButtonClicked after
		// the skip.
		if (ButtonNotify != null)
		{
	        ButtonNotify.UnRegisterButtonClickedEvent();
	        ButtonNotify = null;
		}
		// Restores the active state that ProcessShowPanel saved before it hid the source.
		if (_data.HideSourceButton && _sourceTagObject != null)
		{
			_sourceTagObject.SetActive(_sourceTagObjectActive);
		}
        // Turns back on the world renderer that the extended Refresh overload switched off.
        if (SourceRenderer != null)
        {
            SourceRenderer.enabled = true;
            SourceRenderer = null;
        }
        if (TagObject != null)
        {
            Destroy(TagObject);
            TagObject = null;
        }
        // The step's finish callback is dropped, not called, when the tutorial is skipped.
        _finishedCallback = null;

        // Saving is requested after the flags above are set, so the save includes them.
        tutMngr.RequestSaveTutorial(null);

        CanvasControl.Instance.HidePanel<TutorialPanel>();

        Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent("Tutorial_Skip", _data.Flag.ToString(), "Step_" + _data.Id);
    }

	/// <summary>
	/// 重刷
	/// </summary>
	/// <param name="inData"></param>
	/// <param name="inFinishedCallback"></param>
	public void Refresh(TutorialTableData inData, Action inFinishedCallback, MeshRenderer inSourceRenderer, string inModuleData, string inModuleName, Vector3 inWorldPos, Vector3 inEulerAngles, bool inHideFinger = false)
	{
		// The base overload runs first because its HideAll deactivates CharacterRoot.
		// ShowCharacter then turns it on again at the source's screen point while the world
		// renderer stays hidden.
		Refresh(inData, inFinishedCallback, inHideFinger);
		SourceRenderer = inSourceRenderer;
		if (SourceRenderer != null)
		{
			SourceRenderer.enabled = false;
		}
		ShowCharacter(inModuleData, inModuleName, inWorldPos, inEulerAngles);
	}

	/// <summary>
	/// 重刷
	/// </summary>
	/// <param name="inData">案件資料</param>
	/// <param name="inFinishedCallback">完成回報</param>
	/// <param name="inHideFinger">強制隱藏指示手指</param>
	public void Refresh(TutorialTableData inData, Action inFinishedCallback, bool inHideFinger = false)
	{
		// Assigned before HideAll, which reads it.
		_data = inData;
		HideAll();

		// References from the previous step are cleared so that this step cannot reuse them.
		_tagButton = null;
		_sourceButton = null;
		_sourceTagObject = null;
		if (TagObject != null)
		{
			Destroy(TagObject);
			TagObject = null;
		}
		ButtonNotify = null;

		// The skip button is offered only for the EditTeam flag.
		UIHelper.SetActive(ButtonSkip, _data != null && _data.Flag == E_TutorialFlag.EditTeam);

		_finishedCallback = inFinishedCallback;
		_forceHideFinger = inHideFinger;

		FingerPointer.SetActive(false);
		LeftTapNextArrowUI.SetActive(false);
		RightTapNextArrowUI.SetActive(false);

		UIHelper.SetActive(DarkBg, !_data.HideDark);
		PanelButton.interactable = false;

		// Stops the previous step's polling and tracking so they cannot act on the new _data.
		StopCoroutines();
		// A row with a message plays the side intro, which then starts ProcessShowPanel. A row
		// without one goes straight to ProcessShowPanel.
		if (!string.IsNullOrEmpty(_data.MessageKey))
		{
			_smallRolCoroutine = StartCoroutine(ProcessSmallRoleAni());
		}
		else
		{
			_showPanelCoroutine = StartCoroutine(ProcessShowPanel(IsUsePanelControl()));
		}
	}

	/// <summary>
	/// 顯示角色
	/// </summary>
	/// <param name="inModuleData">模型資料</param>
	/// <param name="inModuleName">模型名稱</param>
	public void ShowCharacter(string inModuleData, string inModuleName, Vector3 inWorldPos, Vector3 inEulerAngles)
	{
		// Loads the Spine model into CharacterLoader and places it at the canvas point of the
		// world position, seen through the main camera.
		UIHelper.SetActive(CharacterRoot, true);
		CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, inModuleData, inModuleName);
		CharacterLoader.transform.localEulerAngles = inEulerAngles;
		var localPos = CanvasControl.Instance.WorldToCanvasPoint(Camera.main, inWorldPos);
		CharacterRoot.gameObject.transform.localPosition = localPos;

		UpdateFingerRotation();
		FingerPointer.SetActive(true);
		// The finger sits 100 units above the character. A canvas point of (200, -50) puts it at
		// (200, 50).
		FingerPointer.transform.localPosition = localPos + new Vector2(0f, 100f);
	}

	/// <summary>
	/// 小角色說明處理
	/// </summary>
	/// <returns></returns>
	private IEnumerator ProcessSmallRoleAni()
	{
		// Both sides get the same text. Only the side matching TutorialMessageAlign is activated.
		LeftMessage.text = _data.MessageKey;
		RightMessage.text = _data.MessageKey;
		LeftSmallRoleUI.SetActive(_data.TutorialMessageAlign == ETutorialAlign.Left);
		RightSmallRoleUI.SetActive(_data.TutorialMessageAlign == ETutorialAlign.Right);

		// The icon is shown only for MESSAGE rows whose IntParam is above zero. Its value is set
		// either way.
		UIHelper.SetActive(LeftUIIcon, _data.Event == "MESSAGE" && _data.IntParam > 0);
		UIHelper.SetEnum(LeftUIIcon, _data.IntParam);

		// The panel button stays off until the intro animation ends, so a tap cannot cut it short.
		// The tap-next arrow appears only when no finger is showing. Other alignments do not wait.
		switch (_data.TutorialMessageAlign)
		{
			case ETutorialAlign.Left:
				PanelButton.interactable = false;
				yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(LeftSmallRoleAnimator));
				PanelButton.interactable = true;
				LeftTapNextArrowUI.SetActive(!FingerPointer.activeSelf);
				RightTapNextArrowUI.SetActive(false);
				break;
			case ETutorialAlign.Right:
				PanelButton.interactable = false;
				yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(RightSmallRoleAnimator));
				PanelButton.interactable = true;
				LeftTapNextArrowUI.SetActive(false);
				RightTapNextArrowUI.SetActive(!FingerPointer.activeSelf);
				break;
		}
		// The intro is done, so the target-finding stage begins.
		_showPanelCoroutine = StartCoroutine(ProcessShowPanel(IsUsePanelControl()));
	}

	protected void UpdateFingerRotation()
	{
		// Right highlight alignment keeps the finger unrotated. Any other alignment mirrors it 180
		// degrees around Y.
		FingerPointer.transform.localEulerAngles = _data.TutorialHighlightAlign == ETutorialAlign.Right ? Vector3.zero : new Vector3(0f, 180f, 0f);
	}

	/// <summary>
	/// 追蹤物件定位
	/// </summary>
	/// <param name="inSource">來源物件</param>
	/// <param name="inTagObject">複製物件</param>
	/// <returns></returns>
	private IEnumerator ProcessTagObjectPosition(GameObject inSource, GameObject inTagObject, GameObject inTagButton)
	{
		// Runs until StopCoroutines. At each end of frame it moves the clone onto the source, so
		// the clone follows a source that scrolls or moves. It also keeps the finger on the
		// button, or on the clone when there is no button.
		UpdateFingerRotation();
		var tagSource = inTagButton ?? inTagObject;
		while (true)
		{
			if (inTagObject != null && inSource != null)
			{
				inTagObject.transform.position = inSource.transform.position;
			}
			if (tagSource != null)
			{
				// The finger's own z is kept so it stays in its canvas plane.
				FingerPointer.transform.position = new Vector3(tagSource.transform.position.x, tagSource.transform.position.y, FingerPointer.transform.position.z);
				var rectTrans = tagSource.GetComponent<RectTransform>();
				// Adding rect.center points at the rectangle's visual middle whatever the pivot
				// is. A 100x40 rect with a bottom-left pivot adds (50, 20).
				if (rectTrans != null)
				{
					var pos = (Vector2)FingerPointer.transform.localPosition;
					FingerPointer.transform.localPosition = pos + rectTrans.rect.center;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public void SetFingerSlideActive(bool inActive)
	{
		UIHelper.SetActive(FingerSlider, inActive);
	}

	/// <summary>
	/// 顯示指示手指
	/// </summary>
	/// <param name="inTagObject"></param>
	public void ShowFingerPointer(GameObject inTagObject)
	{
		// When the finger is force-hidden, both tap-next arrows show in its place.
		FingerPointer.SetActive(!_forceHideFinger);
		LeftTapNextArrowUI.SetActive(_forceHideFinger);
		RightTapNextArrowUI.SetActive(_forceHideFinger);

		var fingerPos = FingerPointer.transform.position;
		FingerPointer.transform.position = new Vector3(inTagObject.transform.position.x, inTagObject.transform.position.y, fingerPos.z);
		FingerPointer.transform.localEulerAngles = _data.TutorialHighlightAlign == ETutorialAlign.Right ? Vector3.zero : new Vector3(0f, 180f, 0f);

		// Last sibling draws the finger above the other children of its parent.
		FingerPointer.transform.SetAsLastSibling();
		var rectTrans = inTagObject.GetComponent<RectTransform>();
		if (rectTrans != null)
		{
			var pos = (Vector2) FingerPointer.transform.localPosition;
			FingerPointer.transform.localPosition = pos + rectTrans.rect.center;
		}
	}

	/// <summary>
	/// 隱藏指示手指
	/// </summary>
	public void HideFingerPointer()
	{
		FingerPointer.SetActive(false);
		LeftTapNextArrowUI.SetActive(true);
		RightTapNextArrowUI.SetActive(true);
	}

	/// <summary>
	/// 取得指向按鈕
	/// </summary>
	/// <param name="inObject"></param>
	/// <returns></returns>
	private Button GetTagButton(GameObject inObject)
	{
		// The object's own Button is used first. Only when there is none and FindChildButton is
		// set is the first child Button taken. Otherwise the result is null.
		var button = inObject.GetComponent<Button>();
		if (button == null && _data.FindChildButton)
		{
			var buttons = inObject.GetComponentsInChildren<Button>();
			if (buttons.Length > 0)
			{
				button = buttons[0];
			}
		}

		return button;
	}

	/// <summary>
	/// Returns null when there is no row or no TagName. GameObject.Find matches only active
	/// objects.
	/// </summary>
	private GameObject GetTagObject()
	{
		if (_data != null)
		{
			if (_data.TagName != null)
			{
				switch (_data.Event)
				{
					case "GRID_BUTTON":
					case "PET_IN_BASE":
						// The name is built from TagName and IntParam, so "Cell" with IntParam 3
						// finds "Cell_3".
						return GameObject.Find(_data.TagName + "_" + _data.IntParam);
					case "GRID_BUTTON_CHILD":
					{
                        // TagName must be exactly "parent/child". "Cell/Btn" with IntParam 3 finds
                        // child "Btn" under "Cell_3". Any other shape returns null.
                        var names = _data.TagName.Split('/');
                        if (names.Length != 2)
                        {
                            return null;
                        }

						var obj = GameObject.Find(names[0] + "_" + _data.IntParam);

                        GameObject subObj = null;
                        if (obj != null)
                        {
	                        var child = obj.transform.FindChild(names[1]);
	                        subObj = child != null ? child.gameObject : null;
                        }
                        return subObj;
					}

					case "GENERAL_ICON":
					{
						var obj = FindGeneralIcon(_data);
						return obj != null ? obj.gameObject : null;
					}

					case "CHARACTER_ICON":
					{
						var obj = FindCharacterIcon(_data);
						return obj != null ? obj.gameObject : null;
					}
					case "FRAGMENT_ICON":
					{
						var obj = FindFragmentIcon(_data);
						return obj != null ? obj.gameObject : null;
					}
					default:
						Debug.Log("Find gameobject by name:" + _data.TagName);
						return GameObject.Find(_data.TagName);
				}
			}
		}
		return null;
	}

	public bool IsUsePanelControl()
	{
		// Returns true for any event not listed here, meaning the panel's own PanelButton advances
		// the step. The listed events advance through a click on the cloned target button instead.
		return _data.Event != "BUTTON"
			   && _data.Event != "GRID_BUTTON"
			   && _data.Event != "GRID_BUTTON_CHILD"
			   && _data.Event != "GENERAL_ICON"
			   && _data.Event != "CHARACTER_ICON"
			   && _data.Event != "FRAGMENT_ICON"
			   && _data.Event != "PET_IN_BASE";
	}

	/// <summary>
	/// 處理顯示框框
	/// </summary>
	/// <param name="inUsePanelControl">用教學面板的按鈕</param>
	/// <returns></returns>
	public IEnumerator ProcessShowPanel(bool inUsePanelControl = false)
	{
		Debug.Log("ShowTabObject :" + _data.TagName);
		SetFingerSlideActive(_data.TutorialHighlightAlign == ETutorialAlign.Slider);

		if (OnSamllUiShow != null)
		{
			OnSamllUiShow();
		}
		// Cleared after the call so the handler fires for one step only.
		OnSamllUiShow = null;

		// Removes the clone left by an earlier pass before a new one is made.
		if (TagObject != null)
		{
			Destroy(TagObject);
		}
		TagObject = null;
		ButtonNotify = null;
		_sourceTagObject = null;

		UIHelper.SetInteractable(PanelButton, false);
		// 找尋案件對象
		if (!string.IsNullOrEmpty(_data.TagName) && "EVENT_OBJECT" != _data.Event)
		{
			// Polls once per frame until the target appears or about 10 seconds of Time.time have
			// passed. Time.time is scaled game time. EVENT_OBJECT rows and rows without a TagName
			// skip the search entirely.
			var stTime = Time.time;
			var waitTime = Time.time - stTime;
			while (_sourceTagObject == null && waitTime <= 10f)
			{
				_sourceTagObject = GetTagObject();
				yield return new WaitForEndOfFrame();
				waitTime = Time.time - stTime;
			}
			if (_sourceTagObject == null)
			{
				Debug.LogWarning("Tutorial tag:" + _data.TagName + " not found.");
			}
			else
			{
				Debug.Log("Tutorial tag:" + _data.TagName + " found ,spend " + waitTime + " sec.");
			}
			// 生成對象
			TagObject = null;
			if (_sourceTagObject != null)
			{
				// A copy is shown rather than the original, so the real object keeps its place in
				// the game UI.
				TagObject = Instantiate(_sourceTagObject);
				TagObject.name = _sourceTagObject.name + "_CLONE";

				if (_data.Event == "PET_IN_BASE")
				{
					ProcessPetInBase(TagObject);
				}

				CanvasControl.ParticleRendererResort(TagObject, PanelCanvas, 0);
			}

			// 對象未找到?自動略過此步驟
			if (_sourceTagObject == null|| TagObject == null)
			{
				Debug.LogWarning(_data.TagName + " not found. Auto next.");
				OnTutorialButtonClicked();
				yield break;
			}

			// The source's current active state is saved so both OnTutorialButtonClicked and
			// DoSkipTutorial can restore it.
			if (_data.HideSourceButton && _sourceTagObject != null)
			{
				_sourceTagObjectActive = _sourceTagObject.activeSelf;
				_sourceTagObject.SetActive(false);
			}

			// Parenting with worldPositionStays false would lose the source's size, so the width
			// and height are copied back below.
			TagObject.transform.SetParent(BlockPanel.transform, false);
			// Canvas 排序處理
			ResetCanvas(TagObject);

			var oldRectTransform = _sourceTagObject.GetComponent<RectTransform>();
			var newRectTransform = TagObject.GetComponent<RectTransform>();
			if (oldRectTransform != null && newRectTransform != null)
			{
				newRectTransform.SetWidth(oldRectTransform.GetWidth());
				newRectTransform.SetHeight(oldRectTransform.GetHeight());
			}
			// In button mode, the clone's button gets the click hook. The source's button is
			// looked up as well so its onClick can be invoked when the step ends.
			_tagButton = null;
			// 如果不是使用教學面板的按鈕
			if (!inUsePanelControl)
			{
				_tagButton = GetTagButton(TagObject);

				if (_tagButton != null)
				{
					ButtonNotify = GetTutorialNotify(_tagButton.gameObject);
				}
				_sourceButton = GetTagButton(_sourceTagObject);
			}


			// A disabled target button with ByPassButtonDisable set ends the step without waiting
			// for a click.
			if (_tagButton != null && !_tagButton.interactable && _data.ByPassButtonDisable)
			{
				Debug.Log("Tutroial ByPassButtonDisable");
				OnTutorialButtonClicked();
				yield break;
			}

			if (_tagButton != null)
			{
				// Only the target button stays clickable among the buttons nested in the clone.
				var buttons = _tagButton.gameObject.GetComponentsInChildren<Button>(true);
				foreach (var childButton in buttons)
				{
					if (childButton != _tagButton)
					{
						childButton.interactable = false;
					}
				}

				_tagButton.interactable = true;
			}

			// A disabled Button component is switched on, and any UIEventTrigger on it is switched
			// off so that only the Button reacts.
			if (_tagButton != null && !_tagButton.enabled)
			{
				_tagButton.enabled = true;
				var eventTrigger = _tagButton.GetComponent<UIEventTrigger>();
				if (eventTrigger != null)
				{
					eventTrigger.enabled = false;
				}
			}
		}

		// Tracking starts even when no target was searched for. With null arguments the loop only
		// waits.
		_tagObjCoroutine = StartCoroutine(ProcessTagObjectPosition(_sourceTagObject, TagObject, _tagButton == null ? null : _tagButton.gameObject));
		if (!inUsePanelControl)
		{
			// 按鈕點擊監聽
			PanelButton.interactable = false;
			if (ButtonNotify != null)
			{
				// The handler unregisters first so repeated taps cannot advance the step twice.
				ButtonNotify.RegisterButtonClickedEvent(() =>
				{
					Debug.Log(ButtonNotify.name + " Clicked.");
					ButtonNotify.UnRegisterButtonClickedEvent();
					OnTutorialButtonClicked();
				});
			}

			if (TagObject != null)
			{
				ShowFingerPointer(_tagButton == null ? TagObject : _tagButton.gameObject);
			}
		}
		else
		{
			// In panel-control mode every button in the clone is disabled, so only PanelButton or
			// BlockPanel advances the step.
			if (TagObject != null)
			{
				var button = TagObject.GetComponent<Button>();
				if (button != null)
				{
					button.enabled = false;
				}

				var buttons = TagObject.gameObject.GetComponentsInChildren<Button>(true);
				foreach (var childButton in buttons)
				{
					childButton.interactable = false;
				}
			}
			PanelButton.interactable = true;
			yield break;
		}

	}

	public TutorialNotify GetTutorialNotify(GameObject inObject)
	{
		var notify = inObject.GetComponent<TutorialNotify>();
		// An existing TutorialNotify is reused, so the clone never gets a second one.
		return notify != null ? notify : inObject.AddComponent<TutorialNotify>();
	}

	/// <summary>
	/// 顯示提示
	/// </summary>
	/// <param name="inIndex">圖片Index</param>
	/// <param name="inSec">動畫秒數</param>
	public void ShowTip(int inIndex, float inSec = 0f)
	{
		// Grows the tip from zero scale to full size over inSec. A value of 0 shows it at once.
		SwitchTip(inIndex);
		ImageTip.transform.localScale = Vector3.zero;
		ImageTip.transform.DOScale(new Vector3(1f, 1f, 1f), inSec);
	}

	/// <summary>
	/// 圖片提示
	/// </summary>
	/// <param name="inIndex">圖片Index</param>
	public void SwitchTip(int inIndex)
	{
		// An index past the end of the list hides the tip instead of showing a sprite.
		if (ImageTips == null || inIndex >= ImageTips.Count)
		{
			UIHelper.SetActive(ImageTip, false);
			return;
		}
		UIHelper.SetSprite(ImageTip, ImageTips[inIndex]);
		UIHelper.SetActive(ImageTip, true);
	}

	/// <summary>
	/// 隱藏提示
	/// </summary>
	/// <param name="inSec"></param>
	public void HideTip(float inSec = 0f)
	{
		// Shrinks the tip to zero scale but leaves it active.
		ImageTip.transform.localScale = new Vector3(1f, 1f, 1f);
		ImageTip.transform.DOScale(Vector3.zero, inSec);
	}

	/// <summary>
	/// 中止協程
	/// </summary>
	protected void StopCoroutines()
	{
		// Each handle is nulled so a later call does not stop the same coroutine twice.
		if (_showPanelCoroutine != null)
		{
			StopCoroutine(_showPanelCoroutine);
		}
		_showPanelCoroutine = null;

		if (_smallRolCoroutine != null)
		{
			StopCoroutine(_smallRolCoroutine);
		}
		_smallRolCoroutine = null;

		if (_tagObjCoroutine != null)
		{
			StopCoroutine(_tagObjCoroutine);
		}
		_tagObjCoroutine = null;
	}

	/// <summary>
	/// 阻擋畫面按
	/// </summary>
	public void OnBlockPanelClciked()
	{
		// A tap on the blocking layer advances the step just as PanelButton does.
		Debug.Log("Tutorial BlockPanelClicked");
		OnTutorialButtonClicked();
	}

	/// <summary>
	/// 按下隱藏
	/// </summary>
	public void OnTutorialButtonClicked()
	{
		Debug.Log("TutorialPanel clicked. Hide Panel");
		UIHelper.SetActive(ButtonSkip, false);
		UIHelper.SetActive(FingerSlider, false);
		// TIP steps keep their image up past the click.
		if (_data.Event != "TIP")
		{
			UIHelper.SetActive(ImageTip, false);
		}

		StopCoroutines();

		if (_data.HideSourceButton && _sourceTagObject != null)
		{
			_sourceTagObject.SetActive(_sourceTagObjectActive);
		}

		// AutoHide deactivates the panel object. Coroutines were already stopped above.
		if (_data.AutoHide)
		{
			gameObject.SetActive(false);
		}

		// The message board stays up only if the next row (Id plus one) continues it.
		var nextData = TutorialTableData.GetTableData(_data.Flag, _data.Id + 1);
		if (IsHideMessageByNextData(nextData, _data))
		{
			LeftSmallRoleUI.gameObject.SetActive(false);
			RightSmallRoleUI.gameObject.SetActive(false);
		}

		PanelButton.interactable = false;
		if (_sourceButton != null)
		{
			Debug.Log(_sourceButton.name + " Invoked");
			// The clone is only a copy, so the real button's action is triggered here.
			_sourceButton.onClick.Invoke();
		}

		if (TagObject != null)
		{
			HideFingerPointer();

			TagObject.gameObject.SetActive(false);
			Destroy(TagObject);
			TagObject = null;
		}

		CharacterRoot.SetActive(false);
		FingerPointer.SetActive(false);
		// Runs last so the caller can Refresh the next step on a panel that is already cleared.
		if (_finishedCallback != null)
		{
			_finishedCallback();
		}
	}

	/// <summary>
	/// 重置Canvas
	/// </summary>
	/// <param name="inObject"></param>
	public void ResetCanvas(GameObject inObject)
	{
		// Sprite renderers in the clone take the panel canvas's layer, sorting layer and order, so
		// they draw with the panel and not behind it.
		var renderers = inObject.GetComponentsInChildren<SpriteRenderer>(true);
		var parentCanvas = PanelCanvas;
		foreach (var renderer in renderers)
		{
			renderer.gameObject.layer = parentCanvas.gameObject.layer;
			renderer.sortingLayerName = parentCanvas.sortingLayerName;
			renderer.sortingOrder = parentCanvas.sortingOrder;
		}
	}

	/// <summary>
	/// Searches the children of TagName for the icon whose DataId equals IntParam. If the icon sits
	/// in a list, the list scrolls to it between two forced canvas updates, so the position the
	/// clone copies is current.
	/// </summary>
	public static GeneralIcon FindGeneralIcon(TutorialTableData inData)
	{
		var obj = GameObject.Find(inData.TagName);
		if (obj == null)
		{
			return null;
		}

		var generalIcons = obj.GetComponentsInChildren<GeneralIcon>().ToList();
		var target = generalIcons.Find(x => x.DataId == inData.IntParam);
		if (target != null)
		{
			var listUi = target.GetComponentInParent<GeneralIconListUI>();
			if (listUi != null)
			{
				Canvas.ForceUpdateCanvases();
				listUi.ScrollToIcon(target);
				Canvas.ForceUpdateCanvases();
			}
		}
		return target;
	}

	/// <summary>
	/// Matches on the character's DataID. Returns null if the parent or the icon is missing.
	/// </summary>
	public static CharacterIcon FindCharacterIcon(TutorialTableData inData)
	{
		var obj = GameObject.Find(inData.TagName);
		if (obj == null)
		{
			return null;
		}
		var icons = obj.GetComponentsInChildren<CharacterIcon>().ToList();
		var target = icons.Find(x => x.Character.DataID == inData.IntParam);
		return target;
	}

	/// <summary>
	/// Matches on the fragment's DataId. Returns null if the parent or the icon is missing.
	/// </summary>
	public static CharacterFragmentIcon FindFragmentIcon(TutorialTableData inData)
	{
		var obj = GameObject.Find(inData.TagName);
		if (obj == null)
		{
			return null;
		}
		var icons = obj.GetComponentsInChildren<CharacterFragmentIcon>().ToList();
		var target = icons.Find(x => x.FragmentData.DataId == inData.IntParam);
		return target;
	}

	/// <summary>
	/// Used on the pet clone. It stops wandering and dragging so the clone stays still, and sorts
	/// its mesh one above the panel canvas.
	/// </summary>
	protected void ProcessPetInBase(GameObject inTagObject)
	{
		var petInBase = inTagObject == null ? null : inTagObject.GetComponent<PetInBase>();
		if (petInBase != null)
		{
			petInBase.Wander.SetStopWander(true);
			petInBase.Wander.SetStopDrag(true);
			petInBase.MeshRenderer.sortingOrder = PanelCanvas.sortingOrder + 1;
		}
	}
}
