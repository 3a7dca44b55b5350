using UnityEngine;
using UnityEngine.UI;

public class TutorialOverlay: MonoBehaviour 
{
	public Canvas canvas;

	// Title text
	public Text title, task;

	public Button button;
	public Text buttonLabel;

	// Touch point, gets animated showing first block position left or right
	public Image touchPoint;


	void Start()
	{
		// Semi transparency over board
		GetComponent<Image>().color = Colors.Instance.shade(1);

		// Font size scales with canvas width, e.g. 1080 px wide gives 54.
		int fontSize = Mathf.RoundToInt(canvas.pixelRect.width * 0.05f);

		// Setting title position on top of board
		title.fontSize = fontSize;
		task.fontSize = fontSize;

		title.rectTransform.position = new Vector2(title.rectTransform.position.x, canvas.pixelRect.height * 0.6f);
		button.image.rectTransform.position = new Vector2(button.image.rectTransform.position.x, canvas.pixelRect.height * 0.3f);

		// Setting touchPoint size
		float r = canvas.pixelRect.width * 0.18f;
		touchPoint.rectTransform.sizeDelta = new Vector2(r, r);

	}

	// Fade in/out
	public void active(bool show)
	{
		if(show)
		{
			GetComponent<Image>().CrossFadeAlpha(1f, 0.1f, false);
		}
		else
		{
			GetComponent<Image>().CrossFadeAlpha(0f, 0.1f, false);

		}
	}

	// Shows or hides title and content label
	public void showMessage(bool show)
	{
		title.gameObject.SetActive(show);
		task.gameObject.SetActive(show);
		// Button is only hidden here, never shown
		if(!show)
		{
			button.gameObject.SetActive(show);
		}

		
	}

	// Sets touchpoint position and animates
	public void animateTouchPoint(bool animate, int column = 0)
	{
		if(animate)
		{
			// Centre of the column in world space; only x is kept, as the screen height is set
			// below.
			Vector2 position = new Vector2(Block.xFromColumn(column) + Board.BlockSize.x / 2, 0);
			position = Camera.main.WorldToScreenPoint(position);

			touchPoint.rectTransform.position = new Vector2(position.x, canvas.pixelRect.height * 0.7f);
			// reset scale from previous disabled
			touchPoint.rectTransform.localScale = new Vector2(1.0f, 1.0f);

			touchPoint.gameObject.SetActive(true);
			touchPointAnimation1();
		}
		else
		{
			touchPoint.gameObject.SetActive(false);
			// Ends the pulse loop; without it the completion callbacks keep restarting the tweens.
			iTween.Stop(touchPoint.gameObject);
		}
	}

	// Shows touch point and scales it
	private void touchPointAnimation1()
	{
		touchPoint.CrossFadeAlpha(0.8f, 0.3f, false);
		// iTween calls touchPointAnimation2 by name on this object when the scale ends, and that
		// method calls this one back, so the pulse loops until iTween.Stop; renaming either method
		// breaks the loop.
		iTween.ScaleTo(touchPoint.gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.4f, "easeType", "easeOutSine", 
			"oncompletetarget", gameObject, "oncomplete", "touchPointAnimation2"));
	}

	// Fades out the point and gets it back to initial scale
	private void touchPointAnimation2()
	{
		touchPoint.CrossFadeAlpha(0.0f, 0.3f, false);
		iTween.ScaleTo(touchPoint.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.4f, "easeType", "easeInSine",
			"oncompletetarget", gameObject, "oncomplete", "touchPointAnimation1"));
	}

	public void textColor(Color color)
	{
		title.color = color;
		task.color = color;
	}



	public void tutorialAction()
	{
		Tutorial.Instance.overlayButtonAction();
	}

}
