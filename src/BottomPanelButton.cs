/*
 * Sizes a button to a quarter of the canvas pixel width and scales its label font with canvas
 * height. It greys the label while pressed and restores palette shade 0 on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

public class BottomPanelButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public Canvas canvas;
    public Button button;
    public Text label;

    // Use this for initialization
    void Start() {
        // Only the width changes; the height set in the editor is kept.
        button.image.rectTransform.sizeDelta = new Vector2(canvas.pixelRect.width / 4f, button.image.rectTransform.sizeDelta.y);
        label.fontSize = (int)(canvas.pixelRect.height * 0.05f);
        label.color = Colors.Instance.shade(0);
    }

    public void OnPointerDown(PointerEventData eventData) {
        label.color = Color.gray;
    }

    public void OnPointerUp(PointerEventData eventData) {
        label.color = Colors.Instance.shade(0);
    }
}
