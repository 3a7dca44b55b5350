/*
 * Connects the game to a social service through Unity's Social API: GameCircle on Amazon builds
 * and Google Play Games otherwise. signIn activates the platform and authenticates unless a saved
 * "GameCenter_OFF" flag is set and the call isn't forced, and AuthenticateCallback writes the
 * result back into that flag. showLeaderboard and showAchievements record a pending request and
 * force a sign-in when the user isn't signed in, and the callback then opens the pending screen.
 * reportScores sends nine high scores, one per difficulty and column count, and currentLeaderBoard
 * picks the board that matches the current settings.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameCenter : Singleton<GameCenter> {

    /// <summary>
    /// One leaderboard per difficulty (easy, medium, hard) and column count (3 to 5);
    /// currentLeaderBoard selects among them.
    /// </summary>
    private static string LeaderboardEasy_3 = "YOUR_LEADERBOARD_EASY_3_ID";
    private static string LeaderboardMedium_3 = "YOUR_LEADERBOARD_MEDIUM_3_ID";
    private static string LeaderboardHard_3 = "YOUR_LEADERBOARD_HARD_3_ID";
    private static string LeaderboardEasy_4 = "YOUR_LEADERBOARD_EASY_4_ID";
    private static string LeaderboardMedium_4 = "YOUR_LEADERBOARD_MEDIUM_4_ID";
    private static string LeaderboardHard_4 = "YOUR_LEADERBOARD_HARD_4_ID";
    private static string LeaderboardEasy_5 = "YOUR_LEADERBOARD_EASY_5_ID";
    private static string LeaderboardMedium_5 = "YOUR_LEADERBOARD_MEDIUM_5_ID";
    private static string LeaderboardHard_5 = "YOUR_LEADERBOARD_HARD_5_ID";

    /// <summary>
    /// Public IDs that other code passes to addAchievement.
    /// </summary>
    public static string Achievement_FirstRow = "YOUR_ACHIEVEMENT_FIRST_ROW_ID";
    public static string Achievement_FirstLevelUp = "YOUR_ACHIEVEMENT_FIRST_LEVEL_UP_ID";
    public static string Achievement_ClearedScreenFrom3 = "YOUR_ACHIEVEMENT_CLEARED_SCREEN_FROM_3_ID";
    public static string Achievement_ClearedScreenFrom5 = "YOUR_ACHIEVEMENT_CLEARED_SCREEN_FROM_5_ID";
    public static string Achievement_ClearedScreen3Times = "YOUR_ACHIEVEMENT_CLEARED_SCREEN_3_TIMES_ID";
    public static string Achievement_ReachedLevel10Columns3 = "YOUR_ACHIEVEMENT_REACHED_LEVEL_10_COLUMNS_3_ID";
    public static string Achievement_ReachedLevel10Columns4 = "YOUR_ACHIEVEMENT_REACHED_LEVEL_10_COLUMNS_4_ID";
    public static string Achievement_ReachedLevel10Columns5 = "YOUR_ACHIEVEMENT_REACHED_LEVEL_10_COLUMNS_5_ID";
    public static string Achievement_ReachedLevel20Columns3 = "YOUR_ACHIEVEMENT_REACHED_LEVEL_20_COLUMNS_3_ID";
    public static string Achievement_ReachedLevel20Columns4 = "YOUR_ACHIEVEMENT_REACHED_LEVEL_20_COLUMNS_4_ID";
    public static string Achievement_ReachedLevel20Columns5 = "YOUR_ACHIEVEMENT_REACHED_LEVEL_20_COLUMNS_5_ID";
    public static string Achievement_Cleared2RowsWithOneBlock = "YOUR_ACHIEVEMENT_CLEARED_2_ROWS_WITH_ONE_BLOCK_ID";
    public static string Achievement_Cleared3RowsWithOneBlock = "YOUR_ACHIEVEMENT_CLEARED_3_ROWS_WITH_ONE_BLOCK_ID";
    public static string Achievement_MaxCombo = "YOUR_ACHIEVEMENT_MAX_COMBO_ID";
    public static string Achievement_2MaxCombos = "YOUR_ACHIEVEMENT_2_MAX_COMBOS_ID";

    public static string SecretAchievement_PlayAllColumns = "YOUR_ACHIEVEMENT_PLAY_ALL_COLUMNS_ID";
    public static string SecretAchievement_PlayAllColors = "YOUR_ACHIEVEMENT_PLAY_ALL_COLORS_ID";
    public static string SecretAchievement_PlayAllDifficulties = "YOUR_ACHIEVEMENT_PLAY_ALL_DIFFICULTIES_ID";
    public static string SecretAchievement_ShareScore = "YOUR_ACHIEVEMENT_SHARE_SCORE_ID";
    public static string SecretAchievement_DieOnLevelOne = "YOUR_ACHIEVEMENT_DIE_ON_LEVEL_ONE_ID";

    /// <summary>
    /// Set only after a successful Amazon sign-in; showLeaderboard checks it on Amazon instead of
    /// localUser.authenticated.
    /// </summary>
    private bool amazonSignedUp;

    private bool showingLeaderboard;
    /// <summary>
    /// Pending request that AuthenticateCallback consumes after a sign-in.
    /// </summary>
    private bool shouldShowLeaderboard;

    private bool showingAchievements;
    private bool shouldShowAchievements;

    private static Action<bool> hc;

    public void
    signIn(bool force=false)
    {
        // force skips the saved flag; both show methods pass it so an explicit user request still
        // tries to sign in.
        if (!PlayerPrefsX.GetBool("GameCenter_OFF", false) || force) {
                
            Debug.Log(">>> GameCenter ### signIn");

            if (User.isAmazon) {

                Social.Active = GameCircleSocial.Instance;// use GameCircle services

            } else {

                // The platform is initialized with the default configuration before Activate makes
                // Play Games the active Social platform.
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build(); // use Google Play Games services
                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.DebugLogEnabled = true;
                PlayGamesPlatform.Activate();

            }

            AuthenticateUser(force);

        } else
            Debug.Log(">>> GameCenter is OFF <<<");
    }

    private void
    AuthenticateUser(bool force=false)
    {
        Debug.Log(">>> Is GameCenter_OFF OFF? " + PlayerPrefsX.GetBool("GameCenter_OFF"));

        if (!PlayerPrefsX.GetBool("GameCenter_OFF", false) || force) {

            // authenticate user
            if (!Social.localUser.authenticated) {

                // The result arrives asynchronously; if the user is already authenticated nothing
                // runs here and AuthenticateCallback isn't called.
                Social.localUser.Authenticate((bool success) => AuthenticateCallback(success));
            }
        }
    }

    private void
    AuthenticateCallback(bool success)
    {
        Debug.Log(">>> AuthenticateCallback: " + success);

        // This is set after a failed attempt, so later signIn calls that aren't forced skip
        // sign-in, and cleared after a successful one.
        PlayerPrefsX.SetBool("GameCenter_OFF", !success);
        PlayerPrefs.Save();

        // On Amazon the sign-in is recorded separately for showLeaderboard.
        if (success && User.isAmazon) amazonSignedUp = true;

        // At most one pending screen is opened per callback, the leaderboard first, and none after
        // a failed sign-in. A pending achievements request stays set.
        if (shouldShowLeaderboard) {
            shouldShowLeaderboard = false;
            // The current-settings board is opened.
            if (success) showLeaderboard(true);
        } else if (shouldShowAchievements) {
            shouldShowAchievements = false;
            if (success) showAchievements();
        }
    }

    public void
    reportScores()
    {
        // Scores are sent only while signed in; otherwise nothing is reported or queued.
        if (Social.localUser.authenticated) {
            
            // report easy level scores
            Social.ReportScore(Singleton<User>.Instance.highscore_easy_3, LeaderboardEasy_3, (bool success) => ReportScoreCallback(success));
            // Only the first report logs its result; the rest pass no callback.
            Social.ReportScore(Singleton<User>.Instance.highscore_easy_4, LeaderboardEasy_4, null);
            Social.ReportScore(Singleton<User>.Instance.highscore_easy_5, LeaderboardEasy_5, null);
            
            // report medium level scores
            Social.ReportScore(Singleton<User>.Instance.highscore_medium_3, LeaderboardMedium_3, null);
            Social.ReportScore(Singleton<User>.Instance.highscore_medium_4, LeaderboardMedium_4, null);
            Social.ReportScore(Singleton<User>.Instance.highscore_medium_5, LeaderboardMedium_5, null);
            
            // report hard level scores
            Social.ReportScore(Singleton<User>.Instance.highscore_hard_3, LeaderboardHard_3, null);
            Social.ReportScore(Singleton<User>.Instance.highscore_hard_4, LeaderboardHard_4, null);
            Social.ReportScore(Singleton<User>.Instance.highscore_hard_5, LeaderboardHard_5, null);
        }
    }

    private void
    ReportScoreCallback(bool success)
    {
        Debug.Log(">>> ReportScoreCallback: " + success);
    }

    public void
    showLeaderboard(bool current=true)
    {
        // The flag is set before the check so a sign-in can open the screen later; it stays set
        // when the screen opens directly, so the next successful AuthenticateCallback opens the
        // leaderboard again.
        shouldShowLeaderboard = true;

        // Amazon needs a recorded sign-in; other platforms need an authenticated local user.
        if ((!Social.localUser.authenticated && !User.isAmazon) || (User.isAmazon && !amazonSignedUp)) {
            signIn(true);
        } else if (User.isAmazon) {
            Social.ShowLeaderboardUI();
        } else if (!showingLeaderboard) {

            if (current) {
                // The callback clears the flag when the board UI returns a status.
                PlayGamesPlatform.Instance.ShowLeaderboardUI(currentLeaderBoard(), (UIStatus a) => {
                    showingLeaderboard = false;
                });
            } else {
                // With current false the general leaderboard UI opens instead of one board.
                PlayGamesPlatform.Instance.ShowLeaderboardUI();
                showingLeaderboard = false;
            }
        }
    }

    public void
    showAchievements()
    {
        shouldShowAchievements = true;
        
        // On Amazon no achievements screen is opened here; only a missing sign-in triggers
        // anything.
        if (!Social.localUser.authenticated) {

            signIn(true);

        } else if (!User.isAmazon && !showingAchievements) {

            PlayGamesPlatform.Instance.ShowAchievementsUI();
            showingAchievements = false;

        }
    }

    public void
    addAchievement(string achievementId)
    {
        if (Social.localUser.authenticated && !User.isAmazon) {
            
            // Reporting 100 percent progress unlocks the achievement; Amazon is skipped.
            Social.ReportProgress(achievementId, 100.0f, (bool success) => {
            });
        }
    }

    public string
    currentLeaderBoard()
    {
        int difficulty = Singleton<User>.Instance.difficultyLevel;
        int columns = Singleton<User>.Instance.columnsNumber;
        
        Debug.Log(">>> GameCenter ### currentLeaderBoard for level " + difficulty + " and " + columns + " columns");

        // Difficulty 0 is easy, 2 is hard and any other value is medium; columns 3 and 5 have
        // their own boards and any other count uses 4. Example: difficulty 1 with 6 columns gives
        // LeaderboardMedium_4.
        switch (difficulty)
        {
            case 0: { switch(columns) { case 3: return LeaderboardEasy_3; case 5: return LeaderboardEasy_5; default: return LeaderboardEasy_4; } }
            case 2: { switch(columns) { case 3: return LeaderboardHard_3; case 5: return LeaderboardHard_5; default: return LeaderboardHard_4; } }
            default: { switch(columns) { case 3: return LeaderboardMedium_3; case 5: return LeaderboardMedium_5; default: return LeaderboardMedium_4; } }
        }
    }
}
