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
			using (var device = new Device())
			{
				string screen = device.Run("screen");

				Assert.Contains("== LoginActivity ==", screen);
				Assert.Contains("EditText LoginActivity_Email \"\" hint \"Email\"", screen);
				Assert.Contains("EditText LoginActivity_Password \"\" hint \"Password\"", screen);
				Assert.Contains("Button LoginActivity_Submit \"Sign In\"", screen);
				Assert.Contains("Button LoginActivity_RegisterButton \"Create Account\"", screen);
			}
		}
	}
}
