using System;
using StandIn;

namespace Example
{
	/// <summary>
	/// Does what the phone does: creates the app's Application, then its launcher activity, and
	/// hands standard input (a terminal or a file of commands) to the device shell.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			Shell.Launch(typeof(Tornelio.TornelioApplication).Assembly);
			Shell.Run(Console.In, Console.IsInputRedirected);
			// The process ends as Android ends an app's, whatever its workers (the ingredient analyzer runs for good) are doing.
			Environment.Exit(0);
		}
	}
}
