/*
 * Boots the game scene. Awake starts the Facebook SDK, or reuses it if it is already initialized,
 * and reports an app activation. Start switches to the device language when it is supported,
 * starts ambience and signs in to GameCenter. Quitting flushes PlayerPrefs.
 */
using UnityEngine;


using SmartLocalization;

using Facebook.Unity;

public class Main : MonoBehaviour {

	public Sounds sounds;

	public GameCircleManager amazonGameCircleManager;

	// Use this for initialization
	void Start () {
		LanguageManager languageManager = LanguageManager.Instance;

		string systemLanguage = languageManager.GetSupportedSystemLanguageCode();
		if(languageManager.IsLanguageSupported(systemLanguage)) {
			languageManager.ChangeLanguage(systemLanguage);
		}

		sounds.playAmbience();

		Singleton<GameCenter>.Instance.signIn();

		// The Amazon GameCircle component is removed on every non-Amazon build.
		if(User.isAmazon == false) {
			Destroy(amazonGameCircleManager);
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	void OnApplicationQuit() {
		PlayerPrefs.Save();
	}

	void Awake ()
	{
		if (!FB.IsInitialized) {
			FB.Init(() => {
				FB.ActivateApp();
			});
		} else {
			FB.ActivateApp();
		}
	}
}
