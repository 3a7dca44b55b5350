// Stand-in for the Heyzap ad service (Heyzap): plain, it shows no ad but prints what it is asked
// and answers through the listeners the game set, as a test ad would: a banner shown reports
// "loaded", an interstitial shown reports "show" then "hide", a fetch reports "available", and
// Chartboost reports INITIALIZED once the network listener is set.
namespace Heyzap {

public static class HeyzapAds {
	public const int FLAG_NO_OPTIONS = 0;

	public delegate void NetworkCallbackListener(string network, string callback);

	public static class Network {
		public const string CHARTBOOST = "chartboost";
	}

	public static class NetworkCallback {
		public const string INITIALIZED = "initialized";
	}

	public static void Start(string publisherId, int options) {
		UnityEngine.Debug.Log("Heyzap: started");
	}

	public static void ShowDebugLogs() {
	}

	public static void ShowThirdPartyDebugLogs() {
	}

	public static void SetNetworkCallbackListener(NetworkCallbackListener listener) {
		listener(Network.CHARTBOOST, NetworkCallback.INITIALIZED);
	}
}

public class HZBannerShowOptions {
	public string Position;
}

public static class HZBannerAd {
	public delegate void AdDisplayListener(string adState, string adTag);

	private static AdDisplayListener listener;

	public static void SetDisplayListener(AdDisplayListener displayListener) {
		listener = displayListener;
	}

	public static void ShowWithOptions(HZBannerShowOptions options) {
		UnityEngine.Debug.Log("Heyzap: banner at the " + options.Position);
		listener?.Invoke("loaded", "");
	}

	public static void Hide() {
		UnityEngine.Debug.Log("Heyzap: banner hidden");
	}

	public static void Destroy() {
		UnityEngine.Debug.Log("Heyzap: banner removed");
	}
}

public class HZShowOptions {
	public string Tag;
}

public static class HZInterstitialAd {
	public delegate void AdDisplayListener(string adState, string adTag);

	private static AdDisplayListener listener;

	public static void SetDisplayListener(AdDisplayListener displayListener) {
		listener = displayListener;
	}

	public static void ShowWithOptions(HZShowOptions options) {
		UnityEngine.Debug.Log("Heyzap: interstitial shown (" + options.Tag + ")");
		listener?.Invoke("show", options.Tag);
		listener?.Invoke("hide", options.Tag);
	}

	public static void Fetch(string tag) {
		listener?.Invoke("available", tag);
	}

	public static void ChartboostShowForLocation(string location) {
		UnityEngine.Debug.Log("Heyzap: Chartboost cross-promotion at " + location);
	}
}

}
