/*
 * Sends PvP analytics events that describe the current PvP team.
 */
using System.Collections.Generic;
using Obrivel;
using UnityEngine;

namespace ZalviMex
{
    public static class PvpPrepareHelper
    {
        public static void GALogPvP(ePvpAction inType, string inLable, long inValue = 0)
        {
			Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(
				eTrackerEvent.PVP.ToString(),
				inType.ToString(),
				inLable, inValue);
        }
        
        public static void GALogPvP()
        {
			NetworkData.BattleTeamData trole = ManagerSave.Player.PvpTeams.CurrentTeam;
			GALogPvP(ePvpAction.PvpLeader, trole.LeaderId.ToString(), 0);
			List<int> idxs = trole.members;
			for (int i = 0; i < idxs.Count; ++i)
			{
				// Slots holding 0 or less are treated as empty and skipped. Equipment is logged
				// only for a found character that is equipped with a DataID above 0.
				if (idxs[i] > 0)
				{
					GALogPvP(ePvpAction.PvpMemeber, idxs[i].ToString(), 0);

					unitCharacter character = ManagerSave.Player.FindCharacter(idxs[i]);
					if (character != null)
					{
						unitEquip equip = character.Equip;
						if (character.IsEquiped && equip.DataID > 0)
						{
							GALogPvP(ePvpAction.PvpEquip, equip.DataID.ToString(), 0);
						}
					}
				}
			}
        }
    }
}
