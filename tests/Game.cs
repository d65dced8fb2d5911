using System;
using System.Diagnostics;
using System.IO;

namespace BBreaker.Tests
{
	/// <summary>Runs the start as a user would: commands on standard input, in a folder of the test's own.</summary>
	public static class Game
	{
		public static string NewFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bbreaker-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Run(string folder, params string[] commands)
		{
			return RunWithLocale(null, folder, commands);
		}

		/// <summary>The machine's locale (when given, else this machine's own) gives the region that the consent rules read.</summary>
		public static string RunWithLocale(string locale, string folder, params string[] commands)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "BBreaker.Start.dll") + "\"")
			{
				WorkingDirectory = folder,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			if (locale != null)
			{
				start.Environment["LANG"] = locale;
				start.Environment["LC_ALL"] = locale;
			}
			using (Process process = Process.Start(start))
			{
				process.StandardInput.Write(string.Join("\n", commands) + "\n");
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Xunit.Assert.Equal(0, process.ExitCode);
				Xunit.Assert.DoesNotContain("Exception:", output);
				return output;
			}
		}

		/// <summary>The lines that a `screen` command printed after the given marker line.</summary>
		public static string After(string output, string marker)
		{
			int index = output.LastIndexOf(marker, StringComparison.Ordinal);
			return index < 0 ? "" : output.Substring(index);
		}
	}
}
