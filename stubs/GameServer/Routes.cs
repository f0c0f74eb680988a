// Stand-in for the game server: what each path the client calls does. Plain: it keeps what the client sends and answers
// with the fields the client reads; what a game table decides (prices, recipes, drops, times) comes from the game's data rows
// where the client reads them (Data.cs), else from the "trades" of NewPlayer.json, else nothing is charged or given beyond
// the thing named in the request. A charge the player can't pay refuses the call and keeps nothing of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	class Routes
	{
		const int ToyBuffKind = 1; // E_BuffKind.Toy
		const int Leader = 0, Member = 3; // eGuildMemberClass
		const string NotEnough = "2001"; // a refused trade, shown as Message.bytes' Server_2001
		static readonly Kind[] CostKinds = { Kind.Coin, Kind.Crystal, Kind.FriendCoin }; // E_CostKind
		static readonly Dictionary<Kind, string> Rows = new Dictionary<Kind, string> { { Kind.Item, "Items" }, { Kind.Material, "Materials" }, { Kind.ShopItem, "ShopItems" } };
		const int Created = 0, Promoted = 1, Demoted = 2; // eGuildNewsType
		const int Battle = 0, Activity = 2, EventLottery = 3; // E_EventKind
		const int WinMainBattle = 5, InteractiveFitCount = 17; // E_AchievementKind
		const int TimerReward = 1; // ActivityType
		static readonly int[] Gifted = { EventLottery, 9, 10 }; // E_EventKind's EventLottery, Gift and Reciprocation: the events that give their Gift
		static readonly HashSet<string> Open = new HashSet<string> { "Login/Login_Hello", "Login/Login_Create", "Login/Login_Signin", "Revision/Revision_FindFastAcc" };

		readonly object gate = new object();
		readonly List<Player> players = new List<Player>();
		readonly Dictionary<string, JsonObject> guilds = new Dictionary<string, JsonObject>();
		readonly JsonObject content;
		readonly Dictionary<string, Func<Player, JsonObject, JsonObject>> table;
		int nextId = 100000001;

		public Routes()
		{
			using (var stream = typeof(Routes).Assembly.GetManifestResourceStream("NewPlayer.json"))
				content = (JsonObject)JsonNode.Parse(stream);
			Func<Player, JsonObject, JsonObject> none = (p, b) => null;
			table = new Dictionary<string, Func<Player, JsonObject, JsonObject>>
			{
				// Login
				["Login/Login_Hello"] = (p, b) => Json.Obj(("status", 1), ("description", "")),
				["Login/Login_Create"] = (p, b) => Json.Obj(("playerId", Create(b["accountInfo"].Str("accountName"), b["playerinfo"].Str("new_name")).Id)),
				["Login/Login_Signin"] = (p, b) => SignIn(b.Str("accountName")),
				["Login/Login_Register"] = (p, b) => { p.Accounts.Add(b.Str("acc")); return null; },
				// Info
				["Info/Info_PlayierInfo"] = (p, b) => p.SignIn(),
				["Info/Info_Mails"] = (p, b) => Part(p, "mails"),
				["Info/Info_CheckBiscuit"] = (p, b) => Json.Obj(("server_time", Json.Now), ("biscuit_time", p.Info.Str("player_biscuit_time")), ("biscuit", p.Info.Int("player_biscuit"))),
				// each map's explore chances of the day (Map.bytes' EventLotteryCountMin to Max), drawn again once re_time has passed
				["Info/Info_CheckLotteryAmount"] = (p, b) =>
				{
					if (long.Parse(p.Info.Str("player_eventlotteryscleartime")) <= long.Parse(Json.Now))
					{
						p.Save["map_info"] = Json.Array(Data.Rows("Map").Select(m => Json.Obj(("id", m.Str("Id")),
							("chance", Random.Shared.Next(m.Int("EventLotteryCountMin"), m.Int("EventLotteryCountMax") + 1)), ("used", 0))));
						p.Info["player_eventlotteryscleartime"] = Json.Tomorrow;
					}
					return Json.Obj(("server_time", Json.Now), ("re_time", p.Info.Str("player_eventlotteryscleartime")), ("map_info", p.Save.Arr("map_info").Copy()));
				},
				["Info/Info_AllFlags"] = (p, b) => Part(p, "flags_album", "flags_event", "flags_battle", "flags_achievement", "flags_mission", "flags_mixtable"),
				["Info/Info_FlagEvent"] = (p, b) => Part(p, "flags_event"),
				["Info/Info_FlagBattle"] = (p, b) => Part(p, "flags_battle"),
				["Info/Info_Flags_Achievement"] = (p, b) => Part(p, "flags_achievement"),
				["Info/Info_Flags_Mission"] = (p, b) => Part(p, "flags_mission"),
				["Info/Info_Flags_Album"] = (p, b) => Part(p, "flags_album"),
				["Info/Info_Flags_MixTable"] = (p, b) => Part(p, "flags_mixtable"),
				// the dock's badges: who asked to be friends, the mails, the achievements done and not yet taken (status 1)
				["Info/Info_NotifyTips"] = (p, b) => Json.Obj(("counter", Json.Obj(("friend_ask", p.Invites.Count), ("mail", p.Save.Arr("mails").Count),
					("achievement", p.Save.Objs("flags_achievement").Count(x => x.Int("status") == 1))))),
				// eFriendAction: 0 friends (give_flag 1: given a gift today), 1 others, 2 who asked
				["Info/Info_Friends"] = (p, b) =>
				{
					JsonArray list = Cards(b.Int("action") == 0 ? Others(p).Where(q => p.Friends.Contains(q.Id))
						: b.Int("action") == 2 ? Others(p).Where(q => p.Invites.Contains(q.Id)) : Others(p).Where(q => !p.Friends.Contains(q.Id)), "friend_id");
					if (b.Int("action") == 0)
						foreach (JsonObject card in list.OfType<JsonObject>())
							card["give_flag"] = p.GiftDays.GetValueOrDefault(card.Str("friend_id")) == Json.Today ? 1 : 0;
					return Json.Obj(("list", list));
				},
				// the players by their score in that activity, from rank start, size of them
				["ActivityRankInfo/Info_ActivityRank"] = (p, b) =>
				{
					Func<Player, int> score = q => q.Save.Objs("activity_battle_score").FirstOrDefault(x => x.Str("id") == b.Str("id")).Int("score");
					List<Player> ranked = players.OrderByDescending(score).ToList();
					return Json.Obj(("my_score", score(p)), ("my_rank", ranked.IndexOf(p) + 1), ("list", Json.Array(ranked.Skip(b.Int("start") - 1).Take(b.Int("size")).Select(q =>
					{
						JsonObject leader = q.Leader();
						return Json.Obj(("rank", ranked.IndexOf(q) + 1), ("score", score(q)), ("player_name", q.Name), ("info", Json.Obj(("character_id", leader.Int("character_id")),
							("character_level", leader.Int("character_level")), ("equip_id", q.Equip(leader.Str("character_equip")).Int("equip_id")),
							("equip_level", q.Equip(leader.Str("character_equip")).Int("equip_level")))));
					}))));
				},
				["SyncMapInfo/Info_SyncEnterMap"] = (p, b) =>
				{
					p.Save["map"] = b.Str("id");
					var map = p.Save.Find("map_info", "id", b.Int("id")) ?? p.Add("map_info", Json.Obj(("id", b.Str("id")), ("chance", 0), ("used", 0)));
					return (JsonObject)map.Copy();
				},
				// Item
				// each material equip gives its row's Recover exp at its level (or RecoverLevel) and costs its star's EquipReinforce_ coins
				["Item/Item_Reinforce"] = (p, b) =>
				{
					int exp = 0, price = 0;
					foreach (JsonNode uuid in b.Arr("equips"))
						if (RemoveEquip(p, uuid.Str()) is JsonObject material)
						{
							JsonObject row = Data.Row("Equips", "ID", material.Int("equip_id"));
							JsonArray grow = row.Arr("GrowLine");
							int level = row.Int("RecoverLevel") > 0 ? row.Int("RecoverLevel") : material.Int("equip_level");
							exp += grow.ElementAtOrDefault(Math.Max(0, Math.Min(level, grow.Count) - 1)).Int("Recover");
							price += Data.Parameter("EquipReinforce_" + row.Int("Star"));
						}
					Trade(p, One(Kind.Coin, 0, price), null, 1);
					JsonObject equip = p.Equip(b.Str("equipuuid"));
					if (equip != null)
						Grow(equip, exp);
					return Json.Obj(("equip", equip.Copy()), ("equips", b["equips"].Copy()), ("coin", p.Info.Int("player_coin")));
				},
				// the evolved equip's row (Equips.bytes) costs its EvolutionPrice in coins and takes its Formula
				["Item/Item_Evolution"] = (p, b) =>
				{
					JsonObject row = Data.Row("Equips", "ID", b.Int("evolutionid"));
					RemoveEquip(p, b.Str("equipuuid"));
					var got = new JsonObject();
					p.Change(got, (int)Kind.Equip, b.Int("evolutionid"), 1, false);
					Trade(p, One(Kind.Coin, 0, row.Int("EvolutionPrice")), null, 1);
					JsonArray formula = Json.Array(row.Objs("Formula").Select(f => p.Take((Kind)f.Int("GiftKind"), f.Int("GiftID"), f.Int("GiftCount"))["surplusNum"].Copy()));
					return Json.Obj(("newequip", got["equips"][0].Copy()), ("oldinfo", Json.Obj(("equip", b.Str("equipuuid")), ("formula", formula))),
						("coin", p.Info.Int("player_coin")));
				},
				// a recipe (Mix.bytes) takes its materials, costs its price in coins and gives its gift, mixcount times over
				["Item/Item_MakerMix"] = (p, b) =>
				{
					JsonObject mix = Data.Row("Mix", "ID", b.Int("mixid"));
					int times = Math.Max(1, b.Int("mixcount"));
					JsonArray destroy = Json.Array(mix.Objs("Materials").Select(m => p.Take((Kind)m.Int("Kind"), m.Int("DataID"), m.Int("CheckValue") * times)));
					return Json.Obj(("destroy", destroy), ("reward", Trade(p, One(Kind.Coin, 0, mix.Int("Price")), new JsonArray(Gift(mix["Gift"])), times).Reward));
				},
				["Item/Item_SupplyReload"] = (p, b) => Json.Obj(("price", 0), ("crystal", p.Info.Int("player_crystal")), ("list", b["list"].Copy()),
					("player_supply_time", p.Info.Str("player_supply_time")), ("player_supply_count", p.Info.Int("player_supply_count"))),
				["Item/Item_Mix"] = none, ["Item/Item_GetMix"] = none, ["Item/Item_SellEquip"] = none, ["Item/Item_SellItem"] = none, ["Item/Item_SellMaterial"] = none,
				// Mail
				["Mail/Mail_GetGift"] = (p, b) =>
				{
					var reward = new JsonObject();
					var taken = p.Save.Objs("mails").Where(m => b.Int("action") == 1 ? m.Arr("annex").Count > 0 : m.Int("id") == b.Int("id")).ToArray();
					foreach (JsonObject mail in taken)
					{
						foreach (JsonNode gift in mail.Arr("annex"))
							p.Change(reward, gift[0].Int(), gift[1].Int(), gift[2].Int());
						p.Save.Arr("mails").Remove(mail);
					}
					return Json.Obj(("reward", reward), ("list", Json.Array(taken.Select(m => m["id"].Copy()))));
				},
				["Mail/Mail_DelMail"] = (p, b) =>
				{
					p.Save.Arr("mails").Remove(p.Save.Find("mails", "id", b.Int("id")));
					return Json.Obj(("id", b["id"].Copy()));
				},
				// Revision
				["Revision/Revision_Rename"] = (p, b) => { p.Info["player_name"] = b.Str("new_name"); return Part(p, "playerinfo"); },
				["Revision/Revision_Teamup"] = (p, b) => Keep(p, "teams", b),
				["Revision/Revision_Equip"] = (p, b) => Wear(p, b["equip"].Int("character_id"), b["equip"].Str("equip_uuid")),
				["Revision/Revision_UnEquip"] = (p, b) =>
				{
					JsonObject reply = Wear(p, b.Int("character_id"), "");
					reply["character"] = Json.Obj(("character_id", b.Int("character_id")));
					return reply;
				},
				["Revision/Revision_UseItem"] = (p, b) =>
				{
					p.Save["useitems"] = Json.Ints(Enumerable.Range(0, 5).Select(i => b.Arr("useitems").ElementAtOrDefault(i)?.Int() ?? 0).ToArray());
					return Part(p, "useitems");
				},
				["Revision/Revision_Achievement"] = (p, b) =>
				{
					int id = b.Int("achievement_id");
					var achievement = p.Save.Find("flags_achievement", "id", id) ?? p.Add("flags_achievement", Json.Obj(("id", id), ("count", 0), ("status", 0)));
					achievement["count"] = b.Int("achievement_value");
					var reply = (JsonObject)achievement.Copy();
					reply["flags_achievement_id"] = id;
					reply["flags_achievement_value"] = achievement.Int("count");
					return reply;
				},
				// a skill (Skilltree.bytes) costs its Cp and teaches its recipe, whose id the client reads back
				["Revision/Revision_Skilltree"] = (p, b) =>
				{
					JsonObject skill = Data.Row("Skilltree", "ID", b.Int("id"));
					Trade(p, One(Kind.CreativePoint, 0, skill.Int("Cp")), One(Kind.MixList, skill.Int("MixId"), 1), 1);
					return Json.Obj(("id", skill.Int("MixId")), ("cp", p.Info.Int("player_creative_points")));
				},
				// an achievement's Gift (Achievement.bytes)
				["Revision/Revision_GetAchiGift"] = (p, b) =>
				{
					// only a done one (status 1) that is not yet taken
					JsonObject achievement = p.Save.Find("flags_achievement", "id", b.Int("achiid"));
					if (achievement.Int("status") != 1)
						throw new Refused();
					achievement["status"] = 2;
					return Json.Obj(("reward", Trade(p, null, new JsonArray(Gift(Data.Row("Achievement", "ID", b.Int("achiid"))["Gift"])), 1).Reward));
				},
				// each sold one gives its row's Price (Items.bytes, Materials.bytes ...) in coins
				["Revision/Revision_Sell"] = (p, b) =>
				{
					var sold = b.Arr("list").Select(s => p.Take((Kind)b.Int("kind"), s[0].Int(), s[1].Int())).ToArray();
					foreach (JsonNode s in b.Arr("list"))
						Trade(p, null, One(Kind.Coin, 0, Data.Row(Rows[(Kind)b.Int("kind")], "ID", s[0].Int()).Int("Price")), s[1].Int());
					return Json.Obj(("list", Json.Array(sold)), ("coin", p.Info.Int("player_coin")));
				},
				["Revision/Revision_SetFastPwd"] = (p, b) => { p.Pwd = b.Str("pwd"); return null; },
				["Revision/Revision_FindFastAcc"] = (p, b) =>
				{
					Player q = ById(b.Str("player_id"));
					return q != null && q.Pwd != null && q.Pwd == b.Str("pwd") ? Json.Obj(("acc", q.Accounts.First())) : Error("102");
				},
				["Revision/Revision_ReplyMission"] = none, ["Revision/Revision_Album"] = none, ["Revision/Revision_Supporter"] = none,
				["Revision/Revision_Preregistration"] = none, ["Revision/Revision_Prelogin"] = none,
				["Shop/Shop_Biscuit"] = none,
				// Event
				["Event/Event_Trigger"] = (p, b) =>
				{
					// a lottery names its map and uses one of the map's chances, for one of the lottery events (Events.bytes) by their Chances;
					// another event is flagged, and one that hands in a mission (MarkFinishedMissionID) takes what the mission's Task names
					// (Missions.bytes) and finishes it
					bool lottery = b.Int("eventkind") == EventLottery;
					JsonObject map = lottery ? p.Save.Find("map_info", "id", b.Int("eventid")) : null;
					JsonObject row = lottery ? Pick(Data.Rows("Events").Where(e => e.Int("Kind") == EventLottery), "Chances") : Data.Row("Events", "ID", b.Int("eventid"));
					if (map != null)
						map["used"] = map.Int("used") + 1;
					else if (!lottery)
						Flag(p, b.Int("eventid"));
					var take = new JsonArray();
					if (Data.Row("Missions", "ID", row.Int("MarkFinishedMissionID")) is JsonObject mission)
					{
						take = Json.Array(mission.Objs("Task").Select(t => p.Take((Kind)t.Int("Kind"), t.Int("DataID"), t.Int("CheckValue"))));
						JsonObject flag = p.Save.Find("flags_mission", "flags_mission_id", mission.Int("ID"))
							?? p.Add("flags_mission", Json.Obj(("flags_mission_id", mission.Int("ID"))));
						flag["flags_mission_step"] = 1;
						flag["flags_mission_count"] = mission.Int("MissionRequestCount");
					}
					JsonObject reward = Trade(p, null, Gifted.Contains(row.Int("Kind")) ? new JsonArray(Gift(row["Gift"])) : null, 1).Reward;
					return Json.Obj(("take", take), ("reward", reward), ("characters", reward["characters"].Copy() ?? new JsonArray()),
						("id", b.Str("eventid")), ("chance", map.Int("chance")), ("used", map.Int("used")));
				},
				// Friends (type 1: a friend, 2: another player)
				["Friendly/Friendly_GetBattles"] = (p, b) => Json.Obj(("battleinfo", Json.Array(Others(p).Select(q =>
				{
					JsonObject card = q.Card("player_id");
					card["type"] = p.Friends.Contains(q.Id) ? 1 : 2;
					return card;
				})))),
				["Friend/Friend_SearchList"] = (p, b) => Json.Obj(("search", Json.Obj(("list", Cards(Others(p).Where(q => !p.Friends.Contains(q.Id)), "friend_id")), ("time", Json.Tomorrow)))),
				["Friend/Friend_Find"] = (p, b) => ById(b.Str("id")) is Player q ? Json.Obj(("info", q.Card("friend_id"))) : Error("102"),
				["Friend/Friend_Ask"] = (p, b) =>
				{
					Player q = ById(b.Str("friend_id"));
					q?.Invites.Add(p.Id);
					return q == null ? Error("102") : null;
				},
				["Friend/Friend_Agree"] = (p, b) => Answer(p, b, true),
				["Friend/Friend_Disagree"] = (p, b) => Answer(p, b, false),
				["Friend/Friend_Del"] = (p, b) =>
				{
					p.Friends.Remove(b.Str("id"));
					ById(b.Str("id"))?.Friends.Remove(p.Id);
					return Json.Obj(("id", b.Str("id")));
				},
				["Friend/Friend_Gift"] = (p, b) =>
				{
					var to = b.Int("action") == 1 ? p.Friends.ToArray() : b.Arr("list").Select(x => x.Str()).ToArray();
					JsonObject item = p.Take(Kind.Item, b.Int("item_id"), to.Length);
					// each friend is given to for the day, which the client keeps until player_friend_give_time
					foreach (string id in to)
						p.GiftDays[id] = Json.Today;
					p.Info["player_friend_give_time"] = Json.Tomorrow;
					// each friend gets the item as the support of their next battle
					foreach (Player q in to.Select(ById).Where(q => q != null))
						q.Support.Add(Json.Obj(("player_id", p.Id), ("player_name", p.Name), ("character_id", p.Leader().Int("character_id")),
							("item_id", b.Int("item_id")), ("count", 1)));
					return Json.Obj(("list", Json.Array(to.Select(x => (JsonNode)x))), ("item", item), ("reward", new JsonObject()));
				},
				["Friend/Friend_Visit"] = (p, b) =>
				{
					Player q = ById(b.Str("id"));
					if (q == null)
						return Error("102");
					JsonObject leader = p.Leader();
					q.Visit = Json.Obj(("id", p.Id), ("flag", 0), ("leader", leader.Int("character_id")), ("name", p.Name), ("cosplay", leader.Int("cosplay")));
					JsonNode team = q.Teams?["battle_teams"]?.AsArray().ElementAtOrDefault(q.Teams.Int("team_index"));
					return Json.Obj(
						("toy", Json.Array(q.Save.Objs("buff").Where(x => x.Int("buff_kind") == ToyBuffKind)
							.Select(x => Json.Obj(("index", x["buff_effect"].Int("toyplace")), ("id", x["buff_effect"].Int("shopitem_id")))))),
						("applydecorations", q.Info.Arr("applydecorations").Copy()),
						("character", Json.Array((team?["members"]?.AsArray() ?? new JsonArray()).Select(m => Json.Obj(("id", m.Int()), ("cosplay", q.Character(m.Int()).Int("cosplay")))))));
				},
				// EInteractiveAction: 1 walk, 2 feed, 3 award
				["Friend/Friend_Omiyage"] = (p, b) =>
				{
					Kind kind = b.Int("type") == 2 ? Kind.FeedCount : Kind.AwardCount;
					p.Change(new JsonObject(), (int)kind, 0, -1, false);
					p.Info["player_interactive_time"] = Json.Tomorrow;
					return Json.Obj(("amount", p.Info.Int(kind == Kind.FeedCount ? "player_interactive_feed" : "player_interactive_award")),
						("retime", p.Info.Str("player_interactive_time")), ("re_givetime", Json.Tomorrow), ("reward", new JsonObject()));
				},
				// a visit's flag: 0 while its gift waits, 1 once taken
				["Friend/Friend_WhoComing"] = (p, b) => Json.Obj(("visit", p.Visit.Copy() ?? new JsonObject())),
				["Friend/Friend_WhoComingReward"] = (p, b) =>
				{
					if (p.Visit != null)
						p.Visit["flag"] = 1;
					return Json.Obj(("reward", Trade(p, "Friend/Friend_WhoComingReward").Reward));
				},
				["Friend/Friend_Shiny"] = (p, b) => Json.Obj(("reward", Trade(p, "Friend/Friend_Shiny").Reward)),
				// Battle
				["Battle/Battle_Begin"] = (p, b) => Json.Obj(("reward_count", 0), ("give_info", new JsonArray())),
				// the battle's row at the difficulty begun (NewBattle.bytes) costs its Biscuit; it drops its GiftList's gifts that have a
				// chance, and each of its Lotterys (Lottery.bytes) draws a closed box of its victory's draw; the friends' support is used up
				["Battle/Battle_NewBegin"] = (p, b) =>
				{
					JsonObject level = Level(b.Int("battle_id"), b.Int("battle_type"));
					JsonNode ticket = Pay(p, level);
					p.Wave = (JsonObject)b.Copy();
					p.Team = b.Int("team_id");
					p.Lottery = Json.Array(level.Arr("Lotterys").Select(id => Draw(Data.Row("Lottery", "ID", id.Int()), 1)[0].Copy()));
					p.Draws = 0;
					p.Drop = Json.Array(Drop(level));
					JsonArray support = p.Support;
					p.Support = new JsonArray();
					JsonObject reply = Json.Obj(("server_time", Json.Now), ("biscuit_time", p.Info.Str("player_biscuit_time")), ("biscuit", p.Info.Int("player_biscuit")),
						("drop", p.Drop.Copy()), ("lottery", p.Lottery.Copy()), ("friend_give", support));
					if (ticket != null)
						reply["ticket"] = ticket;
					return reply;
				},
				// a win gives the row's Coin and CreativePoint, its Exp to each member of the team that fought, and its drop
				["Battle/Battle_End"] = (p, b) =>
				{
					var reward = new JsonObject();
					if (b.True("battlewin"))
					{
						int difficulty = p.Wave?["wave_info"].Int("Difficulty") ?? 0;
						JsonObject level = Level(b.Int("battleid"), difficulty);
						Win(p, b.Int("battleid"), difficulty, b.Arr("battlestar"));
						Flag(p, b.Int("eventid"));
						JsonObject stage = Data.Row("Events", "ID", b.Int("eventid"));
						if (stage != null && stage.Int("Kind") == Battle)
							Achieve(p, WinMainBattle);
						JsonNode team = p.Teams?["battle_teams"]?.AsArray().ElementAtOrDefault(p.Team);
						var exp = (team?["members"]?.AsArray() ?? new JsonArray()).Where(m => m.Int() != 0).Select(m => Json.Ints((int)Kind.Exp, m.Int(), level.Int("Exp")));
						reward = Trade(p, null, Json.Array(Gains(level).Concat(exp).Concat(Drop(level))), 1).Reward;
						// an activity's battle (Events.bytes) adds between its row's ActivityBattleWinScoreMin and Max to the player's score in
						// the activity, which its chapter's first stage names
						if (stage.Int("Kind") == Activity && Data.Rows("Events").FirstOrDefault(e => e.Int("Kind") == Activity && e.True("bActivityBattle")
							&& e.Str("CharterIndex") == stage.Str("CharterIndex") && e.Str("StageIndex") == "1") is JsonObject root)
						{
							JsonObject score = p.Save.Objs("activity_battle_score").FirstOrDefault(x => x.Int("id") == root.Int("ID"))
								?? p.Add("activity_battle_score", Json.Obj(("id", root.Str("ID")), ("score", 0)));
							score["score"] = score.Int("score") + Random.Shared.Next(level.Int("ActivityBattleWinScoreMin"), level.Int("ActivityBattleWinScoreMax") + 1);
						}
					}
					p.Wave = null;
					var left = new JsonArray();
					for (int i = 0; i < 5; i++)
					{
						int id = p.Save.Arr("useitems").ElementAtOrDefault(i)?.Int() ?? 0, used = b.Arr("itemusage").ElementAtOrDefault(i)?.Int() ?? 0;
						left.Add(id == 0 ? -1 : used > 0 ? p.Take(Kind.Item, id, used).Int("surplusNum") : -1);
					}
					// the victory page counts the coins and creative points won, and each character's exp from its new total
					return Json.Obj(("usingitem", left), ("reward", reward), ("coin", Given(reward, Kind.Coin)), ("player_creative_point", Given(reward, Kind.CreativePoint)),
						("characters", p.Save.Arr("characters").Copy()));
				},
				["Battle/Battle_SetWave"] = (p, b) => { p.Wave = b.Int("type") == 1 ? (JsonObject)b.Copy() : null; return null; },
				["Battle/Battle_GetWave"] = (p, b) => p.WaveState(),
				["Battle/Battle_GetBuff"] = (p, b) => Part(p, "buff"),
				// one of the draw's closed boxes at random; the first is free, the next cost Parameter's BattleLotteryCrystal + draws made
				["Battle/Battle_Lottery"] = (p, b) =>
				{
					var reward = new JsonObject();
					if (p.Lottery.Count > 0)
					{
						if (p.Draws > 0)
							Trade(p, One(Kind.Crystal, 0, Data.Parameter("BattleLotteryCrystal" + p.Draws)), null, 1);
						p.Draws++;
						JsonNode box = p.Lottery[Random.Shared.Next(p.Lottery.Count)];
						p.Lottery.Remove(box);
						p.Change(reward, box[0].Int(), box[1].Int(), box[2].Int());
					}
					return Json.Obj(("reward", reward));
				},
				// a continue costs Parameter's CrystalToContinue crystals
				["Battle/Battle_Lazarus"] = (p, b) =>
				{
					Trade(p, One(Kind.Crystal, 0, Data.Parameter("CrystalToContinue")), null, 1);
					p.Wave = (JsonObject)b.Copy();
					return null;
				},
				["battle/getNewStarReward"] = (p, b) =>
				{
					if (!p.Save.Objs("star_reward").Any(x => x.Int("id") == b.Int("id") && x.Int("type") == b.Int("type")))
						p.Add("star_reward", Json.Obj(("id", b.Int("id")), ("type", b.Int("type"))));
					// the chapter's row (NewStarReward.bytes) gives its GiftList of the difficulty
					JsonObject gifts = Data.Row("NewStarReward", "ID", b.Int("id")).Arr("GiftList").ElementAtOrDefault(b.Int("type")) as JsonObject;
					return Json.Obj(("reward", Trade(p, null, Json.Array(gifts?.Objs("GiftList").Select(Gift) ?? Enumerable.Empty<JsonArray>()), 1).Reward));
				},
				// a sweep costs the stage's row its Biscuit and gives its Coin, CreativePoint and drop, as a win does; the sweeps used today
				// (battle_sweep_count) until battle_sweep_time; the coins won come as "coin", which the client adds to the reward
				["battle/sweep"] = (p, b) =>
				{
					JsonObject level = Level(b.Int("battleid"), b.Int("type"));
					Pay(p, level);
					JsonObject reward = Trade(p, null, Json.Array(Gains(level).Concat(Drop(level))), 1).Reward;
					int coin = Given(reward, Kind.Coin);
					foreach (JsonNode g in reward.Arr("info").Where(g => g[0].Int() == (int)Kind.Coin).ToArray())
						reward.Arr("info").Remove(g);
					p.Info["battle_sweep_count"] = p.Info.Int("battle_sweep_count") + 1;
					p.Info["battle_sweep_time"] = Json.Tomorrow;
					return Json.Obj(("biscuit", p.Info.Int("player_biscuit")), ("biscuit_time", p.Info.Str("player_biscuit_time")), ("battle_sweep_time", Json.Tomorrow),
						("battle_sweep_count", p.Info.Int("battle_sweep_count")), ("coin", coin), ("reward", reward));
				},
				// a combo's GiftList (AlbumTeam.bytes)
				["Album/Album_Report"] = (p, b) =>
				{
					if (!p.Save.Objs("flags_album").Any(x => x.Int("kind") == b.Int("kind") && x.Int("id") == b.Int("id")))
						p.Add("flags_album", Json.Obj(("kind", b.Int("kind")), ("id", b.Int("id"))));
					return Json.Obj(("reward", Trade(p, null, Json.Array(Data.Row("AlbumTeam", "ID", b.Int("id")).Objs("GiftList").Select(Gift)), 1).Reward));
				},
				// a despatch (status 0 free, 1 out) ends after its row's Minutes (Despatch.bytes)
				["Despatch/Despatch_Get"] = (p, b) => Json.Obj(("list", p.Save.Arr("despatch").Copy())),
				["Despatch/Despatch_Setting"] = (p, b) => Json.Obj(("despatch", Despatch(p, b.Int("id"), 1, b["pets"].Copy(),
					Json.Ms(Json.UtcNow.AddMinutes(Data.Row("Despatch", "Id", b.Int("id")).Int("Minutes")))))),
				["Despatch/Despatch_Report"] = (p, b) => Json.Obj(("status", 1), ("despatch", Despatch(p, b.Int("id"), 0, new JsonArray(), "0")),
					("reward", Trade(p, "Despatch/Despatch_Report").Reward), ("pets", new JsonArray())),
				// the guild's products give each member their day's reward once a day
				["Guild/Guild_Reward"] = (p, b) =>
				{
					var reward = new JsonObject();
					foreach (var product in Today(Guild(p.Guild)))
						p.Change(reward, (int)Kind.Item, product.Item, product.Count);
					p.Info["re_reward_time"] = Json.Tomorrow;
					return Json.Obj(("reward", reward), ("re_reward_time", Json.Tomorrow));
				},
				// New calls: info, toys, tutorial
				["revision/teaching"] = (p, b) => { p.Info["player_teaching_main"] = b.Int("main"); return Json.Obj(("Result", true)); },
				["buff/receiveBuffReward"] = (p, b) =>
				{
					JsonObject buff = p.Save.Objs("buff").FirstOrDefault(x => x.Int("buff_type") == b.Int("buff_type"));
					p.Save.Arr("buff").Remove(buff);
					return Json.Obj(("flag", b.Int("flag")), ("action", b.Int("action")), ("crystal", p.Info.Int("player_crystal")), ("reward", new JsonObject()),
						("character_id", b.Int("character_id")), ("character_friendship", 0), ("buff_kind", buff.Int("buff_kind")), ("buff_type", b.Int("buff_type")));
				},
				["toy/setting"] = (p, b) =>
				{
					int index = b.Int("index");
					JsonArray layout = p.Info.Arr("player_toy_layout");
					bool first = string.IsNullOrEmpty(layout.ElementAtOrDefault(index).Str());
					if (index < layout.Count)
						layout[index] = b.Str("id");
					JsonObject toy = Toy(p, index), item = p.Save.Objs("shopitems").FirstOrDefault(x => x.Str("shopitem_uuid") == b.Str("id"));
					p.Save.Arr("buff").Remove(toy);
					toy = item == null ? null : p.Add("buff", Json.Obj(("buff_kind", ToyBuffKind), ("buff_type", 2),
						("buff_effect", Json.Obj(("time", Json.Now), ("value", 0), ("shopitem_id", item.Int("shopitem_id")), ("toyplace", index)))));
					return Json.Obj(("first", first), ("buff", toy.Copy()), ("index", index));
				},
				// a recharged toy costs its row's RechargeCoin (ShopItems.bytes) and works for its ShopTime seconds
				["toy/wake"] = (p, b) =>
				{
					int index = b.Int("index");
					string uuid = p.Info.Arr("player_toy_layout").ElementAtOrDefault(index).Str();
					int id = p.Save.Objs("shopitems").FirstOrDefault(x => x.Str("shopitem_uuid") == uuid).Int("shopitem_id");
					JsonObject row = Data.Row("ShopItems", "ID", id);
					Trade(p, One(Kind.Coin, 0, row.Int("RechargeCoin")), null, 1);
					p.Save.Arr("buff").Remove(Toy(p, index));
					JsonObject toy = p.Add("buff", Json.Obj(("buff_kind", ToyBuffKind), ("buff_type", 2), ("buff_effect", Json.Obj(
						("time", Json.Ms(Json.UtcNow.AddSeconds(row.Int("ShopTime")))), ("value", 0), ("shopitem_id", id), ("toyplace", index)))));
					return Json.Obj(("buff", toy.Copy()), ("coin", p.Info.Int("player_coin")), ("index", index));
				},
				// a toy earns its row's ShopValue in coins (type 1); finishing it now (flag 1) costs BuildingCost crystals for each
				// BuildingTime seconds left, begun (Parameter.bytes), as the client's ToyPlaceManager.CrystalCost counts
				["toy/receive"] = (p, b) =>
				{
					JsonObject toy = Toy(p, b.Int("index"));
					p.Save.Arr("buff").Remove(toy);
					if (b.Int("flag") == 1)
					{
						double left = Math.Max(0, (double.Parse(toy["buff_effect"].Str("time")) - long.Parse(Json.Now)) / 1000);
						Trade(p, One(Kind.Crystal, 0, (int)Math.Ceiling(left / Data.Parameter("BuildingTime")) * Data.Parameter("BuildingCost")), null, 1);
					}
					Trade(p, null, One(Kind.Coin, 0, Data.Row("ShopItems", "ID", toy?["buff_effect"].Int("shopitem_id") ?? 0).Int("ShopValue")), 1);
					return Json.Obj(("index", b.Int("index")), ("flag", b.Int("flag")), ("crystal", p.Info.Int("player_crystal")), ("type", 1), ("amount", p.Info.Int("player_coin")));
				},
				// the timed reward pays the Rewards of the Activity.bytes row whose StarTime to EndTime (of today) holds now, as the client's
				// TimerRewardUI finds it
				["activity/timereward"] = (p, b) =>
				{
					DateTime now = DateTime.Now;
					JsonObject row = Data.Rows("Activity").FirstOrDefault(a => a.Int("ActivityType") == TimerReward
						&& DateTime.Parse(a.Str("StarTime")) <= now && now <= DateTime.Parse(a.Str("EndTime")));
					p.Info["last_time_reward"] = Json.Now;
					return Json.Obj(("reward", Trade(p, null, Json.Array(row?.Objs("Rewards").Select(Gift) ?? Enumerable.Empty<JsonArray>()), 1).Reward),
						("last_time_reward", p.Info.Str("last_time_reward")));
				},
				// the praise bar: the praises given today (game), and whether this player may give one (player 1): asking gives it, once a day
				["register/pipigood"] = (p, b) =>
				{
					string today = Json.Today;
					int game = players.Count(q => q.Praised == today), player = p.Praised == today ? 0 : 1;
					p.Praised = today;
					return Json.Obj(("pipigood", Json.Obj(("game", game), ("player", player))));
				},
				// an answered questionnaire's reward comes by mail
				["register/questionnaire"] = (p, b) =>
				{
					Mail(p, "Sys_Questionnaire", "問卷獎勵", Entry("register/questionnaire")?["give"]);
					return null;
				},
				// a recipe's next level costs its level's row (Mix.bytes LevelDatas): creative points and a material
				["mixtable/upgrade"] = (p, b) =>
				{
					JsonObject mix = p.Save.Find("flags_mixtable", "flags_mixtable_id", b.Int("id"));
					JsonNode level = Data.Row("Mix", "ID", b.Int("id"))?["LevelDatas"]?.AsArray().ElementAtOrDefault(mix.Int("lv") - 1);
					var take = new JsonArray();
					if (mix != null && level != null)
					{
						Trade(p, One(Kind.CreativePoint, 0, level.Int("CreativePoint")), null, 1);
						take.Add(p.Take(Kind.Material, level.Int("MaterialId"), level.Int("Count")));
						mix["lv"] = mix.Int("lv") + 1;
					}
					return Json.Obj(("take", take), ("cp", p.Info.Int("player_creative_points")), ("mixtable", mix.Copy()));
				},
				// New calls: team, equipment, shop
				["revision/teamup"] = (p, b) => Keep(p, "teams", b),
				["equip/sell"] = (p, b) =>
				{
					foreach (JsonNode uuid in b.Arr("list"))
						if (RemoveEquip(p, uuid.Str()) is JsonObject equip)
							Trade(p, null, One(Kind.Coin, 0, Data.Row("Equips", "ID", equip.Int("equip_id")).Int("Price")), 1);
					return Json.Obj(("list", b["list"].Copy()), ("coin", p.Info.Int("player_coin")));
				},
				// a product (Shop.bytes) costs its Price in its CostKind and gives its goods' gifts
				["revision/shopping"] = (p, b) =>
				{
					JsonObject product = Data.Row("Shop", "Id", b.Int("id"));
					JsonObject reward = Trade(p, One(CostKinds[product.Int("CostKind")], 0, product.Int("Price")), Json.Array(product.Objs("Goods").Select(g => Gift(g["Gift"]))), 1).Reward;
					JsonObject record = p.Save.Find("shop_record", "id", b.Int("id")) ?? p.Add("shop_record", Json.Obj(("id", b.Int("id")), ("count", 0), ("time", "0")));
					record["count"] = record.Int("count") + 1;
					return Json.Obj(("reward", reward), ("record", record.Copy()));
				},
				["ticket/buy"] = (p, b) =>
				{
					// the price of this buy in the row's BuyTable (from the buy count on), as the client's unitTicket.NowPrice
					JsonObject row = Data.Row("Ticket", "Id", b.Int("id"));
					int bought = p.Save.Find("ticket", "ticket_id", b.Int("id")).Int("buy_count") + 1;
					int price = row.Objs("BuyTable").Where(t => bought >= t.Int("Count")).Select(t => t.Int("Price")).LastOrDefault();
					JsonObject cost = Trade(p, One(CostKinds[row.Int("PriceType")], 0, price), One(Kind.Ticket, b.Int("id"), 1), 1).Cost;
					JsonObject ticket = p.Save.Find("ticket", "ticket_id", b.Int("id"));
					ticket["buy_count"] = bought;
					return Json.Obj(("ticket", ticket.Copy()), ("cost", cost));
				},
				// a ticket draws once from its row's lottery (Ticket.bytes LotteryId)
				["ticket/use"] = (p, b) =>
				{
					JsonNode ticket = p.Stack(Kind.Ticket, b.Int("id"), -1).Copy();
					JsonObject lottery = Data.Row("Lottery", "ID", Data.Row("Ticket", "Id", b.Int("id")).Int("LotteryId"));
					return Json.Obj(("ticket", ticket), ("reward", Trade(p, null, Draw(lottery, 1), 1).Reward));
				},
				["decoration/buy"] = (p, b) =>
				{
					JsonObject row = Data.Row("Decoration", "Id", b.Int("id"));
					var (reward, cost) = Trade(p, One(CostKinds[row.Int("PriceType")], 0, row.Int("Price")), One(Kind.Decoration, b.Int("id"), 1), 1);
					return Json.Obj(("reward", reward), ("cost", cost));
				},
				["decoration/setup"] = (p, b) =>
				{
					JsonArray applied = p.Info.Arr("applydecorations");
					applied[content["decoration_types"].Int(b.Str("id"))] = b.Int("id");
					return Json.Obj(("applydecorations", applied.Copy()));
				},
				// a gacha (Lottery.bytes) draws once (action 0) or MutiShotCount times (1), paid by its ticket when the player holds
				// enough of them, as the client's CostUI chooses, else by its CostType's price
				["gacha"] = (p, b) =>
				{
					JsonObject lottery = Data.Row("Lottery", "ID", b.Int("id"));
					bool multi = b.Int("action") == 1;
					int id = lottery.Int("TicketId"), tickets = lottery.Int(multi ? "MultiShotTicketCount" : "OneShotTicketCount"), price = lottery.Int(multi ? "MutiShotCostVale" : "OnShotCostValue");
					bool byTicket = id > 0 && p.Save.Find("ticket", "ticket_id", id).Int("ticket_count") >= tickets;
					JsonNode ticket = byTicket ? p.Stack(Kind.Ticket, id, -tickets).Copy() : null;
					JsonObject reward = Trade(p, byTicket ? null : One(CostKinds[lottery.Int("CostType")], 0, price), Draw(lottery, multi ? lottery.Int("MutiShotCount") : 1), 1).Reward;
					return Json.Obj(("reward", reward), ("CostKind", lottery.Int("CostType")), ("cost_coin", byTicket ? 0 : price), ("ticket", ticket));
				},
				// New calls: characters
				// a character (Characters.bytes) is summoned for its SummonCount fragments and trained for its TrainingCount
				["revision/makeBadge"] = (p, b) => Json.Obj(("destroy", new JsonArray(p.Take(Kind.CharacterFragment, b.Int("id"), Data.Row("Characters", "ID", b.Int("id")).Int("SummonCount")))),
					("reward", Trade(p, null, One(Kind.Character, b.Int("id"), 1), 1).Reward)),
				["character/teaching"] = (p, b) =>
				{
					JsonObject character = p.Character(b.Int("id"));
					if (character != null)
						character["character_rank_lv"] = character.Int("character_rank_lv") + 1;
					return Json.Obj(("character", character.Copy()), ("action", 0),
						("destroy", new JsonArray(p.Take(Kind.CharacterFragment, b.Int("id"), Data.Row("Characters", "ID", b.Int("id")).Int("TrainingCount")))));
				},
				["character/interactive"] = (p, b) =>
				{
					int action = b.Int("action");
					Kind kind = action == 1 ? Kind.WalkCount : action == 2 ? Kind.FeedCount : Kind.AwardCount;
					var spent = new JsonObject();
					p.Change(spent, (int)kind, 0, -1, false);
					if (kind == Kind.WalkCount)
						p.Info["player_interactive_walk_cd"] = Json.Now;
					if (kind == Kind.FeedCount)
						Achieve(p, InteractiveFitCount);
					p.Info["player_interactive_time"] = Json.Tomorrow;
					JsonObject character = p.Character(b.Int("character_id")) ?? new JsonObject();
					character["character_mood"] = character.Int("character_mood") + b.Int("score");
					return Json.Obj(("action", action), ("amount", spent["player"][0][1].Copy()), ("time", Json.Now), ("retime", p.Info.Str("player_interactive_time")),
						("character_id", b.Int("character_id")), ("character_mood", character.Int("character_mood")), ("character_lv", character.Int("character_level")),
						("character_totalexp", character.Int("character_allexp")), ("character_exp", character.Int("character_exp")),
						("reward", Trade(p, "character/interactive/" + action).Reward));
				},
				["character/makeUP"] = (p, b) =>
				{
					if (p.Character(b.Int("character_id")) is JsonObject character)
						character["cosplay"] = b.Int("cosplay_id");
					return null;
				},
				// New calls: PvP
				["pvp/teamup"] = (p, b) => Keep(p, "pvp_teams", b),
				["pvp/getinfo"] = (p, b) => Json.Obj(("opp_list", Opponents(p)), ("opp_list_cd", p.PvpRefreshTime), ("score", p.Pvp.Copy()), ("ticket", Ticket(p, content.Int("pvp_ticket"), 0)),
					("close_time", Json.Ms(Json.UtcNow.Date.AddDays(7))), ("rank", Rank(p))),
				// action 0: free once its time is up, which is then PvpRefreshOpponentTime minutes away; 1: at once, for PvpRefreshOpponentCost crystals
				["pvp/rebattlelist"] = (p, b) =>
				{
					if (b.Int("action") == 1)
						Trade(p, One(Kind.Crystal, 0, Data.Parameter("PvpRefreshOpponentCost")), null, 1);
					else
						p.PvpRefreshTime = Json.Ms(Json.UtcNow.AddMinutes(Data.Parameter("PvpRefreshOpponentTime")));
					return Json.Obj(("opp_list", Opponents(p)), ("opp_list_cd", p.PvpRefreshTime), ("crystal", p.Info.Int("player_crystal")), ("score", p.Pvp.Copy()));
				},
				// a match takes a ticket and stakes its trade's score, as lost: the client reports only a victory, which gives the score
				// before the match and the trade's points of pvp/reportbattle
				["pvp/startbattle"] = (p, b) =>
				{
					JsonNode ticket = Ticket(p, content.Int("pvp_ticket"), 1);
					p.Pvp["bef_score"] = p.Pvp.Int("score");
					p.Pvp["bef_rank"] = Rank(p);
					p.Pvp["bef_streak"] = p.Pvp.Int("streak");
					p.Pvp["score"] = Math.Max(0, p.Pvp.Int("score") + Entry("pvp/startbattle").Int("score"));
					p.Pvp["streak"] = 0;
					p.Pvp["battle_count"] = p.Pvp.Int("battle_count") + 1;
					return Json.Obj(("ticket", ticket), ("score", p.Pvp.Copy()), ("rank", Rank(p)));
				},
				["pvp/reportbattle"] = (p, b) =>
				{
					if (b.True("IsVictory"))
					{
						p.Pvp["score"] = p.Pvp.Int("bef_score") + Entry("pvp/reportbattle").Int("score");
						p.Pvp["streak"] = p.Pvp.Int("bef_streak") + 1;
						p.Pvp["victory"] = p.Pvp.Int("victory") + 1;
					}
					return Json.Obj(("ticket", Ticket(p, content.Int("pvp_ticket"), 0)), ("score", p.Pvp.Copy()), ("rank", Rank(p)));
				},
				["pvp/top"] = (p, b) => Json.Obj(("pvp_top", Json.Array(players.OrderBy(Rank).Select(q => Json.Obj(("rank", Rank(q)), ("score", q.Pvp.Int("score")),
					("name", q.Name), ("characters", Json.Ints(q.Leader().Int("character_id"))))))), ("rank", Rank(p)), ("top_size", players.Count)),
				// New calls: purchases (never credited here)
				["iapb/menu"] = (p, b) => Json.Obj(("menu", content["iap_menu"].Copy()), ("exchange", 1)),
				["iapb/orderid"] = (p, b) => Json.Obj(("id", Guid.NewGuid().ToString("N"))),
				["iapb/verify"] = (p, b) => Error("403"),
				// New calls: guild
				["guild/getMyguild"] = (p, b) => MyGuild(p),
				["guild/founded"] = (p, b) =>
				{
					int id = guilds.Count + 1;
					Trade(p, One(Kind.Crystal, 0, Data.Parameter("CreateGuildCost")), null, 1);
					p.Guild = id.ToString();
					guilds[p.Guild] = Json.Obj(("cute_id", id), ("cute_name", b.Str("cute_name")), ("flag_type", b.Int("flag_type")), ("flag_color", b.Int("flag_color")),
						("leader_name", p.Name), ("createtime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), ("announce_message", ""), ("last_edit_announce_time", ""),
						("members", Json.Obj((p.Id, Leader))), ("donations", new JsonObject()), ("registers", new JsonArray()), ("products", content["guild_products"].Copy()));
					News(guilds[p.Guild], Created, b.Str("cute_name"));
					return MyGuild(p);
				},
				["guild/searchGuild"] = (p, b) => Json.Obj(("list", Json.Array(guilds.Values.Where(g => g.Str("cute_name").Contains(b.Str("cute_name"))).Select(View)))),
				["guild/getPetitionGuild"] = (p, b) => Json.Obj(("list", Json.Array(guilds.Values.Where(g => g.Arr("registers").Any(x => x.Str() == p.Id)).Select(View)))),
				["guild/register"] = (p, b) => { Guild(b.Str("cute_id"))?.Arr("registers").Add(p.Id); return null; },
				["guild/getGuildMember"] = (p, b) => Json.Obj(("guild", Members(Guild(p.Guild), (JsonObject)Guild(p.Guild)?["members"]))),
				["guild/getRegisterMember"] = (p, b) => Json.Obj(("guild", Members(Guild(p.Guild), null))),
				["guild/updAnnounceMsg"] = (p, b) =>
				{
					Guild(p.Guild)["announce_message"] = b.Str("msg");
					Guild(p.Guild)["last_edit_announce_time"] = Json.Now;
					return null;
				},
				["guild/agreeRegister"] = (p, b) => Admit(p, b.Str("register_player_id"), true),
				["guild/refuseRegister"] = (p, b) => Admit(p, b.Str("register_player_id"), false),
				["guild/leave"] = (p, b) => Expel(p.Guild, p.Id),
				["guild/kick"] = (p, b) => Expel(p.Guild, b.Str("kick_player_id")),
				["guild/editMemberLv"] = (p, b) =>
				{
					JsonObject guild = Guild(p.Guild);
					int old = guild["members"][b.Str("edit_player_id")].Int();
					guild["members"][b.Str("edit_player_id")] = b.Int("new_lv");
					News(guild, b.Int("new_lv") < old ? Promoted : Demoted, p.Name, ById(b.Str("edit_player_id"))?.Name, old.ToString(), b.Str("new_lv"));
					return null;
				},
				["guild/resignation"] = (p, b) =>
				{
					JsonObject guild = Guild(p.Guild);
					News(guild, Promoted, p.Name, ById(b.Str("new_player_id"))?.Name, guild["members"][b.Str("new_player_id")].Str(), Leader.ToString());
					News(guild, Demoted, p.Name, p.Name, Leader.ToString(), Member.ToString());
					guild["members"][b.Str("new_player_id")] = Leader;
					guild["members"][p.Id] = Member;
					guild["leader_name"] = ById(b.Str("new_player_id"))?.Name;
					return null;
				},
				["guild/getNews"] = (p, b) => Json.Obj(("news", Guild(p.Guild)?.Arr("news").Copy() ?? new JsonArray())),
				["guild/getProduct"] = (p, b) => Product(p),
				// a donation (type: the Id of Tables/GuildItemTableData.csv) costs its CostCount in its CostType and adds its Exp to the
				// product, once a day; the guild counts each member's donations
				["guild/donations"] = (p, b) =>
				{
					JsonObject row = Data.Table("GuildItemTableData", b.Int("type"));
					Trade(p, One(CostKinds[row.Int("CostType")], 0, row.Int("CostCount")), null, 1);
					JsonObject guild = Guild(p.Guild), product = guild.Find("products", "product_id", b.Int("id"));
					if (product == null)
						guild.Arr("products").Add(product = Json.Obj(("product_id", b.Int("id")), ("product_lv", 0), ("product_exp", 0)));
					// while below its GuildItem.bytes row's last level, the exp that reaches the level's RequireDonate takes the product up a
					// level, as the client's InvestPanel counts it
					JsonArray levels = Data.Row("GuildItem", "Id", b.Int("id")).Arr("LevelInfo");
					int level = product.Int("product_lv"), exp = product.Int("product_exp") + row.Int("Exp");
					for (; level < levels.Count && exp >= levels[level].Int("RequireDonate"); level++)
						exp -= levels[level].Int("RequireDonate");
					product["product_lv"] = level;
					product["product_exp"] = exp;
					guild["donations"][p.Id] = guild["donations"].Int(p.Id) + 1;
					p.Info["re_product_time"] = Json.Tomorrow;
					return Product(p);
				},
			};
		}

		/// <summary>Answers one call: HTTP status and the JSON reply. The signed-in player comes from the playerId and token headers.</summary>
		public (int Status, JsonObject Reply) Answer(string path, JsonObject body, string playerId, string token)
		{
			lock (gate)
			{
				if (!table.TryGetValue(path, out var handler))
					return (404, Error("404"));
				Player player = token == null ? null : players.Find(x => x.Id == playerId && x.Token == token);
				if (player == null && !Open.Contains(path))
					return (401, Error("401"));
				JsonObject saved = (JsonObject)player?.Save.Copy(), reply;
				try
				{
					reply = handler(player, body) ?? new JsonObject();
				}
				catch (Refused)
				{
					player.Save = saved;
					return (200, Error(NotEnough));
				}
				reply["error"] ??= Json.Obj(("code", "0"), ("description", ""));
				return (200, reply);
			}
		}
		static JsonObject Error(string code) { return Json.Obj(("error", Json.Obj(("code", code), ("description", "")))); }

		Player ById(string id) { return players.Find(x => x.Id == id); }
		IEnumerable<Player> Others(Player p) { return players.Where(x => x != p); }
		static JsonArray Cards(IEnumerable<Player> list, string idKey) { return Json.Array(list.Select(q => q.Card(idKey))); }
		static JsonObject Part(Player p, params string[] keys) { return Json.Obj(keys.Select(k => (k, p.Save[k].Copy())).ToArray()); }

		/// <summary>A new player: the starting content of NewPlayer.json under the name given; an account already made is kept.</summary>
		Player Create(string account, string name)
		{
			Player p = players.Find(x => x.Accounts.Contains(account));
			if (p != null)
				return p;
			p = new Player { Id = (nextId++).ToString(), Save = (JsonObject)content["player"].Copy() };
			p.Accounts.Add(account);
			p.Info["player_name"] = name;
			foreach (JsonObject mail in p.Save.Objs("mails"))
				mail["createtime"] = Json.Now;
			players.Add(p);
			return p;
		}
		JsonObject SignIn(string account)
		{
			Player p = players.Find(x => x.Accounts.Contains(account));
			if (p == null)
				return Error("102");
			p.Token = Guid.NewGuid().ToString("N");
			p.LoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			Daily(p);
			return p.SignIn();
		}

		/// <summary>The first sign-in of a day (UTC) moves the daily login on one day, back to day 1 after the last of Dailys.bytes' GiftList,
		/// mails that day's gift and gives the pets' counts back. The time kept is the day's (the client keeps it, shown, in whole seconds
		/// and shows the week again only for a later one).</summary>
		void Daily(Player p)
		{
			long.TryParse(p.Info.Str("player_getdayilytime"), out long last);
			if (DateTimeOffset.FromUnixTimeMilliseconds(last).UtcDateTime.Date >= Json.UtcNow.Date)
				return;
			JsonArray gifts = Data.File("Dailys").Arr("GiftList");
			int day = p.Info.Int("player_getdayilynum") % gifts.Count + 1;
			p.Info["player_getdayilynum"] = day;
			p.Info["player_getdayilytime"] = Json.Ms(Json.UtcNow.Date);
			p.Info["player_getdayilydays"] = p.Info.Int("player_getdayilydays") + 1;
			// the day's achievements start again
			foreach (JsonObject flag in p.Save.Objs("flags_achievement").Where(f => Data.Row("Achievement", "ID", f.Int("id")).True("bDaily")))
			{
				flag["count"] = 0;
				flag["status"] = 0;
			}
			// the pets' feeds, walks and awards are a new player's again, until the next day
			foreach (string count in new[] { "player_interactive_feed", "player_interactive_walk", "player_interactive_award" })
				p.Info[count] = content["player"]["playerinfo"].Int(count);
			p.Info["player_interactive_time"] = Json.Tomorrow;
			Mail(p, "Sys_Daily", "每日登入獎勵", new JsonArray(Gift(gifts[day - 1])));
		}

		/// <summary>Mails p from a system sender (baseMail's SendId names them) with the gifts given ([kind,id,count] each).</summary>
		static void Mail(Player p, string sender, string title, JsonNode gifts)
		{
			int id = p.Save.Objs("mails").Select(m => m.Int("id")).DefaultIfEmpty(0).Max() + 1;
			p.Add("mails", Json.Obj(("id", id), ("title", title), ("content", title), ("annex", gifts.Copy() ?? new JsonArray()), ("args", new JsonArray()),
				("createtime", Json.Now), ("expiretime", Json.Ms(Json.UtcNow.AddYears(1))), ("sender_id", sender)));
		}

		/// <summary>Gives the "give" of trades[key].</summary>
		(JsonObject Reward, JsonObject Cost) Trade(Player p, string key)
		{
			return Trade(p, null, Entry(key)?["give"]?.AsArray(), 1);
		}
		/// <summary>Charges cost and gives give ([kind,id,count] each) times over; a cost the player can't pay refuses the call.
		/// Reward: what was given, with every changed currency; Cost: the charged currencies as CostData.</summary>
		static (JsonObject Reward, JsonObject Cost) Trade(Player p, JsonArray costs, JsonArray gives, int times)
		{
			JsonObject reward = new JsonObject(), cost = new JsonObject();
			foreach (JsonNode c in costs ?? new JsonArray())
				p.Change(cost, c[0].Int(), c[1].Int(), -c[2].Int() * times, false);
			foreach (JsonNode g in gives ?? new JsonArray())
				p.Change(reward, g[0].Int(), g[1].Int(), g[2].Int() * times);
			foreach (JsonNode pair in cost.Arr("player"))
				if (!reward.Arr("player").Any(x => x[0].Int() == pair[0].Int()))
					reward.Arr("player").Add(pair.Copy());
			if (reward.Arr("player").Count == 0)
				reward.Remove("player");
			if (reward.Arr("info").Count == 0)
				reward.Remove("info");
			return (reward, cost);
		}

		JsonObject Entry(string key) { return content["trades"]?[key] as JsonObject; }

		/// <summary>Adds exp to an equip: its level as the client's GlowClassBar counts it along its grow class's exp list
		/// (Classes.bytes), up to its MaxLevel.</summary>
		static void Grow(JsonObject equip, int exp)
		{
			JsonObject row = Data.Row("Equips", "ID", equip.Int("equip_id"));
			JsonObject[] steps = Data.Row("Classes", "Class", row.Int("BaseGrow")).Objs("ClassList").ToArray();
			int all = equip.Int("equip_allexp") + exp, left = all, level = 1;
			for (int i = 0; i < steps.Length; i++)
			{
				level = i + 1;
				if (left < steps[i].Int("Exp"))
					break;
				left -= steps[i].Int("Exp");
			}
			equip["equip_allexp"] = all;
			equip["equip_exp"] = left;
			equip["equip_level"] = Math.Min(level, row.Int("MaxLevel"));
		}
		static JsonArray One(Kind kind, int id, int count) { return new JsonArray(Json.Ints((int)kind, id, count)); }
		/// <summary>A battle's row at a difficulty (NewBattle.bytes' LevelInfo).</summary>
		static JsonObject Level(int battle, int difficulty)
		{
			return Data.Row("NewBattle", "Id", battle)?.Objs("LevelInfo").FirstOrDefault(l => l.Int("eDifficulty") == difficulty) ?? new JsonObject();
		}
		/// <summary>What a battle's row gives for a win: its Coin and CreativePoint.</summary>
		static IEnumerable<JsonNode> Gains(JsonObject level)
		{
			return new[] { Json.Ints((int)Kind.Coin, 0, level.Int("Coin")), Json.Ints((int)Kind.CreativePoint, 0, level.Int("CreativePoint")) }.Where(g => g[2].Int() > 0);
		}
		/// <summary>What a battle drops: its row's GiftList gifts that have a chance (as the client's BattleStandaloneSetting counts them).</summary>
		static IEnumerable<JsonNode> Drop(JsonObject level)
		{
			return level.Objs("GiftList").Where(g => g.Int("Chances") > 0).Select(Gift);
		}
		/// <summary>Charges a battle's row its Biscuit: in its TicketId's tickets when it has one (the ticket is returned), else in biscuits.</summary>
		static JsonNode Pay(Player p, JsonObject level)
		{
			if (level.Int("TicketId") > 0)
				return Ticket(p, level.Int("TicketId"), level.Int("Biscuit"));
			Biscuits(p, level.Int("Biscuit"));
			return null;
		}
		/// <summary>Takes count biscuits as the client counts them (BiscuitUI.ClientBiscuitCount): below the most (Parameter.bytes' Biscuit rows:
		/// the last one past the first whose battle is won, else the first), one more for each BiscuitRecoveryTimer seconds since
		/// player_biscuit_time; taking from a full count starts the recovery.</summary>
		static void Biscuits(Player p, int count)
		{
			JsonObject[] rows = Data.File("Parameter").Objs("Biscuit").ToArray();
			int held = p.Info.Int("player_biscuit"), most = (rows.Skip(1).LastOrDefault(r => p.Save.Find("flags_battle", "flags_battle_id", r.Int("BattleID")) != null) ?? rows[0]).Int("Biscuit");
			var (have, last) = Recharge(held, most, Data.Parameter("BiscuitRecoveryTimer"), p.Info.Str("player_biscuit_time"));
			p.Info["player_biscuit_time"] = last;
			p.Change(new JsonObject(), (int)Kind.Biscuit, 0, have - held - count, false);
		}
		/// <summary>What gains one each period seconds since last (ms) while below most, as the client counts biscuits and tickets: the
		/// count now, and the time the next one is counted from (now once full, else last moved on by the ones gained).</summary>
		static (int Count, string Last) Recharge(int held, int most, int period, string last)
		{
			long since = long.Parse(last), now = long.Parse(Json.Now);
			int count = held >= most ? held : (int)Math.Min(most, held + (now - since) / (period * 1000L));
			return (count, (count >= most ? now : since + (count - held) * period * 1000L).ToString());
		}
		/// <summary>A data row's gift (GiftKind, GiftID, GiftCount) as [kind,id,count].</summary>
		static JsonArray Gift(JsonNode gift) { return Json.Ints(gift.Int("GiftKind"), gift.Int("GiftID"), gift.Int("GiftCount")); }
		/// <summary>count draws of a lottery row: each a table by its Chance, then one of its gifts by their Chances.</summary>
		static JsonArray Draw(JsonObject lottery, int count)
		{
			return Json.Array(Enumerable.Range(0, count).Select(i => Gift(Pick(Pick(lottery.Objs("Tables"), "Chance").Objs("Gifts"), "Chances"))));
		}
		static JsonObject Pick(IEnumerable<JsonObject> rows, string chance)
		{
			int roll = Random.Shared.Next(rows.Sum(r => r.Int(chance)));
			return rows.First(r => (roll -= r.Int(chance)) < 0);
		}

		static int Given(JsonObject reward, Kind kind)
		{
			return (reward["info"]?.AsArray() ?? new JsonArray()).Where(g => g[0].Int() == (int)kind).Sum(g => g[2].Int());
		}

		static JsonObject Keep(Player p, string key, JsonObject body)
		{
			p.Save[key] = body["teams"].Copy();
			return Json.Obj(("teams", body["teams"].Copy()));
		}

		/// <summary>Puts equipment uuid on character cid ("" takes it off): who wore what before lets go of it.</summary>
		static JsonObject Wear(Player p, int cid, string uuid)
		{
			JsonArray characters = new JsonArray(), equips = new JsonArray();
			foreach (JsonObject c in p.Save.Objs("characters").Where(c => c.Int("character_id") == cid || (uuid != "" && c.Str("character_equip") == uuid)))
			{
				if (p.Equip(c.Str("character_equip")) is JsonObject old)
				{
					old["equip_characterid"] = 0;
					equips.Add(Json.Obj(("equip_uuid", old.Str("equip_uuid")), ("equip_characterid", 0)));
				}
				c["character_equip"] = c.Int("character_id") == cid ? uuid : "";
				characters.Add(Json.Obj(("character_id", c.Int("character_id")), ("character_equip", c.Str("character_equip"))));
			}
			if (p.Equip(uuid) is JsonObject equip)
			{
				equip["equip_characterid"] = cid;
				equips.Add(Json.Obj(("equip_uuid", uuid), ("equip_characterid", cid)));
			}
			return Json.Obj(("character", characters), ("equip", equips));
		}
		static JsonObject RemoveEquip(Player p, string uuid)
		{
			JsonObject equip = p.Equip(uuid);
			if (equip != null)
			{
				Wear(p, equip.Int("equip_characterid"), "");
				p.Save.Arr("equips").Remove(equip);
			}
			return equip;
		}

		static void Flag(Player p, int eventId)
		{
			if (eventId > 0 && p.Save.Find("flags_event", "flags_event_id", eventId) == null)
				p.Add("flags_event", Json.Obj(("flags_event_id", eventId)));
		}
		/// <summary>A call that does an achievement's kind (E_AchievementKind) counts once towards each Achievement.bytes row of that kind
		/// not yet done; reaching the row's MaxValue makes it done (status 1), its Gift to be taken.</summary>
		static void Achieve(Player p, int kind)
		{
			foreach (JsonObject row in Data.Rows("Achievement").Where(r => r.Int("AchievementKind") == kind))
			{
				JsonObject flag = p.Save.Find("flags_achievement", "id", row.Int("ID")) ?? p.Add("flags_achievement", Json.Obj(("id", row.Int("ID")), ("count", 0), ("status", 0)));
				if (flag.Int("status") != 0)
					continue;
				flag["count"] = flag.Int("count") + 1;
				if (flag.Int("count") >= row.Int("MaxValue"))
					flag["status"] = 1;
			}
		}
		static void Win(Player p, int battle, int difficulty, JsonArray stars)
		{
			JsonObject flag = p.Save.Objs("flags_battle").FirstOrDefault(x => x.Int("flags_battle_id") == battle && x.Int("type") == difficulty)
				?? p.Add("flags_battle", Json.Obj(("flags_battle_id", battle), ("type", difficulty), ("flags_battle_star", "000")));
			string old = flag.Str("flags_battle_star").PadRight(3, '0');
			flag["flags_battle_star"] = new string(Enumerable.Range(0, 3).Select(i => old[i] == '1' || stars.ElementAtOrDefault(i).Int() != 0 ? '1' : '0').ToArray());
		}

		JsonObject Answer(Player p, JsonObject body, bool agree)
		{
			var ids = body.Int("action") == 0 ? new[] { body.Str("id") } : p.Invites.ToArray();
			foreach (string id in ids)
				if (p.Invites.Remove(id) && agree && ById(id) is Player q)
				{
					p.Friends.Add(id);
					q.Friends.Add(p.Id);
				}
			return Json.Obj(("list", Json.Array(ids.Select(x => (JsonNode)x))));
		}

		static JsonNode Despatch(Player p, int id, int status, JsonNode pets, string finish)
		{
			JsonObject despatch = p.Save.Find("despatch", "id", id) ?? p.Add("despatch", Json.Obj(("id", id)));
			despatch["status"] = status;
			despatch["pets"] = pets;
			despatch["finish_time"] = finish;
			return despatch.Copy();
		}

		static JsonObject Toy(Player p, int index)
		{
			return p.Save.Objs("buff").FirstOrDefault(x => x.Int("buff_kind") == ToyBuffKind && x["buff_effect"].Int("toyplace") == index);
		}

		/// <summary>A ticket (the PvP ticket, a battle's), used times over, as the client counts it (TicketUI.ClientTicketCount): below its
		/// row's MaxCount, one more for each RechargeSec since last_time; using one of a full count starts the recharge; using more
		/// than there are is refused.</summary>
		static JsonNode Ticket(Player p, int id, int used)
		{
			JsonObject row = Data.Row("Ticket", "Id", id), ticket = p.Stack(Kind.Ticket, id, 0);
			var (count, last) = Recharge(ticket.Int("ticket_count"), row.Int("MaxCount"), row.Int("RechargeSec"), ticket.Str("last_time"));
			if (count < used)
				throw new Refused();
			if (used > 0)
			{
				ticket["last_time"] = last;
				ticket["ticket_count"] = count - used;
			}
			return ticket.Copy();
		}
		int Rank(Player p) { return 1 + players.Count(x => x.Pvp.Int("score") > p.Pvp.Int("score")); }
		/// <summary>The other players who saved a PvP team, as PvP opponents (PvpOpponent), each with that team.</summary>
		JsonArray Opponents(Player p)
		{
			return Json.Array(Others(p).Select(q =>
			{
				JsonNode team = q.Save["pvp_teams"]?["battle_teams"]?.AsArray().ElementAtOrDefault(q.Save["pvp_teams"].Int("team_index"));
				var avatars = (team?["members"]?.AsArray() ?? new JsonArray()).Select(m => q.Character(m.Int())).Where(c => c != null).Select(c =>
					Json.Obj(("ID", c.Int("character_id")), ("Level", c.Int("character_level")), ("EquipID", q.Equip(c.Str("character_equip")).Int("equip_id")),
						("EquipLevel", q.Equip(c.Str("character_equip")).Int("equip_level")), ("SkillLv", c["character_rank_skill"].Copy()), ("CosplayId", c.Int("cosplay")))).ToArray();
				return avatars.Length == 0 ? null
					: Json.Obj(("EnemyName", q.Name), ("EnemyId", q.Id), ("EnemyLeaderIdx", team.Int("leader")), ("Rank", Rank(q)), ("AvatarSetting", Json.Array(avatars)));
			}).Where(o => o != null));
		}

		// Guilds: a guild keeps its members (player id: member level as eGuildMemberClass numbers it: Leader 0 ... Member 3) and who asked to join.
		JsonObject Guild(string id) { return id != null && guilds.TryGetValue(id, out JsonObject g) ? g : null; }
		static JsonNode View(JsonObject guild)
		{
			if (guild == null)
				return null;
			var o = (JsonObject)guild.Copy();
			o["member_count"] = ((JsonObject)o["members"]).Count;
			o.Remove("members");
			o.Remove("registers");
			o.Remove("donations");
			o.Remove("news");
			return o;
		}
		/// <summary>A line of the guild's news, newest first (GuildNews: its type and parm_0..3).</summary>
		static void News(JsonObject guild, int type, params string[] parms)
		{
			JsonObject news = Json.Obj(("type", type));
			for (int i = 0; i < parms.Length; i++)
				news["parm_" + i] = parms[i];
			guild.Arr("news").Insert(0, news);
		}
		JsonObject MyGuild(Player p)
		{
			JsonObject guild = Guild(p.Guild);
			return Json.Obj(("guild", View(guild)), ("member_lv", guild?["members"][p.Id].Int() ?? 0),
				("register_guild", View(guilds.Values.FirstOrDefault(g => g.Arr("registers").Any(x => x.Str() == p.Id)))),
				("re_reward_time", p.Info.Str("re_reward_time")), ("re_product_time", p.Info.Str("re_product_time")), ("register_tips", guild?.Arr("registers").Count > 0), ("best_memeber", ""));
		}
		JsonArray Members(JsonObject guild, JsonObject members)
		{
			var ids = members?.Select(m => m.Key) ?? guild?.Arr("registers").Select(x => x.Str()) ?? Enumerable.Empty<string>();
			return Json.Array(ids.Select(ById).Where(q => q != null).Select(q =>
			{
				JsonObject card = q.Card("player_id");
				card["member_lv"] = members?[q.Id].Int() ?? 0;
				card["donation"] = guild["donations"].Int(q.Id);
				return card;
			}));
		}
		JsonObject Admit(Player p, string id, bool agree)
		{
			JsonObject guild = Guild(p.Guild);
			guild.Arr("registers").Remove(guild.Arr("registers").FirstOrDefault(x => x.Str() == id));
			if (agree && ById(id) is Player q && q.Guild == null)
			{
				guild["members"][id] = Member;
				q.Guild = p.Guild;
			}
			return null;
		}
		JsonObject Expel(string guildId, string id)
		{
			((JsonObject)Guild(guildId)?["members"])?.Remove(id);
			if (ById(id) is Player q)
				q.Guild = null;
			return null;
		}
		JsonObject Product(Player p)
		{
			JsonObject guild = Guild(p.Guild);
			return Json.Obj(("product_list", guild.Arr("products").Copy()),
				("today_list", Json.Array(Today(guild).Select(t => Json.Obj(("id", t.Id), ("count", t.Count))))),
				("re_reward_time", p.Info.Str("re_reward_time")), ("re_product_time", p.Info.Str("re_product_time")),
				("crystal", p.Info.Int("player_crystal")), ("coin", p.Info.Int("player_coin")));
		}
		/// <summary>What each product of the guild that has a level gives a day: its GuildItem.bytes row's item, its level's Count of it.</summary>
		static IEnumerable<(int Id, int Item, int Count)> Today(JsonObject guild)
		{
			return guild.Objs("products").Where(x => x.Int("product_lv") > 0).Select(x =>
			{
				JsonObject row = Data.Row("GuildItem", "Id", x.Int("product_id"));
				return (x.Int("product_id"), row.Int("ItemId"), row.Arr("LevelInfo").ElementAtOrDefault(x.Int("product_lv") - 1).Int("Count"));
			});
		}
	}
}
