using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

/// <summary>
/// The game in progress: its figures, its stack and its falling block, and the saved game that
/// protobuf-net keeps in the data folder while the game is saveable.
/// </summary>
public class GameData : Singleton<GameData> {
	public int score;
	public int rows;
	public int pointLevel;
	public int colorLevel;
	public int columns;
	public int fallingShades;
	public int shadesSet;
	/// <summary>
	/// Frames a block takes to fall one block height at the start of a game; currentPace is
	/// divided by 1 + paceIncrease at each level-up.
	/// </summary>
	public float pace;
	public float currentPace;
	public float paceIncrease;
	public float pointsInterval;
	public int nextColor;
	public int pointsPerBlock = 5;
	public int pointsPerRow = 50;

	public Block currentBlock;
	public BlockStack stack;
	public List<List<BlockData>> stackData;
	public BlockData currentBlockData;
	public Save savedGame;
	public bool resumedGame;
	public bool saveable;

	public int countClearScreen;
	public int countRowsFromClearScreen;
	public int countCombos;
	public int countRowsWithOneBlock;

	private static string savedGameFile {
		get { return Path.Combine(Application.persistentDataPath, "savedGame.bin"); }
	}

	/// <summary>
	/// Resumes the saved game when there is one, else starts a new one with the User's columns at
	/// the User's difficulty.
	/// </summary>
	public GameData initialize() {
		if(File.Exists(savedGameFile)) {
			using(FileStream file = File.OpenRead(savedGameFile)) {
				savedGame = Serializer.Deserialize<Save>(file);
			}
			resumedGame = true;
			saveable = false;
			currentBlock = null;
			return this;
		}
		updatePaceWithLevel();
		return initialize(Singleton<User>.Instance.columnsNumber);
	}

	/// <summary>
	/// A new game of that many columns at the pace already set.
	/// </summary>
	public GameData initialize(int columns) {
		this.columns = columns;
		score = 0;
		rows = 0;
		pointLevel = 1;
		colorLevel = 0;
		fallingShades = 3;
		shadesSet = Random.Range(0, 5);
		currentPace = pace;
		paceIncrease = 0.1f;
		pointsInterval = 100;
		nextColor = 0;
		currentBlock = null;
		stack = new BlockStack(columns);
		savedGame = null;
		resumedGame = false;
		saveable = false;
		countClearScreen = 0;
		countRowsFromClearScreen = 0;
		countCombos = 0;
		countRowsWithOneBlock = 0;
		Singleton<Colors>.Instance.loadSet(shadesSet);
		return this;
	}

	public void updatePaceWithLevel() {
		updatePaceWithLevel(Singleton<User>.Instance.difficultyLevel);
	}

	/// <summary>
	/// Level -1 is the tutorial's slow pace, 0 easy, 2 hard, any other medium.
	/// </summary>
	public void updatePaceWithLevel(int level) {
		switch(level) {
			case -1:
				pace = 45;
				break;
			case 0:
				pace = 40;
				break;
			case 2:
				pace = 20;
				break;
			default:
				pace = 30;
				break;
		}
		currentPace = pace;
	}

	public void saveGame() {
		saveGame(true);
	}

	/// <summary>
	/// Writes the game while it is saveable; log says so in the log.
	/// </summary>
	public void saveGame(bool log) {
		if(saveable) {
			Directory.CreateDirectory(Application.persistentDataPath);
			using(FileStream file = File.Create(savedGameFile)) {
				Serializer.Serialize(file, new Save(this));
			}
			if(log) {
				Debug.Log("Game saved");
			}
		}
	}

	public void deleteSavedGame() {
		File.Delete(savedGameFile);
		savedGame = null;
	}
}
