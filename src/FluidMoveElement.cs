/*
 * Tracks one child's layout offset and slides the child from the old offset to the new one,
 * through a TranslateTransform added to its RenderTransform.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Velvivel.Renteria.UI.Controls
{
    class FluidMoveElement
    {
        readonly UIElement _element;
        Vector _offset;
        readonly TranslateTransform _transform;

        public FluidMoveElement(UIElement element)
        {
            _element = element;
            _offset = VisualTreeHelper.GetOffset(element);
            _transform = new TranslateTransform();
            // An existing transform is kept by putting it ahead of the translation in a group
            // rather than replacing it.
            if (element.RenderTransform != null)
            {
                var transformGroup = new TransformGroup();
                transformGroup.Children.Add(element.RenderTransform);
                transformGroup.Children.Add(_transform);
                element.RenderTransform = transformGroup;
            }
            else
            {
                element.RenderTransform = _transform;
            }
        }

        public void OnArrange(TimeSpan duration, IEasingFunction easeX, IEasingFunction easeY)
        {
            Vector offset = VisualTreeHelper.GetOffset(_element);
            if (_offset != offset)
            {
                // The slide starts where the child is seen now. For example, an offset moving from
                // 100 to 50 while an unfinished slide has X at -40 gives 100 - 40 - 50 = 10, which
                // then animates to 0.
                Vector from = (_offset + new Vector(_transform.X, _transform.Y)) - offset;
                _transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(from.X, 0, duration) { EasingFunction = easeX });
                _transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(from.Y, 0, duration) { EasingFunction = easeY });
                _offset = offset;
            }
        }
    }
}
