namespace UGui
{
    /// <summary> 圖鑑角色頁的分頁 </summary>
    public enum eAlbumCharacterPage { Combo, Pet, Enemy }
}
