/*
 * A StackPanel that never asks for more than its constraint. When arranging, it places children
 * end to end at their desired sizes and hides each child whose far edge passes the panel's edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls
{
    public class TruncatingStackPanel : StackPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            var desiredSize = base.MeasureOverride(constraint);
            return new Size(Math.Min(desiredSize.Width, constraint.Width), Math.Min(desiredSize.Height, constraint.Height));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Orientation == Orientation.Horizontal)
            {
                var location = new Rect(arrangeSize);
                foreach (UIElement child in Children)
                {
                    location.Width = child.DesiredSize.Width;
                    child.Arrange(location);
                    // Hidden rather than collapsed, so the child keeps its arranged slot. A partly
                    // cut child is hidden whole: with a width of 100 and children 40 wide, the
                    // third ends at 120 and is hidden.
                    child.Visibility = location.Right > arrangeSize.Width ? Visibility.Hidden : Visibility.Visible;
                    location.X += child.DesiredSize.Width;
                }
            }
            else
            {
                var location = new Rect(arrangeSize);
                foreach (UIElement child in Children)
                {
                    location.Height = child.DesiredSize.Height;
                    child.Arrange(location);
                    child.Visibility = location.Bottom > arrangeSize.Height ? Visibility.Hidden : Visibility.Visible;
                    location.Y += child.DesiredSize.Height;
                }
            }
            return arrangeSize;
        }
    }
}
