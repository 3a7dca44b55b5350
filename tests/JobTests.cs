using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md, played through the scene as a player would.
/// </summary>
public class JobTests {
	[Fact]
	public void startInitialisesServicesAndMusicAndRemovesTheAmazonManager() {
		using(Game game = new Game()) {
			System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-GB");
			string printed = game.run("wait 0.1");
			Assert.Contains("Facebook: initialised", printed);
			Assert.Contains("Facebook: app activated", printed);
			Assert.Contains("Language: en", printed);
			Assert.Contains("Sound: plays ambience (loop)", printed);
			Assert.True(game.scene.amazonGameCircleManager == null);
		}
	}

	[Fact]
	public void tutorialTakesThreeStepsThenSavesItIsDoneAndShowsThePlayButton() {
		using(Game game = new Game()) {
			string printed = game.run("click play", "wait 1", "show");
			Assert.Contains("[title] Blocks fall one at a time", printed);
			printed = game.run("click next", "wait 2", "show");
			Assert.Contains("[title] Tap column 4 to drop the block there", printed);
			printed = game.run("tap 945 1000", "wait 5", "show");
			Assert.Contains("[title] Equal shades merge", printed);
			printed = game.run("click next", "wait 2", "tap 135 1000", "wait 5", "show");
			Assert.Contains("[title] Ready to play", printed);
			printed = game.run("click next", "wait 0.5", "show");
			Assert.Contains("[play label] Play", printed);
			Assert.Equal(1, PlayerPrefs.GetInt("User_doneTutorial2"));
			Assert.False(Singleton<Tutorial>.Instance.on);
			Assert.Equal(30, game.data.currentPace);
		}
	}

	[Fact]
	public void playSteersMergesClearsLevelsUpAndEndsWhenTheStackReachesTheTop() {
		using(Game game = new Game().playing()) {
			game.data.fallingShades = 1;
			game.data.nextColor = 0;
			Assert.Contains("Sound: tikkedi", game.printed);
			game.run("tap 135 1000");
			Assert.Equal(0, game.data.currentBlock.data.column);
			game.run("swipe 135 1000 945 1000");
			Assert.Equal(3, game.data.currentBlock.data.column);
			game.run("drag 945 1500 405 1500");
			Assert.Equal(1, game.data.currentBlock.data.column);
			game.run("key right");
			Assert.Equal(2, game.data.currentBlock.data.column);
			game.run("swipe 675 1500 675 900");
			Assert.True(game.data.currentBlock.isAccelerated);
			game.land();
			Assert.Contains("Sound: stop", game.printed);
			Assert.Equal(5, game.data.score);

			// The next block lands on the first: equal shades merge, 5 points round up to 8.
			game.run("wait 1", "tap 675 1000", "hold down 0.2");
			game.land();
			game.run("wait 0.5");
			Assert.Single(game.data.stack.column(2));
			Assert.Equal(1, game.data.stack.column(2)[0].data.code);
			Assert.Equal(5 + 5 + 8, game.data.score);

			// A row of one shade clears, with row points, and the block above drops.
			game.scene.board.addBlock(0, 0, 1);
			game.scene.board.addBlock(1, 0, 2);
			game.scene.board.addBlock(0, 1, 1);
			game.scene.board.addBlock(0, 3, 0);
			game.run("wait 1", "tap 945 1000");
			game.land();
			game.run("wait 1");
			Assert.Equal(2, game.data.stack.column(0)[0].data.code);
			Assert.Empty(game.data.stack.column(3));
			Assert.Equal(18 + 5 + 8 + 50, game.data.score);
			Assert.Equal(1, game.data.pointLevel);
			game.data.score = 95;
			game.land();
			Assert.Equal(2, game.data.pointLevel);
			Assert.Equal(30 / 1.1f, game.data.currentPace, 3);

			game.endGame();
			Assert.Contains("[headline] Game over", game.run("show"));
		}
	}

	[Fact]
	public void pauseSavesTheGameAndThePlayButtonCountsDownAndResumes() {
		using(Game game = new Game().playing()) {
			string printed = game.run("click pause", "show");
			Assert.True(game.scene.board.isPaused);
			Assert.Contains("Game saved", printed);
			Assert.Contains("[play label] Play", printed);
			float y = game.data.currentBlock.transform.position.y;
			game.run("wait 1", "click play", "wait 1");
			Assert.True(game.scene.hud.countingdown);
			Assert.Equal(y, game.data.currentBlock.transform.position.y);
			game.run("wait 3");
			Assert.False(game.scene.board.isPaused);
			Assert.True(game.data.currentBlock.transform.position.y < y);
		}
	}

	[Fact]
	public void aSavedGameComesBackWithItsStackScoreLevelAndColoursAndPlaysOn() {
		Game first = new Game().playing();
		first.land();
		first.scene.board.addBlock(1, first.data.stack.stack.FindIndex(c => c.Count == 1), 4);
		first.data.score = 123;
		first.data.pointLevel = 2;
		first.run("wait 0.5", "click pause");
		string stack = string.Join("|", first.data.stack.stack.Select(c => string.Join(",", c.Select(b => b.data.code))));
		int set = first.data.shadesSet;
		EngineHost.quit();
		first.keepData = true;
		first.Dispose();
		using(Game second = new Game(dataPath: first.dataPath)) {
			second.run("wait 0.1");
			Assert.True(second.data.resumedGame);
			Assert.Equal(stack, string.Join("|", second.data.stack.stack.Select(c => string.Join(",", c.Select(b => b.data.code)))));
			Assert.Equal(set, Singleton<Colors>.Instance.currentSet);
			string printed = second.run("click play", "wait 1", "show");
			Assert.Contains("[score] 123", printed);
			Assert.Contains("[level] Level 2", printed);
			Assert.NotNull(second.data.currentBlock);
			Assert.False(System.IO.File.Exists(System.IO.Path.Combine(second.dataPath, "savedGame.bin")));
		}
	}

	[Fact]
	public void gameOverShowsScoreAndBestAndSharesThenPlaysAgain() {
		using(Game game = new Game().playing()) {
			game.run("click leaderboards");
			game.endGame();
			Assert.Contains("Sound: gameOverHighscore", game.printed);
			string printed = game.run("show");
			Assert.Contains("[finalScore] 5", printed);
			Assert.Contains("[finalBest] Your best: 5", printed);
			printed = game.run("click share");
			Assert.Contains("Android: startActivity android.content.Intent | setAction android.intent.action.SEND | setType text/plain", printed);
			Assert.Contains("putExtra android.intent.extra.TEXT = I scored 5 points", printed);
			Assert.Contains("achievement YOUR_ACHIEVEMENT_SHARE_SCORE_ID", printed);
			printed = game.run("click playAgain", "show");
			Assert.DoesNotContain("Game over", printed);
			Assert.Contains("[play label] Play", printed);
			Assert.Contains("[score] 0", printed);
		}
	}

	[Fact]
	public void highScoresAreKeptPerDifficultyAndColumnsShownAndReported() {
		using(Game game = new Game()) {
			PlayerPrefs.SetInt("User_columnsNumber", 3);
			game.playing().run("click leaderboards");
			game.endGame();
			Assert.Equal(5, EncryptedPlayerPrefs.GetSecureInt("User_highscore_3"));
			Assert.Equal(0, EncryptedPlayerPrefs.GetSecureInt("User_highscore"));
			Assert.Contains("[best] Your best: 5", game.run("show"));
			Assert.True(game.eventually("score 5 reported to YOUR_LEADERBOARD_MEDIUM_3_ID"));
		}
	}
}
