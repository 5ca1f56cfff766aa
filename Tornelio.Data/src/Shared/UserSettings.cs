using System;

namespace Tornelio.Shared
{
	/// <summary>
	/// Holder of user settings
	/// </summary>
	public static class UserSettings
	{
		private static object _SyncRoot = new object();
		private static IUserSettings _Instance = null;

		/// <summary>
		/// Get the singleton user settings interface
		/// </summary>
		public static IUserSettings Settings
		{
			get
			{
				lock (_SyncRoot)
				{
					if (_Instance == null)
						throw new Exception("User settings must be initialized");
					return _Instance;
				}
			}
		}
		/// <summary>
		/// Initialize user settings
		/// </summary>
		/// <param name="settings">Settings instance</param>
		public static void Initialize(IUserSettings settings)
		{
			_Instance = settings;
		}
	}
}
