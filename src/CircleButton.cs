/*
 * Makes a square button whose side is 15% of canvas pixel width and sizes the label and optional
 * caption text from that side. The label greys while pressed, and turn swaps the sprite and label
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

public class CircleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public Canvas canvas;
    public Button button;
    public Text label;
    public Text caption;
    public Sprite imageOn;
    public Sprite imageOff;

    // Use this for initialization
    void Start() {
        float length = canvas.pixelRect.width * 0.15f;
        button.image.rectTransform.sizeDelta = new Vector2(length, length);
        // On a 1080-pixel-wide canvas the side is 162, the label font 81 and the caption font 54.
        label.fontSize = Mathf.RoundToInt(length / 2);
        if (caption != null) {
            caption.fontSize = Mathf.RoundToInt(length / 3);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        label.color = Color.gray;
    }

    public void OnPointerUp(PointerEventData eventData) {
        label.color = Color.black;
    }

    public void turnOn() {
        turn(true);
    }

    public void turnOff() {
        turn(false);
    }

    public void turn(bool on) {
        button.image.sprite = on ? imageOn : imageOff;
        label.color = on ? Color.white : Color.black;
        // Only when a caption is present does the label text also switch between two fixed values.
        if (caption) {
            label.text = on ? "1" : "2";
        }
    }
}
