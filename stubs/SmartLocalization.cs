// Stand-in for SmartLocalization's LanguageManager (outside code): texts come from the game's
// language files, Localization/Language.<code>.txt beside the program, one "Key=Value" a line.
// English is loaded first; the system's language is the current UI culture's.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SmartLocalization {

public class LanguageManager {
	private static LanguageManager instance;
	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	public static LanguageManager Instance {
		get {
			if(instance == null) {
				instance = new LanguageManager();
				instance.ChangeLanguage("en");
			}
			return instance;
		}
	}

	private static string file(string languageCode) {
		return Path.Combine(System.AppContext.BaseDirectory, "Localization", "Language." + languageCode + ".txt");
	}

	public string GetSupportedSystemLanguageCode() {
		return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
	}

	public bool IsLanguageSupported(string languageCode) {
		return File.Exists(file(languageCode));
	}

	public void ChangeLanguage(string languageCode) {
		texts.Clear();
		foreach(string line in File.ReadAllLines(file(languageCode))) {
			int separator = line.IndexOf('=');
			if(separator > 0) {
				texts[line.Substring(0, separator)] = line.Substring(separator + 1);
			}
		}
		UnityEngine.Debug.Log("Language: " + languageCode);
	}

	public string GetTextValue(string key) {
		return texts.TryGetValue(key, out string text) ? text : null;
	}
}

}
