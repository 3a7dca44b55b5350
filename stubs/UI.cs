// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): graphics that hold their colour and text, and buttons whose onClick
// the host invokes (EngineHost.press).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

public delegate void UnityAction();

public class UnityEvent {
	private readonly List<UnityAction> listeners = new List<UnityAction>();

	public void AddListener(UnityAction call) {
		listeners.Add(call);
	}

	public void Invoke() {
		foreach(UnityAction call in listeners.ToArray()) {
			call();
		}
	}
}

}

namespace UnityEngine.EventSystems {

public class PointerEventData {
}

public interface IPointerDownHandler {
	void OnPointerDown(PointerEventData eventData);
}

public interface IPointerUpHandler {
	void OnPointerUp(PointerEventData eventData);
}

}

namespace UnityEngine.UI {

public class Graphic : MonoBehaviour {
	public Color color = Color.white;
	internal float alpha = 1;

	public RectTransform rectTransform {
		get { return (RectTransform)transform; }
	}

	/// <summary>
	/// No rendering: the alpha is taken at once.
	/// </summary>
	public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
		this.alpha = alpha;
	}
}

public class Image : Graphic {
	public Sprite sprite;
}

public class Text : Graphic {
	public string text = "";
	public int fontSize;
}

public class Button : MonoBehaviour {
	public Image image;
	public Events.UnityEvent onClick = new Events.UnityEvent();
}

}
