/*
 * Starts the built Player with dotnet, writes the script to its standard input, and returns its
 * standard output followed by its standard error. Each instance owns one data folder, which is
 * both the working directory and PLAYER_DATA, so ReadData sees what the run saved.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
	// Runs the built Player (examples/Player) as a process with a command script and a fresh PLAYER_DATA folder.
	public class PlayerRun
	{
		public readonly string dataDir;
		public string output { get; private set; }

		public PlayerRun(string dataDir = null)
		{
			// Without an argument, each instance gets a new temporary folder.
			this.dataDir = dataDir ?? Directory.CreateTempSubdirectory("piggy-").FullName;
		}

		public static string RepoRoot
		{
			get
			{
				// REPO_ROOT wins. Otherwise the loop walks up from the test binaries to the folder
				// that holds examples/Player; if no such folder exists, dir becomes null and the
				// loop throws.
				var root = Environment.GetEnvironmentVariable("REPO_ROOT");
				if (!string.IsNullOrEmpty(root))
					return root;
				var dir = new DirectoryInfo(AppContext.BaseDirectory);
				while (!Directory.Exists(Path.Combine(dir.FullName, "examples", "Player")))
					dir = dir.Parent;
				return dir.FullName;
			}
		}

		public string Run(string script, string web = null, string lang = null)
		{
			var dll = Environment.GetEnvironmentVariable("PLAYER_DLL");
			if (string.IsNullOrEmpty(dll))
				dll = Path.Combine(RepoRoot, "examples", "Player", "bin", "Debug", "net10.0", "Player.dll");
			var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = dataDir,
			};
			info.Environment["PLAYER_DATA"] = dataDir;
			if (lang != null)
				info.Environment["LC_ALL"] = lang;   // the system language (Application.systemLanguage)
			if (web != null)
				info.Environment["PLAYER_WEB"] = Path.Combine(RepoRoot, web);
			else
				info.Environment.Remove("PLAYER_WEB");
			using (var p = Process.Start(info))
			{
				// Standard error is read asynchronously before any input is written, so a full
				// error pipe cannot block the child while standard output is read.
				var err = p.StandardError.ReadToEndAsync();
				p.StandardInput.Write(script);
				// Closing standard input marks the end of the script.
				p.StandardInput.Close();
				output = p.StandardOutput.ReadToEnd() + err.Result;
				p.WaitForExit();
			}
			return output;
		}

		public string ReadData(string name)
		{
			var path = Path.Combine(dataDir, name);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}
	}
}
