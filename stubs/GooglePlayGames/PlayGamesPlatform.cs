// Stand-in for the Google Play Games sign-in plugin.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration {
		public class Builder {
			public Builder RequestServerAuthCode(bool forceRefresh) { return this; }
			public Builder RequestIdToken() { return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform {
		public static string account;
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; private set; }
		readonly User user = new User();

		class User : ILocalUser {
			public string id { get; set; }
			public bool authenticated { get { return id != null; } }
			public string authCode;

			/// <summary>
			/// Sign-in completes at once from the static account, with no dialog. A null account
			/// fails, and the server code is a random GUID.
			/// </summary>
			public void Authenticate(Action<bool> callback) {
				id = account;
				authCode = id == null ? null : Guid.NewGuid().ToString();
				callback(authenticated);
			}
		}

		public ILocalUser localUser { get { return user; } }

		/// <summary>
		/// The configuration is ignored here.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance = new PlayGamesPlatform(); }

		public static PlayGamesPlatform Activate() {
			if (Instance == null) Instance = new PlayGamesPlatform();
			UnityEngine.Social.Active = Instance;
			return Instance;
		}

		public string GetServerAuthCode() { return user.authCode; }
	}
}
