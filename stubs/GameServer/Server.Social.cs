// Part of the game-server stand-in (in-process, see Server.cs): friends (a record's Friends holds, per friend id,
// {Id, LastTimeSent, HasEnergy, KingBoomFriend}), friend invites, spin gifts, Facebook invites and referrals.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private const int InviteReceived = 300;
		private const int InviteAccepted = 301;
		private const int Referral = 302;
		private const int FriendRemoved = 303;

		/// <summary>
		/// Makes friends of the player and the other players whose Facebook id is among "fbids"; answers the
		/// friends.
		/// </summary>
		private JObject UpdateFriends(Call call)
		{
			List<string> facebookIds = StringList(call.Json["fbids"]);
			foreach (string id in OtherPlayerIds(call.PlayerId))
			{
				string facebookId = J.Str(J.Obj(GetPlayer(id), "SocialInfo"), "FacebookId");
				if (!string.IsNullOrEmpty(facebookId) && facebookIds.Contains(facebookId))
				{
					MakeFriends(call.PlayerId, id);
				}
			}
			return new JObject { { "Friends", FriendsView(call.Player) } };
		}

		/// <summary>
		/// Invites a player (by friend code, id or Facebook id): the invite waits in their InviteInfo.FriendInvites
		/// and they get a message; answers the invited player's socialInfo, or a refusal "message".
		/// </summary>
		private JObject SetFriendRequest(Call call)
		{
			JObject json = call.Json;
			string type = "FriendId";
			string receiverId = J.Str(json, "receiverId");
			if (J.Str(json, "receiverCode") != null)
			{
				type = "FriendCode";
				receiverId = FindPlayer("SocialInfo.FriendCode", J.Str(json, "receiverCode"));
			}
			else if (J.Str(json, "receiverFBCode") != null)
			{
				type = "FacebookId";
				receiverId = FindPlayer("SocialInfo.FacebookId", J.Str(json, "receiverFBCode"));
			}
			JObject receiver = GetPlayer(receiverId);
			if (receiver == null)
			{
				return new JObject { { "message", "dontExists" } };
			}
			if (receiverId == call.PlayerId)
			{
				return new JObject { { "message", "yourself" } };
			}
			if (J.Get(receiver, "InviteInfo.FriendInvites." + call.PlayerId) != null || J.Get(receiver, "Friends." + call.PlayerId) != null)
			{
				return new JObject { { "message", "alreadyInvited" } };
			}
			double maxFriends = J.Num(m_config, "MaxFriends", double.MaxValue);
			if (J.Obj(receiver, "Friends").Count >= maxFriends || J.Obj(call.Player, "Friends").Count >= maxFriends)
			{
				return new JObject { { "message", "maxFriends" } };
			}
			AddInvite(call.PlayerId, receiverId, type);
			return new JObject { { "socialInfo", SocialInfoOf(receiver) } };
		}

		/// <summary>
		/// Answers an invite from senderId (an id, or a friend code when isFromCode): the invite goes, and when
		/// accepted the two become friends (a referral also makes the sender the player's referee) and the sender
		/// gets a message.
		/// </summary>
		private JObject AnswerFriendRequest(Call call)
		{
			JObject json = call.Json;
			string senderId = J.Str(json, "senderId");
			if (GetPlayer(senderId) == null)
			{
				senderId = FindPlayer("SocialInfo.FriendCode", senderId);
			}
			JObject inviteInfo = J.Obj(call.Player, "InviteInfo");
			string message = string.Empty;
			if (GetPlayer(senderId) == null)
			{
				message = "social_error_noUser";
			}
			else
			{
				J.Obj(inviteInfo, "FriendInvites").Remove(senderId);
				if (J.Bool(json, "hasAccepted"))
				{
					MakeFriends(call.PlayerId, senderId);
					if (J.Bool(json, "isReferral"))
					{
						inviteInfo["Referee"] = new JObject { { "Id", senderId }, { "hasSent", false }, { "SocialInfo", SocialInfoOf(GetPlayer(senderId)) } };
						J.Set(GetPlayer(senderId), "InviteInfo.PendingReferrals." + call.PlayerId, new JObject
						{
							{ "Id", call.PlayerId }, { "SocialInfo", SocialInfoOf(call.Player) }, { "CanClaim", false }, { "IsVIP", IsVip(call.Player) },
						});
					}
					AddNews(senderId, "AcceptedNews", call.PlayerId, null);
					Push(senderId, new JObject { { "code", InviteAccepted }, { "socialInfo", SocialInfoOf(call.Player) }, { "isVIP", IsVip(call.Player) } });
				}
			}
			return new JObject { { "Friends", FriendsView(call.Player) }, { "InviteInfo", inviteInfo.DeepClone() }, { "message", message } };
		}

		private JObject RemoveFriend(Call call)
		{
			string friendId = J.Str(call.Json, "friendId") ?? string.Empty;
			J.Obj(call.Player, "Friends").Remove(friendId);
			JObject friend = GetPlayer(friendId);
			if (friend != null)
			{
				J.Obj(friend, "Friends").Remove(call.PlayerId);
				Push(friendId, new JObject { { "code", FriendRemoved } });
			}
			return new JObject { { "result", new JObject { { "Friends", FriendsView(call.Player) } } } };
		}

		/// <summary>
		/// Sends a spin gift to each friend among "targets".
		/// </summary>
		private JObject SendEnergy(Call call)
		{
			foreach (string id in StringList(call.Json["targets"]))
			{
				JObject mine = J.Get(call.Player, "Friends." + id) as JObject;
				JObject theirs = J.Get(GetPlayer(id) ?? new JObject(), "Friends." + call.PlayerId) as JObject;
				if (mine != null && theirs != null)
				{
					mine["LastTimeSent"] = J.Number(Now);
					theirs["HasEnergy"] = true;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects the gifts waiting from the friends among "targets": one spin each, within the day's
		/// "MaxCollectedSpins" of the configuration.
		/// </summary>
		private JObject CollectEnergy(Call call)
		{
			JObject status = J.Obj(call.Player, "PlayerStatus");
			if (Now - J.Num(status, "SpinsCollectedTime") >= TimeSpan.FromDays(1).TotalMilliseconds)
			{
				status["TotalSpinsCollected"] = 0;
				status["SpinsCollectedTime"] = J.Number(Now);
			}
			double room = J.Num(m_config, "MaxCollectedSpins", double.MaxValue) - J.Num(status, "TotalSpinsCollected");
			int collected = 0;
			foreach (string id in StringList(call.Json["targets"]))
			{
				JObject friend = J.Get(call.Player, "Friends." + id) as JObject;
				if (friend != null && J.Bool(friend, "HasEnergy") && collected < room)
				{
					friend["HasEnergy"] = false;
					collected++;
				}
			}
			J.Add(Resources(call.Player), "Spins", collected);
			J.Add(status, "TotalSpinsCollected", collected);
			return Parts(call.Player, "UserResources", "PlayerStatus");
		}

		/// <summary>
		/// The player (Facebook id "facebookId") accepted the Facebook invites of the players whose Facebook ids
		/// are "targets": each inviter counts an accepted invite with a reward pending.
		/// </summary>
		private JObject AcceptInvite(Call call)
		{
			string facebookId = J.Str(call.Json, "facebookId") ?? string.Empty;
			foreach (string inviterFacebookId in StringList(call.Json["targets"]))
			{
				string inviterId = FindPlayer("SocialInfo.FacebookId", inviterFacebookId);
				JObject inviter = GetPlayer(inviterId);
				if (inviter == null || inviterId == call.PlayerId)
				{
					continue;
				}
				JObject inviteInfo = J.Obj(inviter, "InviteInfo");
				J.Add(inviteInfo, "TotalAcceptedInvites", 1);
				J.Add(inviteInfo, "PendingRewards", 1);
				J.Arr(inviteInfo, "FriendsAccepted").Add(facebookId);
				Push(inviterId, new JObject { { "code", InviteAccepted }, { "socialInfo", SocialInfoOf(call.Player) }, { "isVIP", IsVip(call.Player) } });
			}
			return null;
		}

		/// <summary>
		/// Stores how many friends the player has invited; answers the invites and the friends.
		/// </summary>
		private JObject UpdateInvites(Call call)
		{
			JObject inviteInfo = J.Obj(call.Player, "InviteInfo");
			inviteInfo["AmountInvited"] = J.Number(J.Num(call.Json, "amountInvited"));
			return new JObject { { "ServerTime", J.Number(Now) }, { "Friends", FriendsView(call.Player) }, { "InviteInfo", inviteInfo.DeepClone() } };
		}

		/// <summary>
		/// Marks the Invites pending rewards as received (the configuration names no reward for them).
		/// </summary>
		private JObject ReceivedInviteReward(Call call)
		{
			JObject inviteInfo = J.Obj(call.Player, "InviteInfo");
			inviteInfo["PendingRewards"] = J.Number(Math.Max(0, J.Num(inviteInfo, "PendingRewards") - J.Num(call.Json, "Invites")));
			return Parts(call.Player, "UserResources", "InviteInfo");
		}

		/// <summary>
		/// Claims the referrals "referralIds": pays the request's userResources and subscriptions (days) and counts
		/// the referrals; ReferralReward is the configuration's reward for the new count.
		/// </summary>
		private JObject ReceiveReferralRewards(Call call)
		{
			JObject json = call.Json;
			JObject inviteInfo = J.Obj(call.Player, "InviteInfo");
			foreach (string id in StringList(json["referralIds"]))
			{
				if (J.Obj(inviteInfo, "PendingReferrals").Remove(id))
				{
					J.Add(inviteInfo, "TotalReferrals", 1);
				}
			}
			AddChecked(call.Player, json["userResources"] as JObject);
			AddSubscriptionDays(call.Player, json["subscriptions"] as JObject);
			string tier = J.Num(inviteInfo, "TotalReferrals").ToString();
			string reward = J.Str(m_config["FriendReferralTiers"], tier) ?? J.Str(m_config, "FriendReferralReward") ?? string.Empty;
			return new JObject
			{
				{ "InviteInfo", inviteInfo.DeepClone() },
				{ "ReferralReward", reward },
				{ "userResources", Resources(call.Player).DeepClone() },
				{ "purchasesInfo", J.Obj(call.Player, "PurchasesInfo").DeepClone() },
			};
		}

		/// <summary>
		/// The player's referral is confirmed: their referee may now claim it, and gets a message.
		/// </summary>
		private JObject VerifyReferral(Call call)
		{
			JObject referee = J.Obj(J.Obj(call.Player, "InviteInfo"), "Referee");
			string refereeId = J.Str(referee, "Id");
			referee["hasSent"] = true;
			JObject pending = J.Get(GetPlayer(refereeId) ?? new JObject(), "InviteInfo.PendingReferrals." + call.PlayerId) as JObject;
			if (pending != null)
			{
				pending["CanClaim"] = true;
				Push(refereeId, new JObject { { "code", Referral }, { "socialInfo", SocialInfoOf(call.Player) }, { "isVIP", IsVip(call.Player) } });
			}
			return null;
		}

		private JObject GetFriendCode(Call call)
		{
			return new JObject { { "result", Parts(call.Player, "SocialInfo") } };
		}

		// ---- helpers

		/// <summary>
		/// The player's friends as the game reads them: {id: {Id, LastTimeSent, LastLogin, HasEnergy, SocialInfo,
		/// IsVIP, KingBoomFriend}}.
		/// </summary>
		private JObject FriendsView(JObject player)
		{
			JObject view = new JObject();
			foreach (JProperty property in J.Obj(player, "Friends").Properties())
			{
				JObject friend = GetPlayer(property.Name);
				if (friend == null)
				{
					continue;
				}
				JObject entry = (JObject)property.Value.DeepClone();
				entry["Id"] = property.Name;
				entry["LastLogin"] = J.Number(J.Num(J.Obj(friend, "PlayerStatus"), "LastLogin"));
				entry["SocialInfo"] = SocialInfoOf(friend);
				entry["IsVIP"] = IsVip(friend);
				view[property.Name] = entry;
			}
			return view;
		}

		private double FriendsMoneySpent(JObject player)
		{
			double total = 0;
			foreach (JProperty property in J.Obj(player, "Friends").Properties())
			{
				total += J.Num(J.Obj(GetPlayer(property.Name) ?? new JObject(), "PurchasesInfo"), "MoneySpent");
			}
			return total;
		}

		private void MakeFriends(string a, string b)
		{
			foreach (string[] pair in new[] { new[] { a, b }, new[] { b, a } })
			{
				JObject friends = J.Obj(GetPlayer(pair[0]), "Friends");
				if (friends[pair[1]] == null)
				{
					friends[pair[1]] = new JObject { { "Id", pair[1] }, { "LastTimeSent", 0 }, { "HasEnergy", false }, { "KingBoomFriend", true } };
				}
			}
		}

		/// <summary>
		/// senderId invites receiverId: the invite waits in the receiver's InviteInfo.FriendInvites, which gets a
		/// message.
		/// </summary>
		private void AddInvite(string senderId, string receiverId, string type)
		{
			JObject sender = GetPlayer(senderId);
			J.Set(GetPlayer(receiverId), "InviteInfo.FriendInvites." + senderId, new JObject
			{
				{ "Id", senderId }, { "Type", type }, { "Timestamp", J.Number(Now) }, { "IsVIP", IsVip(sender) }, { "SocialInfo", SocialInfoOf(sender) },
			});
			Push(receiverId, new JObject { { "code", InviteReceived }, { "socialInfo", SocialInfoOf(sender) }, { "isVIP", IsVip(sender) } });
		}

		/// <summary>
		/// The id of the player whose value at path equals value, or null.
		/// </summary>
		private string FindPlayer(string path, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			foreach (string id in PlayerIds)
			{
				JToken found = J.Get(GetPlayer(id), path);
				if (found != null && found.Type == JTokenType.String && found.Value<string>() == value)
				{
					return id;
				}
			}
			return null;
		}
	}
}
