using UnityEngine;

/// <summary>
/// The play button: pressed, it shrinks away, then starts the game or, when paused, counts down
/// and resumes it.
/// </summary>
public class PlayButton : MonoBehaviour {
	public HUD hud;
	public Board board;

	public void show(bool animated) {
		gameObject.SetActive(true);
		transform.localScale = animated ? new Vector3(0, 0, 1) : new Vector3(1, 1, 1);
		if(animated) {
			iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.3f, "easeType", "easeOutBack"));
		}
	}

	public void animateShrink() {
		iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.3f, "easeType", "easeInBack", "oncomplete", "shrunk"));
	}

	void shrunk() {
		gameObject.SetActive(false);
		transform.localScale = new Vector3(1, 1, 1);
		if(board.isPaused) {
			hud.countdown();
		} else {
			board.startGame(null);
		}
	}
}
