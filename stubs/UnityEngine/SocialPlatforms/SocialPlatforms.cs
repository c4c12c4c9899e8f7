// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (ISocialPlatform, ILocalUser,
// IUserProfile, UserState): only the members that the game calls.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online,
		OnlineAndAway,
		OnlineAndBusy,
		Offline,
		Playing
	}

	public interface IUserProfile
	{
		string userName { get; }

		string id { get; }

		UserState state { get; }

		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);

		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
	}
}
