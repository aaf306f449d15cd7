/*
 * Checks that SI.GetSIValue picks a prefix and scales the value to it, keeps a prefix it is given,
 * and that SIEnumConverter turns prefixes into text and back.
 */
using Velvivel.Renteria.UI.Controls.Utils;
using Xunit;

namespace Velvivel.Renteria.UI.Controls.Tests
{
    public class SITests
    {
        [Theory]
        [InlineData(12345, 12.345, SI_Prefix.k)] // the comment's examples
        [InlineData(0.05, 50, SI_Prefix.m)]
        [InlineData(0.5, 500, SI_Prefix.m)]
        [InlineData(0, 0, SI_Prefix._)]
        [InlineData(1e30, 1e6, SI_Prefix.Y)]     // past the largest prefix
        [InlineData(1e-30, 1e-6, SI_Prefix.y)]   // below the smallest prefix
        public void GetSIValueChoosesThePrefix(double value, double mantissa, SI_Prefix prefix)
        {
            double outValue;
            SI_Prefix outPrefix;
            SI.GetSIValue(value, out outValue, out outPrefix);
            Assert.Equal(prefix, outPrefix);
            // The tolerance scales with the mantissa, so 1e30 / 1e24 may be off by rounding while
            // zero must match exactly.
            Assert.Equal(mantissa, outValue, mantissa * 1e-12);
        }

        [Fact]
        public void GetSIValueKeepsAFixedPrefix()
        {
            double outValue;
            // With micro fixed, 0.05 becomes 0.05 / 1e-6 = 50000 rather than 50 milli.
            SI.GetSIValue(0.05, out outValue, SI_Prefix.µ);
            Assert.Equal(50000, outValue, 1e-6);
        }

        [Theory]
        [InlineData(SI_Prefix._, "")]
        [InlineData(SI_Prefix.k, "k")]
        [InlineData(SI_Prefix.m, "m")] // milli, not mega
        public void SIEnumConverterShowsAndReadsPrefixes(SI_Prefix prefix, string text)
        {
            var converter = new SIEnumConverter();
            Assert.Equal(text, converter.ConvertTo(null, null, prefix, typeof(string)));
            // The empty string must read back as no prefix.
            Assert.Equal(prefix, converter.ConvertFrom(null, null, text));
        }
    }
}
