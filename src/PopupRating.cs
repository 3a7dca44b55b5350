/*
 * Shows a three-choice rating dialog. Start sizes the box, stacks the later, cancel and ok buttons
 * from bottom to top, fills in localized text, then detaches the popup. open gives it a parent,
 * fades in the background and springs the box to the middle of the screen. close fades and slides
 * the box upward and detaches it once the tween completes. Each choice closes the popup, then
 * tells the Rating component to rate, remind later or turn off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

public class PopupRating : MonoBehaviour {
    public Canvas canvas;
    public Sounds sounds;
    public Rating rating;
    public Image background;
    public GameObject box;
    public Text message;
    public Button cancelBtn;
    public Text cancelBtnLabel;
    public Button okBtn;
    public Text okBtnLabel;
    public Button laterBtn;
    public Text laterBtnLabel;

    void Start() {
        updateColors();

        // The box is 80% of canvas width and 55% of its height, and each button is 12% of the box
        // height: a 1920-pixel-tall canvas gives a 1056-pixel box and 126.72-pixel buttons.
        Vector2 boxSize = new Vector2(canvas.pixelRect.width * 0.8f, canvas.pixelRect.height * 0.55f);
        box.GetComponent<Image>().rectTransform.sizeDelta = boxSize;

        laterBtn.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(laterBtn.GetComponent<Image>().rectTransform.sizeDelta.x, boxSize.y * 0.12f);
        cancelBtn.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(cancelBtn.GetComponent<Image>().rectTransform.sizeDelta.x, boxSize.y * 0.12f);
        // Cancel sits one button height above later, and ok one above cancel. Each statement reads
        // the position the one before it set, so their order matters.
        cancelBtn.GetComponent<Image>().rectTransform.position = new Vector2(cancelBtn.GetComponent<Image>().rectTransform.position.x, laterBtn.GetComponent<Image>().rectTransform.position.y + boxSize.y * 0.12f);
        okBtn.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(okBtn.GetComponent<Image>().rectTransform.sizeDelta.x, boxSize.y * 0.12f);
        okBtn.GetComponent<Image>().rectTransform.position = new Vector2(okBtn.GetComponent<Image>().rectTransform.position.x, cancelBtn.GetComponent<Image>().rectTransform.position.y + boxSize.y * 0.12f);

        message.rectTransform.sizeDelta = new Vector2(boxSize.x * 0.8f, boxSize.y * 0.65f);
        message.fontSize = Mathf.RoundToInt(canvas.pixelRect.height * 0.028f);
        laterBtnLabel.fontSize = Mathf.RoundToInt(laterBtn.GetComponent<Image>().rectTransform.sizeDelta.y * 0.35f);
        cancelBtnLabel.fontSize = Mathf.RoundToInt(cancelBtn.GetComponent<Image>().rectTransform.sizeDelta.y * 0.35f);
        okBtnLabel.fontSize = Mathf.RoundToInt(okBtn.GetComponent<Image>().rectTransform.sizeDelta.y * 0.45f);

        // Detaching at the end of Start keeps the popup out of the hierarchy until open gives it a
        // parent.
        transform.SetParent(null);

        message.text = LanguageManager.Instance.GetTextValue("Rate_msg");
        cancelBtnLabel.text = LanguageManager.Instance.GetTextValue("Rate_no");
        okBtnLabel.text = LanguageManager.Instance.GetTextValue("Rate_ok");
        laterBtnLabel.text = LanguageManager.Instance.GetTextValue("Rate_later");
    }

    public void open(Transform parent) {
        background.CrossFadeAlpha(0f, 0f, true);
        // Starting at twice the canvas height puts the box above the screen, so the spring tween
        // drops it to half the canvas height.
        box.transform.position = new Vector2(box.transform.position.x, 2f * canvas.pixelRect.size.y);
        transform.SetParent(parent);
        background.CrossFadeAlpha(1f, 0.2f, false);
        iTween.MoveTo(box.gameObject, iTween.Hash("time", 0.4f, "y", canvas.pixelRect.size.y / 2f, "easeType", "spring"));
    }

    public void close() {
        background.CrossFadeAlpha(0, 0.1f, false);
        // The oncomplete string must match the closed method, which iTween calls by name on this
        // game object.
        iTween.MoveTo(box.gameObject, iTween.Hash("time", 0.4f, "y", 1.5f * canvas.pixelRect.size.y, "oncompletetarget", gameObject, "oncomplete", "closed"));
        sounds.playClick();
    }

    void closed() {
        transform.SetParent(null);
    }

    public void runActionOk() {
        close();
        rating.rate();
    }

    public void runActionLater() {
        close();
        rating.remindLater();
    }

    /// <summary>
    /// No: the popup slides away and the rating is turned off.
    /// </summary>
    public void runActionCancel() {
        close();
        rating.turnOff();
    }

    public void updateColors() {
        box.GetComponent<Image>().color = Colors.Instance.shade(4);
        cancelBtn.GetComponent<Image>().color = Colors.Instance.shade(3);
        okBtn.GetComponent<Image>().color = Colors.Instance.shade(2);
        laterBtn.GetComponent<Image>().color = Colors.Instance.shade(4);
    }
}
