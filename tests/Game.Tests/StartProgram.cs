using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
	// Runs the start program in its own process with a command script and gives what it printed.
	// Each run keeps its saved progress in its own file, kept between runs of the same save, and
	// the same seed, so that the city and the traffic come out the same every run.
	public sealed class StartProgram
	{
		public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".txt");

		public int Seed = 1;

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
