/*
 * A TextBox that keeps a numeric Value and an SI_Prefix exponent in step with the typed text.
 * Typed text is parsed and multiplied by ten to the power of Prefix's numeric value, and a changed
 * Value rewrites Prefix and Text through SI.GetSIValue, rounded to SignificantDigits. The Text,
 * Value, Prefix and SignificantDigits handlers share one reentrancy flag, so the property writes
 * each handler makes do not bounce back into the others. MinPrefix and MaxPrefix clamp Prefix
 * through coercion and define the read-only ValidPrefixes list. Return and loss of focus reformat
 * the text from Value, and the Up and Down keys step Prefix by three.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Velvivel.Renteria.UI.Controls.Utils;

namespace Velvivel.Renteria.UI.Controls
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
    public class SITextBox : TextBox
    {
        #region Properties

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(SITextBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged)
                {
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                }
            );

        /// <summary>
        /// Identifies the MinPrefix dependency property.
        /// </summary>
        public static readonly DependencyProperty MinPrefixProperty = DependencyProperty.Register(
            "MinPrefix", typeof(SI_Prefix), typeof(SITextBox),
            new PropertyMetadata(SI_Prefix.µ, OnMinPrefixChanged)
        );

        /// <summary>
        /// Identifies the MaxPrefix dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxPrefixProperty = DependencyProperty.Register(
            "MaxPrefix", typeof(SI_Prefix), typeof(SITextBox),
            new PropertyMetadata(SI_Prefix.M, OnMaxPrefixChanged, CoerceMaxPrefix)
        );

        /// <summary>
        /// Identifies the Prefix dependency property.
        /// </summary>
        public static readonly DependencyProperty PrefixProperty = DependencyProperty.Register(
            "Prefix", typeof(SI_Prefix), typeof(SITextBox),
            new PropertyMetadata(SI_Prefix._, OnPrefixChanged, CoercePrefix)
        );

        /// <summary>
        /// Identifies the <see cref="Unit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(SITextBox));

        /// <summary>
        /// Identifies the <see cref="SignificantDigits"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SignificantDigitsProperty = DependencyProperty.Register(
            "SignificantDigits", typeof(int), typeof(SITextBox),
            new PropertyMetadata(4, OnSignificantDigitsChanged, CoerceSignificantDigits));

        /// <summary>
        /// Read-only registration: only this class can set ValidPrefixes, through this key in
        /// UpdateValidPrefixes.
        /// </summary>
        private static readonly DependencyPropertyKey ValidPrefixesKey = DependencyProperty.RegisterReadOnly(
            "ValidPrefixes", typeof(IEnumerable<SI_Prefix>), typeof(SITextBox), new PropertyMetadata());

        public static readonly DependencyProperty ValidPrefixesProperty = ValidPrefixesKey.DependencyProperty;

        [Category("SI")]
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        [Category("SI")]
        public SI_Prefix MinPrefix
        {
            get
            {
                return (SI_Prefix)GetValue(MinPrefixProperty);
            }
            set
            {
                SetValue(MinPrefixProperty, value);
            }
        }

        [Category("SI")]
        public SI_Prefix MaxPrefix
        {
            get
            {
                return (SI_Prefix)GetValue(MaxPrefixProperty);
            }
            set
            {
                SetValue(MaxPrefixProperty, value);
            }
        }

        public IEnumerable<SI_Prefix> ValidPrefixes
        {
            get
            {
                return (IEnumerable<SI_Prefix>)GetValue(ValidPrefixesProperty);
            }
        }

        [Category("SI")]
        public SI_Prefix Prefix
        {
            get
            {
                return (SI_Prefix)GetValue(PrefixProperty);
            }
            set
            {
                SetValue(PrefixProperty, value);
            }
        }

        [Category("SI")]
        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }
            set
            {
                SetValue(UnitProperty, value);
            }
        }

        [Category("SI")]
        public int SignificantDigits
        {
            get
            {
                return (int) GetValue(SignificantDigitsProperty);
            }
            set
            {
                SetValue(SignificantDigitsProperty, value);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Change callback attached to the inherited TextProperty in the static constructor; it
        /// sends every Text change of an SITextBox to the parsing path.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as SITextBox;
            if (tb != null)
            {
                tb.OnTextChanged((string)e.NewValue);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reentrancy flag, 1 while one of the conversion handlers runs. A handler that finds it
        /// already set returns at once, so a property written inside a handler does not start a
        /// second conversion.
        /// </summary>
        private int _singleEvent;

        /// <summary>
        /// Converts typed text to Value. For example, "4.7" with a Prefix whose numeric value is -3
        /// gives 0.0047. The nested OnValueChanged is skipped by the flag, so the user's text is
        /// not reformatted while typing. Parsing follows the current culture, and empty or
        /// unparsable text sets Value to NaN.
        /// </summary>
        private void OnTextChanged(string newText)
        {
            if (Interlocked.Exchange(ref _singleEvent, 1) == 0)
            {
                try
                {
                    double raw;
                    if (double.TryParse(newText, out raw))
                    {
                        Value = raw * Math.Pow(10, (short)Prefix);
                    }
                    else
                    {
                        Value = double.NaN;
                    }
                }
                finally
                {
                    // Reset in finally so an exception from a property write cannot leave every
                    // handler disabled for good.
                    _singleEvent = 0;
                }
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as SITextBox;
            if (tb != null)
            {
                tb.OnValueChanged((double)e.NewValue);
            }
        }

        /// <summary>
        /// Rewrites Prefix and Text from a new Value. The prefix from the first SI.GetSIValue call
        /// passes through CoercePrefix when assigned, so the second call uses the coerced Prefix,
        /// and its raw number is what gets shown. The Prefix and Text writes here reach their own
        /// handlers while the flag is set and are ignored, so Value is not recomputed from the
        /// rounded text.
        /// </summary>
        private void OnValueChanged(double newValue)
        {
            if (Interlocked.Exchange(ref _singleEvent, 1) == 0)
            {
                try
                {
                    double raw;
                    SI_Prefix prefix;
                    SI.GetSIValue(newValue, out raw, out prefix);
                    Prefix = prefix;
                    SI.GetSIValue(newValue, out raw, Prefix);
                    // G format with SignificantDigits digits in the current culture; with 4
                    // digits, 3.14159 shows as 3.142.
                    Text = raw.ToString(string.Format("G{0}", SignificantDigits));
                }
                finally
                {
                    _singleEvent = 0;
                }
            }
        }

        /// <summary>
        /// MaxPrefix is re-coerced first so it cannot stay below the new minimum when Prefix is
        /// clamped between them. Re-coercing Prefix can make OnPrefixChanged rescale the unchanged
        /// text into a different Value, so the saved Value is written back afterwards; when it
        /// differs, this reformats Text through OnValueChanged.
        /// </summary>
        private static void OnMinPrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = (SITextBox)d;
            var value = tb.Value;
            tb.CoerceValue(MaxPrefixProperty);
            tb.CoerceValue(PrefixProperty);
            tb.Value = value;
            tb.UpdateValidPrefixes();
        }

        /// <summary>
        /// Compares underlying enum values; a maximum below MinPrefix is raised to MinPrefix.
        /// </summary>
        private static object CoerceMaxPrefix(DependencyObject d, object baseValue)
        {
            var tb = (SITextBox)d;
            if (Convert.ToInt32(baseValue) < Convert.ToInt32(tb.MinPrefix))
            {
                return tb.MinPrefix;
            }
            return baseValue;
        }

        /// <summary>
        /// Same save-and-restore of Value as OnMinPrefixChanged, without re-coercing MaxPrefix.
        /// </summary>
        private static void OnMaxPrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = (SITextBox)d;
            var value = tb.Value;
            tb.CoerceValue(PrefixProperty);
            tb.Value = value;
            tb.UpdateValidPrefixes();
        }

        /// <summary>
        /// Clamps by underlying value, checking MinPrefix first. Because CoerceMaxPrefix keeps
        /// MaxPrefix at or above MinPrefix, the range is never empty.
        /// </summary>
        private static object CoercePrefix(DependencyObject d, object baseValue)
        {
            var tb = (SITextBox)d;
            if (Convert.ToInt32(baseValue) < Convert.ToInt32(tb.MinPrefix))
            {
                return tb.MinPrefix;
            }
            if (Convert.ToInt32(baseValue) > Convert.ToInt32(tb.MaxPrefix))
            {
                return tb.MaxPrefix;
            }
            return baseValue;
        }

        private static void OnPrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as SITextBox;
            if (tb != null)
            {
                tb.OnPrefixChanged((SI_Prefix)e.NewValue);
            }
        }

        /// <summary>
        /// A prefix change made outside the other handlers, such as by the Up and Down keys, keeps
        /// the displayed number and rescales Value. For example, text "12" with a new prefix of
        /// numeric value 3 gives a Value of 12000. Unparsable text sets NaN, as in the text
        /// handler.
        /// </summary>
        private void OnPrefixChanged(SI_Prefix newPrefix)
        {
            if (Interlocked.Exchange(ref _singleEvent, 1) == 0)
            {
                try
                {
                    double raw;
                    if (double.TryParse(Text, out raw))
                    {
                        Value = raw * Math.Pow(10, (short)newPrefix);
                    }
                    else
                    {
                        Value = double.NaN;
                    }
                }
                finally
                {
                    _singleEvent = 0;
                }
            }
        }

        private static void OnSignificantDigitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as SITextBox;
            if (tb != null)
            {
                tb.OnSignificantDigitsChanged((int)e.NewValue);
            }
        }

        /// <summary>
        /// Re-rounds the current Value at the current Prefix with the new digit count; Value itself
        /// is left unchanged.
        /// </summary>
        protected void OnSignificantDigitsChanged(int newSignificantDigits)
        {
            // Guarded so the rounded text does not re-parse into Value and lose its digits.
            if (Interlocked.Exchange(ref _singleEvent, 1) == 0)
            {
                try
                {
                    double raw;
                    SI.GetSIValue(Value, out raw, Prefix);
                    Text = raw.ToString(string.Format("G{0}", newSignificantDigits));
                }
                finally
                {
                    _singleEvent = 0;
                }
            }
        }

        private static object CoerceSignificantDigits(DependencyObject d, object baseValue)
        {
            // Keeps at least one digit, so 0 or -2 become 1 and the G format always gets a
            // positive precision.
            return Math.Max(1, (int)baseValue);
        }

        /// <summary>
        /// Up and Down move Prefix's numeric value by 3, bounded first by SI.MaxPrefix and
        /// SI.MinPrefix and then by CoercePrefix. Through OnPrefixChanged the text stays and Value
        /// is multiplied or divided by 1000 unless the prefix is clamped. Marking the key handled
        /// keeps the TextBox from acting on it, and base is called in every case.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if(e.Key == Key.Up)
            {
                Prefix = (SI_Prefix)Math.Min((short)Prefix + 3, SI.MaxPrefix);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Prefix = (SI_Prefix)Math.Max((short)Prefix - 3, SI.MinPrefix);
                e.Handled = true;
            }
            else if (e.Key == Key.Return && !AcceptsReturn)
            {
                // Return in a single-line box reformats Text from Value and then pushes Value to
                // the binding source, which the default LostFocus trigger would not yet have done.
                OnValueChanged(Value);
                var expression = GetBindingExpression(ValueProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Leaving the box replaces whatever was typed with the text formatted from the current
            // Value.
            OnValueChanged(Value);
            base.OnLostFocus(e);
        }

        #endregion

        static SITextBox()
        {
            // Points the default style lookup at this type rather than at TextBox, and hooks the
            // Text change callback that feeds the parsing path.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SITextBox), new FrameworkPropertyMetadata(typeof(SITextBox)));
            TextProperty.OverrideMetadata(typeof(SITextBox), new FrameworkPropertyMetadata(OnTextChanged));
        }

        public SITextBox()
        {
            // The default Value raises no change callback, so the initial Text and Prefix are
            // produced explicitly.
            OnValueChanged(Value);
            UpdateValidPrefixes();
        }

        [SuppressMessage("ReSharper", "LocalizableElement")]
        private void UpdateValidPrefixes()
        {
            // Every enum value from MinPrefix to MaxPrefix inclusive, highest first. The query is
            // deferred, so its filter reads MinPrefix and MaxPrefix when it is enumerated. A new
            // query object is stored on each call, which changes the property value and notifies
            // bindings.
            var prefixes = from SI_Prefix prefix in Enum.GetValues(typeof(SI_Prefix))
                           where MinPrefix <= prefix && prefix <= MaxPrefix
                           orderby prefix descending
                           select prefix;
            SetValue(ValidPrefixesKey, prefixes);
        }
    }
}
