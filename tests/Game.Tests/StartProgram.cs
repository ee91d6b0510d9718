using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
	// Runs the start program in its own process with a command script and gives what it printed.
	// Each run keeps its saved progress in its own file, kept between runs of the same save, and
	// the same seed, so that the city and the traffic come out the same every run.
	public sealed class StartProgram
	{
		public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".txt");

		public int Seed = 1;

		// A save past the tutorial (but for the steps named), the first login and the offer, plus
		// any more lines (key, tab, value).
		public static StartProgram Saved(int[] stepsLeft, params string[] more)
		{
			StartProgram start = new StartProgram();
			List<string> lines = new List<string> { "ftLn\tFalse", "sled\tTrue" };
			for (int i = 0; i < 16; i++)
				if (!stepsLeft.Contains(i))
					lines.Add("gdfd_" + i + "\tTrue");
			lines.AddRange(more);
			File.WriteAllText(start.PrefsPath, string.Join("\n", lines) + "\n");
			return start;
		}

		// What each show printed, in order.
		public static string[] Shows(string output)
		{
			return output.Split("> show\n").Skip(1).Select(p => p.Split("\n> ")[0]).ToArray();
		}

		public static string[] Repeat(int times, params string[] commands)
		{
			return Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();
		}

		public string Run(params string[] commands)
		{
			string dir = AppContext.BaseDirectory;
			string tfm = new DirectoryInfo(dir).Name;
			string config = new DirectoryInfo(dir).Parent.Name;
			string root = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", ".."));
			string dll = Path.Combine(root, "start", "bin", config, tfm, "Start.dll");
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			info.Environment["GAME_PREFS_PATH"] = PrefsPath;
			info.Environment["GAME_SEED"] = Seed.ToString();
			using (Process p = Process.Start(info))
			{
				p.StandardInput.Write(string.Join("\n", commands) + "\n");
				p.StandardInput.Close();
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output + "\n--- log ---\n" + err.Result;
			}
		}
	}
}
