/*
 * Draws a highlight frame around a button in the adorner layer, using a pen 2 wide in the brush
 * given at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Velvivel.Renteria.UI.Controls
{
    class ColorButtonAdorner : Adorner
    {
        readonly Pen _pen;

        public ColorButtonAdorner(Button button, Brush highlightBrush)
            : base(button)
        {
            // Keeps the frame out of hit testing, so the button still gets the mouse events
            // beneath it.
            IsHitTestVisible = false;
            _pen = new Pen(highlightBrush, 2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, _pen, new Rect(DesiredSize));
            base.OnRender(drawingContext);
        }
    }
}
