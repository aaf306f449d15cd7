/*
 * Stacks Accordion containers and gives the space left over after all desired heights to the
 * selected and previously selected containers, split by the Accordion's Transition.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls
{
    public class AccordionPanel : StackPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            if (!double.IsInfinity(constraint.Height) && constraint.Height > size.Height)
            {
                double difference = constraint.Height - size.Height;
                foreach (UIElement child in Children)
                {
                    // Each child is measured as if it alone got all the slack, so its content can
                    // fill it later, while the returned size stays the stacked size. E.g. 300
                    // available and 100 stacked: a 40-high child is measured with 240.
                    child.Measure(new Size(constraint.Width, child.DesiredSize.Height + difference));
                }
            }

            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double height = DesiredSize.Height;
            double difference = Math.Max(0, arrangeSize.Height - height);

            Accordion accordion = ((ItemsPresenter)TemplatedParent).TemplatedParent as Accordion;

            double offset = 0;
            foreach (UIElement child in Children)
            {
                double childSize = child.DesiredSize.Height;
                if (accordion != null && child == accordion.SelectedContainer)
                {
                    // E.g. slack 200 and Transition 0.25: the new selection gets 50 and the
                    // previous one 150; the two shares always sum to the slack.
                    childSize += difference * accordion.Transition;
                }

                if (accordion != null && child == accordion.PreviousSelectedContainer)
                {
                    childSize += difference * (1 - accordion.Transition);
                }

                child.Arrange(new Rect(0, offset, arrangeSize.Width, childSize));
                offset += childSize;
            }

            return arrangeSize;
        }
    }
}
