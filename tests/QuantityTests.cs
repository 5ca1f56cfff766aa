using System.Globalization;
using Tornelio.Shared;
using Xunit;

namespace Tornelio.Tests
{
	public class QuantityTests
	{
		[Theory]
		[InlineData("1 1/2 cups flour", "1 1/2", 5)]
		[InlineData("1-2 eggs", "1 to 2", 3)]
		[InlineData("1,5 l milk", "1,5", 3)]
		[InlineData("3/4 tsp salt", "3/4", 3)]
		[InlineData("1/2 to 1.5 cups milk", "0.5 to 1.5", 10)]
		public void ParseReadsTheLeadingAmount(string text, string expected, int length)
		{
			int matched;
			Quantity q = Quantity.Parse(text, out matched);

			Assert.Equal(expected, q.ToString());
			Assert.Equal(length, matched);
		}

		[Fact]
		public void FractionsAddAndScale()
		{
			Assert.Equal("1 1/4", (Quantity.Parse("3/4") + Quantity.Parse("1/2")).ToString());
			Assert.Equal("1 1/2 to 2 1/2", (Quantity.Parse("1 to 2") + Quantity.Parse("1/2")).ToString());
			Assert.Equal("3", (Quantity.Parse("1 1/2") * Quantity.Parse("2")).ToString());
		}

		[Fact]
		public void DecimalAndFractionMixInDouble()
		{
			Quantity sum = Quantity.Parse("1/2") + Quantity.Parse("1.25");

			Assert.True(sum.IsDecimal);
			Assert.Equal(1.75, (double)sum);
			Assert.Equal("3", ((Quantity)3.0).ToString());

			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try { Assert.Equal(1.25, (double)Quantity.Parse("1.25")); }
			finally { CultureInfo.CurrentCulture = culture; }
		}
	}
}
