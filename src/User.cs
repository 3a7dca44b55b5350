/*
 * Keeps the player's saved profile: per-mode highscores, settings, ad options and achievement
 * flags, all loaded from prefs when the singleton is built. Highscores go through
 * EncryptedPlayerPrefs, and the other values go through PlayerPrefs or PlayerPrefsX. After a game,
 * updateHighscore takes GameData's score and picks a slot from difficultyLevel and columnsNumber.
 * It stores the larger value, saves it and, unless isAmazon is set, queues a score report.
 * updateAchievements then records the columns, difficulty and color set just played, and grants a
 * secret achievement once every member of a group is flagged.
 */
using UnityEngine;

public class User : Singleton<User>
{
    public User()
    {
        maxLevel = 11;
        
        // Four-column keys carry no column suffix, and medium keys carry no difficulty word, so
        // these names must match saveScores exactly.
        highscore_easy_3 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_easy_3");
        highscore_medium_3 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_3");
        highscore_hard_3 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_hard_3");
        highscore_easy_4 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_easy");
        highscore_medium_4 = EncryptedPlayerPrefs.GetSecureInt("User_highscore");
        highscore_hard_4 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_hard");
        highscore_easy_5 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_easy_5");
        highscore_medium_5 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_5");
        highscore_hard_5 = EncryptedPlayerPrefs.GetSecureInt("User_highscore_hard_5");
        // The default of true only applies when the key is absent; writing false and saving at
        // once makes firstUse true only for the first construction on a device.
        firstUse = PlayerPrefsX.GetBool("User_firstUse",true);
        PlayerPrefsX.SetBool("User_firstUse",false);
        PlayerPrefs.Save();
        gamesPlayed = PlayerPrefs.GetInt("User_gamePlayed");
        // The flag is read from the "2" key, and cleanup deletes the older key without the suffix.
        doneTutorial = PlayerPrefsX.GetBool("User_doneTutorial2");
        musicOff = PlayerPrefsX.GetBool("User_musicOff");
        soundsOff = PlayerPrefsX.GetBool("User_soundsOff");
		// Default 1 falls into the medium branch of every difficulty switch, and default 4 columns
		// selects the unsuffixed slots.
		difficultyLevel = PlayerPrefs.GetInt("User_difficultyLevel",1);
		columnsNumber = PlayerPrefs.GetInt("User_columnsNumber",4);
		
		adsInterval = PlayerPrefs.GetInt("Ads_interval",180);
		adsShowingBanners = PlayerPrefsX.GetBool("Ads_showingBanners",true);
		
		played3Columns = PlayerPrefsX.GetBool("Achievement_played3Columns",false);
		played4Columns = PlayerPrefsX.GetBool("Achievement_played4Columns",false);
		played5Columns = PlayerPrefsX.GetBool("Achievement_played5Columns",false);
		playedGreen = PlayerPrefsX.GetBool("Achievement_playedGreen",false);
		playedRed = PlayerPrefsX.GetBool("Achievement_playedRed",false);
		playedBlue = PlayerPrefsX.GetBool("Achievement_playedBlue",false);
		playedOrange = PlayerPrefsX.GetBool("Achievement_playedOrange",false);
		playedPurple = PlayerPrefsX.GetBool("Achievement_playedPurple",false);
		playedEasy = PlayerPrefsX.GetBool("Achievement_playedEasy",false);
		playedMedium = PlayerPrefsX.GetBool("Achievement_playedMedium",false);
		playedHard = PlayerPrefsX.GetBool("Achievement_playedHard",false);
		
        // Runs after all reads, so removed keys are never loaded.
        cleanup();
    }
    
    public static bool premium;
    /// <summary>
    /// When true, setHighscore still saves locally but queues no score report.
    /// </summary>
    public static bool isAmazon = false;
    
	public int highscore_easy_3;
	public int highscore_medium_3;
	public int highscore_hard_3;
	
	public int highscore_easy_4;
	public int highscore_medium_4;
	public int highscore_hard_4;
	
	public int highscore_easy_5;
	public int highscore_medium_5;
	public int highscore_hard_5;
    public bool firstUse;
    public int gamesPlayed;
    public bool doneTutorial;

