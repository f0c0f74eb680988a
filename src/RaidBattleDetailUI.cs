/*
 * Holds the raid detail view's level and bonus texts, player row prefab, grid container and boss
 * HP widget.
 */
using UnityEngine;
using Util;
using UGui;
using UnityEngine.UI;

public class RaidBattleDetailUI : MonoBehaviour
{
    public Text TextLevel;
    public Text TextBonus;
    public RaidPlayerUI RaidPlayerPrefab;
    public GridLayoutGroup RaidPlayerContainer;
    public RaidBossHpUI BossHpUi;

    public void Refresh(RaidBattleUI inBattleUi)
    {
    }
}
