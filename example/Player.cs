/*
 * Turns typed command lines into engine input and runs the frames each command takes. run parses a
 * line and hands it to helpers that set the shared Input state or press a button, calling frame
 * once per step. Most helpers end with frames(1), which calls Input.clear before one last frame.
 * frame steps the engine and, when paced, sleeps until that frame's due time. show and onScreen
 * only read the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;

/// <summary>
/// Carries out a player's typed commands on the scene, one a line, running the frames each takes;
/// paced, the frames keep to 60 a second of the clock.
/// </summary>
public class Player {
	public bool paced;

	private readonly Stopwatch clock = Stopwatch.StartNew();
	private double nextFrame;

	public const string help = "wait S | tap X Y | swipe X1 Y1 X2 Y2 | drag X1 Y1 X2 Y2 | key NAME | hold NAME S | click BUTTON | show | quit";

	public void run(string line) {
		// A null separator splits on any whitespace, and dropping empty entries makes a run of
		// spaces count as one gap.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0) {
			return;
		}
		try {
			// Words after the command map to numbers by position, with NaN where a word does not
			// parse: "hold Left 2" gives [NaN, 2], so the seconds are numbers[1]. Too few words
			// make an index throw, which the catch below handles.
			float[] numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
			switch(words[0].ToLowerInvariant()) {
				case "wait":
					// At 60 frames a second, wait 1.5 runs 90 frames.
					frames((int)Math.Round(numbers[0] * 60));
					break;
				case "tap":
					touch(new Vector2(numbers[0], numbers[1]), new Vector2(numbers[0], numbers[1]), TouchPhase.Stationary);
					break;
				case "swipe":
					touch(new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]), TouchPhase.Moved);
					break;
				case "drag":
					drag(new Vector2(numbers[0], numbers[1]), new Vector2(numbers[2], numbers[3]));
					break;
				case "key":
					key(words[1], 0);
					break;
				case "hold":
					key(words[1], numbers[1]);
					break;
				case "click":
					click(words[1]);
					break;
				case "show":
					show();
					break;
				case "quit":
					EngineHost.quitRequested = true;
					break;
				default:
					Console.WriteLine("Unknown command: " + line.Trim() + " (" + help + ")");
					break;
			}
		} catch(IndexOutOfRangeException) {
			Console.WriteLine("Missing values: " + line.Trim() + " (" + help + ")");
		}
	}

	/// <summary>
	/// One frame with the input as it is, paced to the clock when asked.
	/// </summary>
	public void frame() {
		EngineHost.frame();
		if(paced) {
			// The due time advances by one frame time but never lags the clock by more than 0.1 s.
			// After a stall, frames resume at pace instead of running without sleep to catch up.
			nextFrame = Math.Max(nextFrame + EngineHost.frameTime, clock.Elapsed.TotalSeconds - 0.1);
			double ahead = nextFrame - clock.Elapsed.TotalSeconds;
			if(ahead > 0) {
				Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
		}
	}

	private void frames(int count) {
		Input.clear();
		for(int i = 0; i < count && !EngineHost.quitRequested; i++) {
			frame();
		}
	}

	/// <summary>
	/// A finger down at from, ten frames held there or moving to to, then up at to.
	/// </summary>
	private void touch(Vector2 from, Vector2 to, TouchPhase between) {
		// Thirteen frames in all: Began at from, ten steps a tenth of the way each, Ended at to,
		// then a cleared frame. From (0,0) to (100,50), the first step is (10,5).
		setTouch(from, TouchPhase.Began);
		for(int i = 1; i <= 10; i++) {
			setTouch(new Vector2(from.x + (to.x - from.x) * i / 10, from.y + (to.y - from.y) * i / 10), between);
		}
		setTouch(to, TouchPhase.Ended);
		frames(1);
	}

	private void setTouch(Vector2 position, TouchPhase phase) {
		Input.touches.Clear();
		Input.touches.Add(new Touch { position = position, phase = phase });
		frame();
	}

	private void drag(Vector2 from, Vector2 to) {
		Input.mouseHeld = true;
		// mouseDown lasts for the first frame only, while mouseHeld stays set through the ten
		// moving frames.
		Input.mouseDown = true;
		Input.mousePosition = from;
		frame();
		Input.mouseDown = false;
		for(int i = 1; i <= 10; i++) {
			Input.mousePosition = new Vector2(from.x + (to.x - from.x) * i / 10, from.y + (to.y - from.y) * i / 10);
			frame();
		}
		frames(1);
	}

	private void key(string name, float seconds) {
		// Names match case-insensitively, with Arrow appended as a fallback, so "left" gives
		// LeftArrow.
		if(!Enum.TryParse(name, true, out KeyCode code) && !Enum.TryParse(name + "Arrow", true, out code)) {
			Console.WriteLine("Unknown key: " + name + " (Escape, Menu, Left, Right, Down)");
			return;
		}
		Input.keysHeld.Add(code);
		Input.keysDown.Add(code);
		frame();
		Input.keysDown.Clear();
		// key passes 0 seconds, giving a down frame, an up frame and a cleared frame. hold Right
		// 0.5 adds 30 held frames between down and up.
		for(int i = 0; i < Math.Round(seconds * 60); i++) {
			frame();
		}
		Input.keysHeld.Clear();
		Input.keysUp.Add(code);
		frame();
		frames(1);
	}

	private void click(string name) {
		// A UI Button under the canvas wins over an OnGUI button of the same name. The OnGUI
		// button is found through the last frame's layout.
		Button button = onScreen<Button>().FirstOrDefault(b => b.name == name);
		if(button != null) {
			EngineHost.press(button);
		} else if(GUILayout.laidOut.Contains("[button] " + name)) {
			GUILayout.pressed = name;
		} else {
			Console.WriteLine("No button " + name + " on the screen");
			return;
		}
		frames(1);
	}

	/// <summary>
	/// What OnGUI laid out in the last frame, every active Text on the screen, then the stack, top
	/// row first, as shade codes.
	/// </summary>
	private void show() {
		foreach(string item in GUILayout.laidOut) {
			Console.WriteLine("  " + item);
		}
		foreach(Text text in onScreen<Text>()) {
			if(!string.IsNullOrEmpty(text.text)) {
				// Every button caption is named label, so its parent's name tells the captions
				// apart.
				string owner = text.transform.parent != null && text.name == "label" ? text.transform.parent.name + " " : "";
				Console.WriteLine("  [" + owner + text.name + "] " + text.text);
			}
		}
		GameData data = Singleton<GameData>.Instance;
		if(data.stack == null) {
			return;
		}
		int height = data.stack.stack.Max(column => column.Count);
		for(int row = height - 1; row >= 0; row--) {
			Console.WriteLine("  | " + string.Join(" ", data.stack.stack.Select(column => row < column.Count ? column[row].data.code.ToString() : ".")));
		}
		// The rule matches the row width when every code is one digit: 4 columns print 7
		// characters.
		Console.WriteLine("  +-" + new string('-', data.columns * 2 - 1));
		if(data.currentBlock != null) {
			Console.WriteLine("  falling: shade " + data.currentBlock.data.code + " in column " + (data.currentBlock.data.column + 1));
		}
	}

	/// <summary>
	/// The components of that type under the canvas whose objects are active.
	/// </summary>
	private static List<T> onScreen<T>() where T : Component {
		List<T> found = new List<T>();
		Canvas canvas = EngineHost.all<Canvas>().FirstOrDefault();
		if(canvas != null) {
			collect(canvas.transform, found);
		}
		return found;
	}

	private static void collect<T>(Transform transform, List<T> found) where T : Component {
		// An inactive object hides its whole subtree. Otherwise the walk is depth-first, parent
		// before children.
		if(!EngineHost.isActive(transform.gameObject)) {
			return;
		}
		T component = transform.GetComponent<T>();
		if(component != null) {
			found.Add(component);
		}
		for(int i = 0; i < transform.childCount; i++) {
			collect(transform.GetChild(i), found);
		}
	}
}
