/*
 * Fills one friend row with the character sprite, which loads asynchronously, the feature and
 * equip-property icons, the level, the name and the last-login text. Refresh keeps the data in
 * Data, where the owning panel's click handler reads it back.
 */
using ObriVel.LitJson;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class FriendInteractiveInfo : BaseChildComponent
{
    public Image ImageCharacter;
    public Text TextCharacterLevel;
    public EnumIcon FeatureIcon;
    public EnumIcon PropertyIcon;
    public Text TextPlayerName;
    public Text TextPlayerTime;

    #region Properties
    public bool Equiped { get; protected set; }
    #endregion

    public void Refresh(GeneralFriendInfo.FriendInfoData inData)
    {
        this.Data = inData;

        ManagerBundle.GameBundle.GetSpriteAsync(inData.Charactor.Icon, E_BundleKind.Icon_Characters, ImageCharacter);

        UIHelper.SetEnum(FeatureIcon, (int)inData.Charactor.Feature);
        UIHelper.SetEnum(PropertyIcon, (int)inData.Equip.Property);

        // e.g. level 7 shows "Lv.7".
        UIHelper.SetText(TextCharacterLevel, "Lv." + inData.Charactor.Level.ToString());
        UIHelper.SetText(TextPlayerName, inData.PlayerName);

        UIHelper.SetText(TextPlayerTime, DateTimeHelper.GetFriendLoginTimeText(inData.LoginTime));
    }
}
