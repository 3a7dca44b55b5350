// Stand-in for the Unity engine's object model and script life cycle (UnityEngine): no rendering,
// but objects, components, the transform hierarchy, Awake/Start/Update, Invoke, coroutines,
// SendMessage and deferred Destroy work as the game's scripts expect. EngineHost is not a Unity
// API: it is the frame driver that the host (example/ and the tests) calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Object {
	internal bool destroyed;

	public virtual string name { get; set; }

	public static bool operator ==(Object a, Object b) {
		bool aNull = a is null || a.destroyed;
		bool bNull = b is null || b.destroyed;
		return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
	}

	public static bool operator !=(Object a, Object b) {
		return !(a == b);
	}

	public static implicit operator bool(Object obj) {
		return obj != null;
	}

	/// <summary>
	/// Clones the original's GameObject with all its components, their fields copied.
	/// </summary>
	public static T Instantiate<T>(T original) where T : Component {
		return (T)original.gameObject.clone().GetComponent(original.GetType());
	}

	/// <summary>
	/// Done at the end of the frame; a GameObject goes with its children.
	/// </summary>
	public static void Destroy(Object obj) {
		if(obj != null) {
			EngineHost.toDestroy.Add(obj);
		}
	}
}

public class GameObject : Object {
	public readonly Transform transform;
	internal readonly List<Component> components = new List<Component>();
	private bool active = true;

	public GameObject(string name = "GameObject") {
		this.name = name;
		transform = new RectTransform();
		transform.gameObject = this;
		EngineHost.objects.Add(this);
	}

	public GameObject gameObject {
		get { return this; }
	}

	public bool activeSelf {
		get { return active; }
	}

	internal bool activeInHierarchy {
		get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
	}

	public void SetActive(bool value) {
		active = value;
	}

	public T AddComponent<T>() where T : Component {
		return (T)AddComponent(typeof(T));
	}

	public Component AddComponent(Type type) {
		Component component = (Component)Activator.CreateInstance(type, true);
		component.gameObject = this;
		components.Add(component);
		return component;
	}

	public T GetComponent<T>() {
		return (T)(object)GetComponent(typeof(T));
	}

	public T[] GetComponents<T>() {
		return components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();
	}

	internal Component GetComponent(Type type) {
		if(type.IsInstanceOfType(transform)) {
			return transform;
		}
		return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
	}

	/// <summary>
	/// Calls the method of that name on each component, private ones too; one that returns an
	/// IEnumerator is started as a coroutine.
	/// </summary>
	public void SendMessage(string methodName) {
		foreach(Component component in components.ToArray()) {
			MethodInfo method = EngineHost.method(component.GetType(), methodName);
			if(method != null && !component.destroyed) {
				object result = method.Invoke(component, null);
				if(result is IEnumerator routine && component is MonoBehaviour behaviour) {
					behaviour.StartCoroutine(routine);
				}
			}
		}
	}

	internal GameObject clone() {
		GameObject copy = new GameObject(name + "(Clone)");
		copy.active = active;
		copy.transform.localPosition = transform.localPosition;
		copy.transform.localScale = transform.localScale;
		((RectTransform)copy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
		foreach(Component component in components) {
			Component clone = component.copy();
			clone.gameObject = copy;
			copy.components.Add(clone);
		}
		return copy;
	}
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }

	public Transform transform {
		get { return gameObject.transform; }
	}

	public override string name {
		get { return gameObject.name; }
		set { gameObject.name = value; }
	}

	public T GetComponent<T>() {
		return gameObject.GetComponent<T>();
	}

	internal virtual Component copy() {
		Component clone = (Component)MemberwiseClone();
		if(clone is MonoBehaviour behaviour) {
			behaviour.awoken = false;
			behaviour.started = false;
		}
		return clone;
	}
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken;
	internal bool started;

