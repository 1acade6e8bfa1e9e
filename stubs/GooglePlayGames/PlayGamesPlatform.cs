// Stands in for Google Play Games' platform: sign-in refuses unless a test's own call signed a user in.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static bool DebugLogEnabled;
		static readonly PlayGamesUser user = new PlayGamesUser();

		public static PlayGamesPlatform Instance { get; private set; }

		public ILocalUser localUser
		{
			get { return user; }
		}

		public ISavedGameClient SavedGame { get; } = new SavedGameClient();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			Instance = new PlayGamesPlatform();
		}

		public static void Activate()
		{
			Social.Active = Instance;
		}

		// The test user's picture is kept in memory, at no address.
		public string GetUserImageUrl()
		{
			return null;
		}

		public static void TestSignIn(string userName, Texture2D image)
		{
			user.accountName = userName;
			user.accountImage = image;
		}

		public static void TestSignOut()
		{
			user.accountName = null;
			user.accountImage = null;
			// Authenticating with no account signs the local user out.
			user.Authenticate(success => { });
		}
	}

	// The local user: Authenticate succeeds only with an account a test signed in.
	class PlayGamesUser : ILocalUser
	{
		internal string accountName;
		internal Texture2D accountImage;

		public string userName { get; private set; }
		public string id
		{
			get { return userName; }
		}
		public Texture2D image { get; private set; }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = accountName != null;
			userName = accountName;
			image = accountImage;
			callback(authenticated);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork }

	public class PlayGamesClientConfiguration
	{
		// Saved games are always on here.
		public class Builder
		{
			public Builder EnableSavedGames()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}
