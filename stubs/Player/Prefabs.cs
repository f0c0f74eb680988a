// What the prefabs that the game loads from Resources hold, as the editor made them, where the code reads their contents:
// the adventure map's places, each map's event objects, the parts of the battle panels, the stage map and the PvP team, the
// battle's mini-games, the tabbed panels' page buttons, the backpack's pages, the friend list's rows, the friend room's
// decorations, the fragment page's skills and training rises, the staff list's characters, the praise bar's steps, the
// helper list's frame, the pause panel's stars, the pet panel's chat, the team toggles' wiring,
// the renew bus's listeners, the focus effects' speed, the quest tracker's empty text, the parts kept off (the lists' row
// templates) and the parts inside their holders, the park's door, the teleport panel's exit text and the explore objects' lottery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UGui;
using UnityEditor.Events;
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
		/// <summary>The event objects of each map's event group ("event/Event_" + map) with their event ids and their places along the map
		/// (the camera starts at 0 and shows 11.36 to either side).</summary>
		static readonly (string map, string name, string eventId, float x)[] EventObjs = { ("1", "Npc3", "3", 3), ("1", "Npc2", "101011", 14),
			("1", "Npc4", "101012", -16), ("1", "Npc5", "101013", 26), ("1", "Npc6", "101014", -6), ("2", "Npc1", "4", 4), ("2", "Npc2", "102011", 18) };
		/// <summary>The lottery event of the explore objects (event/ExpoleEventObject) that each map holds for its day's chances.</summary>
		const string LotteryEventId = "700001";
		/// <summary>The park's door (an EventTeleport) and the room it leads to, beyond the park's right end, with the room's half width.</summary>
		const float DoorX = -28, RoomX = 60, RoomHalfWidth = 5;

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
		/// <summary>The pet panel's chat shows as long as a pet's own chat bubble (PetChatUI.ShowChatSeconds).</summary>
		const float PetChatSeconds = 3;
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
				team.TeamToggles.ForEach(t => UnityEventTools.AddPersistentListener(t.onValueChanged, team.OnToggleValueChanged));
				// the fragments' hint on the page button, and the fragment page's list, follow the renew bus
				CharacterInfoPanel panel = prefab.GetComponent<CharacterInfoPanel>();
				Scenes.Listen(panel, E_OwnerKind.CharacterFragment, panel.OnRenewCharacterFragment);
				Scenes.Listen(panel.FragmentPage, E_OwnerKind.CharacterFragment, panel.FragmentPage.OnRenewFragment);
				// the fragment page's character: its three talents, and a rise shown for each training action
				CharacterFragmentInfoUI info = prefab.GetComponent<CharacterInfoPanel>().FragmentPage.InfoUi;
				info.SkillIconList = Scenes.Parts<SkillIcon>(info, "SkillIcon", 3);
				info.Upgrades = Scenes.Parts<CharacterFragmentUpgradeUI>(info, "Upgrade", Enum.GetValues(typeof(ETrainingAction)).Length);
			}
			if (path == BattleVictoryPanel.Name)
				Slots(prefab.GetComponent<BattleVictoryPanel>().VictoryUI, StarCount);
			if (path == BattlePausePanel.Name)
			{
				// the battle's stars, and the stage's star conditions with their stars
				BattlePausePanel pause = prefab.GetComponent<BattlePausePanel>();
				Slots(pause, StarCount);
				Slots(pause.ConditionUI, StarCount);
			}
			if (path == GameQuestHintPanel.Name)
			{
				// the tracker page's empty text is the panel's, which the panel words and the page shows
				GameQuestHintPanel hint = prefab.GetComponent<GameQuestHintPanel>();
				Object.DestroyImmediate(hint.TrackPage.EmptyInfoText.gameObject);
				hint.TrackPage.EmptyInfoText = hint.EmptyInfoText;
			}
			if (path == PetInteractivePanel.Name)
				prefab.GetComponent<PetInteractivePanel>().ShowChatSeconds = PetChatSeconds;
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
			}
			Throughout(prefab);
			// an event object finds the scene's parts itself: it holds only its EventObj
			foreach (var obj in EventObjs.Where(o => path == "event/Event_" + o.map))
				Place(obj.name, prefab, obj.x).AddComponent<EventObj>().EventIDs.Add(obj.eventId);
			if (path == "event/ExpoleEventObject")
				Place("ExpoleEvent", prefab, 0).AddComponent<EventObj>().EventIDs.Add(LotteryEventId);
			if (path == "event/Event_1")
			{
				// the park's door: a teleport into the room, where the team stands and the camera keeps to the room
				EventTeleport door = Place("Door", prefab, DoorX).AddComponent<EventTeleport>();
				door.TeleportId = 1;
				door.TeleportTraget = door.AvatarTran = Place("Room", prefab, RoomX).transform;
				door.CameraRange = new Vector2(RoomX - RoomHalfWidth, RoomX + RoomHalfWidth);
			}
			// the teleport panel's exit text where a door names none
			if (path == EventTeleportPanel.Name)
				prefab.GetComponent<EventTeleportPanel>().DefaultExitText = "EventTeleportPanel_ExitText";
		}

		/// <summary>The parts that the editor keeps switched off, each by its owner and field: the row templates that the game copies into
		/// its lists (GetComponentsInChildren(template, count), AddComponentInChildren, Instantiate) and the templates it declares and never
		/// shows; and the parts that the game switches on itself (the badges, the mascot's bubbles, the victory's item list). A list that
		/// holds its template as its first row (the stage map's, the recipe trees' levels, the room's pets) is not among them, nor the
		/// leader's view, which shows itself.</summary>
		static readonly HashSet<string> Off = new HashSet<string>
		{
			"AchievementInfoPanel.AchievementPrefab", "ActivityBattleChapterUI.ChapterBarPrefab", "ActivityBattleStageUI.StageBarPrefab",
			"ActivityRankPanel.RankInfoPrefab", "AlbumChapterUnit.StoryUnit", "AlbumCharEnemyPage.IconTemplate", "AlbumCharPetPage.IconTemplate",
			"AlbumComboDetail.IconPrefab", "AlbumComboDetail.IconTemplate", "AlbumComboList.ComboUnit", "AlbumComboUnit.IconTemplate",
			"AlbumStoryPage.ChapterUnit", "AnnounceBoardPanel.AnnouncePrefab", "AnnouncePanel.AnnouncePrefab", "BaseBackpackPage.IconPrefab",
			"BattleGiftGrid.IconPrefab", "CharacterCosplayList.IconPrefab", "CharacterFragmentListUI.IconPrefab", "CharacterListUI.IconPrefab",
			"CosplayShopIconList.IconPrefab", "DailyInfoPanel.DailyPrefab", "DailyLoginRewardPanel.DailyRewardInfoPrefab", "DecorationPanel.ItemPrefab",
			"DespatchMissionUnit.IconTemplate", "DespatchPanel.GeneralDespatchPrefab", "GeneralDespatchInfo.IconTemplate",
			"DrawingGiftPage.GiftBoxObject", "RewardPage.GiftBoxObject", "EquipEvolutionFormulaListUI.PrefabIcon",
			"EquipEvolutionMaterialListUI.PrefabIcon", "EventPanel.LeftHintInfoPrefab", "EventPanel.RightHintInfoPrefab",
			"FriendIconListUI.IconPrefab", "FriendInteractivePanel.GeneralFriendPrefab", "FriendPetRoomPanel.PrefabButtonEvent",
			"FriendPetRoomPanel.PrefabPlaceHolder", "GachaDetailPanel.GachaDetailPrefab", "GachaResultMulti.ResultRowPrefab",
			"GachaResultRow.ResultIconPrefab", "GashaponPanel.GashaponPrefab", "GeneralIconListUI.IconPrefab", "GuildCreatePanel.ColorIcon",
			"GuildCreatePanel.FlagIcon", "GuildItemPage.ItemIcon", "GuildItemPage.RewardIcon", "GuildJoinPage.MemberIcon",
			"GuildMemberPage.MemberIcon", "GuildSearchPage.GuildIcon", "ImageBackground.ImageTarget", "InvestPanel.InvestIcon",
			"LanguagePanel.IconPrefab", "LittleGameScreamDuck.Emoji", "MailBoxPanel.MailBoxPrefab", "MainBoardUI.PageButtonPrefab",
			"MyFriendPage.GeneralFriendPrefab", "NoticeFriendPage.GeneralFriendPrefab", "SearchFriendPage.GeneralFriendPrefab",
			"PetTeamUI.SlotUiPrefab", "PrepareItemGrid.ItemUnitObject", "PvpOpponentList.OpponentUnit", "PvpOpponentUnit.AvatarIcon",
			"PvpRankIcon.Icon", "PvpRankboardPanel.RankIcon", "QuestTrackerPage.QuestTrackerInfoPrefab", "RecipeIcon.EmptyPrefab",
			"RewardIconList.IconPrefab", "ShopGoodIconList.IconPrefab", "ShopProductIconList.IconPrefab", "SkillInfoUI.SkillIconPrefab",
			"TeamUI.SlotPrefab", "VictoryPage.IconObject", "VsFightingOpponent.AvatarIcon",
			"RecipesPanel.PrefabTree", "MainBattleChapterUI.ChapterBarPrefab", "PrepareItemPanel.UnitIcon", "ToyPlaceManager.PrefabPlaceHolder",
			"TeamMembers.UIButtonPrefab", "MixItemPanel.IconPrefab", "MyFriendPage.UnitIcon", "FloatTextCache.TextPrefab",
			"DockPanel.RightNotifyImage", "DockPanel.DespatchNotifyImage", "MainGameRemind.ChatObject", "MainGameRemind.ExpObject",
			"BattleVictoryPanel.PlayerPackagePage"
		};

		/// <summary>The parts that the editor put inside a holder, by the holder's owner and field, where the game switches only the holder:
		/// the badges' counts, the chat bubbles' texts, the timer reward's time, the reward page's drop count, a team slot's character's
		/// and equip's parts, the victory's item list's sort bar.</summary>
		static readonly Dictionary<string, string[]> Inside = new Dictionary<string, string[]>
		{
			["MainGameBasePanel.NewNotifyImage"] = new[] { "NewNotifyText" }, ["DockPanel.RightNotifyImage"] = new[] { "RightNotifyText" },
			["DockPanel.DespatchNotifyImage"] = new[] { "DespatchNotifyText" }, ["MainGameRemind.ChatObject"] = new[] { "TextChat" },
			["PetInteractivePanel.ChatObject"] = new[] { "TextChat" }, ["TimerRewardUI.ButtonTimerReward"] = new[] { "TextTime" },
			["RewardPage.BagTran"] = new[] { "DropCountText" }, ["BattleVictoryPanel.PlayerPackagePage"] = new[] { "PlayerPackageSort" },
			["TeamSlotUI.CharacterProperty"] = new[] { "ImageCharacter", "TextCharacterLevel", "FeatureIcon", "PropertyIcon", "MoodIcon" },
			["TeamSlotUI.EquipProperty"] = new[] { "EquipRandomQualityIcon", "ImageEquip", "TextEquipLevel", "TextEquipEmpty" }
		};

		/// <summary>What the editor set throughout a prefab or a scene's canvas: the renew bus's listeners, each focus effect's speed (the
		/// explore count's, the victory's stars', the gifts' ...), the parts inside their holders and the parts kept off.</summary>
		internal static void Throughout(GameObject root)
		{
			Scenes.Listeners(root);
			foreach (FocusEffectUI effect in root.GetComponentsInChildren<FocusEffectUI>(true))
				effect.DefaultSpeed = Scenes.FocusEffectSpeed;
			foreach (MonoBehaviour owner in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (FieldInfo f in owner.GetType().GetFields())
				{
					string name = f.DeclaringType.Name + "." + f.Name;
					if (Inside.TryGetValue(name, out string[] parts))
						foreach (string part in parts)
							Part(owner.GetType().GetField(part).GetValue(owner)).transform.SetParent(Part(f.GetValue(owner)).transform, false);
					if (Off.Contains(name))
						Part(f.GetValue(owner)).SetActive(false);
				}
		}

		static GameObject Part(object part) { return part as GameObject ?? ((Component)part).gameObject; }

		/// <summary>An object that the editor placed in a prefab, that far along the map.</summary>
		static GameObject Place(string name, GameObject prefab, float x)
		{
			var go = new GameObject(name);
			go.transform.SetParent(prefab.transform);
			go.transform.localPosition = new Vector3(x, 0, 0);
			return go;
		}
	}
}
