// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi), a sign-in and game
// service: plain, sign-in succeeds, and the scores, achievements and screens are printed.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi {

public enum UIStatus { Valid = 1 }

public class PlayGamesClientConfiguration {
	public class Builder {
		public PlayGamesClientConfiguration Build() {
			return new PlayGamesClientConfiguration();
		}
	}
}

}

namespace GooglePlayGames {

public class PlayGamesPlatform : SignInPlatform {
	public static bool DebugLogEnabled;

	public static PlayGamesPlatform Instance { get; private set; }

	private PlayGamesPlatform() : base("Google Play Games", true) {
	}

	public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
		Instance = new PlayGamesPlatform();
	}

	public static PlayGamesPlatform Activate() {
		Social.Active = Instance;
		return Instance;
	}

	public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback) {
		show("shows the leaderboard " + leaderboardId);
		callback(UIStatus.Valid);
	}

	public void ShowAchievementsUI() {
		show("shows the achievements");
	}
}

}
