// Part of the game-server stand-in (in-process, see Server.cs): what other players do to a player between the
// player's own requests, for tests and the host to call: each applies the same bookkeeping as that player's own
// request would and pushes the script message (delivered when the player is signed in).
namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// attackerId shoots playerId's building (the slot of a building type): a shield or a building's
		/// protection takes the hit (message code 1), else the building is damaged (code 0), as an AttackTarget
		/// (or PowerShot) request would.
		/// </summary>
		public void AttackPlayer(string attackerId, string playerId, int buildingId, bool powerShot = false)
		{
			RequireOther(attackerId, playerId);
			try
			{
				DamageIsland(attackerId, playerId, buildingId, powerShot ? 2 : 1);
			}
			finally
			{
				Save();
			}
		}

		/// <summary>
		/// thiefId steals up to cash from playerId (message code 100), as a StealTarget request would; returns
		/// the amount stolen.
		/// </summary>
		public double RobPlayer(string thiefId, string playerId, double cash)
		{
			RequireOther(thiefId, playerId);
			try
			{
				return Rob(thiefId, playerId, cash);
			}
			finally
			{
				Save();
			}
		}

		/// <summary>
		/// senderId invites playerId to be friends (message code 300), as a SetFriendRequest would.
		/// </summary>
		public void InvitePlayer(string senderId, string playerId)
		{
			RequireOther(senderId, playerId);
			AddInvite(senderId, playerId, "FriendId");
			Save();
		}

		private void RequireOther(string otherId, string playerId)
		{
			if (GetPlayer(otherId) == null || GetPlayer(playerId) == null || otherId == playerId)
			{
				throw new System.ArgumentException("two different stored players are needed: " + otherId + ", " + playerId);
			}
		}
	}
}
