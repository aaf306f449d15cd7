/*
 * A StackPanel that lays its children end to end along Orientation and shifts them so the position
 * given by the double SelectedIndex sits at the panel's origin. A fractional index shows the
 * boundary between two children and blends their sizes during measurement. ClipToBounds defaults
 * to true, so children shifted out of view are cut off. SelectedIndex is coerced into the child
 * index range whenever it is set or the visual children change, and each change re-runs measure
 * and arrange and raises SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed."), SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "LocalizableElement")]
    public class SelectorStackPanel : StackPanel
    {
        /// <summary>
        /// Registered in the static constructor with AffectsMeasure and AffectsArrange, so every
        /// change, including each intermediate value of an animation, lays the panel out again.
        /// </summary>
        public static DependencyProperty SelectedIndexProperty;
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Raised only when the coerced effective value actually changes.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SelectorStackPanel) d;
            if (panel.SelectedIndexChanged != null)
            {
                panel.SelectedIndexChanged(panel, EventArgs.Empty);
            }
        }

        #region CoerceSelectedIndex

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private static object CoerceSelectedIndex(DependencyObject d, object baseValue)
        {
            var panel = (SelectorStackPanel) d;
            var raw = (double) baseValue;
            return Math.Max(0, Math.Min(panel.Children.Count - 1, raw));
        }

        #endregion

        [Category("Common")]
        public double SelectedIndex
        {
            get
            {
                return (double)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        static SelectorStackPanel()
        {
            SelectedIndexProperty = DependencyProperty.Register("SelectedIndex",
                                                                typeof(double),
                                                                typeof(SelectorStackPanel),
                                                                new FrameworkPropertyMetadata(0.0,
                                                                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                                              OnSelectedIndexChanged,
                                                                                              CoerceSelectedIndex));
            ClipToBoundsProperty.OverrideMetadata(typeof(SelectorStackPanel), new PropertyMetadata(true));
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded,
                                                        DependencyObject visualRemoved)
        {
            // Re-clamps SelectedIndex when children are added or removed, so the indices used in
            // layout stay within Children.
            CoerceValue(SelectedIndexProperty);
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        /// <summary>
        /// Each child must be a FrameworkElement, or the foreach cast throws. Children are measured
        /// against the full constraint, and the widest and tallest desired sizes are kept. With two
        /// or more children, the size along Orientation is interpolated between the children at the
        /// floor and ceiling of SelectedIndex: for 1.25, f is 0.75, giving 0.75 of child 1 plus
        /// 0.25 of child 2. For a whole index both bounds are the same child and f is 0, so that
        /// child's size is used. The cross size stays the maximum.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var maxSize = new Size();
            foreach (FrameworkElement child in Children)
            {
                if (child != null)
                {
                    child.Measure(constraint);
                    maxSize.Width = Math.Max(maxSize.Width, child.DesiredSize.Width);
                    maxSize.Height = Math.Max(maxSize.Height, child.DesiredSize.Height);
                }
            }
            if (Children.Count > 1)
            {
                var firstIndex = (int)Math.Floor(SelectedIndex);
                var secondIndex = (int)Math.Ceiling(SelectedIndex);
                var f = secondIndex - SelectedIndex;
                if (Orientation == Orientation.Horizontal)
                {
                    var width = ((f * Children[firstIndex].DesiredSize.Width) + ((1 - f) * Children[secondIndex].DesiredSize.Width));
                    return new Size(width, maxSize.Height);
                }
                else
                {
                    var height = ((f * Children[firstIndex].DesiredSize.Height) + ((1 - f) * Children[secondIndex].DesiredSize.Height));
                    return new Size(maxSize.Width, height);
                }
            }
            return maxSize;
        }

        /// <summary>
        /// Gives each child a slot: its full arranged extent when it has no explicit size and
        /// stretches on that axis, otherwise its desired size. Null entries get zero so list
        /// positions match Children. The start is pulled back by the slots before
        /// floor(SelectedIndex) and by the fraction of the next slot, then the slots are placed one
        /// after another. Horizontal example with widths 100, 80 and 120 and an index of 1.5: the
        /// start is -100 - 40 = -140, so the children sit at -140, -40 and 40, with the middle of
        /// child 1 at the left edge.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Children.Count > 0)
            {
                var sizes = new List<Size>();
                foreach (FrameworkElement child in Children)
                {
                    if (child != null)
                    {
                        var width = (double.IsNaN(child.Width) && child.HorizontalAlignment == HorizontalAlignment.Stretch ? arrangeSize.Width : child.DesiredSize.Width);
                        var height = (double.IsNaN(child.Height) && child.VerticalAlignment == VerticalAlignment.Stretch ? arrangeSize.Height : child.DesiredSize.Height);
                        sizes.Add(new Size(width, height));
                    }
                    else
                    {
                        sizes.Add(new Size(0, 0));
                    }
                }

                var firstIndex = Math.Max(0, Math.Min(sizes.Count - 1, (int)Math.Floor(SelectedIndex)));
                var track = SelectedIndex - firstIndex;
                var location = new Rect(arrangeSize);
                if (Orientation == Orientation.Horizontal)
                {
                    for (var i = 0; i < firstIndex; i++)
                    {
                        location.X = location.X - sizes[i].Width;
                    }
                    location.X = location.X - (sizes[firstIndex].Width * track);
                    for (var i = 0; i < Children.Count; i++)
                    {
                        location.Width = sizes[i].Width;
                        if (Children[i] != null)
                        {
                            Children[i].Arrange(location);
                        }
                        location.X = location.X + sizes[i].Width;
                    }
                }
                else
                {
                    for (var i = 0; i < firstIndex; i++)
                    {
                        location.Y = location.Y - sizes[i].Height;
                    }
                    location.Y = location.Y - (sizes[firstIndex].Height * track);
                    for (var i = 0; i < Children.Count; i++)
                    {
                        location.Height = sizes[i].Height;
                        if (Children[i] != null)
                        {
                            Children[i].Arrange(location);
                        }
                        location.Y = location.Y + sizes[i].Height;
                    }
                }
            }
            return arrangeSize;
        }
    }
}
