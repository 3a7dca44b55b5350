/*
 * Tests for the block stack's bookkeeping and the game's rules: merging, scoring, pace, saved
 * games, high scores, server ad settings, premium players and the rating prompt. The stack tests
 * build blocks directly, while the rest drive a Game helper that runs scripted input, advances
 * time and collects printed output. Each game test disposes its Game with using, except the
 * saved-game test, which ends the first game and then restarts it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, their branches and error paths.
/// </summary>
public class RuleTests {
	/// <summary>
	/// Builds a bare Block on a fresh GameObject with only column and code set, so that the stack
	/// alone assigns its row.
	/// </summary>
	private static Block block(int column, int code) {
		Block block = new GameObject("Block").AddComponent<Block>();
		block.data = new BlockData { column = column, code = code };
		return block;
	}

	[Fact]
	public void theStackKeepsEveryRowEqualToItsIndexAndCountsFullRows() {
		BlockStack stack = new BlockStack(3);
		// The three column-0 blocks take rows 0, 1 and 2 in the order they are added, and other
		// sits alone in column 1.
		Block bottom = block(0, 0), middle = block(0, 1), top = block(0, 2), other = block(1, 3);
		foreach(Block b in new[] { bottom, middle, top, other }) {
			stack.addBlock(b);
		}
		Assert.Equal(2, top.data.row);
		Assert.Equal(0, stack.fullRows());
		Assert.Equal(new[] { middle, top }, stack.blocksAboveRow(0).Where(b => b.data.column == 0));
		// Removing the middle block drops every block above it by one row, so top moves from row 2
		// to row 1.
		stack.removeBlock(middle);
		Assert.Equal(1, top.data.row);
		Assert.Same(top, stack.blockInColumnAndRow(0, 1));
		Assert.Null(stack.blockInColumnAndRow(0, 2));
		// The stack was made with 3 columns, so column 3 lies outside it and the lookup yields
		// null.
		Assert.Null(stack.blockInColumnAndRow(3, 0));
		// Filling column 2 at row 0 completes row 0 across all three columns, which makes one full
		// row.
		stack.addBlock(block(2, 0));
		Assert.Equal(1, stack.fullRows());
		Assert.False(stack.isEmpty());
		Assert.True(new BlockStack(new List<List<Block>> { new List<Block>() }).isEmpty());
	}

	[Fact]
	public void mergesCascadeDownTheColumnWithPointsRoundedUpAndTheMaxCombo() {
		using(Game game = new Game().playing()) {
			game.run("click leaderboards");
			int column = game.data.currentBlock.data.column;
			game.data.currentBlock.data.code = 0;
			for(int code = 3; code >= 0; code--) {
				// Stacks codes 3, 2, 1 and 0 on rows 0 to 3, so the landing code-0 block meets its
				// equal on row 3. Each merge raises the code by one and meets the next block down,
				// which ends as a single block of code 4 after four merges.
				game.scene.board.addBlock(3 - code, column, code);
			}
			game.land();
			game.run("wait 2");
			Assert.Single(game.data.stack.column(column));
			Assert.Equal(4, game.data.stack.column(column)[0].data.code);
			Assert.Equal(4, game.data.stack.column(column)[0].connections);
			// The expected score is 77, the sum of five separate awards.
			Assert.Equal(5 + 8 + 16 + 16 + 32, game.data.score);
			Assert.Contains("achievement YOUR_ACHIEVEMENT_MAX_COMBO_ID", game.printed);
		}
	}

	[Fact]
	public void theTopShadeMergesNoFurtherAndARowOfMixedShadesStays() {
		using(Game game = new Game().playing()) {
			int column = game.data.currentBlock.data.column;
			game.data.currentBlock.data.code = 4;
			for(int other = 0; other < 4; other++) {
				// Row 0 gets code 4 in every column except the next one along, which gets 1. With
				// column 2, for example, column 3 holds the 1.
				game.scene.board.addBlock(0, other, other == (column + 1) % 4 ? 1 : 4);
			}
			game.land();
			game.run("wait 1");
			// A code-4 block on a code-4 block does not merge, so the column holds two blocks.
			Assert.Equal(new[] { 4, 4 }, game.data.stack.column(column).Select(b => b.data.code));
			// Row 0 is full but has mixed codes, so it stays and still counts as a full row.
			Assert.Equal(1, game.data.stack.fullRows());
			Assert.Equal(5, game.data.score);
		}
	}

	[Fact]
	public void thePaceStopsRisingAtTheMaximumLevel() {
		using(Game game = new Game().playing()) {
			game.data.pointLevel = 10;
			game.data.score = 995;
			game.land();
			Assert.Equal(11, game.data.pointLevel);
			float pace = game.data.currentPace;
			game.data.score = 1095;
			game.run("wait 1");
			game.land();
			Assert.Equal(12, game.data.pointLevel);
			// The rise from level 11 to 12 leaves the pace as it was.
			Assert.Equal(pace, game.data.currentPace);
		}
	}

	[Fact]
	public void aFinishedGameIsNotResumedAtTheNextStart() {
		Game first = new Game().playing();
		// Leaving with escape twice and then waiting writes a saved game to disk.
		first.run("key escape", "key escape", "wait 4");
		Assert.True(File.Exists(Path.Combine(first.dataPath, "savedGame.bin")));
		first.endGame();
		using(Game second = first.restart()) {
			second.run("wait 0.1");
			Assert.False(second.data.resumedGame);
			Assert.True(second.data.stack.isEmpty());
		}
	}

	[Fact]
	public void aLowerScoreKeepsTheBestOfItsDifficultyWithThePlainGameOverSound() {
		using(Game game = new Game()) {
			// Difficulty 0 reads and writes the easy high-score key.
			PlayerPrefs.SetInt("User_difficultyLevel", 0);
			EncryptedPlayerPrefs.SetSecureInt("User_highscore_easy", 50);
			game.playing().endGame();
			Assert.Contains("Sound: gameOver", game.printed);
			Assert.DoesNotContain("Sound: gameOverHighscore", game.printed);
			Assert.Equal(50, EncryptedPlayerPrefs.GetSecureInt("User_highscore_easy"));
			Assert.Equal(0, EncryptedPlayerPrefs.GetSecureInt("User_highscore"));
			Assert.Contains("[finalBest] Your best: 50", game.run("show"));
		}
	}

	[Fact]
	public void theServersBannerSwitchTurnsTheBannerOff() {
		// The server reply sets the ad interval to 90 and turns banners off.
		using(Game game = new Game("90, 0").playing()) {
			Assert.True(game.eventually(() => !Singleton<User>.Instance.adsShowingBanners));
			Assert.Equal(90, PlayerPrefs.GetInt("Ads_interval"));
			game.endGame();
			Assert.DoesNotContain("Heyzap: banner", game.run("click playAgain", "click play", "wait 1"));
		}
	}

	[Fact]
	public void aServerOutOfReachLeavesTheAdSettingsAsTheyWere() {
		// With no server reply, the ad interval stays at 180 and banners stay on.
		using(Game game = new Game(null)) {
			Assert.True(game.eventually(() => game.printed.Contains("Parse error: the server can't be reached code:ConnectionFailed")));
			Assert.Equal(180, Singleton<User>.Instance.adsInterval);
			Assert.True(Singleton<User>.Instance.adsShowingBanners);
		}
	}

	[Fact]
	public void onAmazonTheSettingsHaveNoGooglePlayButton() {
		using(Game game = new Game()) {
			User.isAmazon = true;
			GameObject button = game.scene.settings.googlePlayBtn.gameObject;
			game.run("wait 0.1", "click settings");
			// Unity's overloaded equality makes a destroyed object compare equal to null.
			Assert.True(button == null);
		}
	}

	[Fact]
	public void aPremiumPlayerSeesNoAds() {
		using(Game game = new Game("0, 1")) {
			User.premium = true;
			// The interval the server gave before the purchase.
			PlayerPrefs.SetInt("Ads_interval", 0);
			game.playing();
			System.Threading.Thread.Sleep(1100);
			game.data.score = 95;
			game.land();
			game.run("wait 2");
			Assert.DoesNotContain("Heyzap", game.printed);
			Assert.False(game.scene.board.isPaused);
			Assert.NotNull(game.data.currentBlock);
		}
	}

	[Fact]
	public void laterAsksAgainOnlyAfterTheDelayAndNoNeverAsksAgain() {
		using(Game game = new Game().playing()) {
			game.scene.rating.setEvents(4);
			game.endGame();
			game.run("click later", "wait 0.5", "click playAgain", "click play");
			game.endGame();
			Assert.DoesNotContain("[message] Enjoying", game.run("show"));
			// Three days pass.
			typeof(Rating).GetField("delay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(game.scene.rating, System.DateTime.Now.AddDays(-3).ToString("yyyyMMddHHmmssffff"));
			game.run("click playAgain", "click play");
			game.endGame();
			Assert.Contains("[message] Enjoying", game.run("show"));
			game.run("click no", "wait 0.5", "click playAgain", "click play");
			game.endGame();
			Assert.DoesNotContain("[message] Enjoying", game.run("show"));
		}
	}
}
