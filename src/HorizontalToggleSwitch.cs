/*
 * Toggle button with separate content for its checked and unchecked states. UseTransitions is true
 * only while a click is processed, so state changes caused by a click can animate while changes
 * from setting IsChecked directly jump; HorizontalToggleVSM reads it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Velvivel.Renteria.UI.Controls
{
    public class HorizontalToggleSwitch : ToggleButton
    {
        public static readonly DependencyProperty CheckedContentProperty;
        public static readonly DependencyProperty UncheckedContentProperty;

        static HorizontalToggleSwitch()
        {
            // AffectsMeasure because swapping content can change the desired size.
            CheckedContentProperty = DependencyProperty.Register("CheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new FrameworkPropertyMetadata("Checked", FrameworkPropertyMetadataOptions.AffectsMeasure));
            UncheckedContentProperty = DependencyProperty.Register("UncheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new FrameworkPropertyMetadata("Unchecked", FrameworkPropertyMetadataOptions.AffectsMeasure));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalToggleSwitch), new FrameworkPropertyMetadata(typeof(HorizontalToggleSwitch)));
        }

        [Category("Common Properties")]
        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        [Category("Common Properties")]
        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

        public bool UseTransitions { get; private set; }

        protected override void OnClick()
        {
            UseTransitions = true;
            // The base click toggles IsChecked synchronously, so visual state changes it triggers
            // see UseTransitions as true.
            base.OnClick();
            UseTransitions = false;
        }
    }
}
