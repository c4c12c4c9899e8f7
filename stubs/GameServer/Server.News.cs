// Part of the game-server stand-in (in-process, see Server.cs): the player's news (attacks, steals and accepted
// invites by other players, newest first), and the developer's feed, popups and promotions, of which this server
// has none.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// The player's news: result [{type, UserId, SenderId, SenderSocialInfo, Date, ...}].
		/// </summary>
		private JObject GetNews(Call call)
		{
			return new JObject { { "result", J.Arr(call.Player, "News").DeepClone() } };
		}

		private JObject GetNewsFeed(Call call)
		{
			return new JObject { { "result", new JArray() } };
		}

		private JObject GetContextualPopups(Call call)
		{
			return new JObject { { "result", new JArray() } };
		}

		private JObject GetPromotions(Call call)
		{
			return new JObject { { "Promotions", new JArray() } };
		}
	}
}
