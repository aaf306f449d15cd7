using Velvivel.Renteria.UI.Controls.Utils;
using Xunit;

namespace Velvivel.Renteria.UI.Controls.Tests
{
    public class ColorSpaceTests
    {
        [Theory]
        [InlineData(90, 1, 1, 128, 255, 0)]      // the comment's example, sector 1
        [InlineData(200, 0, 0.5, 128, 128, 128)] // zero saturation is grey whatever the hue
        [InlineData(360, 1, 1, 255, 0, 0)]       // the bottom of the hue bar is red, as the top
        public void HsvToRgb(double hue, double saturation, double value, byte red, byte green, byte blue)
        {
            byte r, g, b;
            ColorSpace.HsvToRgb(hue, saturation, value, out r, out g, out b);
            Assert.Equal(new[] { red, green, blue }, new[] { r, g, b });
        }

        [Theory]
        [InlineData(128, 128, 128, double.NaN, 0, 128 / 255.0)] // grey has no hue
        [InlineData(255, 128, 0, 30.1, 1, 1)]    // red largest
        [InlineData(0, 255, 0, 120, 1, 1)]       // green largest
        [InlineData(0, 0, 255, 240, 1, 1)]       // blue largest
        [InlineData(255, 0, 128, 329.9, 1, 1)]   // a negative hue wraps past 0
        public void RgbToHsv(byte red, byte green, byte blue, double hue, double saturation, double value)
        {
            double h, s, v;
            ColorSpace.RgbToHsv(red, green, blue, out h, out s, out v);
            Assert.Equal(hue, h, 0.1);
            Assert.Equal(saturation, s, 3);
            Assert.Equal(value, v, 3);
        }
    }
}
