/*
 * Builds a baseMail from a server JSON object. The sender ID picks how the title and content are
 * resolved. Positional arguments are then formatted into them, attached gifts are read from
 * arrays, and creation and expiry times are parsed. CheckAnnex reports whether any gift is
 * attached. unitMail has no members.
 */
using System;
using System.Collections.Generic;

public class baseMail
{
	public long MailID;
	public string MailSenderID;
	public string MailTitle;
	public string MailContent;
	public DateTime CreateMailTime;
    public DateTime ExpireMailTime;
	public List<baseGift> MailGiftList;

	public string UUID;

	public int mailKind;
	public int maillEvent;
	public baseGift[] mailGift;
	public DateTime mailTime;

    //信件寄送者
    private enum SendId
    {
        Player,             //玩家(無限制)
        Sys_Create,         //建立角色		(只有系統可以寄出)
        Sys_Daily,          //每日贈送		(只有系統可以寄出)
        Sys_LostCharacter,  //回歸禮
        Sys_Lost,           //回歸禮		(只有系統可以寄出)
        Sys_Full,           //角色過多		(只有系統可以寄出)
        Sys_GachaFull,      //抽獎過多		(只有系統可以寄出)
        Sys_SupBattle,      //新角色出現
        Sys_AB_Score,       //乙太寶珠等級宣佈
        Sys_AB_Rank,        //乙太寶珠排名宣佈
        Sys_AB_Lucky,       //乙太寶珠抽獎
        Sys_OmiyageFeed,    //伴手禮新的獎勵
        Sys_OmiyageAward,   //伴手禮領獎
        Sys_PvP,            //PvP競技場結算信件
        Sys_PayCrystal,     //購買時鑽
        Sys_PayCrystalBouns,//購買鑽石獎勵
        Sys_PreLoing,       //前置登入獎勵
        Sys_Questionnaire,	//問卷獎勵
    }

    //建構式
    public baseMail()
    { }

	// 初始化一封 mail。
	public void Init()
	{
		// Resets the ID to -1 and empties the texts and gift list. The DateTime fields keep their
		// values.
		MailID = -1;
        MailSenderID = string.Empty;
		MailTitle = string.Empty;
		MailContent = string.Empty;
        MailGiftList = new List<baseGift>();
	}

	//檢查是否有附件
	public bool CheckAnnex()
	{
		// A null gift list counts as no attachment.
		if (MailGiftList != null)
		{
			return MailGiftList.Count > 0;
		}

		return false;
	}

    // 從 Json 的資訊來初始化這一封 Mail。
    public void Init(JSONObject _json)
    {
        // 初始化一封 new Mail 必須的資訊。
        Init();

        // 得到 Mail 的唯一 ID。
        MailID = _json["id"].LongNum;
        // 得到 Mail 的送信者 ID。
        MailSenderID = _json["sender_id"].str;
        // 如果是系統信件，必須把信件標題與內容代換。
        SendId id = SendId.Player;
        if (!string.IsNullOrEmpty(MailSenderID))
        {
            // Enum.Parse is case-sensitive here and also accepts numeric strings. Any sender it
            // rejects is treated as a player.
            try { id = (SendId)System.Enum.Parse(typeof(SendId), MailSenderID); }
            catch{ id = SendId.Player; }
        }
        switch (id)
        {
            // For these senders, title and content carry an event ID and a table index. For
            // example, "4" and "2" read table 2 of event 4's reward for the mail title and
            // message.
            case SendId.Sys_AB_Score:
            case SendId.Sys_AB_Rank:
            case SendId.Sys_AB_Lucky:
            case SendId.Sys_PvP:
                int eventId = 0;
                int mailID = 0;
                if (int.TryParse(_json["title"].str, out eventId) && 
                    int.TryParse(_json["content"].str, out mailID))
                {
                    baseEventReward eEvent = ManagerData.GameData.GetEventReward(eventId);
                    // The event must exist, and mailID must be within its table count with a
                    // non-null entry. Otherwise the texts stay empty and fall back below.
                    if (eEvent != null && eEvent.Tables.Count > mailID && eEvent.Tables[mailID] != null)
                    {
                        baseEventRewardTable eTable = eEvent.Tables[mailID];
                        MailTitle = eTable.MailTitle;
                        MailContent = eTable.MailMsg;
                    }
                }
                break;

            default:
                // For all other senders, title and content are localization keys.
                MailTitle = LocalizeManager.Instance.GetMessage(_json["title"].str);
                MailContent = LocalizeManager.Instance.GetMessage(_json["content"].str);
                break;
        }
        
        
            
        // If either lookup leaves the text null or empty, the raw JSON string is used instead.
        if (string.IsNullOrEmpty(MailTitle))
        {
            MailTitle = _json["title"].str;
        }
        if (string.IsNullOrEmpty(MailContent))
        {
            MailContent = _json["content"].str;
        }
			
		// args[0] fills the title's placeholders and args[1] fills the content's; later entries
		// are ignored. Numbers go through IntNum, so an args[0] of [3] turns "Rank {0}" into "Rank
		// 3".
		for (int i = 0; i < _json["args"].Count; i++)
		{
			string[] _object = new string[_json["args"][i].Count];
			for (int _count = 0; _count < _object.Length; _count++)
			{
				_object[_count] = (_json["args"][i][_count].IsNumber) ? _json["args"][i][_count].IntNum.ToString() : _json["args"][i][_count].str;
			}
			// 直接放想要呈現的文字。
			if (i == 0)
				MailTitle = string.Format(MailTitle, _object);
			else if (i == 1)
				MailContent = string.Format(MailContent, _object);
		}

        // 取得 Mail 的附件資訊。
        JSONObject _annex = _json["annex"];
		
		//一定有值可能沒東西
		{
			// 初始化 Gift
            MailGiftList.Clear();
            // Each gift is an array of kind, ID and count. An optional random quality at index 3
            // defaults to 0, and an optional random type at index 4 defaults to Hp.
            for (int i = 0; i < _annex.Count; i++)
			{
				JSONObject _gift = _annex[i];
				baseGift _giftInfo;
                _giftInfo = new baseGift();
				_giftInfo.GiftKind = (E_OwnerKind)_gift[0].IntNum;
				_giftInfo.GiftID = _gift[1].IntNum;
				_giftInfo.GiftCount = _gift[2].IntNum;
			    if (_gift.Count > 3)
			    {
			        _giftInfo.EquipRandomQuality = _gift[3].IntNum;
			    }
			    else
			    {
			        _giftInfo.EquipRandomQuality = 0;
			    }
			    if (_gift.Count > 4)
			    {
			        _giftInfo.EquipRandomType = (EEquipRandomType)_gift[4].IntNum;
			    }
			    else
			    {
			        _giftInfo.EquipRandomType = EEquipRandomType.Hp;
			    }
				MailGiftList.Add(_giftInfo);
			}
		}

        #region 噴水池公告時間

        // 送信時間
        CreateMailTime = Util.DateTimeHelper.GetDateTime(_json.GetStrValue("createtime"));

        // 到期時間
        ExpireMailTime = Util.DateTimeHelper.GetDateTime(_json.GetStrValue("expiretime"));

        #endregion 噴水池公告時間

	}
}

public class unitMail
{
    public unitMail()
    {}
}
