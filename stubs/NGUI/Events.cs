// Stand-in for NGUI's events: EventDelegate, UIEventListener and UICamera, where the host's taps and drags come in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	// Inspector form: a method of a script, found by name.
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public bool Execute()
	{
		Callback call = mCallback;
		if (call == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null)
				call = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
		}
		if (call == null)
			return false;
		call();
		return true;
	}

	public override bool Equals(object obj)
	{
		EventDelegate d = obj as EventDelegate;
		if (d == null)
			return obj is Callback c && c.Equals(mCallback);
		if (mCallback != null || d.mCallback != null)
			return mCallback != null && mCallback.Equals(d.mCallback);
		return mTarget == d.mTarget && mMethodName == d.mMethodName;
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

	// Runs a snapshot of the list, so callbacks may change it; one-shot entries are removed after running.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null)
				continue;
			del.Execute();
			if (del.oneShot)
				list.Remove(del);
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
			return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback))
				return d;
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return;
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return false;
		return list.RemoveAll(d => d != null && d.Equals(callback)) > 0;
	}
}

// Turns the NGUI messages sent to its object into delegate calls.
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }

	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

// On the UI camera. Input comes from the host through Tap and DragStart/DragMove/DragEnd: an object
// answers only while active with an enabled Collider, and gets the messages NGUI would send it.
// Positions are screen pixels; a tap or drag starts at the object's screen point.
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public bool dragStarted;
	}

	public const int TapTouchID = 1;
	public const int DragTouchID = 0;

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	void Awake()
	{
		if (currentCamera == null)
			currentCamera = GetComponent<Camera>();
	}

	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch t;
		if (!touches.TryGetValue(id, out t))
		{
			t = new MouseOrTouch();
			touches[id] = t;
		}
		return t;
	}

	public static void RemoveTouch(int id) { touches.Remove(id); }

	static bool Hittable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		Collider c = go.GetComponent<Collider>();
		return c != null && c.enabled;
	}

	public static Vector2 ScreenPoint(GameObject go)
	{
		if (currentCamera == null)
			return Vector2.zero;
		Vector3 v = currentCamera.WorldToScreenPoint(go.transform.position);
		return new Vector2(v.x, v.y);
	}

	static void Notify(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static MouseOrTouch Begin(int id, GameObject go, Vector2 pos)
	{
		RemoveTouch(id);
		MouseOrTouch t = GetTouch(id);
		t.pos = t.lastPos = pos;
		t.last = t.current = t.pressed = go;
		currentTouchID = id;
		currentTouch = t;
		return t;
	}

	// A click: OnPress(true), OnPress(false), OnClick. False if the object can't be hit.
	public static bool Tap(GameObject go)
	{
		if (!Hittable(go))
			return false;
		Begin(TapTouchID, go, ScreenPoint(go));
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		RemoveTouch(TapTouchID);
		currentTouch = null;
		return true;
	}

	// A held drag: OnPress(true) and OnDragStart now, OnDrag per move, OnDragEnd and OnPress(false) at the end.
	public static bool DragStart(GameObject go) { return Hittable(go) && DragStart(go, ScreenPoint(go)); }

	public static bool DragStart(GameObject go, Vector2 screenPos)
	{
		if (!Hittable(go))
			return false;
		MouseOrTouch t = Begin(DragTouchID, go, screenPos);
		t.dragged = go;
		t.dragStarted = true;
		Notify(go, "OnPress", true);
		Notify(go, "OnDragStart", null);
		currentTouch = null;
		return true;
	}

	// False once the drag is over or its touch was dropped (RemoveTouch), as NGUI then sends nothing.
	public static bool DragMove(GameObject go, Vector2 delta)
	{
		MouseOrTouch t;
		if (!touches.TryGetValue(DragTouchID, out t) || t.dragged != go)
			return false;
		t.lastPos = t.pos;
		t.pos += delta;
		t.delta = delta;
		t.totalDelta += delta;
		currentTouchID = DragTouchID;
		currentTouch = t;
		Notify(go, "OnDrag", delta);
		currentTouch = null;
		return true;
	}

	public static bool DragEnd(GameObject go)
	{
		MouseOrTouch t;
		if (!touches.TryGetValue(DragTouchID, out t) || t.dragged != go)
			return false;
		t.delta = Vector2.zero;
		currentTouchID = DragTouchID;
		currentTouch = t;
		Notify(go, "OnDragEnd", null);
		Notify(go, "OnPress", false);
		RemoveTouch(DragTouchID);
		currentTouch = null;
		return true;
	}

	// All in one call, each step moving by delta.
	public static bool Drag(GameObject go, Vector2 delta, int steps)
	{
		if (!DragStart(go))
			return false;
		for (int i = 0; i < steps; i++)
			DragMove(go, delta);
		DragEnd(go);
		return true;
	}
}
