namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Media.Animation;
    using NationalInstruments.Controls;
    using NationalInstruments.SoftFrontPanel.Resources;
    using System.Windows.Controls;
    using NationalInstruments.Controls.Primitives;
    using System.Globalization;
    #region VpsChannelControl

    /// <summary>
    /// Vps control used to display and set voltage and current for the Dc Power controls
    /// </summary>
    public sealed partial class VpsChannelControl : System.Windows.Controls.UserControl
    {
        #region Public properties

        /// <summary>
        /// Identifies the VpsChannelControl.ChannelName dependency property.
        /// </summary>
        public static readonly DependencyProperty ChannelNameProperty = DependencyProperty.Register("ChannelName", typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(Strings.Positive6V));

        /// <summary> 
        /// Gets or Sets a value indicating if the voltage setpoint is enabled. 
        /// </summary> 
        public static readonly DependencyProperty IsVoltageSetpointEnabledProperty =
            DependencyProperty.Register("IsVoltageSetpointEnabled", typeof(bool), typeof(VpsChannelControl), new UIPropertyMetadata(true));
        /// <summary>
        /// Identifies the VpsChannelControl.VoltageReadback dependency property.
        /// </summary>
        public static readonly DependencyProperty VoltageReadbackProperty = DependencyProperty.Register("VoltageReadback",
            typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Identifies the VpsChannelControl.VoltageReadbackUnits property.
        /// </summary>
        public static readonly DependencyProperty VoltageReadbackUnitsProperty = DependencyProperty.Register("VoltageReadbackUnits",
            typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(Strings.V));

        /// <summary> 
        /// Identifies the VpsChannelControl.VoltageSetpointRange property. 
        /// </summary> 
        public static readonly DependencyProperty VoltageSetpointRangeProperty =
            DependencyProperty.Register("VoltageSetpointRange", typeof(Range<double>), typeof(VpsChannelControl), new UIPropertyMetadata(new Range<double>(0, 10)));
        /// <summary>
        /// Identifies the VpsChannelControl.VoltageSetpointUnits property.
        /// </summary>
        public static readonly DependencyProperty VoltageSetpointUnitsProperty =
            DependencyProperty.Register("VoltageSetpointUnits", typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(Strings.V));
        /// <summary>
        /// Identifies the VpsChannelControl.VoltageSetpointValue property.
        /// </summary>
        public static readonly DependencyProperty VoltageSetpointValueProperty = DependencyProperty.Register("VoltageSetpointValue",
            typeof(double), typeof(VpsChannelControl), new UIPropertyMetadata(0d));
        /// <summary> 
        /// Gets or Sets a value indicating if the amperage setpoint is enabled. 
        /// </summary> 
        public static readonly DependencyProperty IsAmperageSetpointEnabledProperty =
            DependencyProperty.Register("IsAmperageSetpointEnabled", typeof(bool), typeof(VpsChannelControl), new UIPropertyMetadata(true));
        /// <summary>
        /// Identifies the VpsChannelControl.AmperageReadback dependency property.
        /// </summary>
        public static readonly DependencyProperty AmperageReadbackProperty = DependencyProperty.Register("AmperageReadback",
            typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Identifies the VpsChannelControl.AmperageReadbackUnits property.
        /// </summary>
        public static readonly DependencyProperty AmperageReadbackUnitsProperty = DependencyProperty.Register("AmperageReadbackUnits",
            typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(Strings.A));
        /// <summary> 
        /// Identifies the VpsChannelControl.AmperageSetpointRange property. 
        /// </summary> 
        public static readonly DependencyProperty AmperageSetpointRangeProperty = DependencyProperty.Register("AmperageSetpointRange",
              typeof(Range<double>), typeof(VpsChannelControl), new UIPropertyMetadata(new Range<double>(0, 10)));
        /// <summary>
        /// Identifies the VpsChannelControl.AmperageSetpointUnits property.
        /// </summary>
        public static readonly DependencyProperty AmperageSetpointUnitsProperty = DependencyProperty.Register("AmperageSetpointUnits",
            typeof(string), typeof(VpsChannelControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Identifies the VpsChannelControl.AmperageSetpointValue property.
        /// </summary>
        public static readonly DependencyProperty AmperageSetpointValueProperty = DependencyProperty.Register("AmperageSetpointValue",
            typeof(double), typeof(VpsChannelControl), new UIPropertyMetadata(0d));
        /// <summary>
        /// Identifies the VpsChannelControl.OperatingMode property.
        /// </summary>
        public static readonly DependencyProperty OperatingModeProperty = DependencyProperty.Register("OperatingMode", typeof(VpsComplianceMode),
            typeof(VpsChannelControl), new UIPropertyMetadata(VpsComplianceMode.None, OnOperatingModeChanged));
        /// <summary>
        /// Identifies the VpsChannelControl.OperatingModeVisibility property.
        /// </summary>
        public static readonly DependencyProperty OperatingModeVisibilityProperty = DependencyProperty.Register("OperatingModeVisibility",
            typeof(Visibility), typeof(VpsChannelControl), new UIPropertyMetadata(Visibility.Visible, OnOperatingModeVisibilityChanged));
        /// <summary>
        /// Identifies the VpsChannelControl.ConstantVoltageModeOpacity property.
        /// </summary>
        public static readonly DependencyProperty ConstantVoltageModeOpacityProperty = DependencyProperty.Register("ConstantVoltageModeOpacity",
            typeof(double), typeof(VpsChannelControl), new UIPropertyMetadata(1d));
        /// <summary>
        /// Identifies the VpsChannelControl.ConstantCurrentModeOpacity property.
        /// </summary>
        public static readonly DependencyProperty ConstantCurrentModeOpacityProperty = DependencyProperty.Register("ConstantCurrentModeOpacity",
            typeof(double), typeof(VpsChannelControl), new UIPropertyMetadata(1d));
        /// <summary>
        /// Identifies the VpsChannelControl.NegativeSignVisibility property.
        /// </summary>
        public static readonly DependencyProperty NegativeSignVisibilityProperty = DependencyProperty.Register("NegativeSignVisibility", typeof(Visibility),
            typeof(VpsChannelControl), new UIPropertyMetadata(Visibility.Hidden));
        /// <summary>
        /// Identifies the VpsChannelControl.VoltageMagnitude dependency property.
        /// </summary>
        public static readonly DependencyProperty VoltageMagnitudeProperty = DependencyProperty.Register("VoltageMagnitude",
            typeof(int), typeof(VpsChannelControl), new UIPropertyMetadata(-3));
        /// <summary>
        /// Identifies the VpsChannelControl.AmperageMagnitude dependency property.
        /// </summary>
        public static readonly DependencyProperty AmperageMagnitudeProperty = DependencyProperty.Register("AmperageMagnitude",
            typeof(int), typeof(VpsChannelControl), new UIPropertyMetadata(-3));

        /// <summary>
        /// Identifies the VpsChannelControl.VoltageDigitsToDisplay dependency property.
        /// </summary>
        public static readonly DependencyProperty VoltageDigitsToDisplayProperty = DependencyProperty.Register("VoltageDigitsToDisplay",
            typeof(int), typeof(VpsChannelControl), new UIPropertyMetadata(5));

        /// <summary>
        /// Identifies the VpsChannelControl.AmperageDigitsToDisplay dependency property.
        /// </summary>
        public static readonly DependencyProperty AmperageDigitsToDisplayProperty = DependencyProperty.Register("AmperageDigitsToDisplay",
            typeof(int), typeof(VpsChannelControl), new UIPropertyMetadata(5));

        /// <summary>
        /// Tracks whether the last VoltageSetpointRange assignment had a negative minimum. While it
        /// is true, values and events pass through sign-flipped so that the picker only ever works
        /// with non-negative magnitudes.
        /// </summary>
        private bool rangeInverted = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the VpsChannelControl class.
        /// </summary>
        public VpsChannelControl()
        {
            this.InitializeComponent();
            // The XAML binds to this control's own properties, so the control is its own data
            // context. A DataContext set from outside replaces it and breaks those bindings.
            this.DataContext = this;
            // The sign glyph comes from the current culture so it matches locally formatted
            // numbers. It is set once here, so a later culture change does not update it.
            this.negativeSign.Text = CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
            this.UpdateOperatingModeVisibility();
        }

        #endregion

        #region Events

        /// <summary> 
        /// Occurs when amperage value is changed.
        /// </summary> 
        public event EventHandler<ValueChangedEventArgs<double>> AmperageValueChanged;

        /// <summary> 
        /// Occurs when voltage value is changed. 
        /// </summary> 
        public event EventHandler<ValueChangedEventArgs<double>> VoltageValueChanged;

        #endregion

        #region #public properties

        /// <summary>
        /// Gets or Sets a value indicating the channel name.
        /// </summary>
        public String ChannelName
        {
            get
            {
                return (string)this.GetValue(ChannelNameProperty);
            }

            set
            {
                this.SetValue(ChannelNameProperty, value);
            }
        }


        /// <summary> 
        /// Gets or Sets a value indicating if the voltage setpoint is enabled. 
        /// </summary> 
        public bool IsVoltageSetpointEnabled
        {
            get { return (bool)this.GetValue(IsVoltageSetpointEnabledProperty); }
            set { this.SetValue(IsVoltageSetpointEnabledProperty, value); }
        }


        /// <summary>
        /// Gets or Sets the VpsChannelControl VoltageReadback dependency property.
        /// </summary>
        public string VoltageReadback
        {
            get { return (string)GetValue(VoltageReadbackProperty); }
            set { SetValue(VoltageReadbackProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl VoltageReadbackUnits dependency property.
        /// </summary>
        public string VoltageReadbackUnits
        {
            get { return (string)GetValue(VoltageReadbackUnitsProperty); }
            set { SetValue(VoltageReadbackUnitsProperty, value); }
        }

        /// <summary> 
        /// Gets or Sets the VpsChannelControl VoltageSetpointRange property.
        ///  If the Min of the range is a negative number then the range sign is inverted internal to this control so that the display is as expected for a bipolar supply. 
        /// </summary> 
        public Range<double> VoltageSetpointRange
        {
            get { return (Range<double>)GetValue(VoltageSetpointRangeProperty); }

            // This runs only when the CLR setter is called. Bindings or SetValue calls that write
            // VoltageSetpointRangeProperty directly bypass the inversion and never update
            // rangeInverted.
            set
            {
                // If the setpoint is negative inverte the events and show the negative sign
                Range<double> tempRange = value;

                // The -0.001 threshold treats a minimum only just below zero as unipolar. For
                // example, a minimum of -0.0005 leaves the range as is, while -5 inverts it.
                if (tempRange.Minimum < -0.001)
                {
                    rangeInverted = true;
                    this.NegativeSignVisibility = Visibility.Visible;

                    var min = value.Minimum;
                    var max = value.Maximum;
                    // The range is mirrored about zero. For example, (-10, 0) becomes (0, 10),
                    // and the picker then shows 10 for -10 V; (-10, -2) becomes (2, 10), and a
                    // bipolar (-10, 10) stays (-10, 10).
                    tempRange = new Range<double>(-max, -min);
                }
                else
                {
                    rangeInverted = false;
                    this.NegativeSignVisibility = Visibility.Hidden;
                }

                // The stored range is always the possibly mirrored one. The getter therefore
                // returns the inverted range, not the value that was assigned.
                SetValue(VoltageSetpointRangeProperty, tempRange);
            }
        }
        /// <summary>
        /// Gets or Sets the VpsChannelControl VoltageSetpointUnits dependency property.
        /// </summary>
        public string VoltageSetpointUnits
        {
            get { return (string)GetValue(VoltageSetpointUnitsProperty); }
            set { SetValue(VoltageSetpointUnitsProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl VoltageSetpointValue dependency property.
        /// If the VoltageSetpointRange min is a negative number then the sign here needs to be inverted.
        /// </summary>
        /// <remarks>
        /// If min and max are bipolar, the absolute value of these must be the same. For example, if min = -10, max = 10.
        /// </remarks>
        public double VoltageSetpointValue
        {
            // The getter returns the stored picker value without undoing the inversion. With an
            // inverted range, it reads 5 after -5 was set.
            get
            {
                return (double)GetValue(VoltageSetpointValueProperty);
            }

            // Set the range before the value. rangeInverted is read here, so a value assigned
            // first is stored with the wrong sign. For example, with an inverted range, -5 is
            // stored as 5 for the picker.
            set
            {
                double tempValue = value;
                if (rangeInverted)
                {
                    tempValue = -value;
                }
                // Setting the value through the binding raises the picker's ValueChanged. That can
                // fire VoltageValueChanged even for programmatic sets.
                SetValue(VoltageSetpointValueProperty, tempValue); ;
            }
        }

        /// <summary> 
        /// Gets or Sets a value indicating if the amperage setpoint is enabled. 
        /// </summary> 
        public bool IsAmperageSetpointEnabled
        {
            get { return (bool)this.GetValue(IsAmperageSetpointEnabledProperty); }
            set { this.SetValue(IsAmperageSetpointEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl AmperageReadback dependency property.
        /// </summary>
        public string AmperageReadback
        {
            get { return (string)GetValue(AmperageReadbackProperty); }
            set { SetValue(AmperageReadbackProperty, value); }
        }
        /// <summary>
        /// Gets or Sets the VpsChannelControl AmperageReadbackUnits dependency property.
        /// </summary>
        public string AmperageReadbackUnits
        {
            get { return (string)GetValue(AmperageReadbackUnitsProperty); }
            set { SetValue(AmperageReadbackUnitsProperty, value); }
        }
        /// <summary> 
        /// Gets or Sets the VpsChannelControl AmperageSetpointRange property. 
        /// </summary> 
        public Range<double> AmperageSetpointRange
        {
            get { return (Range<double>)GetValue(AmperageSetpointRangeProperty); }
            set { SetValue(AmperageSetpointRangeProperty, value); }
        }
        /// <summary>
        /// Gets or Sets the VpsChannelControl AmperageSetpointUnits dependency property.
        /// </summary>
        public string AmperageSetpointUnits
        {
            get { return (string)GetValue(AmperageSetpointUnitsProperty); }
            set { SetValue(AmperageSetpointUnitsProperty, value); }
        }
        /// <summary>
        /// Gets or Sets the VpsChannelControl AmperageSetpointValue dependency property.
        /// </summary>
        public double AmperageSetpointValue
        {
            get
            {
                return (double)GetValue(AmperageSetpointValueProperty);
            }
            set
            {
                SetValue(AmperageSetpointValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl.OperatingMode dependency property.
        /// </summary>
        public VpsComplianceMode OperatingMode
        {
            get { return (VpsComplianceMode)GetValue(OperatingModeProperty); }
            set { SetValue(OperatingModeProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl.OperatingModeVisibility dependency property.
        /// </summary>
        public Visibility OperatingModeVisibility
        {
            get { return (Visibility)GetValue(OperatingModeVisibilityProperty); }
            set { SetValue(OperatingModeVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl.ConstantVoltageModeOpacity dependency property.
        /// </summary>
        public double ConstantVoltageModeOpacity
        {
            get { return (double)GetValue(ConstantVoltageModeOpacityProperty); }
            set { SetValue(ConstantVoltageModeOpacityProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl.ConstantCurrentModeOpacity dependency property.
        /// </summary>
        public double ConstantCurrentModeOpacity
        {
            get { return (double)GetValue(ConstantCurrentModeOpacityProperty); }
            set { SetValue(ConstantCurrentModeOpacityProperty, value); }

        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl negative sign visible property.
        /// </summary>
        public Visibility NegativeSignVisibility
        {
            get { return (Visibility)GetValue(NegativeSignVisibilityProperty); }
            set { SetValue(NegativeSignVisibilityProperty, value); }
        }
        /// <summary>
        /// Gets or Sets the VpsChannelControl VoltageMagnitude dependency property.
        /// </summary>
        public int VoltageMagnitude
        {
            get
            {

                return (int)this.GetValue(VoltageMagnitudeProperty);
            }

            set
            {
                this.SetValue(VoltageMagnitudeProperty, value);
            }

        }
        /// <summary>
        /// Gets or Sets the VpsChannelControl AmperageMagnitude dependency property.
        /// </summary>
        public int AmperageMagnitude
        {
            get
            {

                return (int)this.GetValue(AmperageMagnitudeProperty);
            }

            set
            {
                this.SetValue(AmperageMagnitudeProperty, value);
            }

        }

        /// <summary>
        /// Gets or Sets the VpsChannelControl VoltageDigitsToDisplay dependency property.
        /// </summary>
        public int VoltageDigitsToDisplay
        {
            get
            {

                return (int)this.GetValue(VoltageDigitsToDisplayProperty);
            }

            set
            {
                this.SetValue(VoltageDigitsToDisplayProperty, value);
            }

        }


        /// <summary>
        /// Gets or Sets the VpsChannelControl AmperageDigitsToDisplay dependency property.
        /// </summary>
        public int AmperageDigitsToDisplay
        {
            get
            {

                return (int)this.GetValue(AmperageDigitsToDisplayProperty);
            }

            set
            {
                this.SetValue(AmperageDigitsToDisplayProperty, value);
            }

        }


        #endregion

        #region Dependency Property Callbacks

        /// <summary>
        /// Mode and visibility changes share one recompute, so neither can leave stale opacities.
        /// </summary>
        private static void OnOperatingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VpsChannelControl channelControl = (VpsChannelControl)o;
            channelControl.UpdateOperatingModeVisibility();
        }

        private static void OnOperatingModeVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VpsChannelControl channelControl = (VpsChannelControl)o;
            channelControl.UpdateOperatingModeVisibility();
        }

        /// <summary>
        /// Both readbacks are shown at full opacity by default. In a compliance mode the other
        /// readback is faded, and nothing is faded when the mode indicator is hidden or the mode
        /// is None.
        /// </summary>
        private void UpdateOperatingModeVisibility()
        {
            const double FadeOpacity = 0.1;
            const double FullOpacity = 1;

            double constantVoltageOpacity = FullOpacity;
            double constantCurrentOpacity = FullOpacity;

            // When the indicator is hidden, both readbacks are shown at full opacity.
            if (this.OperatingModeVisibility == Visibility.Visible)
            {
                switch (this.OperatingMode)
                {
                    case VpsComplianceMode.ConstantVoltage:
                        constantCurrentOpacity = FadeOpacity;
                        break;
                    case VpsComplianceMode.ConstantCurrent:
                        constantVoltageOpacity = FadeOpacity;
                        break;

                    default:
                        break;
                }
            }

            // Both opacities are always rewritten, so switching modes clears the previous
            // highlight.
            this.ConstantVoltageModeOpacity = constantVoltageOpacity;
            this.ConstantCurrentModeOpacity = constantCurrentOpacity;
        }

        /// <summary>Executes when voltage setpoint value changes.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{TValue}"/> instance containing the event data.</param>
        private void OnVoltageSetpointChanged(object sender, ValueChangedEventArgs<double> e)
        {
            // With no subscribers, a picker change goes nowhere, so nothing is lost by skipping
            // the event here.
            if (this.VoltageValueChanged != null)
            {
                var val = e.NewValue;

                // This undoes the display inversion so subscribers receive the real signed
                // setpoint. For example, a picker value of 5 on a negative supply is reported as
                // -5.
                if (rangeInverted)
                {
                    val = -e.NewValue;
                }
                // The old value is always reported as 0.0. Subscribers should use only NewValue.
                VoltageValueChanged(this, new ValueChangedEventArgs<double>(0.0, val, PropertyChangeSource.Property));
            }
        }
        /// <summary>Executes when amperage setpoint value changes.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{TValue}"/> instance containing the event data.</param>
        private void OnAmperageSetpointChanged(object sender, ValueChangedEventArgs<double> e)
        {
            {
                // Amperage is never inverted. The current setpoint keeps its sign regardless of
                // the voltage range.
                if (AmperageValueChanged != null)
                {
                    var val = e.NewValue;
                    AmperageValueChanged(this, new ValueChangedEventArgs<double>(0.0, val, PropertyChangeSource.Property));
                }
            }
        }
        #endregion
    }

    #endregion

}
