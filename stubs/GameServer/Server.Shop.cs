// Part of the game-server stand-in (in-process, see Server.cs): purchases (PurchasesInfo.ItemsPurchased) and
// subscriptions (PurchasesInfo.Subscriptions.<Magnet|VIP>: PurchasedDate, ExpirationDate). Payment itself is the
// store's (the billing stand-in's), not this server's.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// Stores the item's purchase record as sent (the time of purchase is now when not sent).
		/// </summary>
		private JObject SetItemPurchased(Call call)
		{
			JObject json = call.Json;
			JObject item = json["ItemPurchased"] as JObject ?? new JObject();
			item = (JObject)item.DeepClone();
			if (J.Num(item, "TimePurchased") <= 0)
			{
				item["TimePurchased"] = J.Number(Now);
			}
			J.Obj(J.Obj(call.Player, "PurchasesInfo"), "ItemsPurchased")[J.Str(json, "ItemId") ?? string.Empty] = item;
			return Parts(call.Player, "PurchasesInfo");
		}

		/// <summary>
		/// Adds daysPurchased days to the subscription (from now, or from its end while it runs); 0 days ends it.
		/// </summary>
		private JObject SetSubscriptionInfo(Call call)
		{
			JObject json = call.Json;
			string type = J.Str(json, "subscriptionType") ?? string.Empty;
			double days = J.Num(json, "daysPurchased");
			if (days > 0)
			{
				AddSubscriptionDays(call.Player, new JObject { { type, days } });
			}
			else
			{
				J.Obj(J.Obj(call.Player, "PurchasesInfo"), "Subscriptions").Remove(type);
			}
			JObject reply = Parts(call.Player, "PurchasesInfo");
			reply["ServerTime"] = J.Number(Now);
			return reply;
		}

		/// <summary>
		/// Adds {subscription: days} to the player's subscriptions.
		/// </summary>
		private static void AddSubscriptionDays(JObject player, JObject subscriptions)
		{
			if (subscriptions == null)
			{
				return;
			}
			foreach (JProperty property in subscriptions.Properties())
			{
				JObject subscription = J.Obj(J.Obj(J.Obj(player, "PurchasesInfo"), "Subscriptions"), property.Name);
				double from = Math.Max(Now, J.Num(subscription, "ExpirationDate"));
				if (J.Num(subscription, "ExpirationDate") < Now)
				{
					subscription["PurchasedDate"] = J.Number(Now);
				}
				subscription["ExpirationDate"] = J.Number(from + TimeSpan.FromDays(J.Num(subscriptions, property.Name)).TotalMilliseconds);
			}
		}
	}
}
