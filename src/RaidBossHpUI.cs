using UnityEngine;
using Util;
using UGui;

/// <summary>
/// Boss HP widget. RaidBattleUI only toggles it on and off through HideAll.
/// </summary>
public class RaidBossHpUI : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
