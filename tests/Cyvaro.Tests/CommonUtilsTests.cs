/*
 * Pins CommonUtils down by example. Passwords are four lowercase letters then four digits, with a
 * given string and four more digits appended. Single quotes are doubled, or dropped with a 0
 * argument, and text from a percent sign on is cut. A card number keeps four characters at each
 * end behind a mask, and SetFocus registers a setFocus startup script.
 */
using System.Web.UI;
using CyvaRo.FrameWork.CommonUtility;
using Xunit;

namespace Cyvaro.Tests
{
    public class CommonUtilsTests
    {
        [Fact]
        public void PasswordsAreFourLowercaseLettersThenFourDigits()
        {
            Assert.Matches("^[a-z]{4}[0-9]{4}$", CommonUtils.GenerateRandomPassword());
            Assert.Matches("^[a-z]{4}[0-9]{4}-mid-[0-9]{4}$", CommonUtils.GenerateRandomPassword("-mid-"));
        }

        [Fact]
        public void SingleQuotesAreEscapedAndPercentEndsTheText()
        {
            Assert.Equal("it''s", CommonUtils.ReplaceSingleQuote("it's"));
            Assert.Equal("it''s 50", CommonUtils.ReplaceSingleQuote("it's 50% off", 2));
            Assert.Equal("its", CommonUtils.ReplaceSingleQuote("it's", 0));
        }

        [Fact]
        public void CreditCardIsMaskedBetweenTheOffsets()
        {
            Assert.Equal("4111********1234", CommonUtils.StringCreditcardformat("4111222233331234", "*", 4, 4));
        }

        [Fact]
        public void SetFocusRegistersTheStartupScriptOnThePage()
        {
            Page page = new Page();
            // The control id holds a quote, but the test only checks that a script is registered
            // under the key setFocus, not its text.
            CommonUtils.SetFocus(page, "txt'Name");
            Assert.True(page.IsStartupScriptRegistered("setFocus"));
        }
    }
}
