// Stand-ins for outside helper scripts: PlayerPrefsX (booleans in PlayerPrefs),
// EncryptedPlayerPrefs (an int stored with a check value, so that a changed value reads as 0) and
// DisplayMetricsAndroid (the display density from Screen.dpi). Small replacements.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX {
	public static bool GetBool(string key, bool defaultValue = false) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	public static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}

public static class EncryptedPlayerPrefs {
	private static string check(string key, int value) {
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key + ":" + value)));
	}

	public static int GetSecureInt(string key) {
		int value = PlayerPrefs.GetInt(key);
		return PlayerPrefs.GetString(key + "_check") == check(key, value) ? value : 0;
	}

	public static void SetSecureInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.SetString(key + "_check", check(key, value));
	}
}

public static class DisplayMetricsAndroid {
	public static float Density {
		get { return Screen.dpi / 160f; }
	}

	public static float ScaledDensity {
		get { return Screen.dpi / 160f; }
	}
}
