// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): before any
// platform is active, a local one on which nobody is signed in. The sign-in services' stand-ins
// (Google Play Games, GameCircle) are SignInPlatforms on which sign-in succeeds; what they are
// sent and the screens they open are printed.
using System;

namespace UnityEngine.SocialPlatforms {

/// <summary>
/// Routes social calls to the active platform, by default a local SignInPlatform whose sign-in
/// fails; a SignInPlatform only logs what it is sent and answers callbacks with its sign-in state.
/// </summary>
public interface ILocalUser {
	bool authenticated { get; }
	void Authenticate(Action<bool> callback);
}

public interface ISocialPlatform {
	ILocalUser localUser { get; }
	void ReportScore(long score, string board, Action<bool> callback);
	void ReportProgress(string achievementId, double progress, Action<bool> callback);
	void ShowLeaderboardUI();
}

public class SignInPlatform : ISocialPlatform, ILocalUser {
	private readonly string service;
	private readonly bool signsIn;
	private bool signedIn;

	public SignInPlatform(string service, bool signsIn) {
		this.service = service;
		this.signsIn = signsIn;
	}

	public ILocalUser localUser {
		get { return this; }
	}

	public bool authenticated {
		get { return signedIn; }
	}

	public void Authenticate(Action<bool> callback) {
		signedIn = signsIn;
		Debug.Log(service + ": sign-in " + (signedIn ? "succeeded" : "failed"));
		callback(signedIn);
	}

	public void ReportScore(long score, string board, Action<bool> callback) {
		show("score " + score + " reported to " + board);
		callback?.Invoke(signedIn);
	}

	public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
		show("achievement " + achievementId + " at " + progress + "%");
		callback?.Invoke(signedIn);
	}

	public void ShowLeaderboardUI() {
		show("shows the leaderboards");
	}

	protected void show(string what) {
		Debug.Log(service + ": " + what);
	}
}

}

namespace UnityEngine {

public static class Social {
	private static SocialPlatforms.ISocialPlatform active;

	public static SocialPlatforms.ISocialPlatform Active {
		get { return active ?? (active = new SocialPlatforms.SignInPlatform("Local", false)); }
		set { active = value; }
	}

	public static SocialPlatforms.ILocalUser localUser {
		get { return Active.localUser; }
	}

	public static void ReportScore(long score, string board, Action<bool> callback) {
		Active.ReportScore(score, board, callback);
	}

	public static void ReportProgress(string achievementId, double progress, Action<bool> callback) {
		Active.ReportProgress(achievementId, progress, callback);
	}

	public static void ShowLeaderboardUI() {
		Active.ShowLeaderboardUI();
	}
}

}
