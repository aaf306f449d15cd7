/*
 * Keeps one selected item and drives the animated hand-over of spare height from the previously
 * selected container to the newly selected one. OnSelectionChanged records
 * PreviousSelectedContainer and SelectedContainer, then either animates the read-only Transition
 * value from 0 to 1 or, with no animation, only invalidates the panel at once. Each change of
 * Transition invalidates the visual parent of the first container, which is taken to be the items
 * panel, so it lays out again and can read both containers and the current Transition. Container
 * generation is watched so that SelectedContainer is set again once containers exist.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Velvivel.Renteria.UI.Controls
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(AccordionItem))]
    public class Accordion : Selector
    {
        /// <summary>
        /// Read-only to callers, since only the animation in OnSelectionChanged sets it; the
        /// default 1.0 means the last change is complete.
        /// </summary>
        private static readonly DependencyProperty TransitionProperty;
        public static readonly DependencyProperty TransitionTimeProperty;
        public static readonly DependencyProperty TransitionEasingProperty;

        static Accordion()
        {
            TransitionProperty = DependencyProperty.Register("Transition", typeof(double), typeof(Accordion), new FrameworkPropertyMetadata(1.0, OnTransitionChanged));
            // A zero TimeSpan turns the animation off; see OnSelectionChanged.
            TransitionTimeProperty = DependencyProperty.Register("TransitionTime", typeof(TimeSpan), typeof(Accordion), new FrameworkPropertyMetadata(TimeSpan.FromMilliseconds(250)));
            TransitionEasingProperty = DependencyProperty.Register("TransitionEasing", typeof(IEasingFunction), typeof(Accordion), new FrameworkPropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Accordion), new FrameworkPropertyMetadata(typeof(Accordion)));
        }

        public double Transition { get { return (double)GetValue(TransitionProperty); } }

        [Category("Appearance")]
        public TimeSpan TransitionTime
        {
            get { return (TimeSpan)GetValue(TransitionTimeProperty); }
            set { SetValue(TransitionTimeProperty, value); }
        }

        [Category("Appearance")]
        public IEasingFunction TransitionEasing
        {
            get { return (IEasingFunction)GetValue(TransitionEasingProperty); }
            set { SetValue(TransitionEasingProperty, value); }
        }

        public AccordionItem PreviousSelectedContainer { get; private set; }
        public AccordionItem SelectedContainer { get; private set; }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (object o in e.RemovedItems)
            {
                // Items may be their own containers or data items; ContainerFromItem gives null
                // for items whose container is not generated, and those are skipped.
                AccordionItem item = o as AccordionItem ?? ItemContainerGenerator.ContainerFromItem(o) as AccordionItem;
                if (item != null)
                {
                    item.IsSelected = false;
                    PreviousSelectedContainer = item;
                    // Cleared so that, when nothing is selected next, this item does not keep
                    // the extra height.
                    SelectedContainer = null;
                }
            }

            foreach (object o in e.AddedItems)
            {
                AccordionItem item = o as AccordionItem ?? ItemContainerGenerator.ContainerFromItem(o) as AccordionItem;
                if (item != null)
                {
                    item.IsSelected = true;
                    SelectedContainer = item;
                }
            }

            // No animation when the duration is zero, in the designer, or before the control is
            // loaded; the panel is just asked to lay out again with the current Transition.
            if (TransitionTime == TimeSpan.Zero || DesignerProperties.GetIsInDesignMode(this) || !IsLoaded)
            {
                InvalidateItemsPanel();
            }
            else
            {
                // Always starts from 0, so a change during a running animation restarts it;
                // BeginAnimation replaces the running one, and each animated value reaches
                // OnTransitionChanged.
                DoubleAnimation transitionAnimation = new DoubleAnimation(0.0, 1.0, TransitionTime);
                transitionAnimation.EasingFunction = TransitionEasing;
                BeginAnimation(TransitionProperty, transitionAnimation);
            }

            base.OnSelectionChanged(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AccordionItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItem;
        }

        private static void OnTransitionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Accordion accordion = sender as Accordion;
            if (accordion != null)
            {
                accordion.InvalidateItemsPanel();
            }
        }

        private void InvalidateItemsPanel()
        {
            // With no items, or before containers exist, nothing is invalidated.
            AccordionItem item = ItemContainerGenerator.ContainerFromIndex(0) as AccordionItem;
            if (item != null)
            {
                UIElement parent = VisualTreeHelper.GetParent(item) as UIElement;
                if (parent != null)
                {
                    parent.InvalidateVisual();
                }
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // A selection set before containers exist, for example SelectedIndex in markup, finds
            // no container in OnSelectionChanged, so SelectedContainer is filled in here once
            // generation completes.
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated && SelectedIndex >= 0)
            {
                SelectedContainer = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as AccordionItem;
            }
        }
    }
}
