/*
 * Converts between HSV, with hue in degrees and saturation and value from 0 to 1, and 8-bit RGB
 * channels. RgbToHsv reports gray colors with a NaN hue.
 */
using System;

namespace Velvivel.Renteria.UI.Controls.Utils
{
    public class ColorSpace
    {
        public static void HsvToRgb(double hue, double saturation, double value,
            out byte red, out byte green, out byte blue)
        {
            // Convert.ToByte rounds to nearest and throws OverflowException past 0–255, so value
            // must stay within 0 to 1.
            byte valueByte = Convert.ToByte(value * 255);
            red = valueByte;
            green = valueByte;
            blue = valueByte;

            if (saturation == 0)
            {
                return;
            }

            // Each 60° sector picks which channel holds value and which two take p, q or t. Hue
            // 210, saturation 1, value 1: sector 3, fraction 0.5, p 0, q and t 128 (127.5 rounds
            // to even), giving red 0, green 128, blue 255.
            double sector = Math.Floor(hue / 60) % 6;
            double fractionalHue = (hue / 60) - Math.Floor(hue / 60);
            byte p = Convert.ToByte(value * (1 - saturation) * 255);
            byte q = Convert.ToByte(value * (1 - fractionalHue * saturation) * 255);
            byte t = Convert.ToByte(value * (1 - (1 - fractionalHue) * saturation) * 255);

            switch (Convert.ToInt32(sector))
            {
                case 0: red = valueByte; green = t; blue = p; break;
                case 1: red = q; green = valueByte; blue = p; break;
                case 2: red = p; green = valueByte; blue = t; break;
                case 3: red = p; green = q; blue = valueByte; break;
                case 4: red = t; green = p; blue = valueByte; break;
                case 5: red = valueByte; green = p; blue = q; break;
            }
        }

        public static void RgbToHsv(byte red, byte green, byte blue,
            out double hue, out double saturation, out double value)
        {
            // Equal channels have no hue, so NaN is returned with saturation 0.
            if (red == green && green == blue)
            {
                hue = double.NaN;
                saturation = 0;
                value = red / 255.0;
                return;
            }

            double redPrecise = red / 255.0;
            double greenPrecise = green / 255.0;
            double bluePrecise = blue / 255.0;
            double minimum = Math.Min(redPrecise, Math.Min(greenPrecise, bluePrecise));
            double maximum = Math.Max(redPrecise, Math.Max(greenPrecise, bluePrecise));

            // The largest channel picks the formula, red winning ties. E.g. 255, 0, 128: red
            // branch, hue about -30.1, wrapped below to 329.9, saturation 1, value 1.
            if (red >= green && red >= blue)
            {
                hue = ((greenPrecise - bluePrecise) / (maximum - minimum)) * 60;
            }
            else
            {
                if (green >= blue)
                {
                    hue = (2 + (bluePrecise - redPrecise) / (maximum - minimum)) * 60;
                }
                else
                {
                    hue = (4 + (redPrecise - greenPrecise) / (maximum - minimum)) * 60;
                }
            }

            if (hue < 0)
            {
                hue = hue + 360;
            }

            saturation = (maximum - minimum) / (maximum);
            value = maximum;
        }
    }
}
