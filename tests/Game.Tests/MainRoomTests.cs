/*
 * xUnit tests that drive the game's main room through text commands against an in-process
 * GameServer.Server. xUnit builds a new instance for each test, so each test starts from a new
 * first sign-in. The constructor starts the server, hooks Unity's log so that logged exceptions
 * are collected, runs the first sign-in and checks that startup threw nothing. Tests pass "send",
 * "click", "type" and "wait" commands to Run and match element names and quoted texts in the
 * "screen" dump. Dispose unhooks the log, stops the server and clears the day shift that one test
 * sets.
 */
using System;
using System.Collections.Generic;
using Player;
using UGui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The main room's jobs as a player reaches them after the first sign-in, with the server stand-in in-process.</summary>
	public class MainRoomTests : IDisposable
	{
		readonly GameServer.Server server = new GameServer.Server();
		/// <summary>
		/// Messages of logged exceptions. The list is never cleared, so a single exception fails
		/// every later Run in the same test.
		/// </summary>
		readonly List<string> errors = new List<string>();
		/// <summary>
		/// Reassigned when a test restarts the game with StartTests.Start.
		/// </summary>
		Host host;

		public MainRoomTests()
		{
			// The server is started before FirstRun connects to its Address.
			server.Start(0);
			// Subscribes before the first sign-in so that exceptions thrown during it are caught
			// too.
			Application.logMessageReceived += OnLog;
			host = StartTests.FirstRun(server.Address);
			// Called with no commands, Run only checks the collected errors and reads the screen.
			Run();
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			server.Stop();
			// Later is static, so clearing it keeps one test's day shift from reaching the next
			// test.
			GameServer.Server.Later = default;
		}

		void OnLog(string message, string stack, LogType type)
		{
			// Only LogType.Exception is collected; logged errors and warnings do not fail a test.
			if (type == LogType.Exception)
				errors.Add(message);
		}

		/// <summary>Runs the commands, then checks that nothing threw; returns the screen.</summary>
		string Run(params string[] commands)
		{
			foreach (string command in commands)
				Assert.Null(host.Execute(command));
			// The failure message lists every collected exception, one per line.
			Assert.True(errors.Count == 0, string.Join("\n", errors));
			return host.Execute("screen");
		}

		/// <summary>The pets of the gacha's lottery (Lottery.bytes row 1).</summary>
		static readonly int[] LotteryPets = { 11002, 11003 };

		[Fact]
		public void GachaDrawGivesAPetAndShowsIt()
		{
			// A single draw takes the 1000 coins every test starts with down to 900, so it costs
			// 100.
			string screen = Run("send MainGameBasePanel OnButtonCapsuleToyClicked", "wait 1",
				"send GashaponPanel(Clone) OnButtonSingleShotClicked Container/GashaponPrefab(Clone)", "wait 1", "click ButtonOK", "wait 3");
			// The predicate form passes when at least one lottery pet's name appears in the dump.
			Assert.Contains(LotteryPets, id => screen.Contains("TextName \"" + ManagerData.GameData.GetCharacter(id).Name + "\""));
			Assert.Contains("CountCoinUi \"900\"", screen);
		}

		[Fact]
		public void ATenDrawGivesTenPetsOfItsLotteryForItsPrice()
		{
			string screen = Run("send MainGameBasePanel OnButtonCapsuleToyClicked", "wait 1",
				"send GashaponPanel(Clone) OnButtonMultiShotClicked Container/GashaponPrefab(Clone)", "wait 1", "click ButtonOK", "wait 3");
			// Ten draws take 1000 coins to 100, a price of 900 rather than ten single draws at 100
			// each.
			Assert.Contains("CountCoinUi \"100\"", screen);
			int shown = 0;
			foreach (int id in LotteryPets)
			{
				// Counts each pet's name in the dump, so drawing the same pet twice counts twice.
				int drawn = System.Text.RegularExpressions.Regex.Matches(screen, "TextName \"" + ManagerData.GameData.GetCharacter(id).Name + "\"").Count;
				// each pet drawn is held
				Assert.True(drawn == 0 || ManagerSave.Player.FindCharacter(id) != null);
				shown += drawn;
			}
			// All ten shown names must belong to the lottery's two pets.
			Assert.Equal(10, shown);
		}

		[Fact]
		public void TheShopRefusesAPackThePlayerCantPay()
		{
			// The steps are joined with "|" so they can be split into commands and chained with
			// the reward confirm.
			const string buy = "send ShopPanel(Clone) OnProductIconClicked IconList/Container/IconPrefab_0|wait 1|send ShopGoodsPanel(Clone) OnButtonBuyClicked|wait 2";
			Run("send InspectPanel OnButtonCoinClicked", "wait 1");
			// One pack costs 10 crystals and gives 1000 coins. Ten buys take the crystals from 100
			// to 0 and the coins from 1000 to 11000.
			for (int i = 0; i < 10; i++)
				Run((buy + "|send RewardPanel(Clone) OnButtonConfirmClicked|wait 1").Split('|'));
			// The eleventh buy runs without the confirm step, because no reward panel should open.
			string screen = Run(buy.Split('|'));
			Assert.DoesNotContain("RewardPanel", screen);
			Assert.Contains("CountCoinUi \"11000\"", screen);
			Assert.Contains("CountCrystalUi \"0\"", screen);
		}

		[Fact]
		public void ShopSellsTheCoinPackForCrystals()
		{
			string screen = Run("send InspectPanel OnButtonCoinClicked", "wait 1", "send ShopPanel(Clone) OnProductIconClicked IconList/Container/IconPrefab_0", "wait 1",
				"send ShopGoodsPanel(Clone) OnButtonBuyClicked", "wait 2");
			// One pack: coins go from 1000 to 2000 and crystals from 100 to 90.
			Assert.Contains("TextCount \"x1000\"", screen);
			Assert.Contains("CountCoinUi \"2000\"", screen);
			Assert.Contains("CountCrystalUi \"90\"", screen);
		}

		[Fact]
		public void AnInAppPurchaseFailsUnpaid()
		{
			// the coin packs' page, chosen before the store's menu came, shows none of its crystals
			Assert.DoesNotContain("一袋水晶", Run("send InspectPanel OnButtonCrystalClicked",
				"send ShopPanel(Clone) SetDefaultPage " + (int)ShopPanel.EShopPage.CoinPackage, "wait 2"));
			// The purchase is not paid for, so the balance stays at the starting 100 crystals on
			// screen and in the save.
			string screen = Run("send ShopPanel(Clone) SetDefaultPage " + (int)ShopPanel.EShopPage.Crystal, "wait 1", "send ShopPanel(Clone) OnProductIconClicked IconList/Container/IconPrefab_0", "wait 2");
			Assert.Contains("TextName \"一袋水晶\"", screen);
			Assert.Contains("CountCrystalUi \"100\"", screen);
			Assert.Equal(100, ManagerSave.Player.PlayerCrystal);
		}

		[Fact]
		public void MailboxGivesAMailsGift()
		{
			// The mail gives 100 coins, taking 1000 to 1100, and mail 1 leaves the save.
			string screen = Run("send DockPanel OnButtonMailboxClicked", "wait 2", "send MailBoxPrefab(Clone) OnButtonGotMailClicked", "wait 3");
			Assert.Contains("TextCount \"x100\"", screen);
			Assert.Contains("CountCoinUi \"1100\"", screen);
			Assert.DoesNotContain(ManagerSave.Player.Mails, m => m.MailID == 1);
		}

		[Fact]
		public void TheAchievementListsStartUndoneAndGoTo()
		{
			// a new player has won nothing yet: 初次勝利 is not done, its badge off
			Assert.DoesNotContain("NotifyImage0", Run());
			string screen = Run("send DockPanel OnButtonAchievemntClicked", "wait 2");
			// The first win's progress reads 0 of 1 steps.
			Assert.Contains("ProcessStepText \"0 / 1\"", screen);

			screen = Run("send AchievementInfoPanel(Clone) OnCloseButtonClicked", "send DockPanel OnButtonDailyAchievemntClicked", "wait 2");
			Assert.Contains("AchievementTitle \"餵食夥伴\"", screen);
			// The "go to" button closes the daily panel and moves the base to its right room.
			screen = Run("send DailyInfoPanel(Clone) OnGotoButtonClick DailyPrefab(Clone)", "wait 3");
			Assert.DoesNotContain("DailyInfoPanel", screen);
			Assert.Equal(MainGameBasePanel.EBaseRoom.Right, MainGameBasePanel.Instance.Room);
		}

		[Fact]
		public void CharacterInfoTakesOffAndPutsOnTheEquipAndShowsTheDetail()
		{
			// Each run toggles the equip, so the first run takes it off pet 11001 and the second
			// puts it back on.
			const string equip = "send CharacterPage OnButtonEquipmentClicked|wait 1|send EquipmentPanel(Clone) OnIconClicked GeneralIconListUi/Container/IconPrefab_0|send EquipmentPanel(Clone) OnButtonConfirmClicked|wait 2";
			Run("send InspectPanel OnButtonHeadClicked", "wait 2");
			Run(equip.Split('|'));
			Assert.False(ManagerSave.Player.FindCharacter(11001).IsEquiped);
			Run(equip.Split('|'));
			Assert.True(ManagerSave.Player.FindCharacter(11001).IsEquiped);
			string screen = Run("send CharacterPage OnButtonDetailClicked", "wait 2");
			Assert.Contains("CharacterDetailPanel", screen);
			Assert.Contains("TextName \"" + ManagerData.GameData.GetCharacter(11001).Name + "\"", screen);
		}

		[Fact]
		public void DecorationIsBoughtAndApplied()
		{
			string screen = Run("send DockPanel OnButtonPetRoomClicked", "wait 2", "send DecorationPanel(Clone) OnDecorationItemClicked ItemContainer/ItemPrefab(Clone)#1",
				"wait 1", "send DecorationPanel(Clone) OnButtonBuyClicked", "wait 1", "click ButtonOK", "wait 3", "send DecorationPanel(Clone) Close", "wait 1");
			Assert.Contains("CountCoinUi \"900\"", screen);
			Assert.Contains(10001, ManagerSave.Player.Decorations);
			Assert.Equal(10001, ManagerSave.Player.ApplyDecorations[0]);
			// The shown sprite's name ends with the bought decoration's ID.
			Assert.EndsWith("D10001", MainGameBasePanel.Instance.DecorationManager.ImageDecorations[0].sprite.name);
		}

		[Fact]
		public void APetInTheRoomIsFedAndWalked()
		{
			// One feed takes the feed count shown to 4, and one walk takes the walk count to 4.
			string screen = Run("send PetInBase_11001 OnButtonPetClicked", "wait 1", "send PetInteractivePanel(Clone) OnFeedClicked", "wait 3");
			Assert.Contains("TextFeedCount \"4\"", screen);
			screen = Run("send PetInteractivePanel(Clone) OnWalkClicked", "wait 3");
			Assert.Contains("TextWalkCount \"4\"", screen);
			Assert.Contains("TextName \"" + ManagerData.GameData.GetCharacter(11001).Name + "\"", screen);
			screen = Run("send WalkShowPanel(Clone) OnButtonCloseClicked", "wait 3");
			// The walk pays 20 coins, taking 1000 to 1020.
			Assert.Contains("TextCount \"x20\"", screen);
			Assert.Contains("CountCoinUi \"1020\"", screen);
			// the feeding finished the day's 餵食夥伴: its gift is taken once
			const string take = "send DailyInfoPanel(Clone) OnGotDailyButtonClick DailyPrefab(Clone)";
			// The feed completed the daily task, so it reads 1 of 1.
			Assert.Contains("ProcessStepText \"1 / 1\"", Run("send RewardPanel(Clone) OnButtonConfirmClicked", "send DockPanel OnButtonDailyAchievemntClicked", "wait 2"));
			// The daily gift adds 50 coins, taking 1020 to 1070. Taking it a second time leaves
			// 1070.
			Assert.Contains("CountCoinUi \"1070\"", Run(take, "wait 3"));
			Assert.Contains("CountCoinUi \"1070\"", Run("send RewardPanel(Clone) OnButtonConfirmClicked", take, "wait 3"));
			// a restart the same day keeps the count and when it comes back; the next day's first sign-in gives it back
			host = StartTests.Start(server.Address, host.DataPath);
			Run("wait 1", "click GuestTapStartButton", "wait 5");
			Assert.Equal(4, ManagerSave.Player.InteractiveData.FeedCount);
			Assert.True(ManagerSave.Player.InteractiveData.LeftSeconds > 0);
			// Moves the server's clock one day ahead for the next sign-in.
			GameServer.Server.Later = TimeSpan.FromDays(1);
			host = StartTests.Start(server.Address, host.DataPath);
			Run("wait 1", "click GuestTapStartButton", "wait 5");
			// On the new day the feed count shown is 5 again.
			Assert.Contains("TextFeedCount \"5\"", Run("send PetInBase_11001 OnButtonPetClicked", "wait 1"));
		}

		[Fact]
		public void APetChatsForAWhile()
		{
			string screen = Run("send PetInBase_11001 OnButtonPetClicked", "wait 1", "send PetInteractivePanel(Clone) OnChatClicked", "wait 1");
			// Expects a ChatObject whose next indented line is a non-empty TextChat.
			Assert.Matches("ChatObject\n\\s+TextChat \"[^\"]+\"", screen);
			Assert.DoesNotContain("ChatObject", Run("wait 3"));
		}

		[Fact]
		public void TheMascotRemindsOfTheUnreadMail()
		{
			Assert.Contains("TextChat \"有新的信件喔！\"", Run("send Chocoremind OnShowButtonClick", "wait 1"));
		}

		/// <summary>A tabbed panel's page button pressed: its page shown.</summary>
		static string Page(string panel, int page)
		{
			// Page("ShopPanel", 2) gives "send ShopPanel(Clone)/MainBoardUiPrefab
			// OnPageButtonClicked PageButtonRoot/_2".
			return "send " + panel + "(Clone)/MainBoardUiPrefab OnPageButtonClicked PageButtonRoot/_" + page;
		}

		[Fact]
		public void TheTabbedPanelsTurnTheirPages()
		{
			string screen = Run("send InspectPanel OnButtonCoinClicked", "wait 1", Page("ShopPanel", (int)ShopPanel.EShopPage.Crystal), "wait 1");
			// The crystal page shows the crystal pack and not the coin pack.
			Assert.Contains("TextName \"一袋水晶\"", screen);
			Assert.DoesNotContain("TextName \"一袋金幣\"", screen);
			screen = Run("send ShopPanel(Clone) Close", "send DockPanel OnButtonPetRoomClicked", "wait 2", Page("DecorationPanel", (int)EDecoration.Floor), "wait 1");
			Assert.Contains("TitleLocalize \"Floor\"", screen);
			// The panel's CurrentPage follows the page button that was pressed.
			Assert.Equal((int)EDecoration.Floor, CanvasControl.Instance.FindPanel<DecorationPanel>().CurrentPage);
		}

		/// <summary>Selling waits for the mixing and equipment lessons: those, then the backpack.</summary>
		void OpenTheBackpackToSell()
		{
			LearnTheFirstRecipe();
			// Closes the recipe book, clears the mix tutorial and then the equip reform tutorial,
			// and only then opens the backpack.
			Run("send RecipesPanel(Clone) Close", "send MainGameBasePanel OnButtonMixClicked", "wait 2", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"send MixItemPanel(Clone) OnButtonCloseClicked", "send MainGameBasePanel OnButtonEquipReformClicked", "wait 2", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"send EquipReformPanel(Clone) OnButtonCloseClicked", "send DockPanel OnButtonBackpackClicked", "wait 2");
		}

		[Fact]
		public void TheBackpackSellsAMaterialAndAnItem()
		{
			OpenTheBackpackToSell();
			// Three OK clicks in a row, with waits, finish one sale.
			const string sell = "send BackpackPanel(Clone) OnButtonSellClicked|wait 1|click ButtonOK|wait 1|click ButtonOK|wait 3|click ButtonOK|wait 1";
			string screen = Run((Page("BackpackPanel", (int)BackpackPanel.eBackpackPage.Material) + "|" + sell).Split('|'));
			// The material sells for 5 coins, taking 1000 to 1005, and leaves 4 of material 1001.
			Assert.Contains("CountCoinUi \"1005\"", screen);
			Assert.Equal(4, ManagerSave.Player.FindMaterialCount(1001));
			screen = Run((Page("BackpackPanel", (int)BackpackPanel.eBackpackPage.Item) + "|" + sell).Split('|'));
			// The item sells for 10 coins, taking 1005 to 1015, and leaves 2 of item 1001.
			Assert.Contains("CountCoinUi \"1015\"", screen);
			Assert.Equal(2, ManagerSave.Player.FindItemCount(1001));
		}

		[Fact]
		public void TheBackpackSellsEquipsTogether()
		{
			OpenTheBackpackToSell();
			string screen = Run(Page("BackpackPanel", (int)BackpackPanel.eBackpackPage.Equip), "wait 1", "send BackpackPanel(Clone) OnButtonMultiSellModeClicked",
				"click Icon_unitEquip_1/ButtonIcon", "click Icon_unitEquip_2/ButtonIcon", "wait 1");
			// Two equips are picked for a total price of 100.
			Assert.Contains("TextTotalPrice \"100\"", screen);
			Assert.Contains("TextCount \"2/10\"", screen);
			screen = Run("send BackpackPanel(Clone) OnButtonMultiSellClicked", "wait 1", "click ButtonOK", "wait 3", "click ButtonOK", "wait 1");
			// Selling them takes 1000 coins to 1100 and leaves only equip "e11001".
			Assert.Contains("CountCoinUi \"1100\"", screen);
			Assert.Equal(new[] { "e11001" }, ManagerSave.Player.Equips.ConvertAll(e => e.UUID));
		}

		[Fact]
		public void AToyIsPlacedFromTheBackpackAndCollected()
		{
			Run("send ToyPlaceManager OnPlaceHolderClicked ToyPlaceHolder0", "wait 2", "click BackpackPanel(Clone)/ButtonFunc", "wait 2");
			// Placing the toy marks the shop item as slotted and gives slot 0 a buff waiting to be
			// collected.
			Assert.True(ManagerSave.Player.ShopItems[0].IsInToySlot);
			Assert.Equal(ZalviMex.NetworkData.E_ToyStatus.Collect, ManagerSave.Player.Buffs.GetToyBuff(0).ToyStatus);
			string screen = Run("send ToyPlaceManager OnToyInBaseClicked ToyPlaceHolder0", "wait 3");
			// Collecting gives 10 coins, taking 1000 to 1010, and clears the slot's buff.
			Assert.Contains("CountCoinUi \"1010\"", screen);
			Assert.Null(ManagerSave.Player.Buffs.GetToyBuff(0));
		}

		[Fact]
		public void APlacedToysOptionsRechargeFinishReplaceAndRemoveIt()
		{
			// The option prefix ends with a space, so each use appends the panel method's name.
			const string collect = "send ToyPlaceManager OnToyInBaseClicked ToyPlaceHolder0|wait 3", option = "send ToyPlaceManager OnToyInBaseClicked ToyPlaceHolder0|wait 1|send ToyOptionPanel(Clone) ";
			ToyPlaceHolder place = MainGameBasePanel.Instance.ToyPlaceManager.ToyPlaceHolders[0];
			Run(("send ToyPlaceManager OnPlaceHolderClicked ToyPlaceHolder0|wait 2|click BackpackPanel(Clone)/ButtonFunc|wait 2|" + collect).Split('|'));
			// After the collect (1010 coins), the first option costs 10 coins, taking 1010 to
			// 1000, and the toy works again.
			string screen = Run((option + "OnButtonOptionClicked|wait 1|click ButtonOK|wait 2").Split('|'));
			Assert.Contains("CountCoinUi \"1000\"", screen);
			Assert.Equal(ZalviMex.NetworkData.E_ToyStatus.Working, ManagerSave.Player.Buffs.GetToyBuff(0).ToyStatus);
			// The second option pays 30 crystals (100 to 70) and collects the toy's 10 coins (1000
			// to 1010).
			screen = Run((option + "OnButtonOptionClicked|wait 1|click ButtonOK|wait 3").Split('|'));
			Assert.Contains("CountCrystalUi \"70\"", screen);
			Assert.Contains("CountCoinUi \"1010\"", screen);
			Run((option + "OnButtonReplaceClicked|wait 2|click BackpackPanel(Clone)/ButtonFunc|wait 2").Split('|'));
			// After the replace, the slot holds shop item 2.
			Assert.Equal(2, place.ShopItem.DataID);
			// The toy is collected before it is removed. Afterwards the slot is empty and no shop
			// item is marked as slotted.
			Run((collect + "|" + option + "OnButtonRemoveClicked|wait 2").Split('|'));
			Assert.Null(place.ShopItem);
			Assert.DoesNotContain(ManagerSave.Player.ShopItems, t => t.IsInToySlot);
		}

		[Fact]
		public void TheDocksTimerRewardIsTakenInItsHours()
		{
			Assert.Contains("ButtonTimerReward [button]", Run("wait 1"));
			string screen = Run("send TimerRewardUi OnButtonTimerRewardClicked", "wait 3");
			// The timed reward pays 50 coins, taking 1000 to 1050.
			Assert.Contains("TextCount \"x50\"", screen);
			Assert.Contains("CountCoinUi \"1050\"", screen);
			// the button goes, with its hours
			screen = Run("wait 1");
			Assert.DoesNotContain("ButtonTimerReward", screen);
			Assert.DoesNotContain("TextTime", screen);
		}

		[Fact]
		public void TheStaffCreditsThankTheirTapper()
		{
			string screen = Run("send DockPanel OnButtonOptionSettingClicked", "wait 1", "send SystemPanel(Clone) OnStaffButtonClicked", "wait 1",
				"send StaffListPanel(Clone) OnCharactorButtonClicked CharSam/ImageChat", "wait 1");
			Assert.Matches("CharSam\\s+ImageChat", screen);
			Assert.Contains("TextMessage \"StaffListPanel_Thankyou\"", screen);
			// The tapped staff character shows skin "50004".
			Assert.Equal("50004", Host.Find("CharSam").GetComponent<SkeletonAnimation>().initialSkinName);
			// The chat bubble closes on its own within two seconds.
			Assert.DoesNotContain("ImageChat", Run("wait 2"));
		}

		[Fact]
		public void TheBannerCarouselTurnsAndItsBannerOpensTheAnnouncement()
		{
			// Waits past the carousel's five-second turn.
			Run("wait 5.5");
			// after five seconds the banners move on by one
			GameObject banners = Host.Find("AnnouncePageContainer");
			// After one turn, the container sits one cell width to the left.
			Assert.Equal(-banners.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize.x, banners.GetComponent<RectTransform>().anchoredPosition.x);
			string screen = Run("send AnnouncePrefab(Clone) onButtonClick AnnouncePrefab(Clone)", "wait 2");
			Assert.Contains("AnnounceTitleText \"歡迎\"", screen);
		}

		[Fact]
		public void TheSecondTeamIsChosenGivenAPetAndKept()
		{
			string screen = Run("send InspectPanel OnButtonHeadClicked", "wait 2", Page("CharacterInfoPanel", (int)ECharacterInfoPage.TeamUp), "wait 1",
				"send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"click TeamToggle1", "send BattleTeamPage OnSlotUiClicked Slots/SlotPrefab_1",
				"send BattleTeamPage OnCharacterIconClicked Container/IconPrefab_1", "wait 1", "send CharacterInfoPanel(Clone) Close", "wait 3");
			// The second toggle selects team index 1, with pets 11001 and 12001 and two empty
			// slots.
			Assert.Equal(1, ManagerSave.Player.PlayerTeams.team_index);
			Assert.Equal(new List<int> { 11001, 12001, 0, 0 }, ManagerSave.Player.PlayerTeams.CurrentTeam.members);
			// Pet 12001 of the chosen team now stands in the room, and pet 13001 does not.
			Assert.Contains("PetInBase_12001", screen);
			Assert.DoesNotContain("PetInBase_13001", screen);
		}

		[Fact]
		public void TheAlbumGivesACombosPrizeAndTurnsToTheStories()
		{
			string screen = Run("send MainGameBasePanel OnButtonAlbumClicked", "wait 2", "send ComboPage OnGetPrizeClick DetailPage", "wait 3");
			// The combo prize pays 100 coins, taking 1000 to 1100, and sets album combo flag 1.
			Assert.Contains("CountCoinUi \"1100\"", screen);
			Assert.True(ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, 1));
			// the room's album badge goes with its count
			Assert.DoesNotContain("NewNotifyText", screen);
			screen = Run("send RewardPanel(Clone) OnButtonConfirmClicked", Page("AlbumPanel", (int)AlbumPanel.eAlbumPage.Story), "wait 1");
			Assert.Contains("StoryPage", screen);
			Assert.DoesNotContain("ComboPage", screen);
		}

		[Fact]
		public void TheShopsCostumeIsPreviewedBoughtAndWorn()
		{
			string screen = Run("send InspectPanel OnButtonCoinClicked", "wait 1", Page("ShopPanel", (int)ShopPanel.EShopPage.Cosplay), "wait 1",
				"send ShopPanel(Clone) OnProductIconClicked IconList/Container/IconPrefab_0", "wait 2");
			Assert.Contains("TitleText \"喬可的雨衣\"", screen);
			Assert.Contains("HpText \"+5%\"", screen);
			screen = Run("send ShopCosplayPanel(Clone) OnButtonBuyClicked", "wait 3");
			// The costume costs 30 crystals, taking 100 to 70, and pet 11001 wears costume 1 at
			// once.
			Assert.Contains("CountCrystalUi \"70\"", screen);
			Assert.True(ManagerSave.Player.HaveCosplay(1));
			Assert.Equal(1, ManagerSave.Player.FindCharacter(11001).CosplayId);
			Assert.Contains("raincoat", PlayerPrefs.GetString(WelcomeCharacter.WelcomeCharacterKey));
			// the equipment panel's copy of the pet keeps the skin's buff
			screen = Run("send InspectPanel OnButtonHeadClicked", "wait 2", "send CharacterPage OnButtonEquipmentClicked", "wait 1");
			// The dump is cut at EquipmentPanel(Clone) so the HP match comes from that panel. If
			// the panel is missing, IndexOf returns -1 and Substring throws.
			Assert.Contains("TextHp \"" + ManagerSave.Player.FindCharacter(11001).HpPlusCosplay + "\"", screen.Substring(screen.IndexOf("EquipmentPanel(Clone)")));
		}

		[Fact]
		public void TheCosplayPageTakesOffAndWearsASkin()
		{
			const string icon = "send InfoUi/IconList OnIconClicked Container/IconPrefab(Clone)#";
			// Icon 0 is bought through its preview. Icon 1 is the default skin, and wearing it
			// sets CosplayId to 0.
			Run("send InspectPanel OnButtonHeadClicked", "wait 2", Page("CharacterInfoPanel", (int)ECharacterInfoPage.Cosplay), "wait 1", icon + 0,
				"send CosplayPage/InfoUi OnButtonPreviewClicked", "wait 2", "send ShopCosplayPanel(Clone) OnButtonBuyClicked", "wait 3");
			string screen = Run(icon + 1, "send CosplayPage/InfoUi OnButtonWearClicked", "wait 3");
			Assert.Contains("SkinName \"CosplayUI_DefaultSkin\"", screen);
			Assert.Contains("CosplayButton [button, off]", screen);
			Assert.Equal(0, ManagerSave.Player.FindCharacter(11001).CosplayId);
			// Wearing icon 0 again restores costume 1.
			Run(icon + 0, "send CosplayPage/InfoUi OnButtonWearClicked", "wait 3");
			Assert.Equal(1, ManagerSave.Player.FindCharacter(11001).CosplayId);
		}

		[Fact]
		public void FragmentsTrainAPetAndSummonAnother()
		{
			string screen = Run("send InspectPanel OnButtonHeadClicked", "wait 2", Page("CharacterInfoPanel", (int)ECharacterInfoPage.Fragment), "wait 1",
				"send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1", "send FragmentPage OnButtonTrainingClicked", "wait 1", "click ButtonOK", "wait 3");
			Assert.Contains("TrainingShowPanel", screen);
			// the fragments used show at once: the list comes back in a new order
			Assert.Contains("TextRequire \"5/0\"", Run("send TrainingShowPanel(Clone) OnButtonCloseClicked", "wait 2"));
			Assert.Equal(1, ManagerSave.Player.FindCharacter(11001).Training.CharacterTraining);
			Assert.DoesNotContain(ManagerSave.Player.CharacterFragments, f => f.character_id == 11001);
			// Summoning from the first listed fragment adds pet 11005 and leaves no fragments.
			screen = Run("send ListUi OnIconClicked Container/IconPrefab_0", "send FragmentPage OnButtonSummonClicked", "wait 1", "click ButtonOK", "wait 3",
				"send PetIsComing(Clone) OnClickContinue", "wait 2");
			Assert.NotNull(ManagerSave.Player.FindCharacter(11005));
			Assert.Empty(ManagerSave.Player.CharacterFragments);
		}

		[Fact]
		public void AnEquipIsReinforcedWithAnotherAndEvolved()
		{
			string screen = Run("send MainGameBasePanel OnButtonEquipReformClicked", "wait 2", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"send EquipReformPanel(Clone) OnButtonReinforceClicked", "wait 2",
				"send EquipReinforcePanel(Clone) OnIconClicked EquipReinforcePanel(Clone)/GeneralIconListUi/Container/IconPrefab_0",
				"send EquipReinforcePanel(Clone) OnButtonConfirmClicked", "wait 3");
			// Reinforcing costs 10 coins, taking 1000 to 990, and uses up one equip, leaving 2.
			Assert.Contains("TextCoin \"990\"", screen);
			Assert.Contains("CountCoinUi \"990\"", screen);
			Assert.Equal(2, ManagerSave.Player.Equips.Count);
			screen = Run("send EquipReinforcePanel(Clone) OnButtonCancelClicked", "wait 1", "send EquipReformPanel(Clone) OnButtonEvolutionsClicked", "wait 2",
				"send EquipEvolutionsPanel(Clone) OnButtonConfirmClicked", "wait 3");
			Assert.Contains("TextName \"" + ManagerData.GameData.GetEquip(11003).Name + "\"", screen);
			// Evolution gives equip 11003 at level 1 and costs 100 coins, taking 990 to 890.
			Assert.Contains(ManagerSave.Player.Equips, e => e.DataID == 11003 && e.Level == 1);
			Assert.Equal(3, ManagerSave.Player.FindMaterialCount(1001));
			Assert.Equal(890, ManagerSave.Player.PlayerCoin);
		}

		/// <summary>The recipe book's first lesson: the first recipe learned with creative points.</summary>
		string LearnTheFirstRecipe()
		{
			return Run("send MainGameBasePanel OnButtonRecipeClicked", "wait 2", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"send RecipesPanel(Clone) OnButtonRecipeLearnClicked", "wait 1", "click ButtonOK", "wait 5");
		}

		[Fact]
		public void ARecipeIsLearned()
		{
			string screen = LearnTheFirstRecipe();
			// Learning the recipe leaves 9 creative points and records mix 1.
			Assert.Contains("TextCp \"9\"", screen);
			Assert.True(ManagerSave.Flags.IsMixExist(1));
		}

		[Fact]
		public void ALearnedRecipeMakesAnItem()
		{
			LearnTheFirstRecipe();
			string screen = Run("send MainGameBasePanel OnButtonMixClicked", "wait 2", "send TutorialPanel(Clone) OnTutorialButtonClicked", "wait 1",
				"send MixItemPanel(Clone) OnButtonMakeItemClick", "wait 1", "click ButtonOK", "wait 3");
			Assert.Contains("TextName \"" + ManagerData.GameData.GetItem(1001).Name + "\"", screen);
			Assert.Contains("CountCoinUi \"990\"", screen);
			Assert.Equal(4, ManagerSave.Player.FindItemCount(1001));
			Assert.Equal(4, ManagerSave.Player.FindMaterialCount(1001));
		}

		[Fact]
		public void APetIsDespatchedAndReports()
		{
			string screen = Run("send DockPanel OnButtonDespatchClicked", "wait 2", "send DespatchPanel(Clone) OnSelectCharactorClick CharacterListUi/Container/IconPrefab_0",
				"send DespatchPanel(Clone) OnButtonStartDespatchClicked", "wait 3");
			Assert.Contains("DespatchShowPanel", screen);
			// The despatch lasts 30 minutes, and its finish button stays off until then.
			Assert.Contains("DespatchTimeText \"00:30\"", screen);
			Assert.Contains("FinishDespatchButton [button, off]", screen);
			Assert.Equal(1, ManagerSave.Player.DespatchInfo[0].Status);
			// the despatch's 30 minutes pass on the client's clock
			Util.DateTimeHelper.ServerTime = DateTime.Now.AddMinutes(31);
			screen = Run("send DespatchShowPanel(Clone) OnButtonCloseClicked", "wait 1", "send DespatchPanel(Clone) OnButtonFinishDespatchClicked", "wait 3",
				"send DespatchShowPanel(Clone) OnButtonCloseClicked", "wait 3");
			Assert.Contains("TextCount \"x50\"", screen);
			// The report pays 50 coins, taking 1000 to 1050, and the despatch's status returns to
			// 0.
			Assert.Contains("CountCoinUi \"1050\"", screen);
			Assert.Equal(0, ManagerSave.Player.DespatchInfo[0].Status);
			Assert.DoesNotContain("DespatchNotify", screen);
		}

		[Fact]
		public void OptionsTurnMusicAndSoundOffChangeTheLanguageAndSetThePassword()
		{
			// Icon #1 in the language list is the one whose name reads 日本語.
			string screen = Run("send DockPanel OnButtonOptionSettingClicked", "wait 1", "send SystemPanel(Clone) OnSettingButtonClicked", "wait 1",
				"send OptionPanel(Clone) OnMusicButtonClicked", "send OptionPanel(Clone) OnSoundButtonClicked", "send OptionPanel(Clone) OnLanguageButtonClicked", "wait 1",
				"send LanguagePanel(Clone) OnButtonLanguageClicked Container/IconPrefab(Clone)#1", "send LanguagePanel(Clone) OnButtonCloseClicked", "wait 1");
			Assert.Contains("MusicOffStatus", screen);
			Assert.Contains("SoundOffStatus", screen);
			Assert.Contains("CurrentLanguageText \"日本語\"", screen);
			Assert.True(Obrivel.AudioSingleton.Instance.IsBgmMuted && Obrivel.AudioSingleton.Instance.IsAudioMuted);

			screen = Run("send OptionPanel(Clone) OnButtonClosedClicked", "send SystemPanel(Clone) OnSetPasswordButtonClicked true", "wait 1",
				"type InputMessage abc123", "click ButtonOK", "wait 2");
			// The ID line is the localized format filled with the player's ID.
			Assert.Contains("TextPlayerID \"" + string.Format(LocalizeManager.Instance.GetMessage("SystemPanel_PlayerID"), ManagerMain.GameMain.PlayerID) + "\"", screen);
			Assert.Equal("abc123", PlayerPrefs.GetString(SystemPanel.strSetPasswordPref));
		}

		[Fact]
		public void TheDailyLoginRewardsShowAWeekAndCloseOnThePraiseBar()
		{
			string screen = Run("send DockPanel OnButtonLoginRewardClicked", "wait 2");
			// The week's rewards run from X100 to X700.
			Assert.Contains("DailyRewardCountText \"X100\"", screen);
			Assert.Contains("DailyRewardCountText \"X700\"", screen);
			screen = Run("send DailyLoginRewardPanel(Clone) OnButtonConfirmedClicked", "wait 2");
			Assert.DoesNotContain("DailyLoginRewardPanel", screen);
			// The praise bar starts at 0 of 3 steps.
			Assert.Contains("TextExpMaxExp \"0/3\"", screen);
			// a praise fills the bar's first step, then the panel closes
			screen = Run("send PraisePanel(Clone) OnButtonCloseClicked", "wait 1.5");
			Assert.Contains("TextExpMaxExp \"1/3\"", screen);
			Assert.Contains("ImageChecks0", screen);
			Assert.DoesNotContain("PraisePanel", Run("wait 2"));
		}

		[Fact]
		public void TheDaysFirstSignInMailsTheDailyLoginGift()
		{
			Assert.Equal(1, ManagerSave.Player.DailyIndex);
			Assert.Contains("TodayDailyRewardCountText \"X100\"", Run("send DockPanel OnButtonLoginRewardClicked", "wait 2"));
			// Mail #2 is the daily login gift of 100 coins, taking 1000 to 1100.
			string screen = Run("send DockPanel OnButtonMailboxClicked", "wait 2", "send MailBoxPrefab(Clone)#2 OnButtonGotMailClicked", "wait 3");
			Assert.Contains("CountCoinUi \"1100\"", screen);
			Assert.DoesNotContain(ManagerSave.Player.Mails, m => m.MailSenderID == "Sys_Daily");
		}

		[Fact]
		public void TheAnnouncementsShowTheirDetailAndAreKeptRead()
		{
			// The announcement counts as unread before it is viewed, and no longer after its panel
			// is closed.
			Assert.True(GeneralAnnounceInfo.CheckAnnounceOpen("1"));
			string screen = Run("send DockPanel OnButtonAnnouncementClicked", "wait 2");
			Assert.Contains("AnnounceTitleText \"歡迎\"", screen);
			Assert.Contains("AnnounceDescText \"歡迎來玩！\"", screen);
			screen = Run("send AnnouncePanel(Clone) OnButtonClosedClicked", "wait 1");
			Assert.DoesNotContain("AnnouncePanel", screen);
			Assert.False(GeneralAnnounceInfo.CheckAnnounceOpen("1"));
		}
	}
}
