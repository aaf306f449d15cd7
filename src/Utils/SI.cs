using System;
using System.ComponentModel;
using System.Globalization;

namespace Velvivel.Renteria.UI.Controls.Utils
{
    /// <summary>
    /// Shows and parses the no-prefix member _ as an empty string; other members use their enum
    /// names, matched by case first. ConvertFrom casts its input to string.
    /// </summary>
    class SIEnumConverter : EnumConverter
    {
        public SIEnumConverter() : base(typeof(SI_Prefix))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((SI_Prefix)value == SI_Prefix._)
            {
                return string.Empty;
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if ((string)value == string.Empty)
            {
                return SI_Prefix._;
            }
            else if (Enum.IsDefined(typeof(SI_Prefix), value))
            {
                // An exact name first: the base parse ignores case, so "m" could give M.
                return Enum.Parse(typeof(SI_Prefix), (string)value);
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }
    }

    /// <summary>
    /// Write a double to the nearest SI unit
    /// </summary>
    [TypeConverter(typeof(SIEnumConverter))]
    public enum SI_Prefix : short
    {
        y = -24,
        z = -21,
        a = -18,
        f = -15,
        p = -12,
        n = -9,
        µ = -6,
        m = -3,
        _ = 0,
        k = 3,
        M = 6,
        G = 9,
        T = 12,
        P = 15,
        E = 18,
        Z = 21,
        Y = 24
    }

    public sealed class SI
    {
        /// <summary>
        /// Bounds of SI_Prefix, as powers of ten.
        /// </summary>
        public const int MaxPrefix = 24;
        public const int MinPrefix = -24;

        /// <summary>
        /// Gets the value ready to print with its SI prefix
        /// </summary>
        /// <param name="inVal">Value to be converted</param>
        /// <param name="outVal">Value including SI unit</param>
        /// <param name="prefix">SI unit</param>
        public static void GetSIValue(double inVal, out double outVal, out SI_Prefix prefix)
        {
            GetSIValue(inVal, out outVal, out prefix, 1);
        }

        /// <summary>
        /// power scales the step between prefixes; the public overload always passes 1.
        /// </summary>
        private static void GetSIValue(double inVal, out double outVal, out SI_Prefix prefix, ushort power)
        {
            //check for invalid values
            if (power == 0)
                throw new ArithmeticException("Invalid value for power");

            //if 0, return the original value
            if (inVal == 0)
            {
                prefix = SI_Prefix._;
                outVal = inVal;
                return;
            }

            //calculate the SI power (eg Tera = 12, Giga = 9) of the given value
            //Remember, to alter log you need floor, not truncate,
            short log = (short)Math.Floor(Math.Log10(Math.Abs(inVal)));

            //if it's a decimal, we have an extra unit (0.1 = 100 = m), so fix this...
            if (log < 0) log -= 2;

            // Integer division truncates toward zero, hence the extra -2 for negative logs.
            // Example: 12345 gives log 4, then 3, so 12.345 k. Likewise 0.05 gives -2, then -4,
            // then -3, so 50 m; 0.5 gives -3, so 500 m.
            log /= (short)(3 * power);
            log *= (short)(3 * power);

            // Within ±24 every multiple of 3 is a defined prefix. Outside that range the value is
            // pinned to y or Y, e.g. 1e30 gives 1e6 Y.
            if (Enum.IsDefined(typeof(SI_Prefix), (short)(log / power)))
            {
                prefix = (SI_Prefix)(log / power);
                outVal = inVal / Math.Pow(10, log);
            }
            else
            {
                if (log < MinPrefix)
                {
                    prefix = (SI_Prefix)(MinPrefix / power);
                    outVal = inVal / Math.Pow(10, MinPrefix);
                }
                else
                {
                    if (log > MaxPrefix)
                    {
                        prefix = (SI_Prefix)(MaxPrefix / power);
                        outVal = inVal / Math.Pow(10, MaxPrefix);
                    }
                    else
                    {
                        prefix = SI_Prefix._;
                        outVal = inVal;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the value ready to print with a fixed SI prefix
        /// </summary>
        /// <param name="inVal">Value to be converted</param>
        /// <param name="outVal">Value including SI unit</param>
        public static void GetSIValue(double inVal, out double outVal, SI_Prefix fixedPrefix)
        {
            GetSIValue(inVal, out outVal, fixedPrefix, 1);
        }

        private static void GetSIValue(double inVal, out double outVal, SI_Prefix fixedPrefix, ushort power)
        {
            //check for invalid values
            if (power == 0)
                throw new ArithmeticException("Invalid value for power");

            // Example: 0.05 with prefix m gives 0.05 / 10^-3 = 50.
            outVal = inVal / Math.Pow(10, (short)fixedPrefix * power);
        }
    }
}
