/*
 * Holds game-wide static data and helpers: resource path prefixes, the data language, display
 * string tables, conversions between cost and owner kinds, and lookup of animation names by enum.
 * It also checks server replies. CallbackCheck turns a reply into an object with a hasError field,
 * shows a localized message box, and on a 404 can send the player back to sign-in.
 * ServerCallbackCheck reduces that result to a bool. Two panel helpers open the daily reward and
 * announcement panels only after tutorial progress, system switches and a show-once record allow
 * it.
 */
using System;
using UGui;
using UnityEngine;
using Util;

public class ManagerInfo
{
	public enum LogType
	{
		Normal,
		Warning,
		Error
	}

	public static ManagerInfo GameInfo = new ManagerInfo();

	public const string CosplayIconPath = "icons/cosplay/";

	public const string CosplayPicturePath = "pictures/cosplay/";

	public static string DataPath = "data/";

	public static string SkillPrefabPath = "skill/";

	public static string LanguagePath = "lang/";

	public static string ConfigPath = "config/";

	public static string SDataPath = "character/";

	public static string SceneryPath = "scenery/";

	public static string CharacterIcon = "icons/characters/";

	public static string EquipIcon = "icons/equips/";

	public static string ItemIcon = "icons/items/";

	public static string MaterialIcon = "icons/materials";

	public static string CharacterPicture = "pictures/characters/";

	public static string EquipPicture = "pictures/equips/";

	public static string ItemPicture = "pictures/items/";

	public static string MaterialPicture = "pictures/materials/";

	public static string BannerPicture = "pictures/banner/";

	public static string NickNamePicture = "pictures/ArtNickName/";

	public static string NewEffectPath = "EffectPrefab/";

	public static string NewUiFxPath = "EffectPrefab/UI/";

	public static string LeaderIconPath = "UI/Buff/";

	public static string[] _dataLang = new string[2] { "Zhtw", "Ja" };

	public static ELanguage NowLanguage = ELanguage.Zhtw;

	/// <summary>
	/// Ten numeral strings; the numeral for n sits at index n - 1.
	/// </summary>
	public static string[] _tempZhNum = new string[10] { "一", "二", "三", "四", "五", "六", "七", "八", "九", "十" };

	/// <summary>
	/// Battle end condition templates. Index 0 is empty, and each entry containing {0} takes one
	/// format argument, which some entries wrap in [b] tags.
	/// </summary>
	public static string[] _battleEndCondition = new string[13]
	{
		string.Empty,
		"全員生存",
		"不使用道具過關",
		"戰役勝利",
		"使用技能達成最後一擊",
		"「{0}」上場",
		"「{0}」上場並生存取得勝利",
		"使用技能「{0}」攻擊",
		"使用技能「{0}」攻擊Boss",
		"使用道具「{0}」攻擊",
		"使用道具「{0}」攻擊Boss",
		"隊伍人數大於[b]{0}[/b]隻",
		"隊伍人數小於[b]{0}[/b]隻"
	};

	public static string BColor_CharacterInfo_EquipBonus = string.Empty;

	public static string BColor_Done = string.Empty;

	/// <summary>
	/// Looked up by Animation(), which uses the E_Anim value directly as the index, so this order
	/// must match the enum's numeric values.
	/// </summary>
	public static string[] AnimName = new string[28]
	{
		"Atk",
		"Atk2",
		"Buff",
		"Charge",
		"Daze1",
		"Daze2",
		"Debuff",
		"Die",
		"Dig",
		"Hit",
		"Hit2",
		"Idle",
		"Jump",
		"Raise",
		"Run",
		"Sit",
		"Sitting",
		"Skill_01",
		"Skill_02",
		"Skill_03",
		"Skill_04",
		"Skill_05",
		"Walk",
		"Weak",
		"Win",
		"Catch",
		"Skill_06",
		"Situp"
	};

	/// <summary>
	/// Only the three currencies present in both enums are mapped; any other cost kind yields
	/// E_OwnerKind.None.
	/// </summary>
	public static E_OwnerKind CostKindToOwnerKind(E_CostKind inCost)
	{
		switch (inCost)
		{
		case E_CostKind.Coin:
			return E_OwnerKind.Coin;
		case E_CostKind.Crystal:
			return E_OwnerKind.Crystal;
		case E_CostKind.FriendCoin:
			return E_OwnerKind.FriendCoin;
		default:
			return E_OwnerKind.None;
		}
	}

	/// <summary>
	/// Reverse of CostKindToOwnerKind, except that an owner kind with no currency counterpart
	/// yields Coin, so the result alone can't tell an unmapped input from Coin.
	/// </summary>
	public static E_CostKind OwnerKindToCostKind(E_OwnerKind inOwner)
	{
		switch (inOwner)
		{
		case E_OwnerKind.Coin:
			return E_CostKind.Coin;
		case E_OwnerKind.Crystal:
			return E_CostKind.Crystal;
		case E_OwnerKind.FriendCoin:
			return E_CostKind.FriendCoin;
		default:
			return E_CostKind.Coin;
		}
	}

	/// <summary>
	/// Casts the enum to an index; a value outside 0..27 throws IndexOutOfRangeException.
	/// </summary>
	public static string Animation(E_Anim _anim)
	{
		string result = AnimName[(int)_anim];
		return result;
	}

	public static int Achi_Battle_Event101015 => 90001;

	public static int Achi_Mix_Times => 90002;