    public bool musicOff;
    public bool soundsOff;

    public int difficultyLevel;
	public int columnsNumber;
    
    public int maxLevel;
    
    /// <summary>
    /// Field initializers run before the constructor body, so the stored or default values read
    /// there replace these.
    /// </summary>
    public int adsInterval = 180;
    public bool adsShowingBanners = true;
    
    public bool played3Columns;
    public bool played4Columns;
    public bool played5Columns;
    public bool playedGreen;
    public bool playedRed;
    public bool playedBlue;
    public bool playedOrange;
    public bool playedPurple;
    public bool playedEasy;
    public bool playedMedium;
    public bool playedHard;

    /// <summary>
    /// Difficulty 0 maps to easy and 2 to hard, and any other value to medium; columns 3 and 5 have
    /// their own slots, and any other count uses the 4-column slot. For example, difficultyLevel 2
    /// with columnsNumber 6 returns highscore_hard_4.
    /// </summary>
    public int getHighscore()
    {
		int highscore = 0;
        switch (difficultyLevel)
        {
            case 0:
				switch (columnsNumber) {
				case 3:
					highscore = highscore_easy_3;
					break;
				case 5:
					highscore = highscore_easy_5;
					break;
				default:
					highscore = highscore_easy_4;
					break;
				}
				return highscore;
            case 2:
				switch (columnsNumber) {
				case 3:
					highscore = highscore_hard_3;
					break;
				case 5:
					highscore = highscore_hard_5;
					break;
				default:
					highscore = highscore_hard_4;
					break;
				}
				return highscore;
            default:
				switch (columnsNumber) {
				case 3:
					highscore = highscore_medium_3;
					break;
				case 5:
					highscore = highscore_medium_5;
					break;
				default:
					highscore = highscore_medium_4;
					break;
				}
				return highscore;
        }
    }
	
	/// <summary>
	/// Always rewrites the slot, even when the record is not beaten. Returns true only for a
	/// strictly higher score: score 120 over 100 stores 120 and returns true, while a tie of 100
	/// stores 100 and returns false.
	/// </summary>
	public bool updateHighscore() {
		int score = GameData.Instance.score;
		int highscore = getHighscore();
		int toReport = (score > highscore) ? score : highscore;
		setHighscore(toReport);
		
		// Runs on every call, whether or not a record was set.
		updateAchievements();
		if(score > highscore)
			return true;
		return false;
	}
	
