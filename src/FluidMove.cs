/*
 * Animates panel children from their old layout positions to their new ones after each arrange
 * pass. One FluidMove per panel maps each child to a FluidMoveElement. The panel subclasses call
 * OnArrange after base arrangement; it animates children seen before and registers new ones
 * without animating them. Duration and the two easing functions are attached properties read from
 * the panel itself, not from its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Velvivel.Renteria.UI.Controls
{
    public class FluidMove
    {
        /// <summary>
        /// With no value set, Duration is TimeSpan.Zero, so moves finish at once; a null easing
        /// function animates linearly.
        /// </summary>
        public readonly static DependencyProperty DurationProperty =
            DependencyProperty.RegisterAttached("Duration", typeof(TimeSpan), typeof(FluidMove));

        public static void SetDuration(UIElement element, TimeSpan value)
        {
            element.SetValue(DurationProperty, value);
        }

        public static TimeSpan GetDuration(UIElement element)
        {
            return (TimeSpan)element.GetValue(DurationProperty);
        }

        public readonly static DependencyProperty EaseXProperty =
            DependencyProperty.RegisterAttached("EaseX", typeof(IEasingFunction), typeof(FluidMove));

        public static void SetEaseX(UIElement element, IEasingFunction value)
        {
            element.SetValue(EaseXProperty, value);
        }

        public static IEasingFunction GetEaseX(UIElement element)
        {
            return (IEasingFunction)element.GetValue(EaseXProperty);
        }

        public readonly static DependencyProperty EaseYProperty =
            DependencyProperty.RegisterAttached("EaseY", typeof(IEasingFunction), typeof(FluidMove));

        public static void SetEaseY(UIElement element, IEasingFunction value)
        {
            element.SetValue(EaseYProperty, value);
        }

        public static IEasingFunction GetEaseY(UIElement element)
        {
            return (IEasingFunction)element.GetValue(EaseYProperty);
        }

        #region Tracking

        readonly Panel _panel;
        readonly Dictionary<UIElement, FluidMoveElement> _dictionary = new Dictionary<UIElement, FluidMoveElement>();

        internal FluidMove(Panel panel)
        {
            _panel = panel;
        }

        public void OnArrange()
        {
            foreach (UIElement element in _panel.Children)
            {
                // A child seen on an earlier pass animates from where it was shown; a new child
                // only records its offset, so it appears in place.
                if (_dictionary.ContainsKey(element)) 
                    _dictionary[element].OnArrange(GetDuration(_panel), GetEaseX(_panel), GetEaseY(_panel));
                else
                    _dictionary.Add(element, new FluidMoveElement(element));
            }

            // Drops entries for children no longer in the panel; ToList copies the keys first,
            // because removing entries while enumerating the dictionary throws.
            _dictionary.Keys.Except(_panel.Children.OfType<UIElement>()).ToList().ForEach(element => _dictionary.Remove(element));
        }

        #endregion
    }

    public class FluidMoveStackPanel : StackPanel
    {
        private readonly FluidMove _fluid;
        public FluidMoveStackPanel()
        {
            _fluid = new FluidMove(this);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            try
            {
                return base.ArrangeOverride(arrangeSize);
            }
            finally
            {
                // The finally block runs the tracking after base arrangement has set the new
                // offsets, and also when base arrangement throws.
                _fluid.OnArrange();
            }
        }
    }

    public class FluidMoveWrapPanel : WrapPanel
    {
        private readonly FluidMove _fluid;
        public FluidMoveWrapPanel()
        {
            _fluid = new FluidMove(this);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            try
            {
                return base.ArrangeOverride(arrangeSize);
            }
            finally
            {
                _fluid.OnArrange();
            }
        }
    }
}
