// Part of the game-server stand-in (in-process, see Server.cs): leagues and the "stars" leaderboard. A league
// (data/players.json "Leagues": Name, SeasonStart (ms), SeasonDays, OffSeasonDays, Divisions [{value,
// playersPerRoom, joinedDivisionReward}], Rewards [{initialRank, rewards}]) runs seasons one after another from
// SeasonStart. A player's division is the last whose star threshold (value) their stars (UserResources.Exp)
// reach; a player joins a division's room of the season when promoted into it. A room is named
// "League-division-season"; its players are those whose active room it is, and, for the running season, the
// other players of data/players.json of that division. A player whose stars move them in their room, and the
// room mates that they pass, get a message of the rank gained or lost.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private const string GlobalLeague = "Global";
		private const int LeaderboardPromotedStatus = 24000;
		private const int GameplayDefaultStatus = 20000;
		private const int RankGained = 201;
		private const int RankLost = 202;

		/// <summary>
		/// The league's room of the player (their room when they have one), its configuration, the player's
		/// rooms, and whether their stars earn a higher division than their room's.
		/// </summary>
		private JObject UpdateLeaderboardRoom(Call call)
		{
			string name = J.Str(call.Json, "lbName");
			JObject league = League(name);
			JObject room = ActiveRoom(call.Player, name);
			if (room != null && J.Num(room, "EndSeasonDate") < Now && J.Bool(room, "EndRewardReceived"))
			{
				JoinRoom(call.Player, league, (int)J.Num(room, "Division"));
			}
			JObject reply = new JObject
			{
				{ "LeaderboardConfig", ConfigView(league, call.Player) },
				{ "Leaderboards", J.Obj(call.Player, "Leaderboards").DeepClone() },
				{ "DivisionPromoted", DivisionPromoted(call.Player, name, CurrentDivision(call.Player, name)) },
			};
			room = ActiveRoom(call.Player, name);
			if (room != null)
			{
				reply["LeaderboardRoom"] = RoomView(J.Str(room, "Id"));
			}
			return reply;
		}

		/// <summary>
		/// Moves the player into the room of the division that their stars earn; the promotion status ends.
		/// </summary>
		private JObject PromoteLeaderboardDivision(Call call)
		{
			string name = J.Str(call.Json, "lbName");
			JObject league = League(name);
			int division = DivisionFor(league, J.Num(Resources(call.Player), "Exp"));
			if (division > CurrentDivision(call.Player, name))
			{
				JoinRoom(call.Player, league, division);
			}
			JObject status = J.Obj(call.Player, "PlayerStatus");
			if ((int)J.Num(status, "GameStatus") == LeaderboardPromotedStatus)
			{
				status["GameStatus"] = GameplayDefaultStatus;
			}
			return Parts(call.Player, "PlayerStatus");
		}

		/// <summary>
		/// The end-of-season reward of the player's room is received; answers that room.
		/// </summary>
		private JObject RewardLeaderboardResult(Call call)
		{
			JObject room = ActiveRoom(call.Player, J.Str(call.Json, "lbName"));
			if (room == null)
			{
				throw new ServerError("lbName", "NOT_JOINED");
			}
			room["EndRewardReceived"] = true;
			return new JObject { { "LeaderboardRoom", RoomView(J.Str(room, "Id")) }, { "ServerTime", J.Number(Now) } };
		}

		private JObject GetLeaderboardRoom(Call call)
		{
			JObject room = RoomView(call.Attr("id"));
			return room == null ? new JObject() : new JObject { { "LeaderboardRoom", room } };
		}

		/// <summary>
		/// The "stars" leaderboard: every player by stars, data [{userId, userName, rank, value}] (entryCount rows).
		/// </summary>
		private JObject LeaderboardData(JObject request)
		{
			List<string> ids = ByStars(PlayerIds);
			int count = (int)J.Num(request, "entryCount", ids.Count);
			JArray data = new JArray();
			for (int i = 0; i < ids.Count && i < count; i++)
			{
				JObject player = GetPlayer(ids[i]);
				data.Add(new JObject
				{
					{ "userId", ids[i] },
					{ "userName", NameOf(player) },
					{ "rank", i + 1 },
					{ "value", J.Number(J.Num(Resources(player), "Exp")) },
				});
			}
			return new JObject { { "leaderboardShortCode", J.Str(request, "leaderboardShortCode") }, { "data", data } };
		}

		/// <summary>
		/// The player's stars changed from previousStars: each player of their league room whose place in it
		/// (0 first) moved by that, the player and the room mates passed, gets a message of the rank gained
		/// (201) or lost (202) with the room's division, the new rank and the previous one.
		/// </summary>
		private void PushRankChanges(string playerId, double previousStars)
		{
			JObject room = ActiveRoom(GetPlayer(playerId), GlobalLeague);
			JObject view = room == null ? null : RoomView(J.Str(room, "Id"));
			if (view == null)
			{
				return;
			}
			JObject members = (JObject)view["Players"];
			List<string> before = RoomOrder(members, playerId, previousStars);
			List<string> after = RoomOrder(members, playerId, J.Num(Resources(GetPlayer(playerId)), "Exp"));
			for (int rank = 0; rank < after.Count; rank++)
			{
				int previousRank = before.IndexOf(after[rank]);
				if (rank != previousRank)
				{
					Push(after[rank], new JObject
					{
						{ "code", rank < previousRank ? RankGained : RankLost },
						{ "division", view["Division"] },
						{ "rank", rank },
						{ "previousRank", previousRank },
					});
				}
			}
		}

		/// <summary>
		/// The room's players by stars (Value), most first (then by id), the player counted with the given stars.
		/// </summary>
		private static List<string> RoomOrder(JObject members, string playerId, double stars)
		{
			List<string> ids = new List<string>();
			foreach (JProperty member in members.Properties())
			{
				ids.Add(member.Name);
			}
			Func<string, double> value = id => id == playerId ? stars : J.Num(members[id], "Value");
			ids.Sort((a, b) =>
			{
				int byStars = value(b).CompareTo(value(a));
				return byStars != 0 ? byStars : string.CompareOrdinal(a, b);
			});
			return ids;
		}

		// ---- helpers

		private JObject League(string name)
		{
			JArray leagues = m_seed["Leagues"] as JArray ?? new JArray();
			foreach (JToken league in leagues)
			{
				if (J.Str(league, "Name") == name)
				{
					return (JObject)league;
				}
			}
			throw new ServerError("lbName", "NOT_FOUND");
		}

		private static int Season(JObject league, double time)
		{
			return (int)Math.Floor((time - J.Num(league, "SeasonStart")) / SeasonLength(league));
		}

		private static double SeasonLength(JObject league)
		{
			return TimeSpan.FromDays(J.Num(league, "SeasonDays", 7)).TotalMilliseconds;
		}

		private static double SeasonStart(JObject league, int season)
		{
			return J.Num(league, "SeasonStart") + season * SeasonLength(league);
		}

		/// <summary>
		/// The last division whose star threshold the stars reach, or -1.
		/// </summary>
		private static int DivisionFor(JObject league, double stars)
		{
			int division = -1;
			JArray divisions = J.Arr(league, "Divisions");
			for (int i = 0; i < divisions.Count; i++)
			{
				if (stars >= J.Num(divisions[i], "value"))
				{
					division = i;
				}
			}
			return division;
		}

		private static JObject ActiveRoom(JObject player, string name)
		{
			foreach (JToken room in J.Arr(J.Obj(player, "Leaderboards"), "ActiveRooms"))
			{
				if (J.Str(room, "Name") == name)
				{
					return (JObject)room;
				}
			}
			return null;
		}

		private static int CurrentDivision(JObject player, string name)
		{
			JObject room = ActiveRoom(player, name);
			return room == null ? -1 : (int)J.Num(room, "Division", -1);
		}

		/// <summary>
		/// Puts the player into the running season's room of the division.
		/// </summary>
		private static void JoinRoom(JObject player, JObject league, int division)
		{
			string name = J.Str(league, "Name");
			int season = Season(league, Now);
			JObject room = ActiveRoom(player, name);
			if (room == null)
			{
				room = new JObject { { "Name", name } };
				J.Arr(J.Obj(player, "Leaderboards"), "ActiveRooms").Add(room);
				room = ActiveRoom(player, name);
			}
			room["Id"] = name + "-" + division + "-" + season;
			room["Division"] = division;
			room["EndSeasonDate"] = J.Number(SeasonStart(league, season + 1));
			room["EndRewardReceived"] = false;
		}

		/// <summary>
		/// {Promoted, PreviousDivision, LeaderboardConfig (at the new division)}: promoted when the player's stars
		/// earn a division above previousDivision.
		/// </summary>
		private JObject DivisionPromoted(JObject player, string name, int previousDivision)
		{
			JObject result = new JObject { { "Promoted", false }, { "PreviousDivision", previousDivision } };
			JObject league = null;
			foreach (JToken entry in m_seed["Leagues"] as JArray ?? new JArray())
			{
				if (J.Str(entry, "Name") == name)
				{
					league = (JObject)entry;
				}
			}
			if (league == null)
			{
				return result;
			}
			int division = DivisionFor(league, J.Num(Resources(player), "Exp"));
			if (division > previousDivision)
			{
				JObject config = ConfigView(league, player);
				config["DivisionRank"] = division;
				result["Promoted"] = true;
				result["LeaderboardConfig"] = config;
			}
			return result;
		}

		/// <summary>
		/// The league's configuration as the game reads it: {Name, DivisionRank (the player's), Divisions,
		/// EndOffSeasonDate, EndSeasonDate} for the running season.
		/// </summary>
		private static JObject ConfigView(JObject league, JObject player)
		{
			string name = J.Str(league, "Name");
			double start = SeasonStart(league, Season(league, Now));
			return new JObject
			{
				{ "Name", name },
				{ "DivisionRank", CurrentDivision(player, name) },
				{ "Divisions", J.Arr(league, "Divisions").DeepClone() },
				{ "EndOffSeasonDate", J.Number(start + TimeSpan.FromDays(J.Num(league, "OffSeasonDays")).TotalMilliseconds) },
				{ "EndSeasonDate", J.Number(start + SeasonLength(league)) },
			};
		}

		/// <summary>
		/// A room ("League-division-season") as the game reads it, or null for an unknown room.
		/// </summary>
		private JObject RoomView(string roomId)
		{
			string[] parts = (roomId ?? string.Empty).Split('-');
			int division, season;
			if (parts.Length != 3 || !int.TryParse(parts[1], out division) || !int.TryParse(parts[2], out season))
			{
				return null;
			}
			JObject league;
			try
			{
				league = League(parts[0]);
			}
			catch (ServerError)
			{
				return null;
			}
			bool running = season == Season(league, Now);
			List<string> everyone = ByStars(PlayerIds);
			JObject players = new JObject();
			foreach (string id in everyone)
			{
				JObject player = GetPlayer(id);
				JObject room = ActiveRoom(player, parts[0]);
				bool seeded = J.Obj(m_seed, "Players")[id] != null;
				bool member = room != null ? J.Str(room, "Id") == roomId : seeded && running && DivisionFor(league, J.Num(Resources(player), "Exp")) == division;
				if (member)
				{
					players[id] = new JObject
					{
						{ "Value", J.Number(J.Num(Resources(player), "Exp")) },
						{ "LastInteraction", J.Number(J.Num(J.Obj(player, "PlayerStatus"), "LastLogin")) },
						{ "GlobalRank", everyone.IndexOf(id) + 1 },
					};
				}
			}
			return new JObject
			{
				{ "_id", new JObject { { "$oid", roomId } } },
				{ "LeaderboardName", parts[0] },
				{ "Division", division },
				{ "PlayerCount", players.Count },
				{ "Players", players },
				{ "Rewards", J.Arr(league, "Rewards").DeepClone() },
				{ "StartDate", J.Number(SeasonStart(league, season)) },
				{ "EndSeasonDate", J.Number(SeasonStart(league, season + 1)) },
			};
		}

		/// <summary>
		/// The ids by stars, most first (then by id).
		/// </summary>
		private List<string> ByStars(List<string> ids)
		{
			List<string> sorted = new List<string>(ids);
			sorted.Sort((a, b) =>
			{
				int byStars = J.Num(Resources(GetPlayer(b)), "Exp").CompareTo(J.Num(Resources(GetPlayer(a)), "Exp"));
				return byStars != 0 ? byStars : string.CompareOrdinal(a, b);
			});
			return sorted;
		}
	}
}
