/*
 * A Viewbox whose ArrangeOverride lays the child out at no less than the available space and then
 * scales it. It uses Viewbox's non-public ComputeScaleFactor and InternalTransform, which the
 * static constructor looks up once by reflection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velvivel.Renteria.UI.Controls
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed."), SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ShrinkViewbox : Viewbox
    {
        private static readonly MethodInfo _computeScaleFactor;
        private static readonly PropertyInfo _internalTransform;

        static ShrinkViewbox()
        {
            _computeScaleFactor = typeof (Viewbox).GetMethod("ComputeScaleFactor", BindingFlags.NonPublic | BindingFlags.Static);
            _internalTransform = typeof(Viewbox).GetProperty("InternalTransform", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var child = Child;
            if (child != null)
            {
                // Each dimension is the larger of the child's desired size and the arranged size,
                // so a desired 300x50 in 200x100 gives 300x100. The returned size is this
                // constraint times the computed scale.
                var constraint = new Size(Math.Max(child.DesiredSize.Width, arrangeSize.Width), Math.Max(child.DesiredSize.Height, arrangeSize.Height));
                var scale = (Size)_computeScaleFactor.Invoke(null, new object[] { arrangeSize, constraint, Stretch, StretchDirection });
                _internalTransform.SetValue(this, new ScaleTransform(scale.Width, scale.Height));
                child.Arrange(new Rect(new Point(), constraint));
                arrangeSize.Width = scale.Width * constraint.Width;
                arrangeSize.Height = scale.Height * constraint.Height;
            }
            return arrangeSize;
        }
    }
}
