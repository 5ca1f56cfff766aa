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

		/// <summary>The device's HTTP proxy (stubs/Server, whose certificate is trusted in HOME), if it has one.</summary>
		public string Proxy { get; set; }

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
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\"")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			start.EnvironmentVariables["HOME"] = Home;
			// Mono's data and certificate folders are under HOME, as on the device.
			start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			if (Proxy != null)
				start.EnvironmentVariables["http_proxy"] = Proxy;
			if (tablet)
				start.EnvironmentVariables["DEVICE_SCREEN"] = "large";
			using (Process device = Process.Start(start))
			{
				device.BeginErrorReadLine();
				device.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
				device.StandardInput.Close();
				string output = device.StandardOutput.ReadToEnd();
				device.WaitForExit();
				return output;
			}
		}

		public void Dispose()
		{
			if (Directory.Exists(Home))
				Directory.Delete(Home, true);
		}
	}
}
