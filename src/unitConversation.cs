/*
 * Defines conversation data: a baseConversation holds an ID, a talk type, flags and an ordered
 * list of baseTalk lines, each carrying speaker, seat, expression, audio, background, effect and
 * gift settings read from JSON. Talk text and names come from localized messages whose keys are
 * built from ConversationId and TalkId. ReIndex must run after the Talks list is filled or
 * reordered so those ids match the owning ID and list position. ShowText then expands inline tags
 * into character, skill and player names at display time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Localize;

[Serializable]
public struct baseTalk
{
    /// <summary>
    /// Talk ids are padded to two digits: conversation 5, talk 3 gives "5_03_CharacterName" and
    /// "5_03_Text", while talk 123 gives "5_123_Text".
    /// </summary>
    public const string LocalizeKeyCharacterName = "{0}_{1:00}_CharacterName";
    public const string LocalizeKeyText = "{0}_{1:00}_Text";

    /// <summary>
    /// 對話所屬的人物名稱
    /// </summary>
    public baseLocalMessage LocalizeCharacterName;
    /// <summary>
    /// 對話文字
    /// </summary>
    public baseLocalMessage LocalizeText;
    /// <summary>
    /// 此段對話所屬的對話編號
    /// </summary>
    public int ConversationId;
    /// <summary>
    /// 此段對話的索引
    /// </summary>
    public int TalkId;
    /// <summary>
    /// 講話的人物編號
    /// </summary>
    public int CharacterID;
    /// <summary>
    /// 講話的人物位置
    /// </summary>
    public E_Seat Seat;
    /// <summary>
    /// 現在這一句話講話的人物表情
    /// </summary>
    public string Facial;
    public E_Mood Mood;
    /// <summary>
    /// 中文模式整個剪，英文模式有辦法分開剪
    /// </summary>
    public string AudioPrefab;
    /// <summary>
    /// 語音延遲播放時間單位為秒
    /// </summary>
    public float AudioDelay;
    /// <summary>
    /// BGM 音樂的代號
    /// </summary>
    public string BGM;
    /// <summary>
    /// 文字播放的速度
    /// </summary>
    public ePlayTextSpeed eSpeed;
    /// <summary>
    /// 設定背景，0或空字串代表置放Black
    /// </summary>
    public string BackGround;
    /// <summary>
    /// 設定淡化功能的類型
    /// </summary>
    public eInterludeType eInterlude;
    /// <summary>
    /// 設定特效播放的類型
    /// </summary>
    public eTalkEffect eEffectType;
    /// <summary>
    /// 設定特效播放的位置
    /// </summary>
    public E_Seat eEffectPos;
    /// <summary>
    /// 是否顯示對方翻臉特效，字串為對方角色編號
    /// </summary>
    public string FaceOff;
    /// <summary>
    /// 要離開的角色方位
    /// </summary>
    public E_Seat ExitSeat;
    /// <summary>
    /// 是否要立即切換顯示的對話方塊類型
    /// </summary>
    public bool SwitchDisplayMode;
    /// <summary>
    /// 要給道具的類型
    /// </summary>
    public E_OwnerKind GiftType;
    /// <summary>
    /// 要給道具的類型編號
    /// </summary>
    public int GiftID;
    /// <summary>
    /// 要給道具的數量
    /// </summary>
    public int GiftCount;
    /// <summary>
    /// 是不是可以進行跳過
    /// </summary>
    public bool CanSkip;
    /// <summary>
    /// 是否顯示全域點按提示
    /// </summary>
    public bool ShowClickHint;

    public string KeyCharacterName 
    {
        get 
        { 
            return string.Format(LocalizeKeyCharacterName, ConversationId, TalkId); 
        }
    }

    public string CharacterName 
    {
        get 
        { 
            return LocalizeCharacterName.GetMessage(); 
        }
    }

    public string KeyText 
    {
        get 
        { 
            return string.Format(LocalizeKeyText, ConversationId, TalkId); 
        }
    }

    public string Text
    {
        get 
        { 
            return LocalizeText.GetMessage(); 
        }
    }

    /// <summary>
    /// Builds display text from Text by expanding tags from left to right: each [c]id[/c] becomes
    /// that character's Name and each [t]id[/t] that skill's Name, then every [s]playname[/s]
    /// becomes the player's name.
    /// </summary>
    public string ShowText
    {
        get
        {
            string result = string.Empty;
            string tempStr = string.Empty;
            string keystr = string.Empty;
            tempStr = Text;

            while (!string.IsNullOrEmpty(tempStr))
            {
                int cIndex = tempStr.IndexOf("[c]", StringComparison.Ordinal);
                int tIndex = tempStr.IndexOf("[t]", StringComparison.Ordinal);

                // Whichever tag opens first in the remaining text is handled next, so mixed tags
                // keep their order; for "A[t]2[/t]B[c]1[/c]" tIndex is 1 and cIndex 9, so the
                // skill is expanded before the character.
                if (cIndex >= 0 && (tIndex < 0 || cIndex < tIndex))
                {
                    result += valvatecCryptography.CutStrBeforeKey(ref tempStr, "[c]");
                    keystr = valvatecCryptography.CutStrBeforeKey(ref tempStr, "[/c]");
                    // The text between the tags goes through int.Parse, which throws
                    // FormatException when it is not a whole number.
                    result += ManagerData.GameData.GetCharacter(int.Parse(keystr)).Name;
                }
                else if (tIndex >= 0)
                {
                    result += valvatecCryptography.CutStrBeforeKey(ref tempStr, "[t]");
                    keystr = valvatecCryptography.CutStrBeforeKey(ref tempStr, "[/t]");
                    result += ManagerData.GameData.GetSkill(int.Parse(keystr)).Name;
                }
                else
                {
                    // No tag remains, so the rest is appended unchanged and the loop ends.
                    result += tempStr;
                    break;
                }
            }

            // Runs on the assembled text after the tag loop, so a player-name tag inside an
            // inserted name is replaced as well.
            result = result.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);

            return result;
        }
    }

	/// <summary>
    /// Set default value.
    /// 必須呼叫 ReIndex 且要有指定對話內容的 Enable
	/// </summary>
    public void Init()
    {
        LocalizeCharacterName = new baseLocalMessage();
        LocalizeText = new baseLocalMessage();

        // Defaults that differ from zero are GiftCount 1, eSpeed Normal and CanSkip true;
        // Init(JSONObject) keeps these for any optional field the JSON omits.
        CharacterID = 0;
        Seat = E_Seat.None;
        Facial = string.Empty;
        Mood = E_Mood.None;
        AudioPrefab = string.Empty;
        AudioDelay = 0f;
        BGM = string.Empty;
        eSpeed = ePlayTextSpeed.Normal;
        BackGround = string.Empty;
        eInterlude = eInterludeType.None;
        eEffectType = eTalkEffect.None;
        eEffectPos = E_Seat.None;
        FaceOff = string.Empty;
        ExitSeat = E_Seat.None;
        SwitchDisplayMode = false;
        GiftType = E_OwnerKind.None;
        GiftID = 0;
        GiftCount = 1;
        CanSkip = true;
        ShowClickHint = false;

        LocalizeCharacterName = default(baseLocalMessage);
        LocalizeText = default(baseLocalMessage);
    }

    /// <summary>
    /// Call Init() first: CharacterID, Seat, Facial and Mood are always read, but the optional
    /// fields are only written when present, so an absent one keeps whatever the struct held
    /// before.
    /// </summary>
    public void Init(JSONObject _json)
    {
        CharacterID = _json["CharacterID"].IntNum;
        Seat = (E_Seat)_json["Seat"].IntNum;
        Facial = _json["Facial"].str;
        Mood = (E_Mood)_json["Mood"].IntNum;

        LocalizeCharacterName.SetMessage(0, CharacterName);
        LocalizeText.SetMessage(0, Text);

        if (_json.HasField("AudioPrefab"))
            AudioPrefab = _json["AudioPrefab"].str;
        if (_json.HasField("AudioDelay"))
            AudioDelay = _json["AudioDelay"].f;
        if (_json.HasField("BGM"))
            BGM = _json["BGM"].str;
        if (_json.HasField("eSpeed"))
            eSpeed = (ePlayTextSpeed)_json["eSpeed"].IntNum;
        if (_json.HasField("BackGround"))
            BackGround = _json["BackGround"].str;
        if (_json.HasField("eInterlude"))
            eInterlude = (eInterludeType)_json["eInterlude"].IntNum;
        if (_json.HasField("eEffectType"))
            eEffectType = (eTalkEffect)_json["eEffectType"].IntNum;
        if (_json.HasField("eEffectPos"))
            eEffectPos = (E_Seat)_json["eEffectPos"].IntNum;
        if (_json.HasField("FaceOff"))
            FaceOff = _json["FaceOff"].str;
        if (_json.HasField("ExitSeat"))
            ExitSeat = (E_Seat)_json["ExitSeat"].IntNum;
        if (_json.HasField("SwitchDisplayMode"))
            SwitchDisplayMode = _json["SwitchDisplayMode"].b;
        if (_json.HasField("GiftType"))
            GiftType = (E_OwnerKind)_json["GiftType"].IntNum;
        if (_json.HasField("GiftID"))
            GiftID = _json["GiftID"].IntNum;
        if (_json.HasField("GiftCount"))
            GiftCount = _json["GiftCount"].IntNum;

        // CanSkip passes true to GetBoolValue, matching Init's default, while ShowClickHint passes
        // no such value.
        CanSkip = _json.GetBoolValue(true, "CanSkip");
        ShowClickHint = _json.GetBoolValue("ShowClickHint");

        LocalizeCharacterName.Init(_json["LocalizeCharacterName"]);
        LocalizeText.Init(_json["LocalizeText"]);
    }
}

[Serializable]
public struct baseConversation
{
    /// <summary>
    /// Example: ID 4 gives the key "4_Name".
    /// </summary>
    public const string LocalizeKeyName = "{0}_Name";

    public enum ELocalizeFiled
    {
        Name,
    }

    /// <summary>
    /// Json存取的僅有的欄位
    /// </summary>
    public baseLocalMessage LocalizeName;
    public int ID;
    public E_TalkType TType;
    /// <summary>
    /// Order matters: ReIndex makes each talk's position its TalkId.
    /// </summary>
    public List<baseTalk> Talks;
    public bool Enable;
    public bool IsForcePerform;
    public bool IsRandomType;

    public string KeyName
    {
        get 
        { 
            return string.Format(LocalizeKeyName, ID); 
        }
    }

    public string Name { get { return LocalizeName.GetMessage(); } }

    /// <summary>
    /// Set default value.
    /// </summary>
    public void Init()
    {
        // Init leaves Enable true, so a fresh conversation is enabled until data says otherwise.
        ID = 0;
        TType = E_TalkType.MainTalk;
        Talks = new List<baseTalk>();
        Enable = true;
        IsForcePerform = false;
        IsRandomType = false;
        LocalizeName = new baseLocalMessage();
    }

    /// <summary>
    /// 重索引 Talks 列表，這樣 Talks 的
    /// 1.ConversationId 會是 Conversation 的 ID
    /// 2.TalkId 會是 List Index
    /// </summary>
    public void ReIndex()
    {
        if (Talks == null)
            return;

        for (int i = 0; i < Talks.Count; ++i)
        {
            var item = Talks[i];
            item.ConversationId = ID;
            item.TalkId = i;
            // baseTalk is a struct, so the indexer returns a copy; writing it back through
            // Talks[i] is what stores the new ids.
            Talks[i] = item;
        }
    }

    public bool FirstTalkHaveBackground
    {
        get
        {
            // Bubble talks never count as having a background, and neither does a null or empty
            // Talks list.
            if (TType == E_TalkType.BubbleTalk || Talks == null || Talks.Count == 0)
                return false;

            string firstBg = Talks[0].BackGround;

            // An empty string and "0" both mean no background, following the BackGround field's
            // rule that either shows black.
            if (string.IsNullOrEmpty(firstBg) || firstBg.Equals("0"))
                return false;
            else
                return true;
        }
    }
}

public class unitConversation
{
}
