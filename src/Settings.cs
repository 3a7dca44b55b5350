/*
 * Runs the settings panel. Start lays out the controls from the canvas pixel size, fills the
 * captions from the localization tables and lights the toggles from the User singleton. While
 * isVisible is set, Update redraws a black ring of radius 0.4 at depth 20 through the attached
 * LineRenderer. The handlers flip the sound, music and column preferences, save User immediately
 * and update the CircleButton states. On Amazon builds the Google Play controls are destroyed; on
 * other builds the other controls move down to make room for them.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Settings : MonoBehaviour {

	/// <summary>
	/// Gates the per-frame ring redraw, and close clears it.
	/// </summary>
	public bool isVisible;

	public Sounds sounds;

	public Canvas canvas;

	public Board board;

	public Button closeBtn;
	public Text closeBtnLabel;

	public Text tutorialBtn;
	public Button tutorialButton;

	public Button soundsBtn;
	public Button musicBtn;
	public Text soundsCaption;
	public Text musicCaption;

	public Text columnsLabel;
	public Button columns3;
	public Button columns4;
	public Button columns5;
		
	public Button googlePlayBtn;
	public Text googlePlayIcon;
	public Text googlePlayLabel;

	/// <summary>
	/// Size is the LineRenderer vertex count set in Start: a ThetaScale of 0.01 gives (int)(100 +
	/// 1) = 101 points.
	/// </summary>
	private int Size;
	private LineRenderer LineDrawer;
	private float Theta;
	public float ThetaScale = 0.01f;

	/// <summary>
	/// Theta grows by 2π·ThetaScale before each point is placed, so the 101 angles run from 0.02π
	/// to 2.02π and the last point passes the first, closing the ring. Size is 0 until Start runs,
	/// so nothing is drawn before then.
	/// </summary>
	void Update() {
		if(isVisible == true) {
			Theta = 0f;
			for(int i = 0; i < Size; i++) {
				Theta += (2.0f * Mathf.PI * ThetaScale);
				float x = 0.4f * Mathf.Cos(Theta);
				float y = 0.4f * Mathf.Sin(Theta);
				LineDrawer.SetPosition(i, new Vector3(x, y, 20));
			}
		}
	}

	void Start() {
		transform.SetParent(null);

		// Sizes scale with canvas width. At 1080 px the close button is 162 px square, its label
		// font is 97 (162 × 0.6 = 97.2, rounded) and the columns label font is 54.
		float settingsSize = canvas.pixelRect.width * 0.15f;
		closeBtn.image.rectTransform.sizeDelta = new Vector2(settingsSize, settingsSize);
		closeBtnLabel.fontSize = Mathf.RoundToInt(closeBtn.image.rectTransform.sizeDelta.y * 0.6f);
		columnsLabel.fontSize = Mathf.RoundToInt(canvas.pixelRect.width * 0.05f);

		// Horizontal spacing unit: sounds and music sit 0.75 of it on either side of columns4, and
		// columns3 and columns5 sit 1.5 of it away, for example ±121.5 and ±243 px at 1080 px.
		float buttonsXMargin = canvas.pixelRect.width * 0.15f;

		soundsBtn.image.rectTransform.position = new Vector2(
			columns4.image.rectTransform.position.x - (buttonsXMargin * 0.75f),
			canvas.pixelRect.height * 0.75f
		);
		musicBtn.image.rectTransform.position = new Vector2(
			columns4.image.rectTransform.position.x + (buttonsXMargin * 0.75f),
			canvas.pixelRect.height * 0.75f
		);

		// The column buttons sit three label font sizes below the label. columns4 keeps its x and
		// only moves down, so the others can read its x before it moves.
		columns3.image.rectTransform.position = new Vector2(
			columns4.image.rectTransform.position.x - (buttonsXMargin * 1.5f),
			columnsLabel.rectTransform.position.y - (columnsLabel.fontSize * 3)
		);
		columns4.image.rectTransform.position = new Vector2(
			columns4.image.rectTransform.position.x,
			columnsLabel.rectTransform.position.y - (columnsLabel.fontSize * 3)
		);
		columns5.image.rectTransform.position = new Vector2(
			columns4.image.rectTransform.position.x + (buttonsXMargin * 1.5f),
			columnsLabel.rectTransform.position.y - (columnsLabel.fontSize * 3)
		);

		// turn receives true when the preference is not off, so enabled audio shows a lit button.
		soundsBtn.GetComponent<CircleButton>().turn(!Singleton<User>.Instance.soundsOff);
		musicBtn.GetComponent<CircleButton>().turn(!Singleton<User>.Instance.musicOff);

		soundsCaption.text = LanguageManager.Instance.GetTextValue("Settings_sfx");
		musicCaption.text = LanguageManager.Instance.GetTextValue("Settings_music");

		columnsLabel.text = LanguageManager.Instance.GetTextValue("Settings_columns");

		tutorialBtn.text = LanguageManager.Instance.GetTextValue("Settings_tutorial");

		// Only 3 and 5 are matched; any other saved count lights the 4-column button.
		switch(Singleton<User>.Instance.columnsNumber) {
			case 3:
				columns3.GetComponent<CircleButton>().turnOn();
				columns4.GetComponent<CircleButton>().turnOff();
				columns5.GetComponent<CircleButton>().turnOff();
			break;
			case 5:
				columns3.GetComponent<CircleButton>().turnOff();
				columns4.GetComponent<CircleButton>().turnOff();
				columns5.GetComponent<CircleButton>().turnOn();
			break;
			default:
				columns3.GetComponent<CircleButton>().turnOff();
				columns4.GetComponent<CircleButton>().turnOn();
				columns5.GetComponent<CircleButton>().turnOff();
			break;
		}

		// Update writes indices 0 to Size - 1, so the vertex count must be set from the same Size.
		LineDrawer = GetComponent<LineRenderer>();
		LineDrawer.SetWidth(0.035f,0.035f);
		Size = (int)((1.0f / ThetaScale) + 1.0f);
		LineDrawer.SetVertexCount(Size);
		LineDrawer.material.color = Color.black;

		if(User.isAmazon == true) {
			Destroy(googlePlayBtn.gameObject);
			Destroy(googlePlayIcon);
			Destroy(googlePlayLabel);
		}else{
			soundsBtn.image.rectTransform.position = new Vector2(
				columns4.image.rectTransform.position.x - (buttonsXMargin * 0.75f),
				canvas.pixelRect.height * 0.65f
			);
			musicBtn.image.rectTransform.position = new Vector2(
				columns4.image.rectTransform.position.x + (buttonsXMargin * 0.75f),
				canvas.pixelRect.height * 0.65f
			);
			// The label moves first because the column buttons below are placed relative to its
			// new y.
			columnsLabel.rectTransform.position = new Vector2(
				columnsLabel.rectTransform.position.x,
				columnsLabel.rectTransform.position.y * 0.9f
			);
			columns3.image.rectTransform.position = new Vector2(
				columns4.image.rectTransform.position.x - (buttonsXMargin * 1.5f),
				columnsLabel.rectTransform.position.y - (columnsLabel.fontSize * 3)
			);
			columns4.image.rectTransform.position = new Vector2(
				columns4.image.rectTransform.position.x,
				columnsLabel.rectTransform.position.y - (columnsLabel.fontSize * 3)
			);
			columns5.image.rectTransform.position = new Vector2(
				columns4.image.rectTransform.position.x + (buttonsXMargin * 1.5f),
				columnsLabel.rectTransform.position.y - (columnsLabel.fontSize * 3)
			);

			// The Google Play button spans 75% of the width and 25% of the height and is centred
			// at 80% of the height.
			googlePlayBtn.image.rectTransform.sizeDelta = new Vector2(canvas.pixelRect.width * 0.75f, canvas.pixelRect.height * 0.25f);
			googlePlayBtn.image.rectTransform.position = new Vector2(canvas.pixelRect.width * 0.5f, canvas.pixelRect.height * 0.8f);
			googlePlayIcon.rectTransform.sizeDelta = new Vector2(0, googlePlayBtn.image.rectTransform.sizeDelta.y / 2);
			googlePlayIcon.fontSize = Mathf.RoundToInt(googlePlayIcon.rectTransform.sizeDelta.y * 0.9f);
			googlePlayLabel.rectTransform.sizeDelta = new Vector2(0, googlePlayBtn.image.rectTransform.sizeDelta.y / 2);
			googlePlayLabel.fontSize = Mathf.RoundToInt(canvas.pixelRect.width * 0.05f);
		}
	}

	public void gotoGooglePlay() {
		sounds.playClick();

		Singleton<GameCenter>.Instance.showAchievements();
	}

	/// <summary>
	/// The old value is kept so turn gets the new enabled state: if sounds were off (true), they
	/// are now on and the button lights.
	/// </summary>
	public void toggleSounds() {
		bool soundsOff = Singleton<User>.Instance.soundsOff;
		Singleton<User>.Instance.soundsOff = !soundsOff;
		Singleton<User>.Instance.save();

		sounds.playClick();
		soundsBtn.GetComponent<CircleButton>().turn(soundsOff);
	}

	/// <summary>
	/// Unlike toggleSounds, the click plays before the flip, and playAmbience runs after the new
	/// value is saved.
	/// </summary>
	public void toggleMusic() {
		sounds.playClick();

		bool musicOff = Singleton<User>.Instance.musicOff;
		Singleton<User>.Instance.musicOff = !musicOff;
		Singleton<User>.Instance.save();

		sounds.playAmbience();
		musicBtn.GetComponent<CircleButton>().turn(musicOff);
	}

	public void chooseColumns(int columns) {
		sounds.playClick();
		
		Singleton<User>.Instance.columnsNumber = columns;
		Singleton<User>.Instance.save();

		// The board is rebuilt at once only when the game is neither paused nor resumed from a
		// save; otherwise only the preference and the buttons change.
		if(board.isPaused == false && Singleton<GameData>.Instance.resumedGame == false) {
			board.reinitialize();
		}

		switch(Singleton<User>.Instance.columnsNumber) {
			case 3:
				columns3.GetComponent<CircleButton>().turnOn();
				columns4.GetComponent<CircleButton>().turnOff();
				columns5.GetComponent<CircleButton>().turnOff();
			break;
			case 5:
				columns3.GetComponent<CircleButton>().turnOff();
				columns4.GetComponent<CircleButton>().turnOff();
				columns5.GetComponent<CircleButton>().turnOn();
			break;
			default:
				columns3.GetComponent<CircleButton>().turnOff();
				columns4.GetComponent<CircleButton>().turnOn();
				columns5.GetComponent<CircleButton>().turnOff();
			break;
		}
	}

	public void close() {
		sounds.playClick();

		transform.SetParent(null);
		// Stops Update from redrawing the ring.
		isVisible = false;
	}

	public void tutorial() {
		transform.SetParent(null);
		// The tutorial plays again on a new board once the play button is pressed.
		Singleton<User>.Instance.doneTutorial = false;
		board.hud.playAgain(0);
	}
}
