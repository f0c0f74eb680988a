/*
 * Boots the player with no reachable server, starts the asset bundles' initialization, and gives
 * it five seconds of frames. It then checks a long list of tables, one known value per table,
 * through the ManagerData lookups and the static TableData classes. A table that fails to load or
 * parse shows up as a null row, a failed assert or a wrong field.
 */
using Player;
using Xunit;

namespace Game.Tests
{
	public class DataTests
	{
		[Fact]
		public void EveryDataFileAndTableLoadsWithItsRows()
		{
			Host host = StartTests.Start();
			ManagerData data = ManagerData.GameData;
			// Initialize is a coroutine, so it only progresses while the host runs frames; the
			// wait below supplies them. IsReady is asserted before any lookup, so a slow load
			// fails here and not as a null reference further down.
			ManagerBundle.GameBundle.StartCoroutine(ManagerBundle.GameBundle.Initialize());
			host.Execute("wait 5");
			Assert.True(ManagerData.IsReady);

			// Most checks look a row up by its key and expect the same key back as the row's ID,
			// which proves the row exists and was parsed into the right type.
			Assert.Equal(2, data.GetTipCount);
			Assert.Equal(11001, data.GetCharacter(11001).ID);
			Assert.Equal(11001, data.GetEquip(11001).CharacterID);
			Assert.Equal(1001, data.GetItem(1001).ID);
			Assert.Equal(1001, data.GetMaterial(1001).ID);
			Assert.Equal(1, data.GetShopItem(1).ID);
			Assert.Equal(1, data.GetSkill(1).ID);
			// Some rows point at other tables: event 1 names battle 100001, the same id
			// GetNewBattleInfo is asked for under Hard further down.
			Assert.Equal(100001, data.GetEvent(1).BattleID);
			Assert.Equal(100, data.GetClass(E_GrowClass.Normal, 1).Exp);
			Assert.Equal(1, data.GetConversation(1).Talks.Count);
			Assert.Equal(1, data.GetMission(1).ID);
			Assert.Equal(1, data.GetMix(1).ID);
			Assert.Equal(1, data.GetAchievement(1).ID);
			Assert.Equal(1, data.GetSkillTree(1).MixId);
			Assert.Equal(1, data.GetEnemyAI(1).AIList.Count);
			Assert.Equal(1, data.GetParameterInt("SystemLockNum"));
			Assert.Equal(1000, data.GetShopProduct(1).Amount);
			Assert.Equal(7, data.AllDaily[0].GiftList.Count);
			Assert.True(data.CheckMessageKey("Server_404"));
			Assert.Equal("fx_loop_1", data.GetSkillLoopPrefab(E_SkillKind_Target.HP));
			Assert.Equal(E_LotteryType.MainLottery, data.GetGacha(1).Type);
			Assert.Equal("fx_leader_1", data.GetLeaderSkillEffectPrefab(eLeaderSkill.AddBaseHp));
			Assert.Single(data.GetChocoReminds(E_ChocoRemindKind.NewMail));
			Assert.Single(data.GetAlbumList());
			Assert.Equal(101011, data.GetEventReward(1).EventID);
			Assert.Equal(EDecoration.Floor, data.GetDecoration(20000).Type);
			Assert.Equal(3, data.GetMap(1).EventLotteryCountMax);
			Assert.Equal(1, data.GetTicket(1).LotteryId);
			Assert.Equal(2, data.GetDespatch(1).PetCount);
			// Unlike the instance lookups around it, GetAllTimerReward is static on ManagerData.
			Assert.Single(ManagerData.GetAllTimerReward());
			Assert.Equal(1, data.GetRaidEvent(1).TicketId);
			Assert.Equal(11004, data.GetRaidBoss(1).CharacterId);
			Assert.Equal(1001, data.GetGuildItemIdByProduct(1));
			Assert.Equal(100001, data.GetNewBattleInfo(100001, eBattleDifficulty.Hard).ID);
			Assert.Equal(3, data.GetNewStarData(1).StarCount);
			Assert.Equal(11001, data.GetCosplayById(1).CharacterId);

			// Each tutorial source must hold exactly two rows; an empty set of sources would let
			// this loop pass without checking anything.
			foreach (var source in TutorialTableData.MutilDataSource.Values)
				Assert.Equal(2, source.Datas.Count);
			// These table classes are read through their own static accessors, keyed by strings
			// such as "1" rather than ints.
			Assert.Equal("Announce", AnnounceTableData.GetTableData("1").PanelName);
			Assert.True(AlbumPetTableData.Exists(11005));
			Assert.Equal(11004, AlbumEnemyTableData.GetIdList()[0]);
			Assert.Equal("101011;101012;101013", AlbumStoryTableData.DataSource.DataMaps["1"].StoryList);
			Assert.False(SystemSwitchTableData.GetTableData("FacebookShare").Enable);
			Assert.Equal(1, EventLockerTableData.GetEventId("MixItem"));
			Assert.Equal(100, GuildItemTableData.GetTableData("1").CostCount);
		}
	}
}
