using System;

/// <summary>
/// 補充パターン基本データ
/// </summary>
[Serializable]
public class baseTicketBuy
{
    /// <summary>
    /// 補充数
    /// </summary>
    public int Count;

    /// <summary>
    /// 価格
    /// </summary>
    public int Price;

	/////////////////////////////////////////////////
	// constructor
	/////////////////////////////////////////////////
    /// <summary>
    /// 初期化
    /// </summary>
    public baseTicketBuy()
    {
        Count           = 0;
        Price           = 0;
    }
    
    /// <summary>
    /// 他のデータから
    /// </summary>
    /// <param name="inOther">ソースデータ</param>
    public baseTicketBuy( baseTicketBuy inOther )
    {
        // inOther must not be null, because SetData reads its fields directly.
        SetData( inOther );
    }

    /// <summary>
    /// 指定したデータをセット
    /// </summary>
    /// <param name="inOther">セットしたいデータ</param>
    public void SetData( baseTicketBuy inOther )
    {
        Count = inOther.Count;
        Price = inOther.Price;
    }

    /// <summary>
    /// クローン情報
    /// </summary>
    /// <returns>クローン情報</returns>
    public baseTicketBuy Clone()
    {
        // The copy is a new object, so changing it leaves this one unchanged.
        baseTicketBuy lResult = new baseTicketBuy();
        lResult.SetData( this );
        return lResult;
    }
}
