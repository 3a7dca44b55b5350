using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A start of the game as the example makes it, in a data folder of its own, driven by the
/// player's commands without the clock's pacing; what it prints is kept.
/// </summary>
public class Game : IDisposable {
	public Scene scene;
	public readonly string dataPath;
	private bool keepData;
	private readonly StringWriter output = new StringWriter();
	private readonly TextWriter console = Console.Out;
	private readonly Player player = new Player();

	public Game(string rows = "60, 1", string dataPath = null) {
		this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
		Application.persistentDataPath = this.dataPath;
		Parse.ParseObject.rowsFolder = Path.Combine(this.dataPath, "rows");
		if(rows != null) {
			string[] values = rows.Split(',');
			Directory.CreateDirectory(Parse.ParseObject.rowsFolder);
			File.WriteAllText(Path.Combine(Parse.ParseObject.rowsFolder, "AdsSettings.json"),
				"[{\"key\":\"intervalAndroid\",\"value\":" + values[0] + "},{\"key\":\"bannerAndroid\",\"value\":" + values[1] + "}]");
		}
		foreach(Type type in new[] { typeof(User), typeof(GameData), typeof(Colors), typeof(Tutorial), typeof(GameCenter), typeof(Server) }) {
			typeof(Singleton<>).MakeGenericType(type).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		EngineHost.reset();
		Board.bottomSpacing = 0;
		User.premium = false;
		User.isAmazon = false;
		Social.Active = null;
		typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
		Console.SetOut(output);
		scene = Scene.build();
	}

	public GameData data {
		get { return Singleton<GameData>.Instance; }
	}

	/// <summary>
	/// Runs the commands and returns what they printed.
	/// </summary>
	public string run(params string[] lines) {
		int start = printed.Length;
		foreach(string line in lines) {
			player.run(line);
		}
		return printed.Substring(start);
	}

	/// <summary>
	/// Read under the console's lock, as the scores are reported from another thread.
	/// </summary>
	public string printed {
		get {
			lock(Console.Out) {
				return output.ToString();
			}
		}
	}

	/// <summary>
	/// Past the tutorial, with the play button pressed and the first block falling.
	/// </summary>
	public Game playing() {
		PlayerPrefsX.SetBool("User_doneTutorial2", true);
		run("wait 0.1");
		Assert.True(Singleton<User>.Instance.doneTutorial);
		run("click play", "wait 1");
		Assert.NotNull(data.currentBlock);
		return this;
	}

	/// <summary>
	/// Lets the falling block land where it is.
	/// </summary>
	public void land() {
		Block block = data.currentBlock;
		for(int i = 0; i < 1200 && data.currentBlock == block; i++) {
			run("wait 0.05");
		}
	}

	/// <summary>
	/// Fills the falling block's column with unequal shades up to the top, and lets it land there.
	/// </summary>
	public void endGame() {
		run("wait 1");
		int column = data.currentBlock.data.column;
		for(int row = data.stack.column(column).Count; row < Board.rows; row++) {
			scene.board.addBlock(row, column, 1 + row % 2);
		}
		land();
		run("wait 0.5");
	}

	/// <summary>
	/// Runs frames until what another thread does shows, for two seconds at most.
	/// </summary>
	public bool eventually(Func<bool> condition) {
		for(int i = 0; i < 100 && !condition(); i++) {
			System.Threading.Thread.Sleep(20);
			run("wait 0.02");
		}
		return condition();
	}

	/// <summary>
	/// Quits as a device would and starts again on the same data folder.
	/// </summary>
	public Game restart() {
		EngineHost.quit();
		keepData = true;
		Dispose();
		return new Game(dataPath: dataPath);
	}

	public void Dispose() {
		Console.SetOut(console);
		Assert.Empty(EngineHost.errors);
		if(!keepData) {
			Directory.Delete(dataPath, true);
		}
	}
}
