// What the prefabs that the game loads from Resources hold, as the editor made them, where the code reads their contents:
// the adventure map's places, each map's event objects, the parts of the battle panels, the stage map and the PvP team, the
// battle's mini-games, the tabbed panels' page buttons, the backpack's pages, the friend list's rows, the friend room's
// decorations, the fragment page's skills and training rises, the staff list's characters, the praise bar's steps, the
// activity's row templates, the helper list's frame.
using System;
using System.Collections.Generic;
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
		static readonly (string map, string name, string eventId)[] EventObjs = { ("1", "Npc3", "3"), ("1", "Npc2", "101011"), ("1", "Npc4", "101012"), ("1", "Npc5", "101013"), ("1", "Npc6", "101014") };

		/// <summary>The tabbed panels' pages (InitialData.PageButtonData, one page button each), in the order of their page enums.</summary>
		static readonly Dictionary<string, Type> Tabs = new Dictionary<string, Type>
		{
			[BackpackPanel.Name] = typeof(BackpackPanel.eBackpackPage), [ShopPanel.Name] = typeof(ShopPanel.EShopPage),
			[CharacterInfoPanel.Name] = typeof(ECharacterInfoPage), [DecorationPanel.Name] = typeof(EDecoration), [AlbumPanel.Name] = typeof(AlbumPanel.eAlbumPage),
			[RecipesPanel.Name] = typeof(RecipesPanel.ERecipesPage), [GuildHomePanel.Name] = typeof(GuildHomePanel.eGuildHomePage),
			[BaseEventPanel.Name] = typeof(BaseEventPanel.EEventPage), [GameQuestHintPanel.Name] = typeof(GameQuestHintPanel.eQuestHitPage)
		};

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
		/// <summary>The staff on the staff list's stage ("CharSam" changes skin when tapped; "CharPet" is the pet).</summary>
		static readonly string[] StaffNames = { "CharSam", "CharPet" };
		/// <summary>The praise bar's steps (PraisePanel.Steps: the praises each step needs).</summary>
		const int PraiseSteps = 3;
		/// <summary>The mini-games in E_AddFuncType's order, each a prefab beside their panel's.</summary>
		static readonly Type[] LittleGames = { typeof(LittleGameGiftAttack), typeof(LittleGameTangle), typeof(LittleGameScreamDuck), typeof(LittleGameRoller), typeof(LittleGameChick) };

		public static void Fill(string path, GameObject prefab)
		{
			if (Tabs.TryGetValue(path, out Type pages))
			{
				BaseZalviMexPanel tabbed = prefab.GetComponent<BaseZalviMexPanel>();
				tabbed.InitialData.PageButtonData = Enum.GetNames(pages).Select(n => new PageButtonData { Title = n }).ToList();
				// the page-change clip, whose events turn the page, is art the repository lacks: the board turns it at once, as with no animation
				tabbed.MainBoardUiPrefab.AniamtorChanagePage = null;
				// a page button is drawn by its own Image, the target graphic that the editor gives a button
				Button pageButton = tabbed.MainBoardUiPrefab.PageButtonPrefab.ButtonPage;
				pageButton.targetGraphic = pageButton.GetComponent<Image>();
			}
			if (path == BackpackPanel.Name)
			{
				// a page a kind, each of the type named after it
				BackpackPanel backpack = prefab.GetComponent<BackpackPanel>();
				backpack.BackpackPages = Enum.GetNames(typeof(BackpackPanel.eBackpackPage))
					.Select(n => (BaseBackpackPage)Placeholders.Create(n, backpack.PanelRoot.transform).AddComponent(Placeholders.FindBehaviour("Backpack" + n + "Page"))).ToList();
				// the panel's sell and function buttons are the ones each page wires
				foreach (BaseBackpackPage page in backpack.BackpackPages)
					foreach (FieldInfo f in typeof(BaseBackpackPage).GetFields().Where(f => typeof(BackpackPanel).GetField(f.Name)?.FieldType == f.FieldType))
					{
						object own = f.GetValue(page);
						Object.DestroyImmediate(own as GameObject ?? ((Component)own).gameObject);
						f.SetValue(page, typeof(BackpackPanel).GetField(f.Name).GetValue(backpack));
					}
			}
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
			if (path == BaseEventPanel.Name)
			{
				// the activity's chapter and stage rows are copies of templates that the editor keeps switched off
				ActivityBattlePage activity = prefab.GetComponent<BaseEventPanel>().ActivityBattlePage;
				activity.ABChapterUi.ChapterBarPrefab.gameObject.SetActive(false);
				activity.ABStageUi.StageBarPrefab.gameObject.SetActive(false);
			}
			if (path == PrepareFriendPanel.Name)
			{
				// the "no helper" frame is the helper list's first item
				FriendIconListUI helpers = prefab.GetComponent<PrepareFriendPanel>().FriendListUI;
				helpers.ObjectRemove.SetParent(helpers.Container.transform, false);
			}
			if (path == CharacterInfoPanel.Name)
			{
				// a toggle a battle team, one of a group
				BattleTeamPage team = prefab.GetComponent<CharacterInfoPanel>().BattleTeamPage;
				ToggleGroup group = team.ToogleGroup.AddComponent<ToggleGroup>();
				team.TeamToggles = Scenes.Parts<Toggle>(group, "TeamToggle", TeamsData.BattleTeamCount);
				team.TeamToggles.ForEach(t => t.group = group);
				// the fragment page's character: its three talents, and a rise shown for each training action
				CharacterFragmentInfoUI info = prefab.GetComponent<CharacterInfoPanel>().FragmentPage.InfoUi;
				info.SkillIconList = Scenes.Parts<SkillIcon>(info, "SkillIcon", 3);
				info.Upgrades = Scenes.Parts<CharacterFragmentUpgradeUI>(info, "Upgrade", Enum.GetValues(typeof(ETrainingAction)).Length);
			}
			if (path == BattleVictoryPanel.Name)
				Slots(prefab.GetComponent<BattleVictoryPanel>().VictoryUI, StarCount);
			if (path == BattlePreparePanel.Name)
				Slots(prefab.GetComponent<BattlePreparePanel>().MissionPage.TeamInfo, BattleTeamData.MemberCount);
			// the mini-games, and their tweens of the kind the editor picked: the tap sign swings, the chick and the duck come in, the duck's scream pops
			if (path == LittleGamePanel.Name)
			{
				LittleGamePanel panel = prefab.GetComponent<LittleGamePanel>();
				panel.LittleGames = LittleGames.Select(t => (LittleGameBase)Resources.Load<GameObject>("UGuiPrefabs/LittleGameUI/" + t.Name).GetComponent(t)).ToList();
				panel.TapTween = panel.TapImage.gameObject.AddComponent<TweenRotation>();
			}
			if (path == LittleGameChick.Name)
				prefab.GetComponent<LittleGameChick>().ChickPosTween = prefab.GetComponent<LittleGameChick>().ChickObject.AddComponent<TweenPosition>();
			if (path == LittleGameScreamDuck.Name)
			{
				LittleGameScreamDuck duck = prefab.GetComponent<LittleGameScreamDuck>();
				duck.DuckPositionTween = duck.DuckImage.gameObject.AddComponent<TweenPosition>();
				duck.AAAATween = duck.AAAAImage.gameObject.AddComponent<TweenScale>();
			}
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
			if (path == PvpPreparePanel.Name)
				Slots(prefab.GetComponent<PvpPreparePanel>().BattleTeam, BattleTeamData.MemberCount);
			if (path == StaffListPanel.Name)
			{
				// the staff on the stage, each with its hidden chat bubble; the pet does not count towards the thanks
				StaffListPanel staff = prefab.GetComponent<StaffListPanel>();
				foreach (string name in StaffNames)
				{
					GameObject character = Placeholders.Create(name, staff.transform);
					staff.TotalCharactors.Add(character.AddComponent<SkeletonAnimation>().GetComponent<MeshRenderer>());
					GameObject chat = Placeholders.Create("ImageChat", character.transform);
					chat.AddComponent<Image>();
					staff.TotalChats.Add(chat.AddComponent<Canvas>());
					chat.SetActive(false);
				}
			}
			if (path == PraisePanel.Name)
			{
				// the praise bar's steps, each with its check, prize and effect
				PraisePanel praise = prefab.GetComponent<PraisePanel>();
				praise.Steps = Enumerable.Range(1, PraiseSteps).ToList();
				Slots(praise, PraiseSteps);
				praise.FocusEffects.ForEach(e => e.DefaultSpeed = Scenes.FocusEffectSpeed);
			}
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