	public static int Achi_Battle_Win => 90003;

	public static void ValvatecLog(object _title, object _msg, LogType _type = LogType.Normal)
	{
	}

	public static void BuhoLog(object _title, object _msg, LogType _type = LogType.Normal) { ValvatecLog(_title, _msg, _type); }

	/// <summary>
	/// Sets hasError true when the reply is null or its error code is not "0". On error it picks a
	/// message, shows it in a message box that runs inCallback, and logs it.
	/// </summary>
	public static JSONObject CallbackCheck(string _title, JSONObject _callback, Action inCallback = null)
	{
		JSONObject result = new JSONObject();
		string message = string.Empty;
		if (_callback.IsNull)
		{
			JSONObject error = new JSONObject();
			error.AddField("code", "404");
			result.AddField("hasError", true);
			result["hasError"].AddField("error", error);
		}
		else if (!_callback.GetStrValue("error", "code").Equals("0"))
		{
			result.AddField("hasError", true);
			// Code 404 outside the sign-in scene shows the Server_404 text and switches to
			// sign-in; a 404 received while already in sign-in takes the generic branch below.
			if (_callback.GetStrValue("error", "code").Equals("404") && !SceneHelper.CheckScene(E_Scene.SignIn))
			{
				message = LocalizeManager.Instance.GetMessage("Server_404");
				ManagerMain.GameMain.ChangeScene(E_Scene.SignIn);
			}
			else
			{
				// For example, code "12" looks up "Server_12". The text is kept only if the lookup
				// returns something other than the key itself; otherwise message stays empty and
				// is filled further down.
				string key = "Server_" + _callback.GetStrValue("error", "code");
				string localized = LocalizeManager.Instance.GetMessage(key);
				if (localized != key)
				{
					message = localized;
				}
			}
		}
		else
		{
			result.AddField("hasError", false);
		}
		if (result["hasError"].b)
		{
			// Covers the null reply and codes with no matching text, so every error shows some
			// message.
			if (string.IsNullOrEmpty(message))
			{
				message = LocalizeManager.Instance.GetMessage("Server_404");
			}
			MessageBox.ShowMessage(_title, message, inCallback);
			ValvatecLog(_title, message, LogType.Error);
		}
		return result;
	}

	/// <summary>
	/// True once the equipment count reaches or passes the slot limit, e.g. 50 equips with 50 slots
	/// counts as full.
	/// </summary>
	public static bool CheckBackpackFull => ManagerSave.Player.Equips.Count >= ManagerSave.Player.EquipSlot;

	/// <summary>
	/// Runs all of CallbackCheck's side effects, then returns true only when the reply had no
	/// error.
	/// </summary>
	public static bool ServerCallbackCheck(string _title, JSONObject _callback, Action inCallback = null)
	{
		JSONObject result = CallbackCheck(_title, _callback, inCallback);
		return !result["hasError"].b;
	}

	/// <summary>
	/// Shows a warning only for a non-null error flagged IsError, and only when the lookup of
	/// "Server_" plus its code gives non-empty text.
	/// </summary>
	public static void ShowServerErrorMessage(ZalviMex.NetworkData.NetworkError inError)
	{
		if (inError == null || !inError.IsError)
		{
			return;
		}
		string message = LocalizeManager.Instance.GetMessage("Server_" + inError.Code);
		if (!string.IsNullOrEmpty(message))
		{
			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Warning, message, null);
		}
	}

	/// <summary>
	/// Opens the daily login reward panel at most once per DailyDate. It returns early until the
	/// EditTeam tutorial is finished, while DailyBonus is locked, or when the stored display time
	/// is not earlier than the player's DailyDate.
	/// </summary>
	public static void CheckOpenDailyRewardPanel()
	{
		if (!FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam) || SystemSwitchHelper.IsLock(eSystemSwitchType.DailyBonus))
		{
			return;
		}
		if (PlayerPrefs.HasKey("DailyRewardDisplayTime"))
		{
			DateTime lastDisplay = DateTimeHelper.TimeStringToDate(PlayerPrefs.GetString("DailyRewardDisplayTime"));
			if (DateTime.Compare(ManagerSave.Player.DailyDate, lastDisplay) <= 0)
			{
				return;
			}
		}
		// The date is saved before the panel opens, so a repeat call for the same DailyDate
		// returns early.
		PlayerPrefs.SetString("DailyRewardDisplayTime", ManagerSave.Player.DailyDate.ToString());
		PlayerPrefs.Save();
		DailyLoginRewardPanel panel = CanvasControl.Instance.ShowPanel<DailyLoginRewardPanel>("UGuiPrefabs/DailyLoginRewardPanel", null);
		panel.Refresh();
	}

	/// <summary>
	/// Shows the announcement panel only while the static IsShowAnnouncePanel flag is false, using
	/// the same tutorial and switch checks as the daily reward panel, then sets the flag.
	/// </summary>
	public static void CheckAnnouncePanel()
	{
		if (AnnouncePanel.IsShowAnnouncePanel || !FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam) || SystemSwitchHelper.IsLock(eSystemSwitchType.Announce))
		{
			return;
		}
		AnnouncePanel panel = CanvasControl.Instance.ShowPanel<AnnouncePanel>("UGuiPrefabs/AnnouncePanel", null);
		panel.Refresh(null);
		AnnouncePanel.IsShowAnnouncePanel = true;
	}
}
