// Stand-in for the game server: one account's state, kept as the sign-in answer's JSON, and the changes made to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	class Player
	{
		static readonly Dictionary<Kind, string> Values = new Dictionary<Kind, string>
		{
			{ Kind.Coin, "player_coin" }, { Kind.Crystal, "player_crystal" }, { Kind.CreativePoint, "player_creative_points" },
			{ Kind.Biscuit, "player_biscuit" }, { Kind.FriendCoin, "player_friend_coin" }, { Kind.FriendSlot, "player_friendcount" },
			{ Kind.EquipSlot, "player_equipcount" }, { Kind.WalkCount, "player_interactive_walk" },
			{ Kind.FeedCount, "player_interactive_feed" }, { Kind.AwardCount, "player_interactive_award" },
		};
		static readonly Dictionary<Kind, (string List, string Prefix)> Stacks = new Dictionary<Kind, (string, string)>
		{
			{ Kind.Item, ("items", "item") }, { Kind.Material, ("materials", "material") }, { Kind.ShopItem, ("shopitems", "shopitem") },
			{ Kind.CharacterFragment, ("character_fragment", "character") }, { Kind.Ticket, ("ticket", "ticket") },
		};

		public string Id, Token, Pwd, Guild, LoginTime;
		/// <summary>The day (yyyy-MM-dd, UTC) of the player's last praise.</summary>
		public string Praised;
		/// <summary>The day (yyyy-MM-dd, UTC) each friend (by id) was last given a gift.</summary>
		public readonly Dictionary<string, string> GiftDays = new Dictionary<string, string>();
		public readonly HashSet<string> Accounts = new HashSet<string>(), Friends = new HashSet<string>(), Invites = new HashSet<string>();
		public JsonObject Save, Wave, Visit;
		public JsonObject Pvp = Json.Obj(("score", 0), ("battle_count", 0), ("victory", 0), ("streak", 0), ("status", 0));
		/// <summary>When the PvP opponents' refresh is free again (ms).</summary>
		public string PvpRefreshTime = "0";
		/// <summary>The closed boxes of the last battle's draw ([kind,id,count] each) and the draws made.</summary>
		public JsonArray Lottery = new JsonArray();
		public int Draws;
		/// <summary>What the battle begun drops ([kind,id,count] each).</summary>
		public JsonArray Drop = new JsonArray();
		/// <summary>The team of the battle begun (Battle_NewBegin's team_id), whose members its win gives exp.</summary>
		public int Team;
		/// <summary>Friends' items for the next battle, as Battle_NewBegin's friend_give (SupportItem).</summary>
		public JsonArray Support = new JsonArray();

		public JsonObject Info { get { return (JsonObject)Save["playerinfo"]; } }
		public string Name { get { return Info.Str("player_name"); } }
		public JsonObject Teams { get { return (JsonObject)Save["teams"]; } }

		/// <summary>The sign-in answer: everything the client reads and indexes, with a battle to resume as "state".</summary>
		public JsonObject SignIn()
		{
			var o = (JsonObject)Save.Copy();
			o["token"] = Token;
			o["playerId"] = Id;
			o["server_time"] = Json.Now;
			if (Wave != null)
				o["state"] = WaveState();
			return o;
		}
		/// <summary>The battle to resume (state 0) with what its begin drew: its closed boxes and its drop.</summary>
		public JsonObject WaveState()
		{
			var o = Wave == null ? new JsonObject() : (JsonObject)Wave.Copy();
			o["state"] = Wave == null ? 1 : 0;
			o["battle_lottery"] = Json.Array(Lottery.Select(box => Json.Obj(("lotterykind", box[0].Copy()), ("lotteryid", box[1].Copy()), ("lotterycount", box[2].Copy()))));
			o["give_info"] = Drop.Copy();
			o["reward_count"] = Drop.Count;
			return o;
		}

		public JsonObject Character(int id) { return Save.Find("characters", "character_id", id); }
		public JsonObject Equip(string uuid) { return Save.Objs("equips").FirstOrDefault(e => e.Str("equip_uuid") == uuid); }
		public JsonObject Leader()
		{
			JsonNode team = Teams?["battle_teams"]?.AsArray().ElementAtOrDefault(Teams.Int("team_index"));
			return Character(team.Int("leader")) ?? Save.Objs("characters").FirstOrDefault() ?? new JsonObject();
		}

		/// <summary>Changes what the player owns by count and writes the outcome into a reply part the client reads as
		/// RewardData/CostData: [kind,id,count] in "info" when shown, currencies' new values in "player", changed records.
		/// A charge beyond what is held throws Refused.</summary>
		public void Change(JsonObject to, int kind, int id, int count, bool shown = true)
		{
			if (shown)
				to.Arr("info").Add(Json.Ints(kind, id, count));
			Kind k = (Kind)kind;
			if (Values.TryGetValue(k, out string field))
			{
				Info[field] = Left(Info.Int(field) + count);
				JsonArray player = to.Arr("player");
				foreach (JsonNode pair in player.Where(p => p[0].Int() == kind).ToArray())
					player.Remove(pair);
				player.Add(Json.Ints(kind, Info.Int(field)));
			}
			else if (Stacks.TryGetValue(k, out var stack))
				to.Arr(stack.List).Add(Stack(k, id, count).Copy());
			else if (k == Kind.Equip)
				for (int i = 0; i < count; i++)
					to.Arr("equips").Add(Add("equips", Json.Obj(("equip_id", id), ("equip_uuid", Guid.NewGuid().ToString("N")),
						("equip_characterid", 0), ("equip_level", 1), ("equip_exp", 0), ("equip_allexp", 0), ("quality", 0), ("prop", 0))).Copy());
			else if (k == Kind.Character)
				to.Arr("characters").Add((Character(id) ?? Add("characters", Json.Obj(("character_id", id), ("character_level", 1),
					("character_exp", 0), ("character_allexp", 0), ("character_equip", ""), ("createtime", Json.Now), ("character_mood", 0),
					("character_appetite", 0), ("cosplay", 0), ("character_rank_lv", 0), ("character_rank_skill", Json.Ints(0, 0, 0))))).Copy());
			else if (k == Kind.MixList)
				to.Arr("mix").Add((Save.Find("flags_mixtable", "flags_mixtable_id", id)
					?? Add("flags_mixtable", Json.Obj(("flags_mixtable_id", id), ("lv", 1)))).Copy());
			else if (k == Kind.Exp && Character(id) is JsonObject character)
				foreach (string exp in new[] { "character_exp", "character_allexp" })
					character[exp] = character.Int(exp) + count;
			else if (k == Kind.Decoration || k == Kind.Cosplay)
			{
				string list = k == Kind.Decoration ? "decorations" : "cosplay";
				to.Arr(list).Add((Save.Find(list, "id", id) ?? Add(list, Json.Obj(("id", id)))).Copy());
			}
		}
		public JsonObject Add(string list, JsonObject record)
		{
			Save.Arr(list).Add(record);
			return record;
		}

		/// <summary>Adds count (or takes, when negative) to a stacked holding; an emptied one leaves the list, but a ticket's
		/// stays (the client counts a ticket it has no record of as full); taking more than is held throws Refused.</summary>
		public JsonObject Stack(Kind kind, int id, int count)
		{
			var (list, prefix) = Stacks[kind];
			JsonObject record = Save.Find(list, prefix + "_id", id);
			if (record == null)
			{
				record = Add(list, Json.Obj((prefix + "_id", id), (prefix + "_count", 0)));
				if (kind == Kind.ShopItem || kind == Kind.Material)
					record[prefix + "_uuid"] = Guid.NewGuid().ToString("N");
				if (kind == Kind.Ticket)
				{
					record["buy_count"] = 0;
					record["cd_finish"] = "0";
					record["last_time"] = "0";
				}
			}
			record[prefix + "_count"] = Left(record.Int(prefix + "_count") + count);
			if (record.Int(prefix + "_count") == 0 && kind != Kind.Ticket)
				Save.Arr(list).Remove(record);
			return record;
		}
		/// <summary>What is left after a charge: one the player can't pay is refused.</summary>
		static int Left(int count)
		{
			if (count < 0)
				throw new Refused();
			return count;
		}
		/// <summary>Takes count of a stacked holding and tells it as the client reads a take: what is left.</summary>
		public JsonObject Take(Kind kind, int id, int count)
		{
			JsonObject record = Stack(kind, id, -count);
			return Json.Obj(("kind", (int)kind), ("id", id), ("uuid", record.Str(Stacks[kind].Prefix + "_uuid")),
				("surplusNum", record.Int(Stacks[kind].Prefix + "_count")), ("bef_cost", count));
		}

		/// <summary>How another player sees this one (friend lists, helpers, guild members).</summary>
		public JsonObject Card(string idKey)
		{
			JsonObject leader = Leader(), equip = Equip(leader.Str("character_equip"));
			return Json.Obj((idKey, Id),
				("playerinfo", Json.Obj(("player_name", Name), ("player_logintime", LoginTime))),
				("character", Json.Obj(("character_id", leader.Int("character_id")), ("character_level", leader.Int("character_level")),
					("character_mood", leader.Int("character_mood")), ("cosplay", leader.Int("cosplay")))),
				("equip", Json.Obj(("equip_id", equip.Int("equip_id")), ("equip_level", equip.Int("equip_level")))));
		}
	}

	/// <summary>A trade the player can't pay: the call is answered with an error and nothing of it is kept.</summary>
	class Refused : Exception
	{
	}
}
