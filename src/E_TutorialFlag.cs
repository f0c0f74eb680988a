// 伺服器以 1 << flag 的位元記錄完成的教學
public enum E_TutorialFlag
{
    /// <summary>
    /// Main is 0, giving bit 1; Gacha is 8, giving bit 256.
    /// </summary>
    Main,
    MainPart2,
    EditTeam,
    EquipReform,
    MixItem,
    Fragment,
    Recipe,
    Interactive,
    Gacha
}
