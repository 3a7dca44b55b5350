/*
 * Each fact builds a Game, which gives the run its own temporary data folder and an AdsSettings
 * rows file, then drives it with text commands such as click, tap, swipe, drag, key, wait and
 * show. It checks what was printed along with PlayerPrefs, singletons and scene objects.
 * Game.playing skips the tutorial and starts a falling block; land and endGame advance play until
 * that block settles or its column is full. Two facts carry state across Game.restart, which
 * disposes the first Game but keeps its folder, so that first Game sits outside a using block.
 */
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
			// With en-GB the system language code is en, the language the start is expected to
			// load.
			System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-GB");
			string printed = game.run("wait 0.1");
			Assert.Contains("Facebook: initialised", printed);
			Assert.Contains("Facebook: app activated", printed);
			Assert.Contains("Language: en", printed);
			Assert.Contains("Sound: plays ambience (loop)", printed);
			Assert.Contains("Google Play Games: sign-in succeeded", printed);
			// Game resets User.isAmazon to false, so the start is a non-Amazon one and the Amazon
			// manager is gone from the scene.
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
			// Columns sit 270 apart at x 135, 405, 675 and 945, as the play test's asserts map
			// them to columns 0 to 3. So 945 is the fourth column the title asks for, and 135
			// below is the first.
			printed = game.run("tap 945 1000", "wait 5", "show");
			Assert.Contains("[title] Equal shades merge", printed);
			printed = game.run("click next", "wait 2", "tap 135 1000", "wait 5", "show");
			Assert.Contains("[title] Ready to play", printed);
			printed = game.run("click next", "wait 0.5", "show");
			Assert.Contains("[play label] Play", printed);
			// PlayerPrefsX.SetBool stores true as 1, and 30 is the pace a game starts at, the same
			// base that the level-up below divides by 1.1.
			Assert.Equal(1, PlayerPrefs.GetInt("User_doneTutorial2"));
			Assert.False(Singleton<Tutorial>.Instance.on);
			Assert.Equal(30, game.data.currentPace);
		}
	}

	[Fact]
	public void playSteersMergesClearsLevelsUpAndEndsWhenTheStackReachesTheTop() {
		using(Game game = new Game().playing()) {
			// The merges asserted below need the next blocks to be code 0, so that two of them
			// landing on each other give code 1.
			game.data.fallingShades = 1;
			game.data.nextColor = 0;
			Assert.Contains("Sound: tikkedi", game.printed);
			game.run("tap 135 1000");
			Assert.Equal(0, game.data.currentBlock.data.column);
			// Each gesture moves the block from where it is: tap to 0, swipe to 3, drag from x 945
			// to 405 to 1, right key to 2.
			game.run("swipe 135 1000 945 1000");
			Assert.Equal(3, game.data.currentBlock.data.column);
			game.run("drag 945 1500 405 1500");
			Assert.Equal(1, game.data.currentBlock.data.column);
			game.run("key right");
			Assert.Equal(2, game.data.currentBlock.data.column);
			// A vertical swipe does not change the column; it only sets the block accelerating,
			// and its landing then scores 5.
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
			// Trace: 18 before, 5 for the landing, 8 for the merge, 50 for the cleared row, 81 in
			// all, which is level 1.
			Assert.Equal(18 + 5 + 8 + 50, game.data.score);
			Assert.Equal(1, game.data.pointLevel);
			// From 95, one landing takes the level to 2 and divides the pace by 1.1, compared to
			// three decimals.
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
			// The height is kept to show that the block stays still through the countdown and
			// falls only once it ends.
			float y = game.data.currentBlock.transform.position.y;
			game.run("wait 1", "click play", "wait 1");
			Assert.True(game.scene.hud.countingdown);
			Assert.Equal(y, game.data.currentBlock.transform.position.y);
			// By now 4 s have passed since play was pressed, so the countdown is over and the
			// block has moved down, its y smaller.
			game.run("wait 3");
			Assert.False(game.scene.board.isPaused);
			Assert.True(game.data.currentBlock.transform.position.y < y);
		}
	}

	[Fact]
	public void aSavedGameComesBackWithItsStackScoreLevelAndColoursAndPlaysOn() {
		Game first = new Game().playing();
		first.land();
		// After one landing only one column holds a single block, so a code-4 block goes on top of
		// it at row 1.
		first.scene.board.addBlock(1, first.data.stack.stack.FindIndex(c => c.Count == 1), 4);
		first.data.score = 123;
		first.data.pointLevel = 2;
		first.run("wait 0.5", "click pause");
		// The stack is written as the codes of each column joined by commas, with columns joined
		// by bars, to compare it after the restart.
		string stack = string.Join("|", first.data.stack.stack.Select(c => string.Join(",", c.Select(b => b.data.code))));
		int set = first.data.shadesSet;
		using(Game second = first.restart()) {
			second.run("wait 0.1");
			Assert.True(second.data.resumedGame);
			Assert.Equal(stack, string.Join("|", second.data.stack.stack.Select(c => string.Join(",", c.Select(b => b.data.code)))));
			Assert.Equal(set, Singleton<Colors>.Instance.currentSet);
			string printed = second.run("click play", "wait 1", "show");
			Assert.Contains("[score] 123", printed);
			Assert.Contains("[level] Level 2", printed);
			Assert.NotNull(second.data.currentBlock);
			// The save file is gone once the resumed game is playing, so the same save is not
			// offered at a later start.
			Assert.False(System.IO.File.Exists(System.IO.Path.Combine(second.dataPath, "savedGame.bin")));
		}
	}

	[Fact]
	public void gameOverShowsScoreAndBestAndSharesThenPlaysAgain() {
		using(Game game = new Game().playing()) {
			game.endGame();
			Assert.Contains("Sound: gameOverHighscore", game.printed);
			string printed = game.run("show");
			// Only one block landed before the column was filled by addBlock, so the score and the
			// new best are both 5.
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
			// Set before playing so that the game starts with three columns and its scores go
			// under keys ending in _3.
			PlayerPrefs.SetInt("User_columnsNumber", 3);
			game.playing();
			game.endGame();
			Assert.Equal(5, EncryptedPlayerPrefs.GetSecureInt("User_highscore_3"));
			// The plain key, with no column count, stays unset, and a missing check value reads as
			// 0.
			Assert.Equal(0, EncryptedPlayerPrefs.GetSecureInt("User_highscore"));
			Assert.True(PlayerPrefsX.GetBool("Achievement_played3Columns"));
			Assert.Contains("[best] Your best: 5", game.run("show"));
			// The leaderboard id names the difficulty and the column count, here medium and 3.
			Assert.True(game.eventually(() => game.printed.Contains("score 5 reported to YOUR_LEADERBOARD_MEDIUM_3_ID")));
		}
	}

	[Fact]
	public void settingsToggleSoundsAndMusicRebuildTheBoardReplayTheTutorialAndOpenAchievements() {
		using(Game game = new Game()) {
			PlayerPrefsX.SetBool("User_doneTutorial2", true);
			string printed = game.run("wait 0.1", "click settings", "show");
			Assert.Contains("[soundsCaption] Sounds", printed);
			// Music off and on again: one guitar loop, whose phrases come 30 s or more apart.
			game.run("click music", "click music", "wait 40");
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.printed, "Sound: guitar"));
			game.run("click sounds");
			Assert.True(Singleton<User>.Instance.soundsOff);
			// With sounds already off, turning the music off stops the ambience loop.
			Assert.Contains("Sound: stops ambience", game.run("click music"));
			Assert.True(Singleton<User>.Instance.musicOff);
			game.run("click columns5");
			Assert.Equal(5, game.data.columns);
			Assert.Equal(5, PlayerPrefs.GetInt("User_columnsNumber"));
			Assert.Contains("shows the achievements", game.run("click googlePlay"));
			// Replaying the tutorial closes settings and turns the tutorial back on, so play opens
			// its first step.
			printed = game.run("click tutorial", "show");
			Assert.DoesNotContain("[soundsCaption]", printed);
			Assert.True(Singleton<Tutorial>.Instance.on);
			Assert.Contains("[title] Blocks fall one at a time", game.run("click play", "wait 1", "show"));
		}
	}

	[Fact]
	public void restartIsAskedFirstThenStartsANewGame() {
		using(Game game = new Game().playing()) {
			game.land();
			Assert.Contains("[message] Restart the game?", game.run("click restart", "show"));
			// Cancel closes the prompt and leaves the game as it was, score 5 included.
			Assert.DoesNotContain("[message]", game.run("click cancel", "wait 0.5", "show"));
			Assert.Equal(5, game.data.score);
			// OK clears the score and the stack and starts a new falling block within the second.
			game.run("click restart", "click ok", "wait 1");
			Assert.Equal(0, game.data.score);
			Assert.True(game.data.stack.isEmpty());
			Assert.NotNull(game.data.currentBlock);
		}
	}

	[Fact]
	public void theRatingPromptComesAfterFiveGameOversAndRateOpensTheStore() {
		// Like the first Game of the saved-game fact, this one is disposed by restart, not by a
		// using block.
		Game game = new Game().playing();
		for(int i = 1; i < 5; i++) {
			game.endGame();
			Assert.DoesNotContain("[message] Enjoying", game.run("show"));
			// Play again leaves the play button showing; play and a second's wait bring the
			// falling block that endGame needs.
			game.run("click playAgain", "click play", "wait 1");
		}
		game.endGame();
		Assert.Contains("[message] Enjoying the game?", game.run("show"));
		Assert.Contains("Device: opens http://play.google.com/store/apps/details?id=", game.run("click rate"));
		// The next start keeps the count and that the player rated.
		using(Game second = game.restart()) {
			second.run("wait 0.1");
			Assert.Equal(5, PlayerPrefs.GetInt("Rating_events"));
			Assert.True(PlayerPrefsX.GetBool("Rating_rated"));
		}
	}

	[Fact]
	public void adsShowTheServersBannerShiftingTheScreenAndAnInterstitialAfterALevelUpThenPause() {
		// The rows give intervalAndroid 0 and bannerAndroid 1: ads with no interval, and a banner.
		using(Game game = new Game("0, 1").playing()) {
			// The rows are read on a worker task, so frames run until the interval has arrived.
			Assert.True(game.eventually(() => Singleton<User>.Instance.adsInterval == 0));
			Assert.Contains("Heyzap: banner at the bottom", game.printed);
			// The banner's 150 pixels over a 1920-pixel height, times 10, is 0.78125, the space
			// kept under the board; the HUD rises by the same 150.
			Assert.Equal(150f / 1920 * 10, Board.bottomSpacing, 3);
			Assert.Equal(150, game.scene.hud.transform.position.y);
			// Over a second of real time passes before this level-up; the second level-up below
			// gets no such sleep and shows no ad.
			System.Threading.Thread.Sleep(1100);
			game.data.score = 95;
			game.land();
			game.run("wait 2");
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.printed, "Heyzap: interstitial shown"));
			Assert.True(game.scene.board.isPaused);
			// The interval counts from that ad: a level-up at once after resuming shows none.
			game.run("click play", "wait 4");
			game.data.score = 195;
			game.land();
			Assert.DoesNotContain("Heyzap: interstitial shown", game.run("wait 2"));
			Assert.False(game.scene.board.isPaused);
		}
	}

	[Fact]
	public void leaderboardsSignInAndShowTheBoardOfTheCurrentDifficultyAndColumns() {
		using(Game game = new Game()) {
			// A later start: the automatic sign-in was tried at the first one.
			PlayerPrefsX.SetBool("GameCenter_OFF", true);
			Assert.Contains(">>> GameCenter is OFF <<<", game.run("wait 0.1"));
			// Pressing leaderboards signs in first and then opens the board for the default medium
			// difficulty and four columns.
			string printed = game.run("click leaderboards");
			Assert.Contains("Google Play Games: sign-in succeeded", printed);
			Assert.Contains("Google Play Games: shows the leaderboard YOUR_LEADERBOARD_MEDIUM_4_ID", printed);
			// Signed in, the next start signs in by itself.
			Assert.False(PlayerPrefsX.GetBool("GameCenter_OFF"));
			Assert.Contains("Google Play Games: shows the achievements", game.run("click settings", "click googlePlay"));
		}
	}

	[Fact]
	public void infoOpensWithThePurchaseCheckedAndCloses() {
		using(Game game = new Game()) {
			string printed = game.run("wait 0.1", "click info", "show");
			// The purchase is checked when info opens; unpurchased, premium stays false.
			Assert.Contains("Billing: premium not purchased", printed);
			Assert.Contains("[about]", printed);
			Assert.False(User.premium);
			Assert.DoesNotContain("[about]", game.run("click infoClose", "show"));
		}
	}

	[Fact]
	public void backAndMenuKeysCloseTheTopScreenPauseResumePlayAgainAndQuit() {
		using(Game game = new Game().playing()) {
			// Escape closes only the topmost screen, the restart prompt, and leaves settings open;
			// a closed screen has no parent.
			game.run("click settings", "click restart", "key escape", "wait 0.5");
			Assert.True(game.scene.settings.transform.parent != null);
			Assert.True(game.scene.popup.transform.parent == null);
			// A second escape closes settings; the menu key then pauses the game.
			game.run("key escape", "key menu");
			Assert.True(game.scene.settings.transform.parent == null);
			Assert.True(game.scene.board.isPaused);
			// Escape on the paused board resumes it through the countdown, which the 4 s cover.
			game.run("key escape", "wait 4");
			Assert.False(game.scene.board.isPaused);
			game.endGame();
			// Escape first closes the game-over screen; only the next escape, with nothing left
			// open, quits.
			game.run("key escape");
			Assert.True(game.scene.gameOver.transform.parent == null);
			Assert.False(EngineHost.quitRequested);
			Assert.Contains("Device: the application quits", game.run("key escape"));
			Assert.True(EngineHost.quitRequested);
		}
	}

	[Fact]
	public void everyScreenTakesTheSetsColoursAndEffectsAreMutedWhenSoundsAreOff() {
		using(Game game = new Game()) {
			// Set before the start so the sounds-off choice is read when the game loads.
			PlayerPrefsX.SetBool("User_soundsOff", true);
			game.playing();
			Color shade = Singleton<Colors>.Instance.shade(0);
			Assert.Equal(Singleton<Colors>.Instance.currentSet, game.data.shadesSet);
			Assert.Equal(shade, game.scene.bottomPanel.highscoreLabel.color);
			Assert.Equal(shade, game.scene.bottomPanel.restartLabel.color);
			Assert.Equal(Singleton<Colors>.Instance.shade(4), game.scene.popup.box.GetComponent<UnityEngine.UI.Image>().color);
			Assert.Equal(Singleton<Colors>.Instance.shade(game.data.currentBlock.data.code), game.data.currentBlock.GetComponent<Renderer>().material.color);
			game.land();
			// The ambience loop still plays with sounds off; once it is taken out, no other sound
			// line may remain.
			Assert.DoesNotContain("Sound: ", game.printed.Replace("Sound: plays ambience (loop)", ""));
		}
	}

	[Fact]
	public void sampleInfoLaysOutItsPanelAndItsButtonOpensTheSiteOnce() {
		using(Game game = new Game()) {
			// The host is reset so that the sample scene built next is what the commands drive.
			EngineHost.reset();
			Scene.buildSample();
			string printed = game.run("wait 0.1", "show");
			Assert.Contains("[label] iTween can spin", printed);
			Assert.Contains("[label] iTween works with C#", printed);
			Assert.Contains("[button] http://itween.pixelplacement.com", printed);
			printed = game.run("click http://itween.pixelplacement.com", "wait 0.1");
			// One click prints a single open, though the button was set up along with the panel.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(printed, "Device: opens http://itween.pixelplacement.com"));
		}
	}
}
