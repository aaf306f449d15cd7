using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Velvivel.Renteria.UI.Controls
{
    /// <summary>
    /// Rearrangement animation is delegated to a FluidMove helper that is notified after every
    /// arrange pass.
    /// </summary>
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
                // In a finally block so the helper is notified even when the base arrange throws;
                // it runs after children have their new positions.
                _fluid.OnArrange();
            }
        }
    }

    /// <summary>
    /// Same pattern as FluidMoveStackPanel, applied to a wrap layout.
    /// </summary>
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
