/*
 * Checks the number-formatting extensions and the last-name shortener under the invariant culture,
 * whose comma separators the expected strings hold.
 */
using System.Globalization;
using System.Threading;
using Xunit;

namespace Game.Tests
{
	public class NumberFormatterTests
	{
		public NumberFormatterTests()
		{
			// xUnit builds the class anew for each test, so every test runs under this culture.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void FormatsGroupsAndShortensAboveAThousand()
		{
			Assert.Equal("1,234,568", 1234567.6.ToFormattedString());
			// 12.5 thousands round up to 13K, while 1000 itself stays unshortened.
			Assert.Equal("13K", 12500.ToFormattedString(true));
			Assert.Equal("1,000", 1000L.ToFormattedString(true));
		}

		[Fact]
		public void ParsesItsOwnFormatBack()
		{
			Assert.Equal(1234567, "1,234,567".FromFormattedString());
			Assert.Equal(13000, "13K".FromFormattedString());
			Assert.Equal(2000000, "2M".FromFormattedString());
		}

		[Fact]
		public void ShortensTheLastName()
		{
			Assert.Equal("Ana S.", "Ana Souza Lima".SupressLastName());
			// A last word that is already one letter gets no period, and a single name stays as it
			// is.
			Assert.Equal("Ana S", "Ana S".SupressLastName());
			Assert.Equal("Ana", "Ana".SupressLastName());
		}
	}
}
