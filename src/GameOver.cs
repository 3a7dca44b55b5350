/*
 * Lays out and localizes the game-over screen and shares the score on Android. Start applies the
 * palette colors first through updateColors. It then sizes the panels, places both buttons and
 * sets font sizes as fractions of the canvas pixel height, and last fills in the localized texts.
 * shareScore sends GameData's score through an Android send intent and then records an
 * achievement.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class GameOver : MonoBehaviour {

    
	public Canvas canvas;
	public GameObject topPanel;
	public GameObject bottomPanel;
    public GameObject topScorePanel;
    public GameObject bottomScorePanel;
	public Text headline;
	public Text score;
	public Text best;
    public Button shareBtn;
    public Button playAgainBtn;
    public Text shareBtnLabel;
    public Text playAgainBtnLabel;

	/// <summary>
	/// Half the canvas pixel height, set in Start as the base for both button positions.
	/// </summary>
	public float size;

	void Start(){
        updateColors();
        size = canvas.pixelRect.height / 2;

		RectTransform topPanelRect = topPanel.GetComponent<RectTransform> (); 
		// A zero x keeps the width at the anchor span, and the height is half the canvas.
		topPanelRect.sizeDelta = new Vector2 (0, canvas.pixelRect.height*0.5f);

        RectTransform topScorePanelRect = topScorePanel.GetComponent<RectTransform>();
        // Each score strip is 15% of a half-canvas panel: for an 800-pixel canvas, 800 × 0.5 ×
        // 0.15 = 60.
        topScorePanelRect.sizeDelta = new Vector2(0, canvas.pixelRect.height * 0.5f * 0.15f);
		
		RectTransform bottomPanelRect = bottomPanel.GetComponent<RectTransform> (); 
		bottomPanelRect.sizeDelta = new Vector2 (0, canvas.pixelRect.height *0.5f);

		RectTransform bottomScorePanelRect = bottomScorePanel.GetComponent<RectTransform> (); 
		bottomScorePanelRect.sizeDelta = new Vector2 (0, canvas.pixelRect.height *0.5f* 0.15f);

        // Buttons sit at 65% and 35% of size above -size, less half the score strip height; for an
        // 800-pixel canvas the share button gets y = -400 + 260 - 30 = -170 and play again gets
        // -290.
        shareBtn.image.rectTransform.position = new Vector2(shareBtn.image.rectTransform.position.x, -size + (size * 0.65f) - bottomScorePanelRect.sizeDelta.y / 2);
        playAgainBtn.image.rectTransform.position = new Vector2(playAgainBtn.image.rectTransform.position.x, -size + (size * 0.35f) - bottomScorePanelRect.sizeDelta.y / 2);

		headline.fontSize = Mathf.RoundToInt (canvas.pixelRect.height * 0.08f);
		// Score text is half its strip's height, which is 30 for an 800-pixel canvas.
		score.fontSize = Mathf.RoundToInt (topScorePanelRect.sizeDelta.y * 0.5f);
        best.fontSize = Mathf.RoundToInt(bottomScorePanelRect.sizeDelta.y * 0.5f);

        headline.text = LanguageManager.Instance.GetTextValue("GameOverButton");
        shareBtnLabel.text = LanguageManager.Instance.GetTextValue("GameOver_share");
        playAgainBtnLabel.text = LanguageManager.Instance.GetTextValue("GameOver_again");
	}
	
	public void updateColors(){
        topPanel.GetComponent<Image>().color = Singleton<Colors>.Instance.shade(1);
        topScorePanel.GetComponent<Image>().color = Singleton<Colors>.Instance.shade(2);
        bottomPanel.GetComponent<Image>().color = Singleton<Colors>.Instance.shade(1);
        bottomScorePanel.GetComponent<Image>().color = Singleton<Colors>.Instance.shade(3);
	}

    public void shareScore()
    {
        // With separate share box (doesn't asume any provider in particular)
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), LanguageManager.Instance.GetTextValue("GameOver_share"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), String.Format(LanguageManager.Instance.GetTextValue("ShareMsg"), Singleton<GameData>.Instance.score));
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);

        // Added as soon as the share activity is started; nothing here checks that a share took
        // place.
        Singleton<GameCenter>.Instance.addAchievement(GameCenter.SecretAchievement_ShareScore);
    }
}
