/*
 * Picks one item size for a WrapPanel by trying two layouts and keeping the one whose children
 * cover more area. It first sets ItemWidth to the width divided by 1, 2, 3 and so on until the
 * measured height fits. It then does the same with ItemHeight against the height. For each layout
 * it sums the children's DesiredSize areas, and it measures once more with the winning setting.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls
{
    public class AutoSizeWrapPanel : WrapPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // An infinite side, as in a ScrollViewer, cannot be split: NaN sizes items to content.
            double width = Double.IsInfinity(constraint.Width) ? Double.NaN : constraint.Width;
            double height = Double.IsInfinity(constraint.Height) ? Double.NaN : constraint.Height;
            int rows = 0;
            double oldSurface = 0;
            // The loop stops at the first divisor that fits; if none fits, rows ends one past
            // Children.Count and this area stays 0.
            while (++rows <= Children.Count)
            {
                ItemHeight = Double.NaN;
                ItemWidth = width / rows;
                Size size = base.MeasureOverride(constraint);
                if (size.Height <= constraint.Height)
                {
                    oldSurface = Children.OfType<UIElement>()
                        .Sum(child => child.DesiredSize.Width * child.DesiredSize.Height);
                    break;
                }
            }

            int columns = 0;
            double newSurface = 0;
            while (++columns <= Children.Count)
            {
                ItemHeight = height / columns;
                ItemWidth = Double.NaN;
                if (base.MeasureOverride(constraint).Height <= constraint.Height)
                {
                    newSurface = Children.OfType<UIElement>()
                        .Sum(child => child.DesiredSize.Width * child.DesiredSize.Height);
                    break;
                }
            }

            // Ties go to the height-split layout, including the case where both areas are 0.
            if (newSurface >= oldSurface)
            {
                ItemHeight = height / columns;
                ItemWidth = Double.NaN;
            }
            else
            {
                ItemHeight = Double.NaN;
                ItemWidth = width / rows;
            }
            return base.MeasureOverride(constraint);
        }
    }
}
