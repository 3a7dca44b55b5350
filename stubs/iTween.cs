// Stand-in for iTween (outside code): a small working replacement. A tween is a component on the
// tweened object that moves its position, scale or Renderer colour to the target over "time"
// after "delay" (linearly, whatever the easeType), then sends "oncomplete" to
// "oncompletetarget" (the tweened object by default). A new tween of the same kind on an object
// replaces the one that runs there.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	private string kind;
	private Hashtable args;
	private float elapsed;
	private bool began;
	private bool done;
	private Vector3 from;
	private Color fromColor;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for(int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		start(target, "move", args);
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		start(target, "scale", args);
	}

	public static void ColorTo(GameObject target, Hashtable args) {
		start(target, "color", args);
	}

	public static void Stop(GameObject target) {
		foreach(iTween tween in target.GetComponents<iTween>()) {
			tween.finish();
		}
	}

	private static void start(GameObject target, string kind, Hashtable args) {
		foreach(iTween running in target.GetComponents<iTween>()) {
			if(running.kind == kind) {
				running.finish();
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
	}

	private float number(string key, float defaultValue) {
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : defaultValue;
	}

	private void finish() {
		done = true;
		Destroy(this);
	}

	void Update() {
		if(done) {
			return;
		}
		elapsed += Time.deltaTime;
		float delay = number("delay", 0);
		if(elapsed < delay) {
			return;
		}
		if(!began) {
			began = true;
			from = kind == "scale" ? transform.localScale : transform.position;
			Renderer renderer = GetComponent<Renderer>();
			fromColor = renderer != null ? renderer.material.color : Color.white;
		}
		float time = number("time", 1);
		float t = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1;
		if(kind == "color") {
			Color to = (Color)args["color"];
			GetComponent<Renderer>().material.color = new Color(Mathf.Lerp(fromColor.r, to.r, t), Mathf.Lerp(fromColor.g, to.g, t), Mathf.Lerp(fromColor.b, to.b, t), Mathf.Lerp(fromColor.a, to.a, t));
		} else {
			Vector3 value = kind == "scale" ? transform.localScale : transform.position;
			// Only the axes given are tweened, so another script may move the others meanwhile.
			if(args.ContainsKey("x")) {
				value.x = Mathf.Lerp(from.x, number("x", 0), t);
			}
			if(args.ContainsKey("y")) {
				value.y = Mathf.Lerp(from.y, number("y", 0), t);
			}
			if(args.ContainsKey("z")) {
				value.z = Mathf.Lerp(from.z, number("z", 0), t);
			}
			if(kind == "scale") {
				transform.localScale = value;
			} else {
				transform.position = value;
			}
		}
		if(t >= 1) {
			finish();
			if(args.ContainsKey("oncomplete")) {
				GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
				target.SendMessage((string)args["oncomplete"]);
			}
		}
	}
}
