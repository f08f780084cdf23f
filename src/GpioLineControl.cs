using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using NationalInstruments.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Represents a line of a GPIO port.
    /// </summary>
    public sealed partial class GpioLineControl
    {
        /// <summary>
        /// Defines the <see cref="Label"/> property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
                                                                                              typeof (string),
                                                                                              typeof (GpioLineControl),
                                                                                              new UIPropertyMetadata(
                                                                                                  string.Empty));

        /// <summary>
        /// Defines the <see cref="Value"/> property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                                                                                              typeof (bool),
                                                                                              typeof (GpioLineControl),
                                                                                              new UIPropertyMetadata(
                                                                                                  false));

        /// <summary>
        /// Defines the <see cref="State"/> property.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State",
                                                                                              typeof (GpioLineState),
                                                                                              typeof (GpioLineControl),
                                                                                              new FrameworkPropertyMetadata(
                                                                                                  GpioLineState.Input,
                                                                                                  OnStateChanged));

        /// <summary>
        /// Occurs after the pin state has changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<GpioLineState>> StateChanged;

        /// <summary>
        /// Initializes a new instance of GpioLineControl.
        /// </summary>
        public GpioLineControl()
        {
            InitializeComponent();
            // The control is its own data context, so bindings in its template resolve against
            // Label, Value and State directly.
            DataContext = this;
            OnStateChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// Gets or sets name of the pin this control represents.
        /// </summary>
        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current value of the pin.
        /// </summary>
        public bool Value
        {
            get { return (bool) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state of the pin represented by this control.
        /// </summary>
        public GpioLineState State
        {
            get { return (GpioLineState) GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GpioLineControl control = (GpioLineControl) d;

            // Input lines hide the toggle with Hidden rather than Collapsed, so the layout keeps
            // its space and rows of lines stay aligned when a line switches between input and
            // output.
            control.HighLowToggle.Visibility = control.State == GpioLineState.Input
                                                   ? Visibility.Hidden
                                                   : Visibility.Visible;
        }

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<ValueChangedEventArgs<GpioLineState>> handler = StateChanged;
            if (handler != null)
            {
                // A click does not change State, so the event reports the current State as both
                // the old and the new value, and the source is always Interaction because only a
                // click raises it.
                handler(this, new ValueChangedEventArgs<GpioLineState>(State, State, PropertyChangeSource.Interaction));
            }
        }
    }
}
