/*
 * Slider that doubles as a number field. A press and horizontal drag beyond the system drag
 * threshold changes Value; a press and release without dragging enters typing mode and focuses
 * PART_TextBox, which Return, Escape or losing focus ends. Value defaults to an explicit binding
 * update, so a bound source receives the value only when a drag ends or the text box loses focus.
 * The _dragging and _typing flags choose the Dragging, Typing or NotEditing visual state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Velvivel.Renteria.UI.Controls
{
    [TemplateVisualState(Name = "NotEditing", GroupName = "EditMode")]
    [TemplateVisualState(Name = "Dragging", GroupName = "EditMode")]
    [TemplateVisualState(Name = "Typing", GroupName = "EditMode")]
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    public class TextBoxSlider : Slider
    {
        public static readonly DependencyProperty SnapProperty;
        private TextBox _textBox;
        /// <summary>
        /// Pointer position at the press, then at the last drag step; null when no press is being
        /// tracked.
        /// </summary>
        private Point? _mouseDown;
        private bool _dragging;
        private bool _typing;

        static TextBoxSlider()
        {
            // The explicit update trigger keeps intermediate drag values away from the binding
            // source; the coercion clamps Value to Minimum and Maximum.
            ValueProperty.OverrideMetadata(typeof(TextBoxSlider), new FrameworkPropertyMetadata { CoerceValueCallback = CoerceValueToRange, DefaultUpdateSourceTrigger = UpdateSourceTrigger.Explicit });
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxSlider), new FrameworkPropertyMetadata(typeof(TextBoxSlider)));
            SnapProperty = DependencyProperty.Register("Snap", typeof(bool), typeof(TextBoxSlider), new FrameworkPropertyMetadata(false));
        }

        protected TextBox TextBox
        {
            get { return _textBox; }
            set
            {
                // Moves the LostFocus handler from the old text box to the new one when the
                // template changes.
                if (_textBox != value)
                {
                    if (_textBox != null)
                    {
                        _textBox.LostFocus -= TextBox_LostFocus;
                    }

                    _textBox = value;
                    if (_textBox != null)
                    {
                        _textBox.LostFocus += TextBox_LostFocus;
                    }
                }
            }
        }

        public bool Snap
        {
            get { return (bool)GetValue(SnapProperty); }
            set { SetValue(SnapProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // Null when the template has no such part; clicks then never enter typing mode.
            TextBox = Template.FindName("PART_TextBox", this) as TextBox;
            ChangeVisualState(false);
            base.OnApplyTemplate();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.OriginalSource == TextBox)
            {
                // Both keys move focus away, which ends typing through TextBox_LostFocus; marking
                // the event handled keeps the key from the text box and the slider.
                if (e.Key == Key.Return || e.Key == Key.Escape)
                {
                    TextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _typing = false;
            ChangeVisualState(true);
            BindingExpression expression = GetBindingExpression(RangeBase.ValueProperty);
            if (expression != null)
            {
                expression.UpdateSource();
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!_typing)
            {
                _mouseDown = e.GetPosition(this);
                // Capturing the element under the pointer keeps move and release events coming
                // when the pointer leaves the control.
                Mouse.Capture(e.OriginalSource as IInputElement);
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (!_typing && _mouseDown.HasValue)
            {
                Vector delta = e.GetPosition(this) - _mouseDown.Value;
                // The threshold applies only before the drag starts; vertical motion never starts
                // one.
                if (!_dragging && Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance)
                {
                    _dragging = true;
                    ChangeVisualState(true);
                }

                if (_dragging)
                {
                    if (Snap)
                    {
                        // Snap maps the pointer to an absolute value: Minimum 0, Maximum 10, width
                        // 200 and pointer at x 50 give 2.5; positions outside the control clamp to
                        // the ends.
                        var position = e.GetPosition(this);
                        var constrainedWidth = Math.Max(0, Math.Min(ActualWidth, position.X));
                        var range = Maximum - Minimum;
                        Value = Minimum + (range * constrainedWidth / ActualWidth);
                    }
                    else
                    {
                        // Otherwise the horizontal move since the last step is scaled, e.g. 3
                        // units right adds 3 × SmallChange with Shift held, else 3 × LargeChange.
                        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                        {
                            Value += delta.X * SmallChange;
                        }
                        else
                        {
                            Value += delta.X * LargeChange;
                        }
                    }

                    // Rounds to a multiple of SmallChange counted from zero, e.g. SmallChange 0.5
                    // turns 2.7 into 2.5.
                    Value = Math.Round(Value / SmallChange) * SmallChange;
                    // Moves the anchor so the next delta measures only new movement.
                    _mouseDown = e.GetPosition(this);
                }
            }


            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            _mouseDown = null;
            if (!_dragging && !_typing && TextBox != null)
            {
                _typing = true;
                ChangeVisualState(true);
                // Focus and selection are queued on the dispatcher so they run after this mouse-up
                // handling finishes.
                Dispatcher.BeginInvoke((Action)delegate
                {
                    TextBox.Focus();
                    TextBox.SelectAll();
                }, DispatcherPriority.Input);
            }

            if (_dragging)
            {
                _dragging = false;
                ChangeVisualState(true);
                // Pushes the final dragged value to the source, since the trigger is explicit.
                BindingExpression expression = GetBindingExpression(RangeBase.ValueProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected void ChangeVisualState(bool useTransitions)
        {
            if (_dragging)
            {
                VisualStateManager.GoToState(this, "Dragging", useTransitions);
            }
            else if (_typing)
            {
                VisualStateManager.GoToState(this, "Typing", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "NotEditing", useTransitions);
            }
        }

        internal static object CoerceValueToRange(DependencyObject d, object value)
        {
            double minimum = (double)d.GetValue(MinimumProperty);
            double maximum = (double)d.GetValue(MaximumProperty);
            // Out-of-range values become the nearest bound, e.g. with range 0–10, 12 gives 10 and
            // -1 gives 0.
            if ((double)value < minimum)
            {
                d.SetValue(ValueProperty, minimum);
                return minimum;
            }

            if ((double)value > maximum)
            {
                d.SetValue(ValueProperty, maximum);
                return maximum;
            }

            return value;
        }
    }
}
