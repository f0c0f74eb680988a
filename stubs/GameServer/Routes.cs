// Stand-in for the game server: what each path the client calls does. Plain: it keeps what the client sends and answers
// with the fields the client reads; what a game table would decide (prices, recipes, drops) comes from the "trades" of
// NewPlayer.json, else nothing is charged or given beyond the thing named in the request.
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
		const int EventLottery = 3; // E_EventKind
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
				["Info/Info_CheckLotteryAmount"] = (p, b) => Json.Obj(("server_time", Json.Now), ("re_time", Json.Tomorrow), ("map_info", p.Save.Arr("map_info").Copy())),
				["Info/Info_AllFlags"] = (p, b) => Part(p, "flags_album", "flags_event", "flags_battle", "flags_achievement", "flags_mission", "flags_mixtable"),
				["Info/Info_FlagEvent"] = (p, b) => Part(p, "flags_event"),
				["Info/Info_FlagBattle"] = (p, b) => Part(p, "flags_battle"),
				["Info/Info_Flags_Achievement"] = (p, b) => Part(p, "flags_achievement"),
				["Info/Info_Flags_Mission"] = (p, b) => Part(p, "flags_mission"),
				["Info/Info_Flags_Album"] = (p, b) => Part(p, "flags_album"),
				["Info/Info_Flags_MixTable"] = (p, b) => Part(p, "flags_mixtable"),
				["Info/Info_NotifyTips"] = (p, b) => Json.Obj(("counter", new JsonObject())),
				// eFriendAction: 0 friends, 1 others, 2 who asked
				["Info/Info_Friends"] = (p, b) => Json.Obj(("list", Cards(b.Int("action") == 0 ? Others(p).Where(q => p.Friends.Contains(q.Id))
					: b.Int("action") == 2 ? Others(p).Where(q => p.Invites.Contains(q.Id)) : Others(p).Where(q => !p.Friends.Contains(q.Id)), "friend_id"))),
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
					var map = p.Save.Find("map_info", "id", b.Int("id")) ?? Add(p, "map_info", Json.Obj(("id", b.Str("id")), ("chance", 0), ("used", 0)));
					return (JsonObject)map.Copy();
				},
				// Item
				["Item/Item_Reinforce"] = (p, b) =>
				{
					foreach (JsonNode uuid in b.Arr("equips"))
						if (RemoveEquip(p, uuid.Str()) is JsonObject material)
							Trade(p, "Item/Item_Reinforce/" + material.Int("equip_id"), 1);
					JsonObject equip = p.Equip(b.Str("equipuuid"));
					if (equip != null)
						equip["equip_level"] = equip.Int("equip_level") + 1;
					return Json.Obj(("equip", equip.Copy()), ("equips", b["equips"].Copy()), ("coin", p.Info.Int("player_coin")));
				},
				["Item/Item_Evolution"] = (p, b) =>
				{
					string key = "Item/Item_Evolution/" + b.Int("evolutionid");
					RemoveEquip(p, b.Str("equipuuid"));
					var got = new JsonObject();
					p.Change(got, (int)Kind.Equip, b.Int("evolutionid"), 1, false);
					Trade(p, key, 1);
					JsonArray formula = Json.Array(Takes(p, key, 1).Select(t => t["surplusNum"].Copy()));
					return Json.Obj(("newequip", got["equips"][0].Copy()), ("oldinfo", Json.Obj(("equip", b.Str("equipuuid")), ("formula", formula))),
						("coin", p.Info.Int("player_coin")));
				},
				["Item/Item_MakerMix"] = (p, b) =>
				{
					string key = "Item/Item_MakerMix/" + b.Int("mixid");
					int times = Math.Max(1, b.Int("mixcount"));
					return Json.Obj(("destroy", Takes(p, key, times)), ("reward", Trade(p, key, times).Reward));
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
					var achievement = p.Save.Find("flags_achievement", "id", id) ?? Add(p, "flags_achievement", Json.Obj(("id", id), ("count", 0), ("status", 0)));
					achievement["count"] = b.Int("achievement_value");
					var reply = (JsonObject)achievement.Copy();
					reply["flags_achievement_id"] = id;
					reply["flags_achievement_value"] = achievement.Int("count");
					return reply;
				},
				["Revision/Revision_Skilltree"] = (p, b) =>
				{
					Trade(p, "Revision/Revision_Skilltree/" + b.Int("id"), 1, Kind.MixList, b.Int("id"));
					return Json.Obj(("id", b.Int("id")), ("cp", p.Info.Int("player_creative_points")));
				},
				["Revision/Revision_GetAchiGift"] = (p, b) =>
				{
					JsonObject achievement = p.Save.Find("flags_achievement", "id", b.Int("achiid"));
					if (achievement != null)
						achievement["status"] = 2;
					return Json.Obj(("reward", Trade(p, "Revision/Revision_GetAchiGift/" + b.Int("achiid"), 1).Reward));
				},
				["Revision/Revision_Sell"] = (p, b) =>
				{
					var sold = b.Arr("list").Select(s => p.Take((Kind)b.Int("kind"), s[0].Int(), s[1].Int())).ToArray();
					foreach (JsonNode s in b.Arr("list"))
						Trade(p, "Revision/Revision_Sell/" + s[0].Int(), s[1].Int());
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
					// a lottery names its map and uses one of the map's chances; another event is flagged
					bool lottery = b.Int("eventkind") == EventLottery;
					JsonObject map = lottery ? p.Save.Find("map_info", "id", b.Int("eventid")) : null;
					if (map != null)
						map["used"] = map.Int("used") + 1;
					else if (!lottery)
						Flag(p, b.Int("eventid"));
					JsonObject reward = Trade(p, "Event/Event_Trigger/" + (lottery ? "lottery/" : "") + b.Int("eventid"), 1).Reward;
					return Json.Obj(("take", new JsonArray()), ("reward", reward), ("characters", reward["characters"].Copy() ?? new JsonArray()),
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
					return Json.Obj(("list", Json.Array(to.Select(x => (JsonNode)x))), ("item", p.Take(Kind.Item, b.Int("item_id"), to.Length)), ("reward", new JsonObject()));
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
					return Json.Obj(("amount", p.Info.Int(kind == Kind.FeedCount ? "player_interactive_feed" : "player_interactive_award")),
						("retime", Json.Tomorrow), ("re_givetime", Json.Tomorrow), ("reward", new JsonObject()));
				},
				// a visit's flag: 0 while its gift waits, 1 once taken
				["Friend/Friend_WhoComing"] = (p, b) => Json.Obj(("visit", p.Visit.Copy() ?? new JsonObject())),
				["Friend/Friend_WhoComingReward"] = (p, b) =>
				{
					if (p.Visit != null)
						p.Visit["flag"] = 1;
					return Json.Obj(("reward", Trade(p, "Friend/Friend_WhoComingReward", 1).Reward));
				},
				["Friend/Friend_Shiny"] = (p, b) => Json.Obj(("reward", new JsonObject())),
				// Battle
				["Battle/Battle_Begin"] = (p, b) => Json.Obj(("reward_count", 0), ("give_info", new JsonArray())),
				["Battle/Battle_NewBegin"] = (p, b) =>
				{
					p.Wave = (JsonObject)b.Copy();
					return Json.Obj(("server_time", Json.Now), ("biscuit_time", p.Info.Str("player_biscuit_time")), ("biscuit", p.Info.Int("player_biscuit")),
						("drop", new JsonArray()), ("lottery", new JsonArray()), ("friend_give", new JsonArray()));
				},
				["Battle/Battle_End"] = (p, b) =>
				{
					var reward = new JsonObject();
					if (b.True("battlewin"))
					{
						Win(p, b.Int("battleid"), p.Wave?["wave_info"].Int("Difficulty") ?? 0, b.Arr("battlestar"));
						Flag(p, b.Int("eventid"));
						reward = Trade(p, "Battle/Battle_End/" + b.Int("battleid"), 1).Reward;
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
				["Battle/Battle_Lottery"] = (p, b) => Json.Obj(("reward", new JsonObject())),
				["Battle/Battle_Lazarus"] = (p, b) =>
				{
					Trade(p, "Battle/Battle_Lazarus", 1);
					p.Wave = (JsonObject)b.Copy();
					return null;
				},
				["battle/getNewStarReward"] = (p, b) =>
				{
					if (!p.Save.Objs("star_reward").Any(x => x.Int("id") == b.Int("id") && x.Int("type") == b.Int("type")))
						Add(p, "star_reward", Json.Obj(("id", b.Int("id")), ("type", b.Int("type"))));
					return Json.Obj(("reward", Trade(p, "battle/getNewStarReward/" + b.Int("id"), 1).Reward));
				},
				// the sweeps used today (battle_sweep_count) until battle_sweep_time; the coins won come as "coin", which the client adds to the reward
				["battle/sweep"] = (p, b) =>
				{
					JsonObject reward = Trade(p, "battle/sweep/" + b.Int("battleid"), 1).Reward;
					int coin = Given(reward, Kind.Coin);
					foreach (JsonNode g in reward.Arr("info").Where(g => g[0].Int() == (int)Kind.Coin).ToArray())
						reward.Arr("info").Remove(g);
					p.Info["battle_sweep_count"] = p.Info.Int("battle_sweep_count") + 1;
					p.Info["battle_sweep_time"] = Json.Tomorrow;
					p.Info["player_biscuit_time"] = Json.Now;
					return Json.Obj(("biscuit", p.Info.Int("player_biscuit")), ("biscuit_time", p.Info.Str("player_biscuit_time")), ("battle_sweep_time", Json.Tomorrow),
						("battle_sweep_count", p.Info.Int("battle_sweep_count")), ("coin", coin), ("reward", reward));
				},
				["Album/Album_Report"] = (p, b) =>
				{
					if (!p.Save.Objs("flags_album").Any(x => x.Int("kind") == b.Int("kind") && x.Int("id") == b.Int("id")))
						Add(p, "flags_album", Json.Obj(("kind", b.Int("kind")), ("id", b.Int("id"))));
					return Json.Obj(("reward", Trade(p, "Album/Album_Report/" + b.Int("id"), 1).Reward));
				},
				// a despatch (status 0 free, 1 out) is over as soon as it is set: the stand-in has no mission times
				["Despatch/Despatch_Get"] = (p, b) => Json.Obj(("list", p.Save.Arr("despatch").Copy())),
				["Despatch/Despatch_Setting"] = (p, b) => Json.Obj(("despatch", Despatch(p, b.Int("id"), 1, b["pets"].Copy(), Json.Now))),
				["Despatch/Despatch_Report"] = (p, b) => Json.Obj(("status", 1), ("despatch", Despatch(p, b.Int("id"), 0, new JsonArray(), "0")),
					("reward", Trade(p, "Despatch/Despatch_Report/" + b.Int("id"), 1).Reward), ("pets", new JsonArray())),
				// the guild's products give each member their day's reward once a day
				["Guild/Guild_Reward"] = (p, b) =>
				{
					var reward = new JsonObject();
					foreach (var product in Today(Guild(p.Guild)))
						foreach (JsonNode g in product.Give)
							p.Change(reward, g[0].Int(), g[1].Int(), g[2].Int());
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
					toy = item == null ? null : Add(p, "buff", Json.Obj(("buff_kind", ToyBuffKind), ("buff_type", 2),
						("buff_effect", Json.Obj(("time", Json.Now), ("value", 0), ("shopitem_id", item.Int("shopitem_id")), ("toyplace", index)))));
					return Json.Obj(("first", first), ("buff", toy.Copy()), ("index", index));
				},
				// a recharged toy works for its trade's minutes
				["toy/wake"] = (p, b) =>
				{
					int index = b.Int("index");
					string uuid = p.Info.Arr("player_toy_layout").ElementAtOrDefault(index).Str();
					int id = p.Save.Objs("shopitems").FirstOrDefault(x => x.Str("shopitem_uuid") == uuid).Int("shopitem_id");
					string key = "toy/wake/" + id;
					Trade(p, key, 1);
					p.Save.Arr("buff").Remove(Toy(p, index));
					JsonObject toy = Add(p, "buff", Json.Obj(("buff_kind", ToyBuffKind), ("buff_type", 2), ("buff_effect", Json.Obj(
						("time", Json.Ms(DateTime.UtcNow.AddMinutes((content["trades"]?[key]).Int("minutes")))), ("value", 0), ("shopitem_id", id), ("toyplace", index)))));
					return Json.Obj(("buff", toy.Copy()), ("coin", p.Info.Int("player_coin")), ("index", index));
				},
				// what a toy earns comes in coins (type 1), as its trade gives; finishing it now (flag 1) costs crystals
				["toy/receive"] = (p, b) =>
				{
					JsonObject toy = Toy(p, b.Int("index"));
					p.Save.Arr("buff").Remove(toy);
					if (b.Int("flag") == 1)
						Trade(p, "toy/receive/finish", 1);
					Trade(p, "toy/receive/" + toy?["buff_effect"].Int("shopitem_id"), 1);
					return Json.Obj(("index", b.Int("index")), ("flag", b.Int("flag")), ("crystal", p.Info.Int("player_crystal")), ("type", 1), ("amount", p.Info.Int("player_coin")));
				},
				["activity/timereward"] = (p, b) =>
				{
					p.Info["last_time_reward"] = Json.Now;
					return Json.Obj(("reward", Trade(p, "activity/timereward", 1).Reward), ("last_time_reward", p.Info.Str("last_time_reward")));
				},
				// the praise bar asks the player (player 1), counting from none (game)
				["register/pipigood"] = (p, b) => Json.Obj(("pipigood", Json.Obj(("game", 0), ("player", 1)))),
				["register/questionnaire"] = none,
				["mixtable/upgrade"] = (p, b) =>
				{
					JsonObject mix = p.Save.Find("flags_mixtable", "flags_mixtable_id", b.Int("id"));
					if (mix != null)
						mix["lv"] = mix.Int("lv") + 1;
					Trade(p, "mixtable/upgrade/" + b.Int("id"), 1);
					return Json.Obj(("take", new JsonArray()), ("cp", p.Info.Int("player_creative_points")), ("mixtable", mix.Copy()));
				},
				// New calls: team, equipment, shop
				["revision/teamup"] = (p, b) => Keep(p, "teams", b),
				["equip/sell"] = (p, b) =>
				{
					foreach (JsonNode uuid in b.Arr("list"))
						if (RemoveEquip(p, uuid.Str()) is JsonObject equip)
							Trade(p, "equip/sell/" + equip.Int("equip_id"), 1);
					return Json.Obj(("list", b["list"].Copy()), ("coin", p.Info.Int("player_coin")));
				},
				["revision/shopping"] = (p, b) =>
				{
					JsonObject reward = Trade(p, "revision/shopping/" + b.Int("id"), 1).Reward;
					JsonObject record = p.Save.Find("shop_record", "id", b.Int("id")) ?? Add(p, "shop_record", Json.Obj(("id", b.Int("id")), ("count", 0), ("time", "0")));
					record["count"] = record.Int("count") + 1;
					return Json.Obj(("reward", reward), ("record", record.Copy()));
				},
				["ticket/buy"] = (p, b) =>
				{
					JsonObject cost = Trade(p, "ticket/buy/" + b.Int("id"), 1, Kind.Ticket, b.Int("id")).Cost;
					JsonObject ticket = p.Save.Find("ticket", "ticket_id", b.Int("id"));
					if (ticket != null)
						ticket["buy_count"] = ticket.Int("buy_count") + 1;
					return Json.Obj(("ticket", ticket.Copy()), ("cost", cost));
				},
				["ticket/use"] = (p, b) =>
				{
					JsonNode ticket = p.Stack(Kind.Ticket, b.Int("id"), -1).Copy();
					return Json.Obj(("ticket", ticket), ("reward", Trade(p, "ticket/use/" + b.Int("id"), 1).Reward));
				},
				["decoration/buy"] = (p, b) =>
				{
					var (reward, cost) = Trade(p, "decoration/buy/" + b.Int("id"), 1, Kind.Decoration, b.Int("id"));
					return Json.Obj(("reward", reward), ("cost", cost));
				},
				["decoration/setup"] = (p, b) =>
				{
					JsonArray applied = p.Info.Arr("applydecorations");
					applied[content["decoration_types"].Int(b.Str("id"))] = b.Int("id");
					return Json.Obj(("applydecorations", applied.Copy()));
				},
				["gacha"] = (p, b) =>
				{
					var (reward, cost) = Trade(p, "gacha/" + b.Int("id"), 1);
					return Json.Obj(("reward", reward), ("cost_coin", 0), ("ticket", cost["ticket"]?[0].Copy()));
				},
				// New calls: characters
				["revision/makeBadge"] = (p, b) => Json.Obj(("destroy", Takes(p, "revision/makeBadge/" + b.Int("id"), 1)),
					("reward", Trade(p, "revision/makeBadge/" + b.Int("id"), 1, Kind.Character, b.Int("id")).Reward)),
				["character/teaching"] = (p, b) =>
				{
					JsonObject character = p.Character(b.Int("id"));
					if (character != null)
						character["character_rank_lv"] = character.Int("character_rank_lv") + 1;
					return Json.Obj(("character", character.Copy()), ("action", 0), ("destroy", Takes(p, "character/teaching/" + b.Int("id"), 1)));
				},
				["character/interactive"] = (p, b) =>
				{
					int action = b.Int("action");
					Kind kind = action == 1 ? Kind.WalkCount : action == 2 ? Kind.FeedCount : Kind.AwardCount;
					var spent = new JsonObject();
					p.Change(spent, (int)kind, 0, -1, false);
					if (kind == Kind.WalkCount)
						p.Info["player_interactive_walk_cd"] = Json.Now;
					JsonObject character = p.Character(b.Int("character_id")) ?? new JsonObject();
					character["character_mood"] = character.Int("character_mood") + b.Int("score");
					return Json.Obj(("action", action), ("amount", spent["player"][0][1].Copy()), ("time", Json.Now), ("retime", Json.Tomorrow),
						("character_id", b.Int("character_id")), ("character_mood", character.Int("character_mood")), ("character_lv", character.Int("character_level")),
						("character_totalexp", character.Int("character_allexp")), ("character_exp", character.Int("character_exp")),
						("reward", Trade(p, "character/interactive/" + action, 1).Reward));
				},
				["character/makeUP"] = (p, b) =>
				{
					if (p.Character(b.Int("character_id")) is JsonObject character)
						character["cosplay"] = b.Int("cosplay_id");
					return null;
				},
				// New calls: PvP
				["pvp/teamup"] = (p, b) => Keep(p, "pvp_teams", b),
				["pvp/getinfo"] = (p, b) => Json.Obj(("opp_list", Opponents(p)), ("opp_list_cd", Json.Now), ("score", p.Pvp.Copy()), ("ticket", PvpTicket(p)),
					("close_time", Json.Ms(DateTime.UtcNow.Date.AddDays(7))), ("rank", Rank(p))),
				["pvp/rebattlelist"] = (p, b) => Json.Obj(("opp_list", Opponents(p)), ("opp_list_cd", Json.Now), ("crystal", p.Info.Int("player_crystal")), ("score", p.Pvp.Copy())),
				["pvp/startbattle"] = (p, b) => Json.Obj(("ticket", PvpTicket(p)), ("score", p.Pvp.Copy()), ("rank", Rank(p))),
				["pvp/reportbattle"] = (p, b) =>
				{
					p.Pvp["battle_count"] = p.Pvp.Int("battle_count") + 1;
					p.Pvp["victory"] = p.Pvp.Int("victory") + b.Int("IsVictory");
					return Json.Obj(("ticket", PvpTicket(p)), ("score", p.Pvp.Copy()), ("rank", Rank(p)));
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
					Trade(p, "guild/founded", 1);
					p.Guild = id.ToString();
					guilds[p.Guild] = Json.Obj(("cute_id", id), ("cute_name", b.Str("cute_name")), ("flag_type", b.Int("flag_type")), ("flag_color", b.Int("flag_color")),
						("leader_name", p.Name), ("createtime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), ("announce_message", ""), ("last_edit_announce_time", ""),
						("members", Json.Obj((p.Id, Leader))), ("registers", new JsonArray()), ("products", content["guild_products"].Copy()));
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
				["guild/editMemberLv"] = (p, b) => { Guild(p.Guild)["members"][b.Str("edit_player_id")] = b.Int("new_lv"); return null; },
				["guild/resignation"] = (p, b) =>
				{
					JsonObject guild = Guild(p.Guild);
					guild["members"][b.Str("new_player_id")] = Leader;
					guild["members"][p.Id] = Member;
					guild["leader_name"] = ById(b.Str("new_player_id"))?.Name;
					return null;
				},
				["guild/getNews"] = (p, b) => Json.Obj(("news", new JsonArray())),
				["guild/getProduct"] = (p, b) => Product(p),
				// a donation (type: GuildItemTableData's id) adds its trade's exp to the product, once a day
				["guild/donations"] = (p, b) =>
				{
					string key = "guild/donations/" + b.Int("type");
					Trade(p, key, 1);
					JsonObject guild = Guild(p.Guild), product = guild.Find("products", "product_id", b.Int("id"));
					if (product == null)
						guild.Arr("products").Add(product = Json.Obj(("product_id", b.Int("id")), ("product_lv", 0), ("product_exp", 0)));
					product["product_exp"] = product.Int("product_exp") + (content["trades"]?[key]).Int("exp");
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
				JsonObject reply = handler(player, body) ?? new JsonObject();
				reply["error"] ??= Json.Obj(("code", "0"), ("description", ""));
				return (200, reply);
			}
		}
		static JsonObject Error(string code) { return Json.Obj(("error", Json.Obj(("code", code), ("description", "")))); }

		Player ById(string id) { return players.Find(x => x.Id == id); }
		IEnumerable<Player> Others(Player p) { return players.Where(x => x != p); }
		static JsonArray Cards(IEnumerable<Player> list, string idKey) { return Json.Array(list.Select(q => q.Card(idKey))); }
		static JsonObject Part(Player p, params string[] keys) { return Json.Obj(keys.Select(k => (k, p.Save[k].Copy())).ToArray()); }
		static JsonObject Add(Player p, string list, JsonObject record)
		{
			p.Save.Arr(list).Add(record);
			return record;
		}

		/// <summary>A new player: the starting content of NewPlayer.json under the name given; an account already made is kept.</summary>
		Player Create(string account, string name)
		{
			Player p = players.Find(x => x.Accounts.Contains(account));
			if (p != null)
				return p;
			p = new Player { Id = (nextId++).ToString(), Save = (JsonObject)content["player"].Copy() };
			p.Accounts.Add(account);
			p.Info["player_name"] = name;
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
			return p.SignIn();
		}

		/// <summary>Charges the "cost" and gives the "give" of trades[key] times over ([kind,id,count] each); with no entry, gives
		/// kind id x1. Reward: what was given, with every changed currency; Cost: the charged currencies as CostData.</summary>
		(JsonObject Reward, JsonObject Cost) Trade(Player p, string key, int times, Kind kind = Kind.None, int id = 0)
		{
			JsonObject reward = new JsonObject(), cost = new JsonObject(), entry = content["trades"]?[key] as JsonObject;
			foreach (JsonNode c in entry?["cost"]?.AsArray() ?? new JsonArray())
				p.Change(cost, c[0].Int(), c[1].Int(), -c[2].Int() * times, false);
			foreach (JsonNode g in entry?["give"]?.AsArray() ?? (kind == Kind.None ? new JsonArray() : new JsonArray(Json.Ints((int)kind, id, 1))))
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

		/// <summary>Takes the "take" holdings of trades[key] times over ([kind,id,count] each, stacked kinds); tells what is left of each.</summary>
		JsonArray Takes(Player p, string key, int times)
		{
			return Json.Array((content["trades"]?[key]?["take"]?.AsArray() ?? new JsonArray()).Select(t => p.Take((Kind)t[0].Int(), t[1].Int(), t[2].Int() * times)));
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
				Add(p, "flags_event", Json.Obj(("flags_event_id", eventId)));
		}
		static void Win(Player p, int battle, int difficulty, JsonArray stars)
		{
			JsonObject flag = p.Save.Objs("flags_battle").FirstOrDefault(x => x.Int("flags_battle_id") == battle && x.Int("type") == difficulty)
				?? Add(p, "flags_battle", Json.Obj(("flags_battle_id", battle), ("type", difficulty), ("flags_battle_star", "000")));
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
			JsonObject despatch = p.Save.Find("despatch", "id", id) ?? Add(p, "despatch", Json.Obj(("id", id)));
			despatch["status"] = status;
			despatch["pets"] = pets;
			despatch["finish_time"] = finish;
			return despatch.Copy();
		}

		static JsonObject Toy(Player p, int index)
		{
			return p.Save.Objs("buff").FirstOrDefault(x => x.Int("buff_kind") == ToyBuffKind && x["buff_effect"].Int("toyplace") == index);
		}

		JsonNode PvpTicket(Player p)
		{
			int id = content.Int("pvp_ticket");
			return (p.Save.Find("ticket", "ticket_id", id) ?? Json.Obj(("ticket_id", id), ("ticket_count", 0), ("buy_count", 0), ("cd_finish", "0"), ("last_time", "0"))).Copy();
		}
		int Rank(Player p) { return 1 + players.Count(x => x.Pvp.Int("score") > p.Pvp.Int("score")); }
		/// <summary>The other players as PvP opponents (PvpOpponent), each with the PvP team it saved.</summary>
		JsonArray Opponents(Player p)
		{
			return Json.Array(Others(p).Select(q =>
			{
				JsonNode team = q.Save["pvp_teams"]?["battle_teams"]?.AsArray().ElementAtOrDefault(q.Save["pvp_teams"].Int("team_index"));
				var avatars = (team?["members"]?.AsArray() ?? new JsonArray()).Select(m => q.Character(m.Int())).Where(c => c != null).Select(c =>
					Json.Obj(("ID", c.Int("character_id")), ("Level", c.Int("character_level")), ("EquipID", q.Equip(c.Str("character_equip")).Int("equip_id")),
						("EquipLevel", q.Equip(c.Str("character_equip")).Int("equip_level")), ("SkillLv", c["character_rank_skill"].Copy()), ("CosplayId", c.Int("cosplay"))));
				return Json.Obj(("EnemyName", q.Name), ("EnemyId", q.Id), ("EnemyLeaderIdx", team.Int("leader")), ("Rank", Rank(q)), ("AvatarSetting", Json.Array(avatars)));
			}));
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
			return o;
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
				card["donation"] = 0;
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
				("today_list", Json.Array(Today(guild).Select(t => Json.Obj(("id", t.Id), ("count", t.Give.Sum(g => g[2].Int())))))),
				("re_reward_time", p.Info.Str("re_reward_time")), ("re_product_time", p.Info.Str("re_product_time")),
				("crystal", p.Info.Int("player_crystal")), ("coin", p.Info.Int("player_coin")));
		}
		/// <summary>What each product of the guild that has a level gives a day: trades["Guild/Guild_Reward/" + product].give.</summary>
		IEnumerable<(int Id, JsonArray Give)> Today(JsonObject guild)
		{
			return guild.Objs("products").Where(x => x.Int("product_lv") > 0)
				.Select(x => (x.Int("product_id"), content["trades"]?["Guild/Guild_Reward/" + x.Int("product_id")]?["give"] as JsonArray)).Where(t => t.Item2 != null);
		}
	}
}
