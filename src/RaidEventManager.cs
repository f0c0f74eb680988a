/*
 * Reports the active raid: the first game-data raid event flagged both Enable and IsActive, else
 * null.
 */
using UnityEngine;
using Util;

public class RaidEventManager : Framework
{
    public RaidEventManager()
    {
    }

    public bool IsActive()
    {
        return (GetActiveEvent() != null);
    }

    public baseRaidEvent GetActiveEvent()
    {
        return ManagerData.GameData.dRaidEvent.Find(x => x.Enable && x.IsActive);
    }
}
