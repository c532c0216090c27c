/*
 * Checks the value types and settings the bridge builds its messages from. It covers amounts
 * rendered in cents, fixed-length zero-padded strings, splitting a terminal reply into header
 * parts, and session numbers stored in the assembly's config file.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Galleza.Ecr.Bridge.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void AmountIsSentInCentsAndRejectedWhenNotPositive()
        {
            // Casting to string gives whole cents, so 125 becomes "12500" and 12.5 becomes "1250".
            // ToString keeps the two-decimal form.
            Assert.Equal("12500", (string)new Amount(125));
            Assert.Equal("1250", (string)new Amount(12.5m));
            Assert.Equal("125.00", new Amount(125).ToString());
            // One cent is the smallest accepted amount. Zero and negative amounts are InValid.
            Assert.False(new Amount(0.01m).InValid);
            Assert.True(new Amount(0).InValid);
            Assert.True(new Amount(-5).InValid);
        }

        [Fact]
        public void SafeStringPadsCutsAndKeepsToItsLength()
        {
            // Short input is left-padded with '0' and null becomes all zeros. Longer input keeps
            // its first five characters.
            Assert.Equal("00012", (string)new SafeString("12", 5));
            Assert.Equal("00000", (string)new SafeString(null, 5));
            Assert.Equal("12345", (string)new SafeString("1234567", 5));
            Assert.Equal("12345", (string)new SafeString("12345", 5));
        }

        [Fact]
        public void PosResponseComesApartOrIsNull()
        {
            // The reply splits into a two-digit size, a three-character direction, a two-character
            // variant, a two-character version and the rest as payload.
            var response = PosResponse.FromString("11ECR0101R/00");
            Assert.Equal((11, "ECR", "01", "01", "R/00"), (response.MessageSize, response.DirectionIndicator,
                response.ProtocolVariant, response.ProtocolVersion, response.Payload));
            // Without the leading size digits the reply gives null.
            Assert.Null(PosResponse.FromString("ECR0101R/00"));
        }

        [Fact]
        public void SessionNumbersCountUpInTheSettingsFileAndWrap()
        {
            // Each call advances the stored number first, so 41 yields "000042". A new SaleRequest
            // takes the next one, "000043".
            PrjSettings.SessionNo = 41;
            Assert.Equal("000042", PosDto.GetNextSessionNumber());
            Assert.Equal("000043", new PosDto.SaleRequest("100", "1", "1").sessionNo);
            // The advanced number is written to the assembly's .config file.
            var settings = XDocument.Load(typeof(PrjSettings).Assembly.Location + ".config");
            Assert.Equal("43", settings.Descendants("add").Single(e => (string)e.Attribute("key") == "SessionNo").Attribute("value").Value);

            // After 999999 the number wraps to "000000".
            PrjSettings.SessionNo = 999999;
            Assert.Equal("000000", PosDto.GetNextSessionNumber());
        }
    }
}
