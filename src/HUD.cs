using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SmartLocalization;

/// <summary>
/// Score and level over the board, the pause icon, the play button and the game-over screen.
/// </summary>
public class HUD : MonoBehaviour {
	public Canvas canvas;
	public Board board;
	public Sounds sounds;
	public Ads ads;
	public BottomPanel bottomPanel;
	public Rating rating;
	public Popup popup;
	public PopupRating popupRating;
	public Button pauseIconButton;
	public PlayButton playBtn;
	public GameOver gameOverView;
	public Text scoreLabel;
	public Text levelLabel;
	public Text countdownLabel;
	public bool countingdown;

	void Start() {
		pauseIconButton.gameObject.SetActive(false);
		updateDisplay();
	}

	/// <summary>
	/// A new game's display: no points yet, and the colours of its set.
	/// </summary>
	public void resetPoints() {
		Singleton<GameData>.Instance.score = 0;
		updateDisplay();
		updateColors();
	}

	public void updateDisplay() {
		scoreLabel.text = Singleton<GameData>.Instance.score.ToString();
		levelLabel.text = LanguageManager.Instance.GetTextValue("Level") + " " + Singleton<GameData>.Instance.pointLevel;
	}

	public void startGame() {
		pauseIconButton.gameObject.SetActive(true);
		if(!ads.adsOff && Singleton<User>.Instance.adsShowingBanners) {
			ads.loadBanner();
		}
	}

	/// <summary>
	/// Each pointsInterval of points raises the level, and with it the board's pace.
	/// </summary>
	public void addPoints(int points) {
		GameData data = Singleton<GameData>.Instance;
		data.score += points;
		if(data.score >= data.pointLevel * data.pointsInterval) {
			data.pointLevel++;
			board.leveledUp();
			sounds.playLevelUp();
		}
		updateDisplay();
	}

	/// <summary>
	/// The finished game is no longer saved; its score is recorded and shown, and counts towards
	/// the rating prompt.
	/// </summary>
	public void gameOver() {
		GameData data = Singleton<GameData>.Instance;
		data.deleteSavedGame();
		bool highscore = Singleton<User>.Instance.updateHighscore();
		sounds.playGameOver(highscore);
		gameOverView.score.text = data.score.ToString();
		gameOverView.best.text = LanguageManager.Instance.GetTextValue("YourBest") + " " + Singleton<User>.Instance.getHighscore();
		bottomPanel.updateScore();
		pauseIconButton.gameObject.SetActive(false);
		gameOverView.transform.SetParent(transform);
		rating.addEvent(transform);
	}

	/// <summary>
	/// Closes the game-over screen and sets up a new game (mode 2: without the tutorial), ready
	/// for the play button; a game saved before is dropped.
	/// </summary>
	public void playAgain(int mode = 2) {
		gameOverView.transform.SetParent(null);
		Singleton<GameData>.Instance.deleteSavedGame();
		board.initialize(mode);
		playBtn.show(false);
	}

	/// <summary>
	/// Asks first; OK starts a new game at once.
	/// </summary>
	public void restart() {
		popup.open(LanguageManager.Instance.GetTextValue("Restart_ok"), () => {
			playAgain();
			playBtn.animateShrink();
		}, transform);
	}

	public void pauseGame(bool animated) {
		if(board.pause()) {
			pauseIconButton.gameObject.SetActive(false);
			playBtn.show(animated);
		}
	}

	public void countdown() {
		StartCoroutine(countdownAndResume());
	}

	IEnumerator countdownAndResume() {
		countingdown = true;
		for(int i = 3; i > 0; i--) {
			countdownLabel.text = i.ToString();
			yield return new WaitForSeconds(1);
		}
		countdownLabel.text = string.Empty;
		countingdown = false;
		board.resume();
		pauseIconButton.gameObject.SetActive(!Singleton<Tutorial>.Instance.on);
	}

	public void updateColors() {
		scoreLabel.color = Singleton<Colors>.Instance.shade(0);
		levelLabel.color = Singleton<Colors>.Instance.shade(0);
		countdownLabel.color = Singleton<Colors>.Instance.shade(0);
		board.updateColors();
		bottomPanel.updateColors();
		gameOverView.updateColors();
		popup.updateColors();
		popupRating.updateColors();
	}

	public void updateForBannerAd(float height, bool visible) {
		Vector3 position = transform.position;
		position.y += visible ? height : -height;
		transform.position = position;
		bottomPanel.updateForBannerAd(height, visible);
	}

	/// <summary>
	/// Whether a touch at that screen point falls on the pause icon, so the board ignores it.
	/// </summary>
	public bool pressedPauseIconButton(Vector2 screenPosition) {
		if(!pauseIconButton.gameObject.activeSelf) {
			return false;
		}
		RectTransform rect = pauseIconButton.image.rectTransform;
		return Mathf.Abs(screenPosition.x - rect.position.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(screenPosition.y - rect.position.y) <= rect.sizeDelta.y / 2;
	}
}
