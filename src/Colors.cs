using UnityEngine;

/// <summary>
/// Five sets of five shades, from light to dark: green, blue, orange, purple and red, as User
/// names them. A merge makes the next code; the top code, 4, merges no further.
/// </summary>
public class Colors : Singleton<Colors> {
	private static readonly int[][] sets = {
		new int[] { 0xC5E8B7, 0x8ED081, 0x57B65F, 0x2E8B3E, 0x14532D },
		new int[] { 0xBFE0F7, 0x86C2EE, 0x4A9BDE, 0x1F6FB8, 0x0D3F75 },
		new int[] { 0xFFE0B2, 0xFFB866, 0xFF8F1F, 0xD96A00, 0x8C4200 },
		new int[] { 0xE1CCF0, 0xC19BE0, 0x9C66CC, 0x7339A6, 0x45206B },
		new int[] { 0xF9C4C4, 0xF28B8B, 0xE35454, 0xB82A2A, 0x751414 }
	};

	private const int topCode = 4;

	public int currentSet = 0;

	public void loadSet(int set) {
		currentSet = set;
	}

	public Color shade(int code) {
		int rgb = sets[currentSet][code];
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f);
	}

	/// <summary>
	/// A code among the shades that fall, the lightest GameData.fallingShades.
	/// </summary>
	public int randomColor() {
		return Random.Range(0, Singleton<GameData>.Instance.fallingShades);
	}

	public bool isTopColor(int code) {
		return code == topCode;
	}

	public bool hasNextColor(int code) {
		return code < topCode;
	}

	public bool areTheSameColor(int code, int otherCode) {
		return code == otherCode;
	}
}
