namespace Brarovo.CashServer.PaymentSystem.Sbrf.Tests
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using Brarovo.CashServer.PaymentSystem.Sbrf.Service;
    using Brarovo.Framework.Common;
    using Brarovo.Front.Localization.Resources;
    using Xunit;

    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public sealed class RuleTests : PluginTest
    {
        /// <summary>
        /// 4334 maps to the text for 2000. 5000 and 5056 share one text while 5057 falls to the
        /// unknown-error text, and 5100 and 5108 share another, which pins the ranges' ends.
        /// </summary>
        [Theory]
        [InlineData(12, "Err_Text_12")]
        [InlineData(4334, "Err_Text_2000")]
        [InlineData(5000, "Err_Text_5000_5056")]
        [InlineData(5056, "Err_Text_5000_5056")]
        [InlineData(5057, "UnkhownError")]
        [InlineData(5100, "Err_Text_5100_5108")]
        [InlineData(5108, "Err_Text_5100_5108")]
        public void TerminalCodes_GiveTheirTexts(int code, string text)
        {
            Environment.SetEnvironmentVariable("SBRFSRV_RESULT", code.ToString(CultureInfo.InvariantCulture));

            var error = Assert.Throws<BrarovoException>(() => new SbrfDriverHelper().Storno(1m));
            // The text is looked up by property name through reflection, so each case can name its
            // resource as a string.
            Assert.Equal(typeof(SbrfLocalResources).GetProperty(text).GetValue(null), error.Message);
        }

        [Fact]
        public void SlipMarkup_CutsOnlyBetweenPages_PrintsBlankLinesAsLineFeeds_AndDropsEmptyPages()
        {
            // The pages are "a", a blank line and " b"; then an empty page between the two
            // separators, which is dropped and leaves one cut; then "c" and a trailing empty line.
            // Each blank line becomes np, and the spaces of " b" are kept.
            var markup = new SbrfCheque("\u001b" + "a\r\n\r\n b" + "\u0001\u0001" + "c\n", null).GetMarkup();

            Assert.Equal("left np left pagecut left np", string.Join(" ", markup.Elements().Select(e => e.Name.LocalName)));
            Assert.Equal(" b", markup.Elements().ElementAt(2).Value);
        }

        [Fact]
        public void EveryText_ResolvesFromTheResx()
        {
            foreach (var property in typeof(SbrfLocalResources).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // The property name is the failure message, so a missing text names itself.
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }
        }

        [Fact]
        public void PrintedSuccessful_FollowsThePrintResult_AndAnEmptySlipCountsAsPrinted()
        {
            var printed = new SbrfCheque("slip", null);
            printed.Print(null);
            Assert.True(printed.PrintedSuccessful);

            Environment.SetEnvironmentVariable("PRINTER_FAIL", "1");
            var failed = new SbrfCheque("slip", null);
            failed.Print(null);
            Assert.False(failed.PrintedSuccessful);

            // PRINTER_FAIL is still 1 here, yet the empty slip counts as printed.
            var empty = new SbrfCheque(string.Empty, null);
            empty.Print(null);
            Assert.True(empty.PrintedSuccessful);
        }
    }
}
