/*
 * Draws a ring of radius 5 on the saturation-value grid at the point for the ColorControl's
 * current Saturation and Value, in its Highlight brush; ColorControl invalidates it on each HSV
 * change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Velvivel.Renteria.UI.Controls
{
    class SaturationValueAdorner : Adorner
    {
        readonly ColorControl _control;

        public SaturationValueAdorner(Grid grid, ColorControl colorControl)
            : base(grid)
        {
            IsHitTestVisible = false;
            _control = colorControl;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Clipping to the grid keeps the ring from spilling outside when it sits on an edge,
            // such as value 1 at the top.
            drawingContext.PushClip(new RectangleGeometry(new Rect(DesiredSize)));
            double x = DesiredSize.Width * _control.Saturation;
            double y = DesiredSize.Height * (1 - _control.Value);
            var pen = new Pen(_control.Highlight, 2);
            drawingContext.DrawEllipse(null, pen, new Point(x, y), 5, 5);
            drawingContext.Pop();
            base.OnRender(drawingContext);
        }
    }
}
