/*
 * Shows its first visual child at one and a half times its own width and slides it sideways by
 * Transition, clamped to 0–1, so two thirds of the child are visible at a time; other children are
 * neither measured nor arranged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls
{
    public class HorizontalTogglePanel : Panel
    {
        /// <summary>
        /// AffectsArrange, so animating Transition reruns only the arrange pass.
        /// </summary>
        public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register("Transition", typeof(double), typeof(HorizontalTogglePanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange) { CoerceValueCallback = CoerceTransition });

        public static object CoerceTransition(DependencyObject d, object baseValue)
        {
            return Math.Max(0.0, Math.Min(1.0, Convert.ToDouble(baseValue)));
        }

        public double Transition
        {
            get { return (double)GetValue(TransitionProperty); }
            set { SetValue(TransitionProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (VisualChildrenCount > 0)
            {
                UIElement child = GetVisualChild(0) as UIElement;
                if (child != null)
                {
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    // The child is measured unbounded and the panel asks for two thirds of its
                    // width, e.g. 150 gives 100.
                    double width = Math.Min(constraint.Width, child.DesiredSize.Width / 1.5);
                    double height = Math.Min(constraint.Height, child.DesiredSize.Height);
                    return new Size(width, height);
                }
            }

            return Size.Empty;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (VisualChildrenCount > 0)
            {
                UIElement child = GetVisualChild(0) as UIElement;
                if (child != null)
                {
                    // Width 100: Transition 0 puts the child at -50 with its right two thirds
                    // visible, 0.5 at -25, and 1 at 0 with its left two thirds visible.
                    double offset = (Transition - 1) * arrangeSize.Width / 2;
                    child.Arrange(new Rect(offset, 0, arrangeSize.Width * 1.5, arrangeSize.Height));
                }
            }

            return arrangeSize;
        }
    }
}
