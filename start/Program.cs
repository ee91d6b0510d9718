// The host: plays the engine's part for the game. It loads the main scene, steps frames at a fixed
// rate and reads commands from standard input, one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
	/// <summary>
	/// One step is a thirtieth of a second, so wait and drag hold times become a number of 30 Hz
	/// frames.
	/// </summary>
	const float Frame = 1f / 30f;

	static void Main()
	{
		// The invariant culture makes float.Parse and the printed hp and positions use a dot as
		// the decimal separator, whatever the machine's locale; the first line covers threads
		// started later, the second the current one.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// A set GAME_SEED fixes UnityEngine.Random, so the same commands replay the same game.
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		if (!string.IsNullOrEmpty(seed))
			UnityEngine.Random.InitState(int.Parse(seed));
		MainScene.Load();
		// One frame runs before any command is read, so the loaded scene is started before the
		// first tap.
		EngineLoop.Step(Frame);
		string line;
		// Reading stops at the end of input or as soon as the game has quit.
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			// Each command is echoed, so the output shows which command produced which lines.
			Console.WriteLine("> " + line);
			string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (a[0])
			{
			case "tap":
				// The whole rest of the line is the name, so names with spaces can be tapped.
				GameObject go = FindTarget(line.Substring(4).Trim());
				if (go == null || !UICamera.Tap(go))
					Console.WriteLine("cannot tap " + line.Substring(4).Trim());
				EngineLoop.Step(Frame);
				break;
			case "drag":
				// The drag arguments are the target name, then the x and y move in screen pixels;
				// the touch is held half a second.
				Drag(FindTarget(a[1]), new Vector2(F(a[2]), F(a[3])), 0.5f);
				break;
			case "joystick":
				Joystick stick = UnityEngine.Object.FindObjectOfType<Joystick>();
				if (stick == null)
					Console.WriteLine("no joystick");
				else
					Drag(stick.gameObject, new Vector2(F(a[1]), F(a[2])), F(a[3]));
				break;
			case "escape":
				Input.Press(KeyCode.Escape);
				EngineLoop.Step(Frame);
				break;
			case "wait":
				EngineLoop.Run(F(a[1]), Frame);
				break;
			case "show":
				Show();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command " + a[0]);
				break;
			}
		}
		// Running out of input quits the game too.
		if (!Application.isQuitting)
			Application.Quit();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// The active object of that name, one whose collider is enabled first.
	static GameObject FindTarget(string name)
	{
		GameObject found = null;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.name == name)
			{
				Collider c = t.GetComponent<Collider>();
				if (c != null && c.enabled)
					return t.gameObject;
				// A match without an enabled collider is kept only as a fallback, and Tap then
				// refuses it.
				found = found ?? t.gameObject;
			}
		return found;
	}

	// A drag held for that long: the touch moves by delta in a few steps, stays, then lets go.
	static void Drag(GameObject go, Vector2 delta, float seconds)
	{
		if (go == null)
		{
			Console.WriteLine("nothing to drag");
			return;
		}
		UICamera.DragStart(go);
		// The move is split into four equal steps with a frame after each: a delta of (100, 0)
		// moves 25 pixels a step.
		for (int i = 0; i < 4; i++)
		{
			UICamera.DragMove(go, delta / 4f);
			EngineLoop.Step(Frame);
		}
		EngineLoop.Run(seconds, Frame);
		UICamera.DragEnd(go);
		EngineLoop.Step(Frame);
	}

	static void Show()
	{
		Console.WriteLine("ui: " + UIManager.Current + " (" + UIManager.Count + " open), game: " + GameController.CurState);
		List<string> labels = new List<string>();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (!string.IsNullOrEmpty(label.text))
				labels.Add(Path(label.transform) + " = " + label.text.Replace("\n", " | "));
		// Ordinal sorting keeps the listing in the same order from run to run.
		labels.Sort(StringComparer.Ordinal);
		foreach (string s in labels)
			Console.WriteLine("  " + s);
		if (PlayerController.Instance != null && PlayerController.Instance.character != null)
			Console.WriteLine("monster: " + GameController.monsterName[GameController.current] + " at " + PlayerController.Instance.character.position
				+ (CharacterStatus.Instance != null ? ", hp " + CharacterStatus.Instance.Hp.ToString("0.#") + "/" + CharacterStatus.Instance.MaxHp.ToString("0.#") : ""));
	}

	static string Path(Transform t)
	{
		string p = t.name;
		// The loop stops below the topmost parent, so "UI Root/Panel/Label" prints as
		// "Panel/Label".
		for (Transform up = t.parent; up != null && up.parent != null; up = up.parent)
			p = up.name + "/" + p;
		return p;
	}
}
