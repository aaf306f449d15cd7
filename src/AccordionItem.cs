/*
 * Container for Accordion entries that shares Selector's IsSelected property, pushes a new
 * selection up to its owning Accordion and shows it through the Selected and Unselected visual
 * states. Its measured size is the header's alone, which leaves the content's height out of the
 * stack so the panel can hand it out as spare space.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Velvivel.Renteria.UI.Controls
{
    [TemplateVisualState(Name = "Selected", GroupName = "Selection")]
    [TemplateVisualState(Name = "Unselected", GroupName = "Selection")]
    [TemplatePart(Name = "PART_Header", Type = typeof(FrameworkElement))]
    public class AccordionItem : HeaderedContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty;

        static AccordionItem()
        {
            IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(AccordionItem), new FrameworkPropertyMetadata(OnIsSelectedChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AccordionItem), new FrameworkPropertyMetadata(typeof(AccordionItem)));
        }

        [Bindable(true), Category("Common Properties")]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AccordionItem item = sender as AccordionItem;
            if (item != null)
            {
                Accordion accordion = ItemsControl.ItemsControlFromItemContainer(item) as Accordion;
                // Only a change to true is pushed; becoming unselected does not clear the
                // Accordion's selection, which changes when another item is chosen.
                if (accordion != null && (bool)e.NewValue)
                {
                    // Setting SelectedItem runs Accordion.OnSelectionChanged, which sets
                    // IsSelected to true again; the value is unchanged, so this callback does not
                    // run a second time.
                    accordion.SelectedItem = accordion.ItemContainerGenerator.ItemFromContainer(item);
                }

                item.ChangeVisualState(true);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            FrameworkElement element = Template.FindName("PART_Header", this) as FrameworkElement;
            if (element != null)
            {
                // The header was measured by the base call; its size replaces the whole item's, so
                // the content is not counted.
                size = element.DesiredSize;
            }

            return size;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ChangeVisualState(false);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Preview phase, so a press anywhere in the item selects it even when a child handles
            // the click.
            IsSelected = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected void ChangeVisualState(bool useTransitions)
        {
            if (IsSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unselected", useTransitions);
            }
        }
    }
}
