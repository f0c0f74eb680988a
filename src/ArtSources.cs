
/// <summary>
/// 角色(含裝扮)的美術資源
/// </summary>
public class ArtSources
{
    /// <summary>
    /// Battle model: the skeleton asset, plus the Spine and skin names that PetInBase hands to
    /// SourceLoader.
    /// </summary>
    public class BattleModule
    {
        public SkeletonDataAsset SData;
        public string SkinName;
        public string SpineName;
    }

    public BattleModule Module;
    public string Icon;
    public string ProfilePic;
}
