/*
 * A TextBox whose template can supply a button that empties the text, with an IsEmpty flag updated
 * on every text change. OnApplyTemplate finds the button by part name, and the ClearButton setter
 * moves the Click handler onto it. Enter commits the Text binding at once, and tabbing in selects
 * all text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Velvivel.Renteria.UI.Controls
{
    [TemplatePart(Name = "PART_ClearButton", Type = typeof(Button))]
    public class ClearButtonTextBox : TextBox
    {
        static ClearButtonTextBox()
        {
            // Points the default style key at this type, so a theme style for ClearButtonTextBox
            // supplies the template and its PART_ClearButton instead of the TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClearButtonTextBox),
                new FrameworkPropertyMetadata(typeof(ClearButtonTextBox)));
        }

        [Category("Common Properties")]
        public string InputPrompt
        {
            get { return (string)GetValue(InputPromptProperty); }
            set { SetValue(InputPromptProperty, value); }
        }

        public static readonly DependencyProperty InputPromptProperty =
            DependencyProperty.Register("InputPrompt", typeof(string), typeof(ClearButtonTextBox), new PropertyMetadata(String.Empty));

        [Category("Common Properties")]
        public Visibility ClearButtonVisibility
        {
            get { return (Visibility)GetValue(ClearButtonVisibilityProperty); }
            set { SetValue(ClearButtonVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ClearButtonVisibilityProperty =
            DependencyProperty.Register("ClearButtonVisibility", typeof(Visibility), typeof(ClearButtonTextBox), new PropertyMetadata(Visibility.Visible));

        [Category("Common Properties")]
        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
        }

        /// <summary>
        /// Only the class holds the key, so outside code can read IsEmpty but not set it; the
        /// default true matches the initially empty Text.
        /// </summary>
        internal static readonly DependencyPropertyKey IsEmptyKey =
            DependencyProperty.RegisterReadOnly("IsEmpty", typeof(bool), typeof(ClearButtonTextBox), new PropertyMetadata(true));

        public static readonly DependencyProperty IsEmptyProperty = IsEmptyKey.DependencyProperty;

        Button ClearButton
        {
            get { return _clearButton; }
            set
            {
                // Detaching from the old button before attaching to the new one keeps a reapplied
                // template from leaving a second or stale Click handler.
                if (_clearButton != value)
                {
                    if (_clearButton != null)
                        _clearButton.Click -= ClearButton_Click;

                    _clearButton = value;

                    if (_clearButton != null)
                        _clearButton.Click += ClearButton_Click;
                }
            }
        }

        void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            Text = String.Empty;
        }

        public override void OnApplyTemplate()
        {
            // The as cast yields null when the template lacks the part or the part is not a
            // Button; the setter then only detaches.
            ClearButton = Template.FindName("PART_ClearButton", this) as Button;
            base.OnApplyTemplate();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            SetValue(IsEmptyKey, String.IsNullOrEmpty(Text));
            base.OnTextChanged(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return && !AcceptsReturn)
            {
                // When Return does not insert a line, this pushes Text to its binding source at
                // once; the expression is null when Text is unbound.
                BindingExpression expression = GetBindingExpression(TextProperty);
                if (expression != null)
                    expression.UpdateSource();
                
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Selects all only when focus arrives while Tab is held, so clicking into the box
            // leaves the caret where the user clicked.
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
                SelectAll();
            
            base.OnGotKeyboardFocus(e);
        }

        Button _clearButton;
    }
}