	public void Invoke(string methodName, float time) {
		EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, methodName = methodName, due = Time.time + time });
	}

	public void CancelInvoke(string methodName) {
		EngineHost.invokes.RemoveAll(invocation => invocation.owner == this && invocation.methodName == methodName);
	}

	public void StartCoroutine(IEnumerator routine) {
		EngineHost.Routine started = new EngineHost.Routine { owner = this, routine = routine };
		if(started.step()) {
			EngineHost.routines.Add(started);
		}
	}

	public static void print(object message) {
		Debug.Log(message);
	}
}

public class Transform : Component {
	private Transform parentTransform;
	private readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Vector3 localScale = new Vector3(1, 1, 1);

	/// <summary>
	/// World position: the parent's plus the local one (no rotation or scale in the hierarchy).
	/// </summary>
	public Vector3 position {
		get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
		set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
	}

	public Transform parent {
		get { return parentTransform; }
		set { SetParent(value); }
	}

	/// <summary>
	/// Keeps the world position, as Unity does by default.
	/// </summary>
	public void SetParent(Transform newParent) {
		Vector3 world = position;
		if(parentTransform != null) {
			parentTransform.children.Remove(this);
		}
		parentTransform = newParent;
		if(newParent != null) {
			newParent.children.Add(this);
		}
		position = world;
	}

	public int childCount {
		get { return children.Count; }
	}

	public Transform GetChild(int index) {
		return children[index];
	}
}

public class RectTransform : Transform {
	public Vector2 sizeDelta;
}

public class WaitForSeconds {
	internal readonly float seconds;

	public WaitForSeconds(float seconds) {
		this.seconds = seconds;
	}
}

/// <summary>
/// Not a Unity API: the host's frame driver. Each frame runs Awake and Start (once, before the
/// first Update), Update, due Invokes, coroutines and OnGUI on active objects, then advances the
/// clock by 1/60 s and carries out the Destroys asked for.
/// </summary>
public static class EngineHost {
	public const float frameTime = 1f / 60f;
	public static bool quitRequested;
	public static readonly List<Exception> errors = new List<Exception>();

	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<Object> toDestroy = new List<Object>();
	internal static readonly List<Invocation> invokes = new List<Invocation>();
	internal static readonly List<Routine> routines = new List<Routine>();
	private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

	internal class Invocation {
		public MonoBehaviour owner;
		public string methodName;
		public float due;
	}

	internal class Routine {
		public MonoBehaviour owner;
		public IEnumerator routine;
		public float resumeAt;
		public int lastFrame;

		/// <summary>
		/// Runs to the next yield; false once the routine has ended.
		/// </summary>
		public bool step() {
			lastFrame = Time.frameCount;
			if(!routine.MoveNext()) {
				return false;
			}
			resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
			return true;
		}
	}

	/// <summary>
	/// Takes an object out of the scene: a prefab that only Instantiate copies.
	/// </summary>
	public static void prefab(GameObject gameObject) {
		objects.Remove(gameObject);
	}

	public static void frame() {
		List<MonoBehaviour> live = behaviours();
		foreach(MonoBehaviour behaviour in live) {
			if(!behaviour.awoken && behaviour.gameObject.activeInHierarchy) {
				behaviour.awoken = true;
				call(behaviour, "Awake");
			}
		}
		foreach(MonoBehaviour behaviour in live) {
			if(!behaviour.started && running(behaviour)) {
				behaviour.started = true;
				call(behaviour, "Start");
			}
		}
		foreach(MonoBehaviour behaviour in live) {
			if(behaviour.started && running(behaviour)) {
				call(behaviour, "Update");
			}
		}
		foreach(Invocation invocation in invokes.ToArray()) {
			if(invocation.due <= Time.time + frameTime / 2) {
				invokes.Remove(invocation);
				if(!invocation.owner.destroyed) {
					call(invocation.owner, invocation.methodName);
				}
			}
		}
		foreach(Routine routine in routines.ToArray()) {
			if(routine.owner.destroyed) {
				routines.Remove(routine);
			} else if(routine.lastFrame != Time.frameCount && routine.resumeAt <= Time.time + frameTime / 2) {
				try {
					if(!routine.step()) {
						routines.Remove(routine);
					}
				} catch(Exception e) {
					routines.Remove(routine);
					report(e);
				}
			}
		}
		GUILayout.laidOut.Clear();
		foreach(MonoBehaviour behaviour in live) {
			if(behaviour.started && running(behaviour)) {
				call(behaviour, "OnGUI");
			}
		}
		GUILayout.pressed = null;
		Time.time += frameTime;
		Time.frameCount++;
		destroyPending();
	}

