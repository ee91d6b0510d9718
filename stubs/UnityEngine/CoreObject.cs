// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour
// (engine replacement; no rendering). Messages (Awake, OnEnable, Start, Update...) are found by
// reflection and called by the player loop in CoreLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }

		public int GetInstanceID() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }

		public override int GetHashCode() { return id; }

		/// <summary>
		/// In this stub ToString returns the bare name, unlike Unity, which adds the type in
		/// parentheses after the name.
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation, null); }

		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, null, null, parent); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.QueueDestroy(obj, t); }

		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }

		/// <summary>
		/// Has an empty body in this stub, unlike Unity, where it marks the object to survive the
		/// loading of a new scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		internal virtual void DestroyNow() { destroyed = true; }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		Transform mTransform;
		bool mActiveSelf = true;

		public int layer;
		public string tag = "Untagged";
		public bool isStatic;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] types) : this(name, true)
		{
			foreach (Type t in types)
				AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.go = this;
			components.Add(mTransform);
			all.Add(this);
		}

		public Transform transform { get { return mTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !mActiveSelf)
					return false;
				Transform p = mTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value || destroyed)
				return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			if (was != activeInHierarchy)
				EngineLoop.Propagate(this, !was);
		}

		internal void SetActiveRaw(bool value) { mActiveSelf = value; }

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent r = (RequireComponent)a;
				foreach (Type req in new Type[] { r.m_Type0, r.m_Type1 })
					if (req != null && GetComponent(req) == null)
						AddComponent(req);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			c.OnAttached();
			if (activeInHierarchy)
				EngineLoop.Wake(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			EngineLoop.Register(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
				if (c is T t && !c.destroyed)
					list.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>
		/// In this stub options is ignored and a message with no receiver is dropped without a
		/// word, unlike Unity, which logs an error under RequireReceiver when no component has the
		/// method.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component c in components.ToArray())
				if (!c.destroyed)
					EngineLoop.Call(c, methodName, value);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
				return;
			SendMessage(methodName, value, options);
			foreach (Transform child in mTransform.children.ToArray())
				child.gameObject.BroadcastMessage(methodName, value, options);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in all)
			{
				if (!go.activeInHierarchy || go.transform.parent != null)
					continue;
				if (go.name == name)
					return go;
				int slash = name.IndexOf('/');
				if (slash > 0 && go.name == name.Substring(0, slash))
				{
					Transform t = go.transform.Find(name.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
			}
			foreach (GameObject go in all)
				if (go.activeInHierarchy && go.name == name)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// In this stub a tag that no object has, defined or not, gives null, unlike Unity, which
		/// throws when the tag is not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in all)
				if (go.activeInHierarchy && go.tag == tag)
					return go;
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			foreach (Transform child in mTransform.children.ToArray())
				child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray())
				c.DestroyComponent(wasActive);
			if (mTransform.parent != null)
				mTransform.parent.children.Remove(mTransform);
			destroyed = true;
			all.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go == null ? null : go.transform; } }

		public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; } }

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public bool CompareTag(string t) { return go.tag == t; }

		internal virtual bool EnabledSelf { get { return true; } }

		internal virtual void OnAttached() { }

		internal virtual void OnDetached() { }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public Component GetComponent(Type type) { return go.GetComponent(type); }

		public T[] GetComponents<T>() { return go.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		internal override void DestroyNow()
		{
			// In this stub destroying a Transform is silently skipped, unlike Unity, which refuses
			// it with an error telling the caller to destroy the GameObject instead.
			if (destroyed || this is Transform)
				return;
			DestroyComponent(go != null && go.activeInHierarchy);
			go.components.Remove(this);
		}

		internal void DestroyComponent(bool wasActive)
		{
			if (destroyed)
				return;
			if (awoken)
			{
				if (wasActive && EnabledSelf)
					EngineLoop.Call(this, "OnDisable", null);
				EngineLoop.Call(this, "OnDestroy", null);
			}
			OnDetached();
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		internal override bool EnabledSelf { get { return m_Enabled; } }

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (awoken && !destroyed && go.activeInHierarchy)
					EngineLoop.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }

		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this); }

		public static void print(object message) { Debug.Log(message); }
	}
}
