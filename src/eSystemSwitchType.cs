/// <summary>
/// The systems that SystemSwitchTableData opens, by their Id.
/// </summary>
public enum eSystemSwitchType
{
    MainQuest,
    ActivityQuest,
    TunTownMap,
    Tutorial,
    EditorTeam,
    Gacha,
    MixItem,
    RecipeItem,
    ToyPlace,
    DailyBonus,
    Announce,
    Album,
    Cosplay,
    FragmentSystem,
    FacebookShare,
    ShopCharacter,
    ShopCosplay,
    ShopCoinPackage,
    ShopCrystalPackage,
    ShopCrystal,
}
