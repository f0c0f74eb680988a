/// <summary>
/// 圖鑑旗標
/// </summary>
public struct AlbumFlag
{
    /// <summary>
    /// Kind and DataID together identify one album entry.
    /// </summary>
    public eAlbumType Kind;
    public int DataID;
}
