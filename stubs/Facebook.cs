// Stand-in for the Facebook SDK (Facebook.Unity, a sign-in and analytics service): plain, it
// initialises at once and prints what it is asked.
using System;

namespace Facebook.Unity {

public static class FB {
	public static bool IsInitialized { get; private set; }

	public static void Init(Action onInitComplete) {
		IsInitialized = true;
		UnityEngine.Debug.Log("Facebook: initialised");
		onInitComplete();
	}

	public static void ActivateApp() {
		UnityEngine.Debug.Log("Facebook: app activated");
	}
}

}
