using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The main scene and its prefabs, written as code: the objects that the engine would load from the
/// scene file, with their components and the inspector fields that the scripts read, and the
/// prefabs that Resources.Load and the prefab fields name. The art is blank. Every root is built
/// inactive and woken in order at the end, as a scene load wakes it.
/// </summary>
public static partial class MainScene
{
	static Transform prefabRoot;
	static readonly List<GameObject> roots = new List<GameObject>();

	public static void Load()
	{
		prefabRoot = new GameObject("Prefabs").transform;
		prefabRoot.gameObject.SetActive(false);
		Prefabs();

		GameObject game = Root("GameController");
		game.AddComponent<DataManager>();
		game.AddComponent<GameController>();
		game.AddComponent<Platform>();
		game.AddComponent<StageManager>();
		game.AddComponent<Performance>();

		World();

		GameObject cam = Root("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<Skybox>();
		cam.AddComponent<CameraManager>();
		cam.AddComponent<ShakeCamera>();

		UI();

		foreach (GameObject root in roots)
			root.SetActive(true);
	}

	static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static GameObject Node(string name, Transform parent, bool active)
	{
		GameObject go = Node(name, parent);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	static GameObject Button(string name, Transform parent)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<UISprite>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		return go;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	// A window: inactive, with the tween that UIMain plays to show and hide it.
	static GameObject Window(string name, Transform parent, out UITweener tween)
	{
		GameObject go = Node(name, parent, false);
		go.AddComponent<UIPanel>();
		tween = go.AddComponent<TweenAlpha>();
		tween.duration = 0.25f;
		tween.enabled = false;
		return go;
	}

	static GameObject Window(string name, Transform parent)
	{
		UITweener tween;
		return Window(name, parent, out tween);
	}

	static GameObject Prefab(string path, string name)
	{
		GameObject go = Node(name, prefabRoot);
		if (path != null)
			Resources.Register(path, go);
		return go;
	}

	/// <summary>
	/// Fills the inspector fields of a script that are still empty with new objects under parent,
	/// named after the field (array entries after the field and their index), carrying the field's
	/// component; a field named as a button gets a collider so that it can be tapped, a slider a
	/// widget for its length and a collider so that it can be dragged. Arrays take
	/// their length from counts (pairs of field name and length), one entry otherwise.
	/// </summary>
	static void Fill(MonoBehaviour script, Transform parent, params object[] counts)
	{
		for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
					continue;
				Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
					continue;
				if (!f.FieldType.IsArray)
				{
					if (f.GetValue(script) as UnityEngine.Object == null)
						f.SetValue(script, Make(f.Name, type, parent));
					continue;
				}
				Array old = f.GetValue(script) as Array;
				int n = 1;
				for (int i = 0; i + 1 < counts.Length; i += 2)
					if ((string)counts[i] == f.Name)
						n = (int)counts[i + 1];
				if (old != null && old.Length >= n && (old.Length == 0 || old.GetValue(0) != null))
					continue;
				Array arr = Array.CreateInstance(type, n);
				for (int i = 0; i < n; i++)
					arr.SetValue(Make(f.Name + i, type, parent), i);
				f.SetValue(script, arr);
			}
	}

	static UnityEngine.Object Make(string name, Type type, Transform parent)
	{
		if (type == typeof(Texture))
			return new Texture2D { name = name };
		GameObject go = name.Contains("Button") ? Button(name, parent) : Node(name, parent);
		if (type == typeof(GameObject))
			return go;
		if (type == typeof(Transform))
			return go.transform;
		if (type == typeof(UITweener))
			type = typeof(TweenAlpha);
		if (type == typeof(UISlider))
		{
			go.AddComponent<UISprite>();
			go.AddComponent<BoxCollider>();
		}
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (c is MonoBehaviour mb && mb.GetType().Assembly == typeof(MainScene).Assembly)
			Fill(mb, go.transform);
		return c;
	}
}
