/*
 * Groups a chapter's root event, battle info and stage events for the stage UI.
 */
using System.Collections.Generic;

public class ActivityBattleData
{
    public baseEvent RootEvent;
    public unitBattleInfo BattleData;
    public List<baseEvent> StageEvents;
}
