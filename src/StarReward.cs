/*
 * Reward tier data keyed by chapter number and required star count, holding a list of gifts. The
 * constructor sets nothing, so Gifts stays null until Init or deserialization assigns it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class baseStarReward
{
    public int                      ID;             // データベースID
    public string                   Name;           // お楽しみセット名
    public int                      CharterIndex;   // チャプター番号
    public int                      StarCount;      // 条件クラウン数
    public List<baseGift>           Gifts;          // 報酬

    public baseStarReward()
    {
	}
	
	public void Init()
	{
        ID                          = 0;
        Name                        = string.Empty;
        CharterIndex                = 0;
        StarCount                   = 0;
        Gifts                       = new List<baseGift>();
	}
}

public class unitStarReward
{
	/////////////////////////////////////////////////
	// constructor
	/////////////////////////////////////////////////
	public unitStarReward()
	{
	}
}