	/// <summary>
	/// Each flag is written to prefs as it is set, and one Save at the end flushes them together
	/// with anything saveScores wrote.
	/// </summary>
	public void updateAchievements() {
		
		switch (columnsNumber) {
		case 3:
			played3Columns = true;
			PlayerPrefsX.SetBool("Achievement_played3Columns",played3Columns);
			break;
		case 5:
			played5Columns = true;
			PlayerPrefsX.SetBool("Achievement_played5Columns",played5Columns);
			break;
		default:
			played4Columns = true;
			PlayerPrefsX.SetBool("Achievement_played4Columns",played4Columns);
			break;
		}
		
		
		switch (difficultyLevel)
		{
			case 0:
				playedEasy = true;
				PlayerPrefsX.SetBool("Achievement_playedEasy",playedEasy);
				break;
			case 2:
				playedHard = true;
				PlayerPrefsX.SetBool("Achievement_playedHard",playedHard);
				break;
			default:
				playedMedium = true;
				PlayerPrefsX.SetBool("Achievement_playedMedium",playedMedium);
				break;
		}
		
		// Any set other than 1 to 4, including 0, counts as green.
		switch (Colors.Instance.currentSet)
		{
			case 1:
				playedBlue = true;
				PlayerPrefsX.SetBool("Achievement_playedBlue",playedBlue);
				break;
			case 2:
				playedOrange = true;
				PlayerPrefsX.SetBool("Achievement_playedOrange",playedOrange);
				break;
			case 3:
				playedPurple = true;
				PlayerPrefsX.SetBool("Achievement_playedPurple",playedPurple);
				break;
			case 4:
				playedRed = true;
				PlayerPrefsX.SetBool("Achievement_playedRed",playedRed);
				break;
			default:
				playedGreen = true;
				PlayerPrefsX.SetBool("Achievement_playedGreen",playedGreen);
				break;
		}
		
		// These checks run on every call, so addAchievement is called again on each later game
		// once a group is complete.
		if (played3Columns && played4Columns && played5Columns) {
			Singleton<GameCenter>.Instance.addAchievement(GameCenter.SecretAchievement_PlayAllColumns);
		}
		if (playedEasy && playedMedium && playedHard) {
			Singleton<GameCenter>.Instance.addAchievement(GameCenter.SecretAchievement_PlayAllDifficulties);
		}
		if (playedGreen && playedBlue && playedOrange && playedPurple && playedRed) {
			Singleton<GameCenter>.Instance.addAchievement(GameCenter.SecretAchievement_PlayAllColors);
		}
		PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes only settings and counters; highscores and achievement flags are persisted by
    /// saveScores and updateAchievements.
    /// </summary>
    public void save()
    {
        PlayerPrefs.SetInt("User_gamePlayed", gamesPlayed);
        PlayerPrefsX.SetBool("User_doneTutorial2", doneTutorial);

        PlayerPrefsX.SetBool("User_musicOff", musicOff);
        PlayerPrefsX.SetBool("User_soundsOff", soundsOff);

        PlayerPrefs.SetInt("User_difficultyLevel", difficultyLevel);
		PlayerPrefs.SetInt("User_columnsNumber", columnsNumber);
		
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The field is set before save so the new level is what gets persisted; the pace update
    /// receives the same value.
    /// </summary>
    public void setDifficultyLevel(int difficultyLevel)
    {
        this.difficultyLevel = difficultyLevel;
        GameData.Instance.updatePaceWithLevel(difficultyLevel);
        save();
	}
	
	/// <summary>
	/// Must use the same difficulty and column mapping as getHighscore, or a score lands in a
	/// different slot from the one later read.
	/// </summary>
	private void setHighscore(int highscore)
	{
		switch (difficultyLevel)
		{
			case 0:
				switch (columnsNumber) {
					case 3:
						highscore_easy_3 = highscore;
						break;
					case 5:
						highscore_easy_5 = highscore;
						break;
					default:
						highscore_easy_4 = highscore;
						break;
				}
				break;
			case 2:
				switch (columnsNumber) {
					case 3:
						highscore_hard_3 = highscore;
						break;
					case 5:
						highscore_hard_5 = highscore;
						break;
					default:
						highscore_hard_4 = highscore;
						break;
				}
				break;
			default:
				switch (columnsNumber) {
					case 3:
						highscore_medium_3 = highscore;
						break;
					case 5:
						highscore_medium_5 = highscore;
						break;
					default:
						highscore_medium_4 = highscore;
						break;
				}
				break;
		}
		// saveScores does not call PlayerPrefs.Save itself; when reached from updateHighscore, the
		// Save at the end of updateAchievements flushes these writes.
		saveScores();
		if(!isAmazon) {
			// The report runs on a thread-pool thread, so setHighscore returns without waiting for
			// it.
			System.Threading.ThreadPool.QueueUserWorkItem( delegate(object al){Singleton<GameCenter>.Instance.reportScores();},null);
		}
	}
	
	
	/// <summary>
	/// Writes all nine slots, not just the one that changed, under the same keys the constructor
	/// reads.
	/// </summary>
	private void saveScores()
	{
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_easy_3",highscore_easy_3);
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_3",highscore_medium_3);
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_hard_3",highscore_hard_3);
		
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_easy",highscore_easy_4);
        EncryptedPlayerPrefs.SetSecureInt("User_highscore",highscore_medium_4);
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_hard",highscore_hard_4);
		
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_easy_5",highscore_easy_5);
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_5",highscore_medium_5);
        EncryptedPlayerPrefs.SetSecureInt("User_highscore_hard_5",highscore_hard_5);
    }
    
    /// <summary>
    /// Deletes keys that no field in this class reads, then saves so the deletion persists.
    /// </summary>
    private void cleanup() {
        PlayerPrefs.DeleteKey("User_sensitivity");
        PlayerPrefs.DeleteKey("User_gameMode");
        PlayerPrefs.DeleteKey("User_doneTutorial");
        PlayerPrefs.Save();
    }
}
