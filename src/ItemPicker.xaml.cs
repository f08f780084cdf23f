/*
 * A WPF user control for stepping through a list of items one at a time, using increment and
 * decrement controls or the mouse wheel, in one of three visual layouts. The constructor maps each
 * layout value to its selector and to its increment and decrement elements. Every handler looks up
 * the current Visual in these maps, so all three maps must cover any layout that is used. Steps
 * change SelectedIndex by one, staying inside the current selector's item count. Selection changes
 * are passed on through SelectionChanged, and they also refresh which step controls are enabled,
 * as do changes to the horizontal selector's items source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Interaction logic for ItemPicker.xaml
    /// </summary>
    public sealed partial class ItemPicker : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(String), typeof(ItemPicker), new UIPropertyMetadata(String.Empty));
      
        /// <summary>
        /// Defaults to 0 with no coercion, so only the step handlers keep the index inside the item
        /// range.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(Int32), typeof(ItemPicker), new UIPropertyMetadata(0));

        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(Object), typeof(ItemPicker), new UIPropertyMetadata(null));
        
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemPicker), new UIPropertyMetadata(null));

        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register("Visual", typeof(ItemPickerVisual), typeof(ItemPicker), new PropertyMetadata(ItemPickerVisual.Horizontal));

        /// <summary>
        /// Besides controlling visibility of the arrows, this also switches mouse-wheel stepping on
        /// or off.
        /// </summary>
        public static readonly DependencyProperty ArrowButtonsVisibilityProperty = DependencyProperty.Register("ArrowButtonsVisibility", typeof(Visibility), typeof(ItemPicker), new PropertyMetadata(Visibility.Visible));

        private readonly IDictionary<ItemPickerVisual, UIElement> decrementControlForVisual;

        private readonly IDictionary<ItemPickerVisual, UIElement> incrementControlForVisual;

        private readonly IDictionary<ItemPickerVisual, Selector> selectorForVisual;

        public ItemPicker()
        {
            InitializeComponent();

            // Horizontal and HorizontalWithPlusMinus share one selector and differ only in their
            // step controls.
            this.selectorForVisual = new Dictionary<ItemPickerVisual, Selector>()
                {
                    { ItemPickerVisual.Horizontal, this.HorizontalSelectedItemsControl },
                    { ItemPickerVisual.HorizontalWithPlusMinus, this.HorizontalSelectedItemsControl },
                    { ItemPickerVisual.Vertical, this.VerticalSelectedItemsControl }
                };

            this.incrementControlForVisual = new Dictionary<ItemPickerVisual, UIElement>()
                {
                    { ItemPickerVisual.Horizontal, this.HorizontalIncrementControl },
                    { ItemPickerVisual.HorizontalWithPlusMinus, this.HorizontalIncrementControl2 },
                    { ItemPickerVisual.Vertical, this.VerticalIncrementControl }
                };

            this.decrementControlForVisual = new Dictionary<ItemPickerVisual, UIElement>()
                {
                    { ItemPickerVisual.Horizontal, this.HorizontalDecrementControl },
                    { ItemPickerVisual.HorizontalWithPlusMinus, this.HorizontalDecrementControl2 },
                    { ItemPickerVisual.Vertical, this.VerticalDecrementControl }
                };

            // ItemsControl raises no event when its ItemsSource changes, so a property descriptor
            // is used to observe it. Only the horizontal selector is watched.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox));
            if (dpd != null)
            {
                // Removing before adding keeps a second Loaded, such as when the control is
                // re-added to the tree, from registering the handler twice.
                this.Loaded += delegate { dpd.RemoveValueChanged(HorizontalSelectedItemsControl, OnItemsSourceChanged); dpd.AddValueChanged(HorizontalSelectedItemsControl, OnItemsSourceChanged); };
                // Unsubscribing here means the descriptor no longer holds this handler while the
                // control is out of the tree.
                this.Unloaded += delegate { dpd.RemoveValueChanged(HorizontalSelectedItemsControl, OnItemsSourceChanged); };
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public String Title
        {
            get { return (String)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }
        
        public Int32 SelectedIndex
        {
            get { return (Int32)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        public Object SelectedValue
        {
            get { return this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }
        
        public ItemPickerVisual Visual
        {
            get { return (ItemPickerVisual)this.GetValue(VisualProperty); }
            set { this.SetValue(VisualProperty, value); }
        }

        public Visibility ArrowButtonsVisibility
        {
            get { return (Visibility)this.GetValue(ArrowButtonsVisibilityProperty); }
            set { this.SetValue(ArrowButtonsVisibilityProperty, value); }
        }

        private void OnClickIncrement(Object sender, RoutedEventArgs e)
        {
            // The dictionary indexer throws if Visual has a value missing from the map.
            Selector selector = this.selectorForVisual[this.Visual];

            // Prevent out of bounds case
            if (this.SelectedIndex < (selector.Items.Count - 1))
            {
                // With 5 items, index 3 becomes 4, and index 4 stays put. With no items the bound
                // is -1, so nothing changes.
                this.SelectedIndex += 1;
            }
        }

        private void OnClickDecrement(Object sender, RoutedEventArgs e)
        {
            // Prevent out of bounds case
            if (this.SelectedIndex > 0)
            {
                // Index 0 is the floor, and this check does not depend on the item count.
                this.SelectedIndex -= 1;
            }
        }

        private void OnMouseWheel(Object sender, MouseWheelEventArgs e)
        {
            // A wheel event already handled by an inner element is left alone.
            if (e.Handled)
            {
                return;
            }

            // When the arrows are hidden, the wheel is not used for stepping, and the event
            // continues to bubble.
            if (this.ArrowButtonsVisibility != Visibility.Visible)
            {
                return;
            }

            // Marking the event handled stops enclosing scroll viewers from also scrolling.
            e.Handled = true;

            Selector selector = this.selectorForVisual[this.Visual];

            // A negative delta (wheel turned toward the user) moves to the next item, and a
            // positive delta moves to the previous one. Zero does nothing. Passing null args works
            // because the step handlers never read them.
            Int32 delta = e.Delta;
            if (delta < 0)
            {
                this.OnClickIncrement(selector, null);
            }
            else if (delta > 0)
            {
                this.OnClickDecrement(selector, null);
            }
        }

        private void OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (this.SelectionChanged != null)
            {
                // Re-raised with this control as the sender, while keeping the inner selector's
                // event args.
                this.SelectionChanged(this, e);
            }

            this.RefreshButtonEnabledStates();
        }

        private void OnItemsSourceChanged(Object sender, EventArgs e)
        {
            this.RefreshButtonEnabledStates();
        }

        /// <summary>
        /// Enables each step control only when a step in that direction is possible. For example,
        /// with 3 items at index 2, increment is disabled and decrement is enabled. Only the
        /// current layout's controls are updated.
        /// </summary>
        private void RefreshButtonEnabledStates()
        {
            Selector selector = this.selectorForVisual[this.Visual];

            UIElement incrementControl = this.incrementControlForVisual[this.Visual];
            incrementControl.IsEnabled = this.SelectedIndex < (selector.Items.Count - 1);

            UIElement decrementControl = this.decrementControlForVisual[this.Visual];
            decrementControl.IsEnabled = this.SelectedIndex > 0;
        }
    }
}
