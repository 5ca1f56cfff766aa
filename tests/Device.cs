using System;
using System.Diagnostics;
using System.IO;

namespace Tornelio.Tests
{
	/// <summary>
	/// A device of its own: the app started as example/ starts it, with HOME as its data folder,
	/// driven by device shell commands.
	/// </summary>
	public class Device : IDisposable
	{
		public string Home { get; } = Path.Combine(Path.GetTempPath(), "tornelio-device-" + Guid.NewGuid().ToString("N"));

		/// <summary>The server the device syncs with, as ./start joins it (stubs/Server/run-device-env); none when null.</summary>
		public DeviceServer Server { get; set; }

		/// <summary>The proxy the device reaches its server through, when not the server's own.</summary>
		public string Proxy { get; set; }

		/// <summary>What the app logged (its logcat) in the last Run.</summary>
		public string Log { get; private set; }

		/// <summary>
		/// A device whose user logged in before: the account is in its preferences.
		/// </summary>
		public static Device LoggedIn(string email = "cook@example.com", string password = "secret")
		{
			var device = new Device();
			Directory.CreateDirectory(Path.Combine(device.Home, "shared_prefs"));
			File.WriteAllText(Path.Combine(device.Home, "shared_prefs", "tornelio_preferences.xml"),
				"<map><string name=\"email\">" + email + "</string><string name=\"password\">" + password + "</string></map>");
			return device;
		}

		/// <summary>
		/// The commands that make a recipe in the editor: its title, then more commands, then Save.
		/// </summary>
		public static string NewRecipe(string title, string more = "")
		{
			return "idle\nmenu item_home_menu_add\nidle\ntype txtRecipeTitle " + title + "\n" + more + "tap save_button\nidle\n";
		}

		/// <summary>
		/// The commands that make a menu from the Menus tab's add box.
		/// </summary>
		public static string NewMenu(string title)
		{
			return "type txtAdd " + title + "\nenter txtAdd\nidle\n";
		}

		/// <summary>
		/// Starts the app, on a large screen when tablet, runs the commands (one a line) and returns what the shell printed.
		/// </summary>
		public string Run(string commands, bool tablet = false)
		{
			string exe = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\"";
			var start = new ProcessStartInfo(Server == null ? "mono" : "bash", Server == null ? exe : "\"" + DeviceServer.Env + "\" \"" + Server.Data + "\" \"" + Home + "\" mono " + exe)
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			start.EnvironmentVariables["HOME"] = Home;
			// a server that ServerTests started for itself is not this device's
			start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			start.EnvironmentVariables.Remove("http_proxy");
			if (Server != null)
			{
				start.EnvironmentVariables["SERVER_PROXY"] = Proxy ?? Server.Proxy;
				start.EnvironmentVariables["SERVER_CERT"] = Server.Certificate;
			}
			if (tablet)
				start.EnvironmentVariables["DEVICE_SCREEN"] = "large";
			using (Process device = Process.Start(start))
			{
				var log = new System.Text.StringBuilder();
				device.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
				device.BeginErrorReadLine();
				device.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
				device.StandardInput.Close();
				string output = device.StandardOutput.ReadToEnd();
				device.WaitForExit();
				Log = log.ToString();
				return output;
			}
		}

		public void Dispose()
		{
			if (Directory.Exists(Home))
				Directory.Delete(Home, true);
		}
	}

	/// <summary>stubs/Server started on a free loopback port with a data folder of its own, for devices; stopped at the end.</summary>
	public sealed class DeviceServer : IDisposable
	{
		internal static readonly string Env = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "Server", "run-device-env"));
		readonly Process _Process;

		public DeviceServer()
		{
			Directory.CreateDirectory(Data);
			_Process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", Path.Combine(Path.GetDirectoryName(Env), "bin", "Debug", "net48", "Server.exe"), Data)) { UseShellExecute = false, RedirectStandardOutput = true });
			Proxy = _Process.StandardOutput.ReadLine().Substring("http_proxy=".Length);
			Certificate = _Process.StandardOutput.ReadLine().Substring("certificate: ".Length);
			_Process.StandardOutput.ReadToEndAsync();
		}

		public string Data { get; } = Path.Combine(Path.GetTempPath(), "tornelio-server-" + Guid.NewGuid().ToString("N"));
		public string Proxy { get; }
		public string Certificate { get; }

		public void Dispose()
		{
			_Process.Kill();
			_Process.WaitForExit(10000);
			Directory.Delete(Data, true);
		}
	}
}
