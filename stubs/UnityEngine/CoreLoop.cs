// Stand-in for the engine's player loop (engine replacement; no rendering): wakes components, steps
// Start, Update, coroutines and LateUpdate each frame, destroys objects at the end of the frame, and
// copies object trees for Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeAt;
		internal Coroutine waitFor;
		internal bool stopped, done;
	}

	public static class EngineLoop
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Component> behaviours = new List<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();

		public static int ExceptionCount;

		static MethodInfo Find(Type type, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m))
				return m;
			for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod)
					{
						m = mi;
						if (mi.GetParameters().Length == 0)
							break;
					}
			methods[(type, name)] = m;
			return m;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

		internal static void Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null)
				return;
			object result = null;
			try
			{
				result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (Exception e)
			{
				ExceptionCount++;
				Debug.LogError(c.GetType().Name + "." + name + ": " + (e.InnerException ?? e));
			}
			if (result is IEnumerator routine && c is MonoBehaviour mb)
				StartCoroutine(mb, routine);
		}

		internal static void Register(Component c)
		{
			Type t = c.GetType();
			if (Find(t, "Update") != null || Find(t, "LateUpdate") != null || Find(t, "Start") != null)
				behaviours.Add(c);
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed || c is Transform)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake", null);
			}
			if (!c.destroyed && c.EnabledSelf && c.go.activeInHierarchy)
				Call(c, "OnEnable", null);
		}

		internal static void Propagate(GameObject go, bool activate)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Transform || c.destroyed)
					continue;
				if (activate)
					Wake(c);
				else if (c.awoken && c.EnabledSelf)
					Call(c, "OnDisable", null);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf && (!activate || go.activeInHierarchy))
					Propagate(child.gameObject, activate);
		}

		static bool Runs(Component c) { return !c.destroyed && c.awoken && c.EnabledSelf && c.go.activeInHierarchy; }

		// One frame: the time advances by dt (scaled by Time.timeScale), then physics, Start, Update,
		// coroutines, LateUpdate, and the objects destroyed during the frame go.
		public static void Step(float dt)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			Physics.Simulate();
			// Objects made during a Start get theirs in the same frame.
			for (bool any = true; any; )
			{
				any = false;
				foreach (Component c in behaviours.ToArray())
					if (Runs(c) && !started.Contains(c))
					{
						started.Add(c);
						Call(c, "Start", null);
						any = true;
					}
			}
			// A behaviour enabled during the Update pass gets its first Update in the next frame.
			Component[] list = behaviours.ToArray();
			bool[] updating = Array.ConvertAll(list, c => Runs(c) && started.Contains(c));
			for (int i = 0; i < list.Length; i++)
				if (updating[i] && Runs(list[i]))
					Call(list[i], "Update", null);
			StepCoroutines();
			foreach (Component c in list)
				if (Runs(c) && started.Contains(c))
					Call(c, "LateUpdate", null);
			FlushDestroyed();
		}

		public static void Run(float seconds, float dt)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += dt)
				Step(dt);
		}

		internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); }

		static void FlushDestroyed()
		{
			foreach (KeyValuePair<float, Object> p in destroyQueue.ToArray())
				if (p.Key <= Time.time)
				{
					destroyQueue.Remove(p);
					p.Value.DestroyNow();
				}
			behaviours.RemoveAll(c => c.destroyed);
			started.RemoveWhere(c => c.destroyed);
		}

		public static void Quit()
		{
			// In this stub only components that define Update, LateUpdate or Start are in
			// behaviours, so a script that defines OnApplicationQuit alone never gets it, unlike
			// Unity, which sends the message to every script.
			foreach (Component c in behaviours.ToArray())
				if (!c.destroyed && c.awoken)
					Call(c, "OnApplicationQuit", null);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			// If a coroutine is started during Update, StepCoroutines later in the same Step
			// resumes it past its first yield, unlike Unity, where a yield of null resumes in the
			// next frame.
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner)
					co.stopped = true;
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.stopped || co.done || co.owner.destroyed || !co.owner.go.activeInHierarchy)
				{
					co.stopped = true;
					continue;
				}
				if (co.waitFor != null && !co.waitFor.done && !co.waitFor.stopped)
					continue;
				if (Time.time < co.resumeAt)
					continue;
				Advance(co);
			}
			coroutines.RemoveAll(co => co.stopped || co.done);
		}

		static void Advance(Coroutine co)
		{
			co.waitFor = null;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					ExceptionCount++;
					Debug.LogError("Coroutine of " + co.owner.GetType().Name + ": " + e);
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is WaitForSeconds w)
					co.resumeAt = Time.time + w.seconds;
				else if (y is Coroutine other)
					co.waitFor = other;
				else if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				// In this stub any other value, WaitForEndOfFrame included, only waits for the
				// next coroutine pass, unlike Unity, which resumes WaitForEndOfFrame after the
				// current frame is rendered.
				return;
			}
			co.done = true;
		}
	}

	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			GameObject srcRoot = original is Component comp ? comp.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> made = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcRoot, map, made);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in made)
				CopyFields(p.Key, p.Value, map);
			foreach (KeyValuePair<Component, Component> p in made)
				p.Value.OnAttached();
			Transform rt = root.transform;
			if (parent != null)
				rt.SetParentRaw(parent);
			rt.localPosition = srcRoot.transform.localPosition;
			rt.localRotation = srcRoot.transform.localRotation;
			rt.localScale = srcRoot.transform.localScale;
			if (position.HasValue)
				rt.position = position.Value;
			if (rotation.HasValue)
				rt.rotation = rotation.Value;
			if (root.activeInHierarchy)
				EngineLoop.Propagate(root, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> made)
		{
			GameObject copy = new GameObject(src.name, true);
			copy.layer = src.layer;
			copy.tag = src.tag;
			copy.SetActiveRaw(src.activeSelf);
			map[src] = copy;
			map[src.transform] = copy.transform;
			Transform ct = copy.transform;
			ct.localPosition = src.transform.localPosition;
			ct.localRotation = src.transform.localRotation;
			ct.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(nc);
				map[c] = nc;
				made.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CopyTree(child.gameObject, map, made);
				cc.transform.SetParentRaw(ct);
			}
			return copy;
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result))
				return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						list.Add(f);
				}
			result = list.ToArray();
			fieldCache[type] = result;
			return result;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			if (v is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(CloneValue(arr.GetValue(i), map), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					list.Add(CloneValue(e, map));
				return list;
			}
			if (t.IsSerializable && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map);
				return copy;
			}
			// In this stub a public field of a type Unity does not serialize, such as a
			// Dictionary, ends up holding the original's own object in the copy, unlike Unity,
			// where the copy keeps the value its own initializer gave it.
			return v;
		}
	}
}
