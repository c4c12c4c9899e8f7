// Part of the game-server stand-in (in-process, see Server.cs): the player's news (attacks, steals and accepted
// invites by other players, newest first), the developer's feed (of which this server has none), and the
// contextual popups and promotions of data/promotions.json that are in force at the request's time.
using System;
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

		/// <summary>
		/// The contextual popups in force: result [{PopupType, Title, Description, StartTime, EndTime, ...}].
		/// </summary>
		private JObject GetContextualPopups(Call call)
		{
			return new JObject { { "result", InForce(m_promotions["ContextualPopups"], "StartTime", "EndTime") } };
		}

		/// <summary>
		/// The promotions in force: Promotions [{OfferID, StartDate, EndDate, ShowTimer, Version, ...}].
		/// </summary>
		private JObject GetPromotions(Call call)
		{
			return new JObject { { "Promotions", InForce(m_promotions["Promotions"], "StartDate", "EndDate") } };
		}

		/// <summary>
		/// The entries whose time from start to end holds now; one that comes back every RepeatDays days is
		/// in force in each such period, and is answered with that period's dates.
		/// </summary>
		private static JArray InForce(JToken entries, string startKey, string endKey)
		{
			double now = Now;
			JArray result = new JArray();
			foreach (JToken entry in entries as JArray ?? new JArray())
			{
				double start = J.Num(entry, startKey);
				double period = TimeSpan.FromDays(J.Num(entry, "RepeatDays")).TotalMilliseconds;
				double shift = period > 0 && now > start ? Math.Floor((now - start) / period) * period : 0;
				if (start + shift <= now && now < J.Num(entry, endKey) + shift)
				{
					JObject current = (JObject)entry.DeepClone();
					current[startKey] = J.Number(start + shift);
					current[endKey] = J.Number(J.Num(entry, endKey) + shift);
					result.Add(current);
				}
			}
			return result;
		}
	}
}
