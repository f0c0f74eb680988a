// What the prefabs that the game loads from Resources hold, as the editor made them, where the code reads their contents:
// the adventure map's places, each map's event objects, the parts of the battle panels, the stage map and the PvP team, the
// friend list's rows, the friend room's decorations and the guild home's page buttons.
using System;
using System.Linq;
using System.Reflection;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;
using ZalviMex;
using ZalviMex.NetworkData;

namespace Player
{
	public static class Prefabs
	{
		/// <summary>The event objects of each map's event group ("event/Event_" + map) with their event ids.</summary>
		static readonly (string map, string name, string eventId)[] EventObjs = { ("1", "Npc3", "3"), ("1", "Npc2", "101011") };

		/// <summary>Each inspector array or list of parts of the owner, one part a slot: that many placeholder children.</summary>
		static void Slots(Component owner, int count)
		{
			foreach (FieldInfo f in owner.GetType().GetFields())
			{
				Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
				if (type == null || !typeof(Object).IsAssignableFrom(type))
					continue;
				Array parts = Array.CreateInstance(type, count);
				for (int i = 0; i < count; i++)
				{
					GameObject part = Placeholders.Create(f.Name + i, owner.transform);
					parts.SetValue(type == typeof(GameObject) ? part : part.AddComponent(type), i);
				}
				f.SetValue(owner, f.FieldType.IsArray ? parts : Activator.CreateInstance(f.FieldType, new object[] { parts }));
			}
		}

		/// <summary>The stage points on a chapter's map.</summary>
		const int StagePoints = 10;
		/// <summary>A battle's stars (NewBattleCache.BattleStarArray).</summary>
		const int StarCount = 3;

		public static void Fill(string path, GameObject prefab)
		{
			if (path == MapPanel.Name)
			{
				Transform root = prefab.GetComponent<MapPanel>().MapObjectRoot.transform;
				foreach (string id in ManagerData.GameData.dMap.Select(m => m.Id.ToString()).Prepend(MapPanel.BaseName))
					Placeholders.Create(id, root).AddComponent<MapObject>().Id = id;
			}
			if (path == BattleMenuNewPanel.Name)
			{
				// the stage map's parts point back at the page and the panel that hold them; the focused stage is picked at run time
				BattleMenuNewPanel menu = prefab.GetComponent<BattleMenuNewPanel>();
				MainBattleStageUI stages = menu.MBPage.MBStageUi;
				Object.DestroyImmediate(stages.FocusStage.gameObject);
				menu.MBPage.Panel = stages.Panel = stages.StageEntryPrefab.BMP = menu;
				stages.Page = menu.MBPage;
				stages.StagePositionList = Scenes.Parts<Transform>(stages, "StagePosition", StagePoints);
			}
			if (path == BattleVictoryPanel.Name)
				Slots(prefab.GetComponent<BattleVictoryPanel>().VictoryUI, StarCount);
			if (path == BattlePreparePanel.Name)
				Slots(prefab.GetComponent<BattlePreparePanel>().MissionPage.TeamInfo, BattleTeamData.MemberCount);
			if (path == FriendInfoPanel.Name)
			{
				// my friends' rows are FriendInfoUI rows, with the gift button, in a scroll view that hides a deleted row
				MyFriendPage page = prefab.GetComponent<FriendInfoPanel>().MyFriendPage;
				page.gameObject.AddComponent<UI_ScrollRectOcclusion>();
				Object.DestroyImmediate(page.GeneralFriendPrefab.gameObject);
				page.GeneralFriendPrefab = Placeholders.Create("GeneralFriendPrefab", page.transform).AddComponent<FriendInfoUI>();
			}
			if (path == FriendPetRoomPanel.Name)
			{
				DecorationManager decorations = prefab.GetComponent<FriendPetRoomPanel>().DecorationManager;
				decorations.ImageDecorations = Scenes.Parts<Image>(decorations, "ImageDecoration", DecorationManager.TypeCount);
			}
			if (path == GuildHomePanel.Name)
				prefab.GetComponent<GuildHomePanel>().InitialData.PageButtonData =
					Enum.GetNames<GuildHomePanel.eGuildHomePage>().Select(page => new PageButtonData { Title = page }).ToList();
			if (path == PvpPreparePanel.Name)
				Slots(prefab.GetComponent<PvpPreparePanel>().BattleTeam, BattleTeamData.MemberCount);
			// an event object finds the scene's parts itself: it holds only its EventObj
			foreach (var obj in EventObjs.Where(o => path == "event/Event_" + o.map))
			{
				var go = new GameObject(obj.name);
				go.transform.SetParent(prefab.transform);
				go.AddComponent<EventObj>().EventIDs.Add(obj.eventId);
			}
		}
	}
}