	/// <summary>
	/// Ends the run as a device would: OnApplicationQuit on every script.
	/// </summary>
	public static void quit() {
		foreach(MonoBehaviour behaviour in behaviours()) {
			call(behaviour, "OnApplicationQuit");
		}
	}

	/// <summary>
	/// Empties the scene and the clock, for a new start in the same process.
	/// </summary>
	public static void reset() {
		objects.Clear();
		toDestroy.Clear();
		invokes.Clear();
		routines.Clear();
		errors.Clear();
		quitRequested = false;
		Time.time = 0;
		Time.frameCount = 0;
		Input.clear();
		PlayerPrefs.reload();
	}

	/// <summary>
	/// Presses a button as a finger would: pointer down and up on its components, then onClick.
	/// </summary>
	public static void press(UI.Button button) {
		EventSystems.PointerEventData eventData = new EventSystems.PointerEventData();
		foreach(Component component in button.gameObject.components.ToArray()) {
			(component as EventSystems.IPointerDownHandler)?.OnPointerDown(eventData);
		}
		foreach(Component component in button.gameObject.components.ToArray()) {
			(component as EventSystems.IPointerUpHandler)?.OnPointerUp(eventData);
		}
		try {
			button.onClick.Invoke();
		} catch(Exception e) {
			report(e);
		}
	}

	/// <summary>
	/// Every live component of that type in the scene.
	/// </summary>
	public static List<T> all<T>() {
		List<T> found = new List<T>();
		foreach(GameObject gameObject in objects.ToArray()) {
			foreach(Component component in gameObject.components.ToArray()) {
				if(component is T match && !component.destroyed) {
					found.Add(match);
				}
			}
		}
		return found;
	}

	public static bool isActive(GameObject gameObject) {
		return gameObject.activeInHierarchy;
	}

	internal static MethodInfo method(Type type, string name) {
		if(!methods.TryGetValue((type, name), out MethodInfo found)) {
			for(Type t = type; t != null && found == null; t = t.BaseType) {
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			methods[(type, name)] = found;
		}
		return found;
	}

	private static List<MonoBehaviour> behaviours() {
		List<MonoBehaviour> found = all<MonoBehaviour>();
		found.RemoveAll(b => b.gameObject.destroyed);
		return found;
	}

	private static bool running(MonoBehaviour behaviour) {
		return behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
	}

	private static void call(MonoBehaviour behaviour, string name) {
		MethodInfo found = method(behaviour.GetType(), name);
		if(found == null) {
			return;
		}
		try {
			object result = found.Invoke(behaviour, null);
			if(result is IEnumerator routine) {
				behaviour.StartCoroutine(routine);
			}
		} catch(TargetInvocationException e) {
			report(e.InnerException);
		}
	}

	private static void report(Exception e) {
		errors.Add(e);
		Debug.Log("Exception: " + e);
	}

	private static void destroyPending() {
		foreach(Object obj in toDestroy.ToArray()) {
			if(obj is GameObject gameObject) {
				destroyObject(gameObject);
			} else if(obj is Component component) {
				component.destroyed = true;
				component.gameObject.components.Remove(component);
			}
		}
		toDestroy.Clear();
	}

	private static void destroyObject(GameObject gameObject) {
		while(gameObject.transform.childCount > 0) {
			Transform child = gameObject.transform.GetChild(0);
			child.SetParent(null);
			destroyObject(child.gameObject);
		}
		gameObject.transform.SetParent(null);
		gameObject.destroyed = true;
		gameObject.transform.destroyed = true;
		foreach(Component component in gameObject.components) {
			component.destroyed = true;
		}
		objects.Remove(gameObject);
	}
}

}
