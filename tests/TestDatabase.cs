using System;
using System.IO;
using System.Threading;
using Tornelio.Data;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// One recipe database in a temporary folder, wiped before each test that uses it.
	/// </summary>
	public static class TestDatabase
	{
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "tornelio-tests-" + Guid.NewGuid().ToString("N"));

		static TestDatabase()
		{
			Directory.CreateDirectory(Folder);
			RecipeDataContext.SetBaseUrl(Folder);
		}

		public static RecipeDataContext Wiped()
		{
			// xunit's context waits for each background operation that a test starts; the
			// ingredient analyzer's worker runs for good, as on the device.
			SynchronizationContext.SetSynchronizationContext(null);
			RecipeDataContext.Instance.WipeDatabase();
			return RecipeDataContext.Instance;
		}
	}

	[CollectionDefinition("Database", DisableParallelization = true)]
	public class DatabaseCollection
	{
	}
}
