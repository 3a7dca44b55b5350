/*
 * Sizes a button to 75% of canvas width and 10% of canvas height, with the label font at 28% of
 * that height. Pressing it plays a click and greys the label, and releasing it turns the label
 * black.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

public class RoundButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public Sounds sounds;
    public Canvas canvas;
    public Button button;
    public Text label;

    // Use this for initialization
    void Start() {
        button.image.rectTransform.sizeDelta = new Vector2(canvas.pixelRect.width * 0.75f, canvas.pixelRect.height * 0.1f);
        label.fontSize = Mathf.RoundToInt(button.image.rectTransform.sizeDelta.y * 0.28f);
    }

    public void OnPointerDown(PointerEventData eventData) {
        sounds.playClick();
        label.color = Color.gray;
    }

    public void OnPointerUp(PointerEventData eventData) {
        label.color = Color.black;
    }
}
