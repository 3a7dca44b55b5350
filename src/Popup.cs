/*
 * Shows a confirmation dialog. Start sizes the box, buttons and fonts from the canvas, loads
 * localized text, then detaches the popup from the hierarchy. open gives it a parent, fades in the
 * background and springs the box from above the screen to the middle. close fades out and slides
 * the box up, and the tween's completion callback detaches it again. runAction closes the popup,
 * then invokes the callback that open stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using SmartLocalization;

public class Popup : MonoBehaviour {
    public Canvas canvas;
    public Sounds sounds;
    public Image background;
    public GameObject box;
    public Text message;
    public Button cancelBtn;
    public Text cancelBtnLabel;
    public Button okBtn;
    public Text okBtnLabel;

    /// <summary>
    /// Replaced on each open call; runAction invokes it only if it is non-null.
    /// </summary>
    public Action action;

    void Start() {
        updateColors();

        Vector2 boxSize = new Vector2(canvas.pixelRect.width * 0.8f, canvas.pixelRect.height * 0.45f);
        box.GetComponent<Image>().rectTransform.sizeDelta = boxSize;

        cancelBtn.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(cancelBtn.GetComponent<Image>().rectTransform.sizeDelta.x, boxSize.y * 0.16f);
        okBtn.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(okBtn.GetComponent<Image>().rectTransform.sizeDelta.x, boxSize.y * 0.16f);
        // Places the ok button one button height (16% of the box height) above the cancel button,
        // so it depends on cancel's position set in the editor.
        okBtn.GetComponent<Image>().rectTransform.position = new Vector2(okBtn.GetComponent<Image>().rectTransform.position.x, cancelBtn.GetComponent<Image>().rectTransform.position.y + boxSize.y * 0.16f);

        message.rectTransform.sizeDelta = new Vector2(boxSize.x * 0.8f, boxSize.y * 0.65f);
        message.fontSize = Mathf.RoundToInt(canvas.pixelRect.height * 0.035f);
        cancelBtnLabel.fontSize = Mathf.RoundToInt(cancelBtn.GetComponent<Image>().rectTransform.sizeDelta.y * 0.4f);
        okBtnLabel.fontSize = Mathf.RoundToInt(okBtn.GetComponent<Image>().rectTransform.sizeDelta.y * 0.4f);

        transform.SetParent(null);

        message.text = LanguageManager.Instance.GetTextValue("Restart");
        cancelBtnLabel.text = LanguageManager.Instance.GetTextValue("Restart_no");
    }

    public void open(string confirmation, Action action, Transform parent) {
        background.CrossFadeAlpha(0f, 0f, true);
        // Twice the canvas height is above the visible area, so the tween drops the box into view:
        // on a 1920-pixel-tall canvas it starts at y 3840 and ends at 960.
        box.transform.position = new Vector2(box.transform.position.x, 2f * canvas.pixelRect.size.y);
        okBtnLabel.text = confirmation;
        this.action = action;
        transform.SetParent(parent);
        background.CrossFadeAlpha(1f, 0.2f, false);
        iTween.MoveTo(box.gameObject, iTween.Hash("time", 0.4f, "y", canvas.pixelRect.size.y / 2f, "easeType", "spring"));
    }

    public void close() {
        background.CrossFadeAlpha(0, 0.1f, false);
        // When the slide ends, iTween calls closed by name on this object, which removes the popup
        // from its parent.
        iTween.MoveTo(box.gameObject, iTween.Hash("time", 0.4f, "y", 1.5f * canvas.pixelRect.size.y, "oncompletetarget", gameObject, "oncomplete", "closed"));
        sounds.playClick();
    }

    void closed() {
        transform.SetParent(null);
    }

    public void runAction() {
        close();
        if (action != null) action();
    }

    public void updateColors() {
        box.GetComponent<Image>().color = Colors.Instance.shade(4);
        cancelBtn.GetComponent<Image>().color = Colors.Instance.shade(3);
        okBtn.GetComponent<Image>().color = Colors.Instance.shade(2);
    }
}
