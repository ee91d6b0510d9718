// Stand-in for the engine's services (engine replacement; no rendering): Time, Input, Screen,
// Application, SystemInfo, Debug, Resources, assets, attributes and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			frameCount++;
		}
	}

	public enum KeyCode { None, Escape, Space, Return, Menu, Home }

	// The host presses a key with Input.Press; it reads as down for the next frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static void Press(KeyCode key) { pressed.Add(key); }

		internal static void BeginFrame()
		{
			down.Clear();
			down.UnionWith(pressed);
			pressed.Clear();
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		/// <summary>
		/// A key reads as held only during the frame after Press; Unity's GetKey stays true for as
		/// long as the key is physically held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }

		/// <summary>
		/// Always false in this stub, whereas Unity returns true on the frame a held key is
		/// released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, WindowsEditor }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isQuitting;

		public static void Quit()
		{
			if (isQuitting)
				return;
			isQuitting = true;
			EngineLoop.Quit();
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values in this stub; Unity reports the actual device model and memory size.
		/// </summary>
		public static string deviceModel = "PC";
		public static int systemMemorySize = 1024;
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static TextWriter Output = Console.Error;

		public static void Log(object message) { Output.WriteLine(message); }

		/// <summary>
		/// The context object is ignored here; Unity uses it to highlight that object in the editor
		/// console.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }

		public static void LogWarning(object message) { Output.WriteLine("Warning: " + message); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogError(object message) { Output.WriteLine("Error: " + message); }

		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception e) { LogError(e); }

		/// <summary>
		/// All DrawLine and DrawRay overloads do nothing here; Unity draws these lines in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

		public static void DrawRay(Vector3 start, Vector3 dir) { }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
	}

	public class TextAsset : Object
	{
		public string text = "";

		/// <summary>
		/// Re-encodes the text as UTF-8, so a binary file read through ReadAllText does not
		/// round-trip; Unity's bytes gives the raw file contents.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public class Texture : Object
	{
		public int width = 1, height = 1;
	}

	public class Texture2D : Texture { }

	// Resources.Load gives the object that the project's scene code registered under the path, else
	// a file under the Resources folder beside the program (text as a TextAsset, audio as a blank
	// AudioClip, an image as a blank Texture), else null.
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static void Register(string path, Object obj) { registered[path] = obj; }

		public static Object Load(string path)
		{
			Object obj;
			if (registered.TryGetValue(path, out obj) || loaded.TryGetValue(path, out obj))
				return obj;
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
				case ".txt": case ".json": case ".bytes": case ".csv":
					obj = new TextAsset { name = name, text = File.ReadAllText(file) };
					break;
				case ".wav": case ".mp3": case ".ogg":
					obj = new AudioClip { name = name };
					break;
				case ".png": case ".jpg":
					obj = new Texture2D { name = name };
					break;
				}
				if (obj != null)
					break;
			}
			if (obj != null)
				loaded[path] = obj;
			return obj;
		}

		public static Object Load(string path, Type type)
		{
			Object obj = Load(path);
			// Only the single object that Load found first is tested against the type, so a
			// same-named file of another type gives null. Unity instead picks the asset of the
			// requested type at that path.
			return obj != null && type.IsInstanceOfType(obj) ? obj : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static void UnloadUnusedAssets() { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	// The Android bridge. No Android activity runs here: GetStatic gives the default (null for
	// "currentActivity"), so the game takes its off-device branches.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) { return default(T); }

		public T GetStatic<T>(string fieldName) { return default(T); }

		public void CallStatic(string methodName, params object[] args) { }

		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
