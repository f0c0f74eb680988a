/*
 * A daily login reward row built from JSON. Init reads the ID and appends a baseGift for each
 * GiftList entry, so calling Init twice duplicates the gifts.
 */
using System.Collections.Generic;

/// <summary>
/// 每日登入獎勵表：{ID, GiftList:[baseGift...]}，第n天領GiftList[n]
/// </summary>
public class baseDaily
{
    public int ID;
    public List<baseGift> GiftList = new List<baseGift>();

    public void Init(JSONObject inJson)
    {
        ID = inJson.GetIntValue("ID");
        JSONObject gifts = inJson["GiftList"];
        for (int i = 0; i < gifts.Count; i++)
        {
            baseGift gift = new baseGift();
            gift.FromJson(gifts[i]);
            GiftList.Add(gift);
        }
    }
}
