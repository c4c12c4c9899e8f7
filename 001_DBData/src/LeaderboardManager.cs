/*
 * Front for leaderboard calls to LeaderboardsDB that keeps a per-name, in-memory cache of the room
 * and config returned by updates. Only UpdateLeaderboard reads or fills that cache; the other
 * calls pass straight through.
 */
using System.Collections.Generic;
using System;

public class LeaderboardManager {

	static Dictionary<string, CachableData<DBData.LeaderboardRoom>> m_leaderboardRoom = new Dictionary<string, CachableData<DBData.LeaderboardRoom>>();
	static Dictionary<string, CachableData<DBData.LeaderboardConfig>> m_leaderboardConfig = new Dictionary<string, CachableData<DBData.LeaderboardConfig>>();

	/// <summary>
	/// Calls Dump on the cached room for this name if there is one. The config entry is left as is,
	/// and UpdateLeaderboard needs both entries cached to skip the database call.
	/// </summary>
	public static void DumpLeaderboardRoom(string lbName){
		if (m_leaderboardRoom.ContainsKey (lbName)) {
			m_leaderboardRoom [lbName].Dump ();
		}
	}

	//_____________________________________________________________________________
	public static void UpdateLeaderboard (string lbName, double value, bool isEligible,
		Action<DBData.LeaderboardRoom, DBData.LeaderboardConfig, DBData.Leaderboards, DBData.DivisionPromoted> leaderboardCB, bool cached = true)
	{
		// On a cache hit, the callback runs synchronously with the user's current leaderboards and
		// an empty DivisionPromoted. In that case value and isEligible are not sent anywhere.
		if (cached &&
			m_leaderboardRoom.ContainsKey(lbName) &&
			m_leaderboardRoom[lbName].IsCached &&
			m_leaderboardConfig.ContainsKey(lbName) &&
			m_leaderboardConfig[lbName].IsCached) {

			leaderboardCB (m_leaderboardRoom [lbName].Item, m_leaderboardConfig [lbName].Item, MVCApplication.instance.model.UserModel.Leaderboards, new DBData.DivisionPromoted ());
			return;
		}

		// Each response replaces both cache entries and the user's leaderboards before the
		// callback runs, so the callback sees the model already updated.
		LeaderboardsDB.UpdateLeaderboard (lbName, value, isEligible, (leaderboardRoom, leaderboardConfig, leaderboards, divisionPromoted) =>{
				m_leaderboardRoom [lbName] = new CachableData<DBData.LeaderboardRoom> ();
				m_leaderboardRoom [lbName].Cache (10, leaderboardRoom, true);

				m_leaderboardConfig [lbName] = new CachableData<DBData.LeaderboardConfig> ();
				m_leaderboardConfig [lbName].Cache (10, leaderboardConfig, true);

				MVCApplication.instance.model.UserModel.Leaderboards = leaderboards;

				leaderboardCB (leaderboardRoom, leaderboardConfig, leaderboards, divisionPromoted);
		});
	}
		
	//_____________________________________________________________________________
	public static void GetLeaderboardRoom (string roomId, Action<DBData.LeaderboardRoom> roomCB)
	{
		LeaderboardsDB.GetLeaderboardRoom (roomId, roomCB);
	}

	//_____________________________________________________________________________
	public static void PromoteLeaderboardDivision (string lbName, double amount, bool eligible, Action<DBData.PlayerStatus> promotCB)
	{
		LeaderboardsDB.PromoteLeaderboardDivision (lbName, amount, eligible, promotCB);
	}

	//_____________________________________________________________________________
	public static void RewardLeaderboardResult (string lbName, Action<DBData.LeaderboardRoom, double> rewardCB)
	{
		LeaderboardsDB.RewardLeaderboardResult (lbName, rewardCB);
	}
}
