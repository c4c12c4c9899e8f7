// Stand-in for the GameSparks SDK's requests (GameSparks.Api.Requests): each setter writes its field into
// the request's JSON data; Send (GSTypedRequest) hands it to the game-server stand-in.
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// A server script event: its key and attributes, which the server reads by name.
	/// </summary>
	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base(".LogEventRequest")
		{
		}

		public LogEventRequest SetEventKey(string eventKey)
		{
			request.AddString("eventKey", eventKey);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, string value)
		{
			request.AddString(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, long value)
		{
			request.AddNumber(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, double value)
		{
			request.AddNumber(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, GSData value)
		{
			request.AddObject(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, List<string> value)
		{
			request.AddStringList(attribute, value);
			return this;
		}
	}

	/// <summary>
	/// Signs a device in; the game's ExtendedDeviceAuthentication puts the "deviceId" into JSONData itself.
	/// </summary>
	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		/// <summary>
		/// The constructor fixes deviceOS as ANDROID. The SDK's request starts without it and takes
		/// it from SetDeviceOS, which this stub does not have.
		/// </summary>
		public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
		{
			request.AddString("deviceOS", "ANDROID");
		}
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base(".FacebookConnectRequest")
		{
		}

		public FacebookConnectRequest SetAccessToken(string accessToken)
		{
			request.AddString("accessToken", accessToken);
			return this;
		}

		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
		{
			request.AddBoolean("doNotLinkToCurrentPlayer", value);
			return this;
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool value)
		{
			request.AddBoolean("switchIfPossible", value);
			return this;
		}

		public FacebookConnectRequest SetErrorOnSwitch(bool value)
		{
			request.AddBoolean("errorOnSwitch", value);
			return this;
		}
	}

	public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
	{
		public GooglePlayConnectRequest() : base(".GooglePlayConnectRequest")
		{
		}

		public GooglePlayConnectRequest SetCode(string code)
		{
			request.AddString("code", code);
			return this;
		}

		public GooglePlayConnectRequest SetDisplayName(string displayName)
		{
			request.AddString("displayName", displayName);
			return this;
		}

		public GooglePlayConnectRequest SetSyncDisplayName(bool value)
		{
			request.AddBoolean("syncDisplayName", value);
			return this;
		}

		public GooglePlayConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
		{
			request.AddBoolean("doNotLinkToCurrentPlayer", value);
			return this;
		}

		public GooglePlayConnectRequest SetRedirectUri(string redirectUri)
		{
			request.AddString("redirectUri", redirectUri);
			return this;
		}

		public GooglePlayConnectRequest SetSwitchIfPossible(bool value)
		{
			request.AddBoolean("switchIfPossible", value);
			return this;
		}

		public GooglePlayConnectRequest SetErrorOnSwitch(bool value)
		{
			request.AddBoolean("errorOnSwitch", value);
			return this;
		}
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base(".PushRegistrationRequest")
		{
		}

		public PushRegistrationRequest SetDeviceOS(string deviceOS)
		{
			request.AddString("deviceOS", deviceOS);
			return this;
		}

		public PushRegistrationRequest SetPushId(string pushId)
		{
			request.AddString("pushId", pushId);
			return this;
		}
	}

	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest() : base(".LeaderboardDataRequest")
		{
		}

		public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode)
		{
			request.AddString("leaderboardShortCode", shortCode);
			return this;
		}

		public LeaderboardDataRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
	}
}
