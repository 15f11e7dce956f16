/*
 * Checks the byte-size formatter and the Steam link helpers in Utilities on fixed inputs.
 */
using System.Globalization;
using Xunit;

namespace ClearMem.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// Each case is a power of 1024 or just under one, except 1536, which is 1.5 × 1024;
        /// negative values stay in plain bytes with no space before B.
        /// </summary>
        [Theory]
        [InlineData(-5L, "-5B")]
        [InlineData(1023L, "1023B")]
        [InlineData(1024L, "1 KB")]
        [InlineData(1536L, "1.5 KB")]
        [InlineData(1048576L, "1 MB")]
        [InlineData(1073741824L, "1 GB")]
        [InlineData(1099511627776L, "1 TB")]
        [InlineData(1125899906842624L, "1 PB")]
        [InlineData(1152921504606846976L, "1 EB")]
        public void GetBytesReadable_UsesTheLargestUnitReached(long bytes, string expected)
        {
            // Invariant culture fixes the decimal point in "1.5 KB".
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal(expected, Utilities.GetBytesReadable(bytes));
        }

        [Fact]
        public void SteamLinks_AreRecognised_AndGiveTheirId()
        {
            Assert.True(Utilities.IsSteamLink("steam://rungameid/440"));
            Assert.True(Utilities.IsSteamLink("steam://440"));
            Assert.False(Utilities.IsSteamLink("https://store.example/app/440"));

            Assert.Equal(440, Utilities.GetSteamIDFromLink("steam://rungameid/440"));
            // A non-numeric ID and 99999999999, which is above the int maximum of 2147483647, both
            // give 0.
            Assert.Equal(0, Utilities.GetSteamIDFromLink("steam://rungameid/abc"));
            Assert.Equal(0, Utilities.GetSteamIDFromLink("steam://rungameid/99999999999"));
        }
    }
}
