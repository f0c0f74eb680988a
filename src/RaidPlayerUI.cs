/*
 * Fills one raid ranking row from a player's data and its zero-based list position.
 */
using UnityEngine;
using Util;
using UGui;
using UnityEngine.UI;

public class RaidPlayerUI : MonoBehaviour
{
    public EnumColor ColorStar;
    public EnumColor ColorBg;

    public Text TextRank;
    public Text TextPlayerName;

    public Text TextBattleCount;
    public Text TextPoints;

    public ZalviMex.NetworkData.RaidPlayerData PlayerData { get; protected set; }

    public void Refresh(ZalviMex.NetworkData.RaidPlayerData inPlayerData, int inIndex)
    {
        this.PlayerData = inPlayerData;

        // The local player's row uses background 3; other rows alternate, so index 0 gives 1 and
        // index 1 gives 0. The star colour is the index for the top three and 3 for every lower
        // row.
        UIHelper.SetEnum(ColorBg, PlayerData.PlayerId == ManagerSave.Player.PlayerID ? 3 : (inIndex + 1) % 2);
        UIHelper.SetEnum(ColorStar, inIndex < 3 ? inIndex : 3);
        
        UIHelper.SetText(TextRank, string.Format("{0}", inIndex + 1));
        UIHelper.SetText(TextPlayerName, PlayerData.Name);

        UIHelper.SetText(TextBattleCount, string.Format("{0}", PlayerData.BattleCount));
        // N0 adds group separators and no decimals, e.g. 12345 shows as "12,345" in an English
        // culture.
        UIHelper.SetText(TextPoints, string.Format("{0:N0}", PlayerData.Points));
    }
}
