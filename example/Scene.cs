/*
 * Creates the game's objects in code and wires their public references and button listeners for
 * the console host to run. create first makes every object, because the create steps cross-link
 * them: the HUD needs the popups and the bottom panel, and the bottom panel needs info and
 * settings. It then fills each object in turn. The small builders stack on one another. button
 * makes an Image with a Button and a child caption named label. roundButton, circleButton and
 * panelButton add a component on top of that, and label reads the caption back as the first child.
 * buildSample skips all of this.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

/// <summary>
/// Builds what the game's Unity scene holds: every object, its public fields filled and its
/// buttons wired as the scene would, with blank placeholders for art and clips. UI positions are
/// screen pixels on the 1080 by 1920 canvas.
/// </summary>
public class Scene {
	/// <summary>
	/// create sets each of these once, and the create steps use them to reach one another.
	/// </summary>
	public Canvas canvas;
	public Sounds sounds;
	public Main main;
	public GameCircleManager amazonGameCircleManager;
	public Board board;
	public HUD hud;
	public BottomPanel bottomPanel;
	public Settings settings;
	public Popup popup;
	public PopupRating popupRating;
	public Rating rating;
	public GameOver gameOver;
	public TutorialOverlay overlay;
	public Info info;
	public Ads ads;

	/// <summary>
	/// One shared sprite serves as the image of every button.
	/// </summary>
	private readonly Sprite blank = new Sprite("blank");

	public static Scene build() {
		Scene scene = new Scene();
		scene.create();
		return scene;
	}

	/// <summary>
	/// iTween's sample scene instead of the game's: a camera and one object with SampleInfo.
	/// </summary>
	public static void buildSample() {
		// No Scene instance or canvas is made, so Player.click and show find no UI Buttons or
		// Texts here.
		new GameObject("Main Camera").AddComponent<Camera>();
		new GameObject("SampleInfo").AddComponent<SampleInfo>();
	}

	private void create() {
		new GameObject("Main Camera").AddComponent<Camera>();
		// The canvas is made first: most panels are parented to it, and Player.onScreen searches
		// only from the first canvas.
		canvas = new GameObject("Canvas").AddComponent<Canvas>();
		createSounds();
		board = new GameObject("Board").AddComponent<Board>();
		hud = add<HUD>("HUD", canvas.transform);
		bottomPanel = add<BottomPanel>("BottomPanel", canvas.transform);
		settings = add<Settings>("Settings", canvas.transform);
		popup = add<Popup>("Popup", canvas.transform);
		popupRating = add<PopupRating>("PopupRating", canvas.transform);
		rating = new GameObject("Rating").AddComponent<Rating>();
		// The game-over view is added with no parent, so it sits outside the canvas and
		// Player.onScreen does not reach its buttons and texts.
		gameOver = add<GameOver>("GameOver", null);
		overlay = add<TutorialOverlay>("TutorialOverlay", canvas.transform);
		info = add<Info>("Info", canvas.transform);
		ads = new GameObject("Ads").AddComponent<Ads>();
		amazonGameCircleManager = new GameObject("GameCircleManager").AddComponent<GameCircleManager>();
		// Main is created last and given the sounds and the game circle manager directly; no
		// create step fills it further.
		main = new GameObject("Main").AddComponent<Main>();
		main.sounds = sounds;
		main.amazonGameCircleManager = amazonGameCircleManager;

		createBoard();
		createHUD();
		createBottomPanel();
		createSettings();
		createPopups();
		createGameOver();
		createOverlay();
		createInfo();
		ads.board = board;
		ads.hud = hud;
		ads.panel = bottomPanel;
	}

	private void createSounds() {
		sounds = new GameObject("Sounds").AddComponent<Sounds>();
		// Every public AudioClip field gets a placeholder clip named after the field, so a new
		// clip field needs no change here. The array and the sources are set by hand afterwards.
		foreach(FieldInfo field in typeof(Sounds).GetFields()) {
			if(field.FieldType == typeof(AudioClip)) {
				field.SetValue(sounds, new AudioClip(field.Name));
			}
		}
		// Eighteen clips, named guitar1 to guitar18 from the index plus one.
		sounds.guitars = new AudioClip[18];
		for(int i = 0; i < sounds.guitars.Length; i++) {
			sounds.guitars[i] = new AudioClip("guitar" + (i + 1));
		}
		// Two separate AudioSources, so the background's ambience clip stays apart from source.
		sounds.source = sounds.gameObject.AddComponent<AudioSource>();
		sounds.background = sounds.gameObject.AddComponent<AudioSource>();
		sounds.background.clip = new AudioClip("ambience");
	}

	private void createBoard() {
		board.sounds = sounds;
		board.blockObject = prefab<Block>("Block");
		board.view = prefab<UIView>("View");
		board.highlightObject = prefab<Highlight>("Highlight");
		board.overlay = overlay;
		board.ads = ads;
		board.hud = hud;
	}

	private void createHUD() {
		hud.canvas = canvas;
		hud.board = board;
		hud.sounds = sounds;
		hud.ads = ads;
		hud.bottomPanel = bottomPanel;
		hud.rating = rating;
		hud.popup = popup;
		hud.popupRating = popupRating;
		hud.gameOverView = gameOver;
		hud.scoreLabel = text("score", hud.transform, 540, 1800);
		hud.levelLabel = text("level", hud.transform, 540, 1720);
		hud.countdownLabel = text("countdown", hud.transform, 540, 960);
		hud.pauseIconButton = button("pause", hud.transform, "||", 1000, 1840);
		hud.pauseIconButton.image.rectTransform.sizeDelta = new Vector2(120, 120);
		hud.pauseIconButton.onClick.AddListener(() => hud.pauseGame(true));
		Button play = button("play", hud.transform, "Play", 540, 960);
		// The PlayButton component goes on the Button's own object, and its shrink animation is
		// the click listener.
		hud.playBtn = play.gameObject.AddComponent<PlayButton>();
		hud.playBtn.hud = hud;
		hud.playBtn.board = board;
		play.onClick.AddListener(hud.playBtn.animateShrink);
	}

	private void createBottomPanel() {
		bottomPanel.sounds = sounds;
		bottomPanel.canvas = canvas;
		bottomPanel.board = board;
		bottomPanel.hud = hud;
		bottomPanel.popup = popup;
		bottomPanel.info = info;
		bottomPanel.settings = settings;
		bottomPanel.ads = ads;
		bottomPanel.highscoreLabel = text("best", bottomPanel.transform, 540, 200);
		// The four panel buttons sit at the centres of equal quarters of the 1080-pixel width.
		// Each quarter is 270 wide, giving 135, 405, 675 and 945.
		bottomPanel.restartBtn = panelButton("restart", "Restart", 135, out bottomPanel.restartLabel);
		bottomPanel.leaderboardsBtn = panelButton("leaderboards", "Leaderboards", 405, out bottomPanel.leaderboardsLabel);
		bottomPanel.infoBtn = panelButton("info", "Info", 675, out bottomPanel.infoLabel);
		bottomPanel.settingsBtn = panelButton("settings", "Settings", 945, out bottomPanel.settingsLabel);
		bottomPanel.restartBtn.onClick.AddListener(hud.restart);
		bottomPanel.leaderboardsBtn.onClick.AddListener(bottomPanel.showGameCenter);
		bottomPanel.infoBtn.onClick.AddListener(bottomPanel.showInfoScreen);
		bottomPanel.settingsBtn.onClick.AddListener(bottomPanel.showSettingsScreen);
	}

	/// <summary>
	/// Builds a bottom-panel button at height 80 and hands its caption out twice: to the
	/// BottomPanelButton and, through labelText, to the panel's own label field.
	/// </summary>
	private Button panelButton(string name, string caption, float x, out Text labelText) {
		Button panelButton = button(name, bottomPanel.transform, caption, x, 80);
		BottomPanelButton component = panelButton.gameObject.AddComponent<BottomPanelButton>();
		component.canvas = canvas;
		component.button = panelButton;
		component.label = labelText = label(panelButton);
		return panelButton;
	}

	private void createSettings() {
		settings.sounds = sounds;
		settings.canvas = canvas;
		settings.board = board;
		settings.gameObject.AddComponent<LineRenderer>();
		settings.closeBtn = button("settingsClose", settings.transform, "X", 980, 1820);
		settings.closeBtnLabel = label(settings.closeBtn);
		// tutorialButton is the Button and tutorialBtn is its caption Text; they are separate
		// fields.
		settings.tutorialButton = roundButton("tutorial", settings.transform, "", 540, 300);
		settings.tutorialBtn = label(settings.tutorialButton);
		settings.soundsCaption = text("soundsCaption", settings.transform, 400, 1300);
		settings.musicCaption = text("musicCaption", settings.transform, 680, 1300);
		// The sound and music buttons carry the captions made just above; the column buttons below
		// get none.
		settings.soundsBtn = circleButton("sounds", "♪", settings.soundsCaption, 400, 1400);
		settings.musicBtn = circleButton("music", "♫", settings.musicCaption, 680, 1400);
		settings.columnsLabel = text("columnsLabel", settings.transform, 540, 1000);
		settings.columns3 = circleButton("columns3", "3", null, 300, 850);
		settings.columns4 = circleButton("columns4", "4", null, 540, 850);
		settings.columns5 = circleButton("columns5", "5", null, 780, 850);
		settings.googlePlayBtn = button("googlePlay", settings.transform, "", 540, 1536);
		// label reads the first child, which is the caption made by button. googlePlayLabel is
		// added afterwards as a second child of the button, so label does not return it.
		settings.googlePlayIcon = label(settings.googlePlayBtn);
		settings.googlePlayIcon.text = "Google Play";
		settings.googlePlayLabel = text("googlePlayLabel", settings.googlePlayBtn.transform, 540, 1480);
		settings.googlePlayLabel.text = "Achievements";
		settings.closeBtn.onClick.AddListener(settings.close);
		settings.tutorialButton.onClick.AddListener(settings.tutorial);
		settings.soundsBtn.onClick.AddListener(settings.toggleSounds);
		settings.musicBtn.onClick.AddListener(settings.toggleMusic);
		// Each column button passes its own count to chooseColumns through a lambda.
		settings.columns3.onClick.AddListener(() => settings.chooseColumns(3));
		settings.columns4.onClick.AddListener(() => settings.chooseColumns(4));
		settings.columns5.onClick.AddListener(() => settings.chooseColumns(5));
		settings.googlePlayBtn.onClick.AddListener(settings.gotoGooglePlay);
	}

	/// <summary>
	/// Every circle button goes under the settings screen. caption may be null, as it is for the
	/// column buttons. Each button gets its own pair of placeholder state sprites.
	/// </summary>
	private Button circleButton(string name, string labelText, Text caption, float x, float y) {
		Button circle = button(name, settings.transform, labelText, x, y);
		CircleButton component = circle.gameObject.AddComponent<CircleButton>();
		component.canvas = canvas;
		component.button = circle;
		component.label = label(circle);
		component.caption = caption;
		component.imageOn = new Sprite("on");
		component.imageOff = new Sprite("off");
		return circle;
	}

	private void createPopups() {
		popup.canvas = canvas;
		popup.sounds = sounds;
		// The popup's own object takes the background Image. Its box child holds the message and
		// the buttons.
		popup.background = popup.gameObject.AddComponent<Image>();
		popup.box = add<Image>("box", popup.transform).gameObject;
		popup.message = text("message", popup.box.transform, 540, 1100);
		popup.cancelBtn = roundButton("cancel", popup.box.transform, "", 540, 800);
		popup.cancelBtnLabel = label(popup.cancelBtn);
		popup.okBtn = roundButton("ok", popup.box.transform, "", 540, 950);
		popup.okBtnLabel = label(popup.okBtn);
		popup.okBtn.onClick.AddListener(popup.runAction);
		popup.cancelBtn.onClick.AddListener(popup.close);

		// Rating and the rating popup point at each other.
		rating.popup = popupRating;
		popupRating.canvas = canvas;
		popupRating.sounds = sounds;
		popupRating.rating = rating;
		popupRating.background = popupRating.gameObject.AddComponent<Image>();
		popupRating.box = add<Image>("box", popupRating.transform).gameObject;
		popupRating.message = text("message", popupRating.box.transform, 540, 1200);
		popupRating.laterBtn = roundButton("later", popupRating.box.transform, "", 540, 700);
		popupRating.laterBtnLabel = label(popupRating.laterBtn);
		popupRating.cancelBtn = roundButton("no", popupRating.box.transform, "", 540, 830);
		popupRating.cancelBtnLabel = label(popupRating.cancelBtn);
		popupRating.okBtn = roundButton("rate", popupRating.box.transform, "", 540, 960);
		popupRating.okBtnLabel = label(popupRating.okBtn);
		popupRating.okBtn.onClick.AddListener(popupRating.runActionOk);
		popupRating.laterBtn.onClick.AddListener(popupRating.runActionLater);
		popupRating.cancelBtn.onClick.AddListener(popupRating.runActionCancel);
	}

	private void createGameOver() {
		gameOver.canvas = canvas;
		// Each of the four Image panels parents the texts or buttons placed on it.
		gameOver.topPanel = add<Image>("topPanel", gameOver.transform).gameObject;
		gameOver.topScorePanel = add<Image>("topScorePanel", gameOver.transform).gameObject;
		gameOver.bottomPanel = add<Image>("bottomPanel", gameOver.transform).gameObject;
		gameOver.bottomScorePanel = add<Image>("bottomScorePanel", gameOver.transform).gameObject;
		gameOver.headline = text("headline", gameOver.topPanel.transform, 540, 1500);
		gameOver.score = text("finalScore", gameOver.topScorePanel.transform, 540, 1000);
		gameOver.best = text("finalBest", gameOver.bottomScorePanel.transform, 540, 900);
		gameOver.shareBtn = roundButton("share", gameOver.bottomPanel.transform, "", 540, 600);
		gameOver.shareBtnLabel = label(gameOver.shareBtn);
		gameOver.playAgainBtn = roundButton("playAgain", gameOver.bottomPanel.transform, "", 540, 300);
		gameOver.playAgainBtnLabel = label(gameOver.playAgainBtn);
		gameOver.shareBtn.onClick.AddListener(gameOver.shareScore);
		gameOver.playAgainBtn.onClick.AddListener(() => hud.playAgain());
	}

	private void createOverlay() {
		overlay.canvas = canvas;
		overlay.gameObject.AddComponent<Image>();
		overlay.title = text("title", overlay.transform, 540, 1150);
		overlay.task = text("task", overlay.transform, 540, 1050);
		overlay.button = roundButton("next", overlay.transform, "", 540, 576);
		overlay.buttonLabel = label(overlay.button);
		overlay.button.onClick.AddListener(overlay.tutorialAction);
		overlay.touchPoint = add<Image>("touchPoint", overlay.transform);
		// The touch point and then the whole overlay start inactive, so Player.onScreen skips the
		// overlay's subtree until something activates it.
		overlay.touchPoint.gameObject.SetActive(false);
		overlay.gameObject.SetActive(false);
	}

	private void createInfo() {
		info.sounds = sounds;
		info.ads = ads;
		// Info's only text is fixed here, and its close button is a round button with a visible
		// caption.
		text("about", info.transform, 540, 1200).text = "A falling-blocks colour puzzle";
		Button close = roundButton("infoClose", info.transform, "Close", 540, 400);
		close.onClick.AddListener(info.close);
	}

	/// <summary>
	/// Makes a new object under parent; a null parent leaves it a root.
	/// </summary>
	private T add<T>(string name, Transform parent) where T : Component {
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent);
		return gameObject.AddComponent<T>();
	}

	private T prefab<T>(string name) where T : Component {
		GameObject gameObject = new GameObject(name);
		// Each prefab object carries a Renderer, which Block.updateColor reads through
		// GetComponent to set its colour.
		gameObject.AddComponent<Renderer>();
		EngineHost.prefab(gameObject);
		return gameObject.AddComponent<T>();
	}

	private Text text(string name, Transform parent, float x, float y) {
		Text label = add<Text>(name, parent);
		// Positions are in canvas pixels; for example, 540 is the horizontal centre of the
		// 1080-wide canvas.
		label.transform.position = new Vector2(x, y);
		return label;
	}

	/// <summary>
	/// A button with its Image and a child label.
	/// </summary>
	private Button button(string name, Transform parent, string labelText, float x, float y) {
		Image image = add<Image>(name, parent);
		image.sprite = blank;
		image.transform.position = new Vector2(x, y);
		// Every button starts at 200 by 100, and callers may resize it, as the pause icon does.
		image.rectTransform.sizeDelta = new Vector2(200, 100);
		Button created = image.gameObject.AddComponent<Button>();
		created.image = image;
		// The caption is the Image's first child, named label and placed at the button's position.
		// label relies on it being child 0, and Player.show prefixes it with the button's name.
		text("label", image.transform, x, y).text = labelText;
		return created;
	}

	private Button roundButton(string name, Transform parent, string labelText, float x, float y) {
		Button round = button(name, parent, labelText, x, y);
		// Unlike circle and panel buttons, round buttons also get the sounds.
		RoundButton component = round.gameObject.AddComponent<RoundButton>();
		component.sounds = sounds;
		component.canvas = canvas;
		component.button = round;
		component.label = label(round);
		return round;
	}

	private static Text label(Button button) {
		// Child 0 is the caption that button made; any later children come after it.
		return button.transform.GetChild(0).GetComponent<Text>();
	}
}
