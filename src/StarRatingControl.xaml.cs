/*
 * A five-star rating control whose NumberOfStars, two-way by default, is shown by filling star
 * rectangles with the YellowStar or TransparentStar resource brush. The mouse handlers preview the
 * rating under the pointer and clear that preview when the pointer leaves a star. They restore the
 * stored rating when the pointer leaves the control, and set or reset the rating on a click.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Velvivel.Renteria.UI.Controls
{
    public partial class StarRatingControl : UserControl
    {
        public static readonly DependencyProperty NumberOfStarsProperty =
            DependencyProperty.Register("NumberOfStars", typeof(int), typeof(StarRatingControl),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnNumberOfStarsChanged));

        /// <summary>
        /// Repaints on every change of the effective value; the default 0 raises no callback, so
        /// the initial look comes from the markup.
        /// </summary>
        private static void OnNumberOfStarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StarRatingControl) d).SetStars((int) e.NewValue);
        }

        public StarRatingControl()
        {
            InitializeComponent();
        }

        public int NumberOfStars
        {
            get
            {
                return (int)GetValue(NumberOfStarsProperty);
            }
            set
            {
                SetValue(NumberOfStarsProperty, value);
            }
        }

        /// <summary>
        /// Stars 0..number-1 get the yellow brush and the rest up to index 4 the transparent one.
        /// So number must lie between 0 and 5, and starStack needs five Grid children, each with a
        /// Rectangle as its first child.
        /// </summary>
        private void SetStars(int number)
        {
            var yellow = (Brush)FindResource("YellowStar");
            var transparent = (Brush)FindResource("TransparentStar");
            for (var i = 0; i < number; i++)
            {
                ((((Grid)starStack.Children[i]).Children[0]) as Rectangle).Fill = yellow;
            }
            for (var i = number; i < 5; i++)
            {
                ((((Grid)starStack.Children[i]).Children[0]) as Rectangle).Fill = transparent;
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void Polygon_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender must be a direct child of starStack; otherwise IndexOf gives -1 and no
            // star is lit.
            SetStars(starStack.Children.IndexOf(sender as UIElement) + 1);
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void Polygon_MouseLeave(object sender, MouseEventArgs e)
        {
            SetStars(0);
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void StarControl_MouseLeave(object sender, MouseEventArgs e)
        {
            SetStars(NumberOfStars);
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the click stops routing on to outer elements.
            NumberOfStars = starStack.Children.IndexOf(sender as UIElement) + 1;
            e.Handled = true;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void StarControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NumberOfStars = 0;
        }
    }
}
