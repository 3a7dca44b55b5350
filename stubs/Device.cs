// Stand-in for Unity's device, input, storage and media classes (UnityEngine): the screen, the
// orthographic camera, input that the host sets for each frame, PlayerPrefs kept in a file of the
// data folder, Application, Debug, audio that prints what it plays, renderers without rendering,
// GUILayout that keeps what is laid out, and the Android bridge as far as sharing a text goes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {

public static class Screen {
	public static int width = 1080;
	public static int height = 1920;
	public static float dpi = 480;
}

public class Camera : Behaviour {
	public float orthographicSize = 5;

	public static Camera main {
		get { return EngineHost.all<Camera>().FirstOrDefault(); }
	}

	public float aspect {
		get { return (float)Screen.width / Screen.height; }
	}

	public Vector3 ScreenToWorldPoint(Vector3 point) {
		return new Vector3((point.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect + transform.position.x,
			(point.y / Screen.height - 0.5f) * 2 * orthographicSize + transform.position.y, point.z);
	}

	public Vector3 WorldToScreenPoint(Vector3 point) {
		return new Vector3(((point.x - transform.position.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
			((point.y - transform.position.y) / (2 * orthographicSize) + 0.5f) * Screen.height, point.z);
	}
}

public class Canvas : Behaviour {
	public Rect pixelRect {
		get { return new Rect(0, 0, Screen.width, Screen.height); }
	}
}

public enum TouchPhase { Began, Moved, Stationary, Ended }

public enum KeyCode { None, Escape, Menu, LeftArrow, RightArrow, DownArrow }

public struct Touch {
	public Vector2 position;
	public TouchPhase phase;
}

/// <summary>
/// The host fills the public fields before each frame.
/// </summary>
public static class Input {
	public static readonly List<Touch> touches = new List<Touch>();
	public static bool mouseHeld;
	public static bool mouseDown;
	public static Vector3 mousePosition;
	public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
	public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

	public static int touchCount {
		get { return touches.Count; }
	}

	public static Touch GetTouch(int index) {
		return touches[index];
	}

	public static bool GetMouseButton(int button) {
		return button == 0 && mouseHeld;
	}

	public static bool GetMouseButtonDown(int button) {
		return button == 0 && mouseDown;
	}

	public static bool GetKey(KeyCode key) {
		return keysHeld.Contains(key);
	}

	public static bool GetKeyDown(KeyCode key) {
		return keysDown.Contains(key);
	}

	public static bool GetKeyUp(KeyCode key) {
		return keysUp.Contains(key);
	}

	public static void clear() {
		touches.Clear();
		mouseHeld = false;
		mouseDown = false;
		keysHeld.Clear();
		keysDown.Clear();
		keysUp.Clear();
	}
}

public static class Debug {
	public static void Log(object message) {
		Console.WriteLine(message);
	}
}

public static class Application {
	/// <summary>
	/// Setting: the data folder, GAME_DATA_PATH, else a folder in the user's local data.
	/// </summary>
	public static string persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
		?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "falling-blocks");

	public static int targetFrameRate;

	/// <summary>
	/// The app's version, as its build settings give it.
	/// </summary>
	public static string version = "1.0";

	public static void OpenURL(string url) {
		Debug.Log("Device: opens " + url);
	}

	public static void Quit() {
		Debug.Log("Device: the application quits");
		EngineHost.quitRequested = true;
	}
}

/// <summary>
/// Kept in PlayerPrefs.json in the data folder, written by Save.
/// </summary>
public static class PlayerPrefs {
	private static Dictionary<string, string> values;

	private static string file {
		get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
	}

	private static Dictionary<string, string> prefs {
		get {
			if(values == null) {
				values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
			}
			return values;
		}
	}

	/// <summary>
	/// Forgets what was read, so the next call reads the data folder again.
	/// </summary>
	public static void reload() {
		values = null;
	}

	public static int GetInt(string key, int defaultValue = 0) {
		return prefs.TryGetValue(key, out string value) && int.TryParse(value, out int result) ? result : defaultValue;
	}

	public static void SetInt(string key, int value) {
		prefs[key] = value.ToString();
	}

	public static string GetString(string key, string defaultValue = "") {
		return prefs.TryGetValue(key, out string value) ? value : defaultValue;
	}

	public static void SetString(string key, string value) {
		prefs[key] = value;
	}

	public static void DeleteKey(string key) {
		prefs.Remove(key);
	}

	public static void Save() {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(file, JsonSerializer.Serialize(prefs));
	}
}

/// <summary>
/// A named blank placeholder for a sound.
/// </summary>
public class AudioClip : Object {
	public AudioClip(string name) {
		this.name = name;
	}
}

public class AudioSource : Behaviour {
	public AudioClip clip;

	public void Play() {
		Debug.Log("Sound: plays " + (clip != null ? clip.name : name) + " (loop)");
	}

	public void Stop() {
		Debug.Log("Sound: stops " + (clip != null ? clip.name : name));
	}

	public void PlayOneShot(AudioClip clip, float volume = 1) {
		Debug.Log("Sound: " + clip.name);
	}
}

/// <summary>
/// A named blank placeholder for an image.
/// </summary>
public class Sprite : Object {
	public Sprite(string name) {
		this.name = name;
	}
}

public class Material {
	public Color color = Color.white;
}

public class Renderer : Behaviour {
	public Material material = new Material();

	internal override Component copy() {
		Renderer clone = (Renderer)base.copy();
		clone.material = new Material { color = material.color };
		return clone;
	}
}

public class LineRenderer : Renderer {
	private Vector3[] positions = new Vector3[0];

	public void SetVertexCount(int count) {
		positions = new Vector3[count];
	}

	public void SetPosition(int index, Vector3 position) {
		positions[index] = position;
	}

	public void SetWidth(float start, float end) {
	}
}

/// <summary>
/// Immediate-mode GUI that draws nothing: it keeps what OnGUI lays out in the frame, in order, and
/// a button answers true once, in the frame after the host has pressed the one with that text.
/// </summary>
public static class GUILayout {
	public static readonly List<string> laidOut = new List<string>();
	public static string pressed;

	public static void Label(string text) {
		laidOut.Add("[label] " + text);
	}

	public static bool Button(string text) {
		laidOut.Add("[button] " + text);
		bool hit = text == pressed;
		if(hit) {
			pressed = null;
		}
		return hit;
	}

	public static void BeginHorizontal() {
	}

	public static void EndHorizontal() {
	}
}

/// <summary>
/// The Android bridge as far as sharing goes: an Intent records what it is given, and the current
/// activity's startActivity prints it.
/// </summary>
public class AndroidJavaObject {
	protected readonly string className;
	private readonly List<string> given = new List<string>();

	public AndroidJavaObject(string className, params object[] args) {
		this.className = className;
	}

	public T Call<T>(string methodName, params object[] args) {
		given.Add(methodName + " " + string.Join(" = ", args));
		return (T)(object)this;
	}

	public void Call(string methodName, params object[] args) {
		foreach(object arg in args) {
			if(methodName == "startActivity" && arg is AndroidJavaObject intent) {
				Debug.Log("Android: startActivity " + intent.className + " | " + string.Join(" | ", intent.given));
			}
		}
	}
}

public class AndroidJavaClass : AndroidJavaObject {
	public AndroidJavaClass(string className) : base(className) {
	}

	public T GetStatic<T>(string fieldName) {
		if(typeof(T) == typeof(string)) {
			string prefix = fieldName.StartsWith("ACTION_") ? "android.intent.action." : "android.intent.extra.";
			return (T)(object)(prefix + fieldName.Substring(fieldName.IndexOf('_') + 1));
		}
		return (T)(object)new AndroidJavaObject(className + "." + fieldName);
	}
}

}
