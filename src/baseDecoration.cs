/*
 * Table entry for a purchasable decoration. Name comes from its localized message, and KeyName
 * gives, for example, "12_Name" for id 12.
 */
using System;

[Serializable]
public class baseDecoration
{
    public const string LocalizeKeyName = "{0}_Name";

    public baseLocalMessage LocalizeName;
    public string Name => LocalizeName.GetMessage();
    public string KeyName => string.Format(LocalizeKeyName, Id);

    public int Id;
    public EDecoration Type;
    public string IconId;
    public string PictureId;
    public int Price;
    public E_CostKind PriceType;
    public int EventId;     // 完成此事件才可購買
}
