/// <summary>
/// Runs the bottom button bar: at start it fills the localized best-score label, sizes and colors
/// it, and lays out two buttons along the bottom edge. Popup, info and settings count as open
/// whenever their transform has a parent, and the show methods open info and settings by parenting
/// them under the HUD. Escape closes the first open overlay in the order popup, info, settings, and
/// otherwise acts on the board and HUD state. The Menu key either pauses or opens settings.
/// </summary>
public class BottomPanel : UnityEngine.MonoBehaviour {
    public Sounds sounds;
    public UnityEngine.Canvas canvas;
    public Board board;
    public HUD hud;
    public UnityEngine.UI.Button restartBtn;
    public UnityEngine.UI.Button leaderboardsBtn;
    public UnityEngine.UI.Button infoBtn;
    public UnityEngine.UI.Button settingsBtn;
    public UnityEngine.UI.Text restartLabel;
    public UnityEngine.UI.Text leaderboardsLabel;
    public UnityEngine.UI.Text infoLabel;
    public UnityEngine.UI.Text settingsLabel;
    public UnityEngine.UI.Text highscoreLabel;
    public Popup popup;
    public Info info;
    public Settings settings;
    public Ads ads;

    // Use this for initialization
    private void Start() {
        highscoreLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("YourBest") + " " + Singleton<User>.Instance.getHighscore();
        // Font size is 3% of the canvas pixel height, truncated; a 1920-pixel-high canvas gives
        // 57.
        highscoreLabel.fontSize = (int)(canvas.pixelRect.height * 0.03f);
        highscoreLabel.color = Singleton<Colors>.Instance.shade(0);

        // Buttons sit at quarter steps of the canvas width with y at 0; a 1080-wide canvas puts
        // leaderboards at x 270 and info at x 540.
        float pos = canvas.pixelRect.width / 4;
        leaderboardsBtn.image.rectTransform.position = new UnityEngine.Vector3(pos, 0, 0);
        infoBtn.image.rectTransform.position = new UnityEngine.Vector3(pos * 2, 0, 0);
    }

    // Update is called once per frame
    private void Update() {
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape)) {
            if (popup.transform.parent != null) {
                popup.close();
            } else if (info.transform.parent != null) {
                info.close();
            } else if (settings.transform.parent != null) {
                settings.close();
            } else if (popup.transform.parent == null && info.transform.parent == null && settings.transform.parent == null) {
                // With no overlay open, a running game is paused; if it is already paused, the
                // play button shrinks unless a countdown is running; a shown game-over view
                // restarts play; otherwise the app quits.
                if (!board.isPaused && board.isPlaying) {
                    hud.pauseGame(true);
                } else if (board.isPlaying) {
                    if (!hud.countingdown) {
                        hud.playBtn.animateShrink();
                    }
                } else if (hud.gameOverView.transform.parent != null) {
                    hud.playAgain();
                } else {
                    UnityEngine.Debug.Log("Application.Quit()");
                    UnityEngine.Application.Quit();
                }
            }
        } else if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Menu)) {
            // Menu does nothing while any overlay is open.
            if (popup.transform.parent == null && info.transform.parent == null && settings.transform.parent == null) {
                if (!board.isPaused && board.isPlaying) {
                    hud.pauseGame(true);
                } else {
                    showSettingsScreen();
                }
            }
        }
    }

    public void updateColors() {
        restartLabel.color = Singleton<Colors>.Instance.shade(0);
        leaderboardsLabel.color = Singleton<Colors>.Instance.shade(0);
        infoLabel.color = Singleton<Colors>.Instance.shade(0);
        settingsLabel.color = Singleton<Colors>.Instance.shade(0);
        highscoreLabel.color = Singleton<Colors>.Instance.shade(0);
    }

    public void updateScore() {
        // Builds the label text the same way Start does, so it can be refreshed after the stored
        // highscore changes.
        highscoreLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("YourBest") + " " + Singleton<User>.Instance.getHighscore();
    }

    public void showGameCenter() {
        sounds.playClick();
        Singleton<GameCenter>.Instance.showLeaderboard(true);
    }

    public void showInfoScreen() {
        sounds.playClick();
        info.verifyPurchase();
        info.transform.SetParent(hud.transform);
    }

    public void showSettingsScreen() {
        sounds.playClick();
        settings.transform.SetParent(hud.transform);
        settings.isVisible = true;
    }

    public void updateForBannerAd(float height, bool visible) {
        // Height 50 moves the tutorial button up 50 when the banner is shown and down 50 when
        // hidden, so shown and hidden calls must pair up to return it to its start.
        float changeY = visible ? height : -height;
        UnityEngine.Vector3 newPos = settings.tutorialButton.image.rectTransform.position;
        newPos.y += changeY;
        settings.tutorialButton.image.rectTransform.position = newPos;
    }
}
