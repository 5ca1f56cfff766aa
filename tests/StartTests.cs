using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tornelio.Tests
{
	public class StartTests
	{
		/// <summary>
		/// J01: a first start, as example/ does it on a device of its own, ends on the login screen.
		/// </summary>
		[Fact]
		public void FirstStartShowsTheLoginScreen()
		{
			string home = Path.Combine(Path.GetTempPath(), "tornelio-device-" + Guid.NewGuid().ToString("N"));
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\"")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			start.EnvironmentVariables["HOME"] = home;
			using (Process device = Process.Start(start))
			{
				device.BeginErrorReadLine();
				device.StandardInput.Write("screen\nquit\n");
				device.StandardInput.Close();
				string screen = device.StandardOutput.ReadToEnd();
				device.WaitForExit();
				Directory.Delete(home, true);

				Assert.Contains("== LoginActivity ==", screen);
				Assert.Contains("EditText LoginActivity_Email \"\" hint \"Email\"", screen);
				Assert.Contains("EditText LoginActivity_Password \"\" hint \"Password\"", screen);
				Assert.Contains("Button LoginActivity_Submit \"Sign In\"", screen);
				Assert.Contains("Button LoginActivity_RegisterButton \"Create Account\"", screen);
			}
		}
	}
}
