/*
 * A WPF control that shows a voltage window inside a vertical bar: the window runs from Offset -
 * Amplitude/2 to Offset + Amplitude/2 and is held inside FullRange. Dragging the top or bottom
 * thumb, the active section or the offset thumb turns pixel movement into a voltage delta and
 * updates Amplitude or Offset, rounded to fixed increments. Each Amplitude or Offset change goes
 * through a change callback that coerces the value into range, writes it back under a re-entry
 * guard, redraws the thumbs and section, and raises a change event. Hover and drag highlights are
 * opacity animations. Ticks are rebuilt when FullRange, the render size or Mode changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.SoftFrontPanel.Model;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// A control that displays Amplitude and Offset values in a view.
    /// </summary>
    public sealed partial class AmplitudeOffsetControl
    {
        /// <summary>
        /// Property for the FullRange property.
        /// </summary>
        public static readonly DependencyProperty FullRangeProperty =
            DependencyProperty.Register(
                FullRangeString,
                typeof(Range<double>),
                typeof(AmplitudeOffsetControl),
                new PropertyMetadata(new Range<double>(0, 100)));

        /// <summary>
        /// Property for the Amplitude property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeProperty =
            DependencyProperty.Register(
                AmplitudeString,
                typeof(double),
                typeof(AmplitudeOffsetControl),
                new FrameworkPropertyMetadata(0.0, OnAmplitudeChanged));

        /// <summary>
        /// Property for the Offset property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(
                OffsetString,
                typeof(double),
                typeof(AmplitudeOffsetControl),
                new FrameworkPropertyMetadata(0.0, OnOffsetChanged));

        /// <summary>
        /// Property for the AmplitudeFormatter property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeFormatterProperty =
            DependencyProperty.Register(
                AmplitudeFormatterString,
                typeof(ValueFormatter),
                typeof(AmplitudeOffsetControl),
                new PropertyMetadata(new GeneralValueFormatter()));

        /// <summary>
        /// Property for the OffsetFormatter property.
        /// </summary>
        public static readonly DependencyProperty OffsetFormatterProperty =
            DependencyProperty.Register(
                OffsetFormatterString,
                typeof(ValueFormatter),
                typeof(AmplitudeOffsetControl),
                new PropertyMetadata(new GeneralValueFormatter()));

        /// <summary>
        /// Property for the Units property.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register(
                UnitsString,
                typeof(string),
                typeof(AmplitudeOffsetControl),
                new PropertyMetadata(NationalInstruments.SoftFrontPanel.Resources.Strings.V));

        /// <summary>
        /// Property for the Linked property.
        /// </summary>
        public static readonly DependencyProperty LinkedProperty =
            DependencyProperty.Register(
                LinkedString,
                typeof(bool),
                typeof(AmplitudeOffsetControl),
                new FrameworkPropertyMetadata(
                    true,
                    OnLinkedChanged));

        /// <summary>
        /// Property for the Mode property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(
                ModeString,
                typeof(AmplitudeOffsetControlMode),
                typeof(AmplitudeOffsetControl),
                new FrameworkPropertyMetadata(
                    AmplitudeOffsetControlMode.Normal,
                    OnModeChanged));

        /// <summary>
        /// Each name string must match its CLR property name, because the same string registers the
        /// dependency property and, for Linked, builds the binding path of the link toggle.
        /// </summary>
        private const string FullRangeString = "FullRange";

        private const string AmplitudeString = "Amplitude";

        private const string OffsetString = "Offset";

        private const string AmplitudeFormatterString = "AmplitudeFormatter";

        private const string OffsetFormatterString = "OffsetFormatter";

        private const string UnitsString = "Units";

        private const string ModeString = "Mode";

        private const string LinkedString = "Linked";

        /// <summary>
        /// Tick widths in pixels. CreateTick starts every tick short and widens it to the long
        /// length at the quarter and half marks of FullRange.Maximum.
        /// </summary>
        private const int ShortTickLength = 9;

        private const int LongTickLength = 16;

        /// <summary>
        /// Right margin in pixels for the top and bottom thumb labels, applied by UpdateControls.
        /// </summary>
        private const int TextMargin = 95;

        /// <summary>
        /// One duration and one pair of animations are shared by every highlight and click element.
        /// Starting an animation on one element does not affect the others.
        /// </summary>
        private readonly Duration duration;

        private readonly DoubleAnimation animateToVisible;

        private readonly DoubleAnimation animateToHidden;

        /// <summary>
        /// Pointer position inside the dragged element, recorded only on mouse press. Only one
        /// element can hold mouse capture at a time, so the four drag targets can share it.
        /// </summary>
        private Point previousMousePosition;

        /// <summary>
        /// Cached on first read by Is100PercentDpi and never recomputed afterwards.
        /// </summary>
        private bool? is100PercentDpi = null;

        /// <summary>
        /// Re-entry guard shared by UpdateAmplitude and UpdateOffset. It is set only while a
        /// coerced value is being written back.
        /// </summary>
        private bool isAssigningCoercedValue;

        /// <summary>
        /// Initializes a new instance of the AmplitudeOffsetControl class.
        /// </summary>
        public AmplitudeOffsetControl()
        {
            this.InitializeComponent();

            // Default step of 0.05 for the offset. AmplitudeIncrement doubles it to 0.1, so each
            // edge of the window moves by 0.05 when the amplitude changes.
            this.SmallestIncrement = .05;
            // Requires the application resource GlobalShortTransitionDuration. Both fade
            // animations use this duration.
            this.duration = (Duration)Application.Current.Resources["GlobalShortTransitionDuration"];
            this.animateToVisible = new DoubleAnimation(1, this.duration);
            this.animateToHidden = new DoubleAnimation(0, this.duration);

            // Top and bottom thumbs each name the other's click path as their secondary element.
            // While linked, dragging one lights both, because a linked amplitude change moves both
            // edges.
            this.SetupMovementControl(
                this.topThumb,
                this.topThumbClickPath,
                this.bottomThumbClickPath,
                this.HandleTopMovement);
            this.SetupMovementControl(
                this.bottomThumb,
                this.bottomThumbClickPath,
                this.topThumbClickPath,
                this.HandleBottomMovement);
            // The active section and the offset thumb both shift the offset. Neither has a
            // secondary highlight.
            this.SetupMovementControl(
                this.activeVoltageSection,
                this.activeClick,
                null,
                this.HandleVoltageSectionMovement);
            this.SetupMovementControl(
                this.offsetThumb,
                this.offsetThumbClickPath,
                null,
                this.HandleVoltageSectionMovement);

            // The third and fourth pairs cross-highlight the opposite thumb on hover. The
            // predicate is checked at each MouseEnter, so toggling the link takes effect on the
            // next hover.
            this.SetupHighlight(this.topThumb, this.topThumbHoverPath, () => true);
            this.SetupHighlight(this.bottomThumb, this.bottomThumbHoverPath, () => true);
            this.SetupHighlight(this.topThumb, this.bottomThumbHoverPath, () => this.linkIcon.IsChecked == true);
            this.SetupHighlight(this.bottomThumb, this.topThumbHoverPath, () => this.linkIcon.IsChecked == true);
            this.SetupHighlight(this.activeVoltageSection, this.activeHover, () => true);
            this.SetupHighlight(this.offsetThumb, this.offsetThumbHoverPath, () => true);

            // IsChecked binds two-way by default, so clicking the link icon writes Linked. The
            // drag handlers read linkIcon.IsChecked rather than Linked.
            this.linkIcon.SetBinding(
                ToggleButton.IsCheckedProperty,
                new Binding { Source = this, Path = new PropertyPath(LinkedString) });

            // Each connector fades out as the matching hover path fades in. For example, a hover
            // opacity of 0.25 gives the connector 0.75.
            this.topConnector.SetBinding(
                UIElement.OpacityProperty,
                new Binding
                {
                    Converter = new InverseOpacityValueConverter(),
                    Source = this.topThumbHoverPath,
                    Path = new PropertyPath("Opacity")
                });

            this.bottomConnector.SetBinding(
                UIElement.OpacityProperty,
                new Binding
                {
                    Converter = new InverseOpacityValueConverter(),
                    Source = this.bottomThumbHoverPath,
                    Path = new PropertyPath("Opacity")
                });
            // While the control is disabled, the coercion helpers pass values through unchanged.
            this.IsEnabledChanged += this.OnIsEnabledChanged;
        }

        /// <summary>
        /// Fired when the Amplitude value changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<double>> AmplitudeChanged;

        /// <summary>
        /// Fired when the Offset value changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<double>> OffsetChanged;

        /// <summary>
        /// Fired when the FullRange value changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<Range<double>>> FullRangeChanged;

        /// <summary>
        /// Fired when the Linked value changes.
        /// </summary>
        public event EventHandler LinkedChanged;

        /// <summary>
        /// Gets or sets the FullRange value.
        /// This represents the full range of allowable values.
        /// </summary>
        public Range<double> FullRange
        {
            get
            {
                return (Range<double>)this.GetValue(FullRangeProperty);
            }

            set
            {
                // Only the minimum and maximum are compared. An equal range skips the redraw and
                // raises no FullRangeChanged.
                if (this.FullRange.Minimum == value.Minimum && this.FullRange.Maximum == value.Maximum)
                {
                    return;
                }

                // Captured before SetValue so the event can report the old range.
                var previous = this.FullRange;
                this.SetValue(FullRangeProperty, value);
                // The FullRange registration has no change callback, so labels and ticks are
                // refreshed here in the CLR setter. The labels are built from Maximum and half of
                // Maximum only.
                this.UpperTickLabel.Text = this.FullRange.Maximum.ToString();
                this.UpperMiddleTickLabel.Text = (this.FullRange.Maximum / 2).ToString();
                this.LowerMiddleTickLabel.Text = (this.FullRange.Maximum / 2).ToString();
                this.LowerTickLabel.Text = this.FullRange.Maximum.ToString();
                this.CreateTicks();
                this.BackgroundBar.Visibility = Visibility.Visible;

                // The event is always tagged PropertyChangeSource.User, whatever set the value.
                var e = new ValueChangedEventArgs<Range<double>>(previous, value, PropertyChangeSource.User);
                this.NotifyFullRangeChanged(e);
            }
        }

        /// <summary>
        /// Gets or sets the Amplitude value.
        /// </summary>
        public double Amplitude
        {
            get
            {
                // In OffsetOnly mode the stored amplitude is hidden. Maximum and Minimum then both
                // equal Offset, and offset coercion uses the full range.
                if (this.Mode == AmplitudeOffsetControlMode.OffsetOnly)
                {
                    return 0;
                }

                return (double)this.GetValue(AmplitudeProperty);
            }

            set
            {
                this.SetValue(AmplitudeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Offset value.
        /// </summary>
        public double Offset
        {
            get
            {
                return (double)this.GetValue(OffsetProperty);
            }

            set
            {
                this.SetValue(OffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data formatter used to transform the Amplitude value into text.
        /// </summary>
        public ValueFormatter AmplitudeFormatter
        {
            get
            {
                return (ValueFormatter)this.GetValue(AmplitudeFormatterProperty);
            }

            set
            {
                this.SetValue(AmplitudeFormatterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data formatter used to transform the Offset value into text.
        /// </summary>
        public ValueFormatter OffsetFormatter
        {
            get
            {
                return (ValueFormatter)this.GetValue(OffsetFormatterProperty);
            }

            set
            {
                this.SetValue(OffsetFormatterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Units used to label the values with.
        /// </summary>
        public string Units
        {
            get
            {
                return (string)this.GetValue(UnitsProperty);
            }

            set
            {
                this.SetValue(UnitsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if the Amplitude maximum and the Offset maximum will
        /// change together, as well as the Amplitude minimum and the Offset
        /// minimum.
        /// </summary>
        public bool Linked
        {
            get
            {
                return (bool)this.GetValue(LinkedProperty);
            }

            set
            {
                this.SetValue(LinkedProperty, value);
            }
        }

        /// <summary>
        /// Gets the maximum value of the Amplitude and Offset that can be
        /// displayed on the control. This is equal to Offset + Amplitude / 2.
        /// This is a shortcut that is the same as the top of the voltage
        /// section.
        /// </summary>
        public double Maximum
        {
            get
            {
                // Top of the window. For example, Offset 5 and Amplitude 10 give 10, and Minimum
                // gives 0.
                return this.Offset + (this.Amplitude / 2);
            }
        }

        /// <summary>
        /// Gets the minimum value of the Amplitude and Offset that can be
        /// displayed on the control. This is equal to Offset - Amplitude / 2.
        /// This is a shortcut that is the same as the bottom of the voltage
        /// section.
        /// </summary>
        public double Minimum
        {
            get
            {
                return this.Offset - (this.Amplitude / 2);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the user is interacting with the control.
        /// </summary>
        public bool IsInUserInteraction { get; private set; }

        /// <summary>
        /// Gets or sets the smallest increment that can be changed by the user.
        /// </summary>
        public double SmallestIncrement { get; set; }

        /// <summary>
        /// Gets or sets the Mode that the control is in, restricting what values can be changed.
        /// </summary>
        public AmplitudeOffsetControlMode Mode
        {
            get { return (AmplitudeOffsetControlMode)this.GetValue(ModeProperty); }
            set { this.SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Gets the smallest increment that can be changed by the user.
        /// </summary>
        private double AmplitudeIncrement
        {
            // Twice the offset step, because an amplitude change spreads equally over both edges.
            get
            {
                return this.SmallestIncrement * 2;
            }
        }

        private bool Is100PercentDpi
        {
            get
            {
                if (!this.is100PercentDpi.HasValue)
                {
                    // True when the horizontal DPI factor, scaled by Display.Windows100PercentDPI
                    // and truncated to int, equals that constant. CreateTick uses it to decide
                    // whether ticks snap to device pixels.
                    this.is100PercentDpi = (int)(Display.GetXDpiFactor() * Display.Windows100PercentDPI) == Display.Windows100PercentDPI;
                }

                return this.is100PercentDpi.Value;
            }
        }

        /// <summary>
        /// Coerces the value of Amplitude into a valid range.
        /// </summary>
        /// <param name="amplitude">The value to check.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="range">The range of values.</param>
        /// <returns>A valid Amplitude value.</returns>
        public static double CoerceAmplitude(double amplitude, double offset, Range<double> range)
        {
            // Starts from the span of the range and removes twice the distance of the offset from
            // zero. For example, range -50..50 with offset 10 gives 100 - 20 = 80, so an amplitude
            // of 90 becomes 80 (window -30..50). A NaN offset leaves the full span.
            var max = range.Maximum - range.Minimum;
            var newMax = double.IsNaN(offset) ? max : max - (Math.Abs(offset) * 2);
            return CoerceValueIntoRange(amplitude, 0, newMax);
        }

        /// <summary>
        /// Coerces the value of Offset into a valid range.
        /// </summary>
        /// <param name="amplitude">The amplitude.</param>
        /// <param name="offset">The value to check.</param>
        /// <param name="range">The range of values.</param>
        /// <returns>A valid Offset value.</returns>
        public static double CoerceOffset(double amplitude, double offset, Range<double> range)
        {
            // Pulls both ends of the range in by half the amplitude. For example, range -50..50
            // with amplitude 40 limits the offset to -30..30. A NaN amplitude counts as zero.
            var halfAmplitude = amplitude / 2;
            if (double.IsNaN(amplitude))
            {
                halfAmplitude = 0;
            }

            var newMin = range.Minimum + halfAmplitude;
            var newMax = range.Maximum - halfAmplitude;
            return CoerceValueIntoRange(offset, newMin, newMax);
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Both pixel conversions and tick spacing depend on ActualHeight, so everything is
            // redrawn after a resize.
            base.OnRenderSizeChanged(sizeInfo);
            this.UpdateControls();
            this.CreateTicks();
        }

        private static void OnAmplitudeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (AmplitudeOffsetControl)o;
            // The callback passes only the old value. UpdateAmplitude reads the new value back
            // through the Amplitude getter.
            control.UpdateAmplitude((double)e.OldValue);
        }

        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (AmplitudeOffsetControl)o;
            control.UpdateOffset((double)e.OldValue);
        }

        private static void OnLinkedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (AmplitudeOffsetControl)o;
            control.UpdateLinked();
        }

        private static void OnModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (AmplitudeOffsetControl)o;
            control.UpdateMode();
        }

        /// <summary>
        /// Truncates toward zero through the int cast, so it never rounds up in magnitude. For
        /// example, 1.37 with step 0.1 gives 1.3, and -1.37 gives -1.3.
        /// </summary>
        private static double RoundValueToIncrement(double value, double increment)
        {
            var incrementCount = (int)(value / increment);
            return incrementCount * increment;
        }

        private static double CoerceValueIntoRange(double value, double minimum, double maximum)
        {
            // Clamps with Max first, then Min, so if minimum exceeds maximum the result is
            // maximum.
            return Math.Min(maximum, Math.Max(minimum, value));
        }

        private double CoerceValueIntoAmplitudeRange(double value)
        {
            // While the control is disabled, any value is kept as assigned.
            if (!this.IsEnabled)
            {
                return value;
            }

            return AmplitudeOffsetControl.CoerceAmplitude(value, this.Offset, this.FullRange);
        }

        private double CoerceValueIntoOffsetRange(double value)
        {
            if (!this.IsEnabled)
            {
                return value;
            }

            return AmplitudeOffsetControl.CoerceOffset(this.Amplitude, value, this.FullRange);
        }

        private double ConvertFromVoltageToPixel(double voltage)
        {
            // Scales a voltage to a pixel distance over the track left after both thumbs. It does
            // not subtract FullRange.Minimum, so callers use it as a displacement. For example, a
            // 300 px control with 20 px thumbs and range 0..100 gives 2.6 px per volt.
            var range = this.ActualHeight - this.topThumb.Height - this.bottomThumb.Height;
            var voltageRange = this.FullRange.Maximum - this.FullRange.Minimum;
            return voltage / voltageRange * range;
        }

        private double ConvertFromPixelToVoltage(double pixel)
        {
            // Inverse of ConvertFromVoltageToPixel, except that it uses the thumbs' ActualHeight
            // rather than Height.
            var range = this.ActualHeight - this.topThumb.ActualHeight - this.bottomThumb.ActualHeight;
            var voltageRange = this.FullRange.Maximum - this.FullRange.Minimum;
            return (pixel / range) * voltageRange;
        }

        private void SetupMovementControl(
            UIElement element, UIElement animationElement, UIElement secondaryAnimationElement, Action<double> movementAction)
        {
            // On press, keyboard focus is cleared, the mouse is captured and the grab point is
            // stored. IsInUserInteraction stays true until release or until IsEnabled changes.
            // Marking the event handled stops the press from reaching parent elements.
            element.MouseLeftButtonDown +=
                (sender, e) =>
                    {
                        Keyboard.ClearFocus();
                        this.previousMousePosition = e.GetPosition(element);
                        element.CaptureMouse();
                        this.IsInUserInteraction = true;
                        animationElement.BeginAnimation(UIElement.OpacityProperty, this.animateToVisible);
                        if (this.linkIcon.IsChecked == true && secondaryAnimationElement != null)
                        {
                            secondaryAnimationElement.BeginAnimation(UIElement.OpacityProperty, this.animateToVisible);
                        }

                        e.Handled = true;
                    };

            element.MouseMove +=
                (sender, e) =>
                    {
                        if (!element.IsMouseCaptured)
                        {
                            return;
                        }

                        // Position is measured in the element's own coordinates, which include the
                        // render transform that follows the value. The delta is therefore the
                        // pointer's distance from the grab point as the element now sits, not
                        // movement since the last event. Up is positive, because screen Y grows
                        // downward.
                        var position = e.GetPosition(element);
                        var delta = this.ConvertFromPixelToVoltage(this.previousMousePosition.Y - position.Y);
                        // A zero delta skips the handler, so no property is written and no change
                        // event fires.
                        if (delta != 0)
                        {
                            movementAction.Invoke(delta);
                        }

                        e.Handled = true;
                    };

            element.MouseLeftButtonUp +=
                (sender, e) =>
                    {
                        // Without capture, a release that started elsewhere would fade out
                        // highlights that were never shown.
                        if (!element.IsMouseCaptured)
                        {
                            return;
                        }

                        element.ReleaseMouseCapture();
                        this.IsInUserInteraction = false;
                        animationElement.BeginAnimation(UIElement.OpacityProperty, this.animateToHidden);
                        if (this.linkIcon.IsChecked == true && secondaryAnimationElement != null)
                        {
                            secondaryAnimationElement.BeginAnimation(UIElement.OpacityProperty, this.animateToHidden);
                        }

                        e.Handled = true;
                    };
        }

        private void SetupHighlight(UIElement container, UIElement animationElement, Func<bool> shouldHighlight)
        {
            // Enter fades in only when the predicate allows it. Leave always fades out, even if
            // nothing was shown.
            container.MouseEnter +=
                (sender, e) =>
                    {
                        if (shouldHighlight.Invoke())
                        {
                            animationElement.BeginAnimation(UIElement.OpacityProperty, this.animateToVisible);
                        }
                    };
            container.MouseLeave +=
                (sender, e) =>
                    {
                        animationElement.BeginAnimation(UIElement.OpacityProperty, this.animateToHidden);
                    };
        }

        private void HandleTopMovement(double delta)
        {
            // Linked: amplitude grows by the delta around a fixed offset, so both edges move by
            // half of it.
            if (this.linkIcon.IsChecked == true)
            {
                this.Amplitude = AmplitudeOffsetControl.RoundValueToIncrement(this.Amplitude + delta, this.AmplitudeIncrement);
                return;
            }

            // Unlinked: the bottom edge stays fixed. The new span is rounded and added back to it,
            // then kept between the current minimum and the top of FullRange. For example, window
            // 10..30 with delta 0.37 gives span 20.37, rounded to 20.3, so the new top is 30.3.
            var min = this.Minimum;
            var value = (this.Maximum - min) + delta;
            var rounded = AmplitudeOffsetControl.RoundValueToIncrement(value, this.AmplitudeIncrement) + min;
            rounded = AmplitudeOffsetControl.CoerceValueIntoRange(rounded, this.Minimum, this.FullRange.Maximum);
            this.UpdateAmplitudeOffsetFromMinimumMaximum(min, rounded);
        }

        private void HandleBottomMovement(double delta)
        {
            if (this.linkIcon.IsChecked == true)
            {
                // Subtracts the delta because dragging the bottom thumb down (a negative delta)
                // should widen the window.
                this.Amplitude = AmplitudeOffsetControl.RoundValueToIncrement(this.Amplitude - delta, this.AmplitudeIncrement);
                return;
            }

            // Unlinked: the top edge stays fixed. The span is negative here, so truncation shrinks
            // its magnitude. For example, window 10..30 with delta -0.37 gives -20.37, rounded to
            // -20.3, so the new bottom is 9.7. The result is then kept between the bottom of
            // FullRange and the current maximum.
            var max = this.Maximum;
            var value = (this.Minimum - max) + delta;
            var rounded = AmplitudeOffsetControl.RoundValueToIncrement(value, this.AmplitudeIncrement) + max;
            rounded = AmplitudeOffsetControl.CoerceValueIntoRange(rounded, this.FullRange.Minimum, this.Maximum);
            this.UpdateAmplitudeOffsetFromMinimumMaximum(rounded, max);
        }

        private void HandleVoltageSectionMovement(double delta)
        {
            // Moves the whole window. The offset callback then coerces the result so that both
            // edges stay inside FullRange.
            this.Offset = AmplitudeOffsetControl.RoundValueToIncrement(this.Offset + delta, this.SmallestIncrement);
        }

        private void UpdateAmplitudeOffsetFromMinimumMaximum(double minimum, double maximum)
        {
            // Offset is zeroed first because amplitude coercion removes twice the absolute offset.
            // With range -50..50 and an old offset of 40, a new window 0..40 would otherwise clip
            // the amplitude to 20. This sequence raises OffsetChanged twice, the first time with
            // the intermediate value 0, and AmplitudeChanged once.
            this.Offset = 0;
            this.Amplitude = maximum - minimum;
            this.Offset = (maximum + minimum) / 2.0;
        }

        /// <summary>
        /// Assigning the coerced value back re-enters this method through OnAmplitudeChanged.
        /// That second pass returns at once, so only this pass reports the change, from the value
        /// before the assignment to the coerced one.
        /// </summary>
        private void UpdateAmplitude(double previous)
        {
            if (this.isAssigningCoercedValue)
            {
                return;
            }

            // The event is raised even when coercion returns the old value, in which case previous
            // and actual are equal.
            var actual = this.CoerceValueIntoAmplitudeRange(this.Amplitude);
            this.isAssigningCoercedValue = true;
            this.Amplitude = actual;
            this.isAssigningCoercedValue = false;
            this.UpdateControls();

            var e = new ValueChangedEventArgs<double>(previous, actual, PropertyChangeSource.User);
            this.NotifyAmplitudeChanged(e);
        }

        /// <summary>
        /// This works like UpdateAmplitude, with the re-entry through OnOffsetChanged returning at
        /// once.
        /// </summary>
        private void UpdateOffset(double previous)
        {
            if (this.isAssigningCoercedValue)
            {
                return;
            }

            // Coerced against the current Amplitude, which reads 0 in OffsetOnly mode.
            var actual = this.CoerceValueIntoOffsetRange(this.Offset);
            this.isAssigningCoercedValue = true;
            this.Offset = actual;
            this.isAssigningCoercedValue = false;
            this.UpdateControls();

            var e = new ValueChangedEventArgs<double>(previous, actual, PropertyChangeSource.User);
            this.NotifyOffsetChanged(e);
        }

        private void UpdateLinked()
        {
            this.UpdateControls();
            // Raised after the redraw, with empty event data.
            this.NotifyLinkedChanged(new EventArgs());
        }

        private void UpdateMode()
        {
            this.CreateTicks();
            this.UpdateControls();
        }

        private void UpdateControls()
        {
            // Edges are clamped only for drawing. The stored Amplitude and Offset are not changed.
            var minimum = AmplitudeOffsetControl.CoerceValueIntoRange(this.Minimum, this.FullRange.Minimum, this.FullRange.Maximum);
            var maximum = AmplitudeOffsetControl.CoerceValueIntoRange(this.Maximum, this.FullRange.Minimum, this.FullRange.Maximum);

            if (this.Mode == AmplitudeOffsetControlMode.Normal)
            {
                // Normal mode sizes the section to the window span, never below 0. OffsetOnly
                // shrinks it to the offset thumb's height. Any other Mode value leaves the height
                // unchanged.
                this.activeVoltageSection.Height = Math.Max(this.ConvertFromVoltageToPixel(maximum - minimum), 0);
            }
            else if (this.Mode == AmplitudeOffsetControlMode.OffsetOnly)
            {
                this.activeVoltageSection.Height = this.offsetThumb.Height;
            }

            // Negated because screen Y grows downward, so a higher midpoint moves the section up.
            this.activeVoltageSection.RenderTransform = new TranslateTransform(0, -this.ConvertFromVoltageToPixel((maximum + minimum) / 2));

            // The offset thumb gets only its label text, no transform.
            this.UpdateThumb(this.topThumb, this.topThumbLabel, this.Maximum);
            this.UpdateThumb(this.bottomThumb, this.bottomThumbLabel, this.Minimum);
            this.UpdateThumb(this.offsetThumb, this.offsetThumbLabel, this.Offset, false);

            // Labels overlap the section by half its height, up to 8 px. For example, a 10 px
            // section gives 5 px and a 40 px section gives 8 px. The negative top and bottom
            // margins let each label extend past its thumb.
            var labelOverlap = Math.Min(this.activeVoltageSection.Height / 2, 8);
            var margin = new Thickness(0, -labelOverlap, AmplitudeOffsetControl.TextMargin, -labelOverlap);
            this.topThumbLabel.Margin = margin;
            this.bottomThumbLabel.Margin = margin;
        }

        private void UpdateThumb(FrameworkElement body, TextBlock content, double value, bool transform = true)
        {
            // The label shows the value clamped to FullRange, with two decimals and the units. For
            // example, 2.5 with units V gives "2.50 V".
            value = AmplitudeOffsetControl.CoerceValueIntoRange(value, this.FullRange.Minimum, this.FullRange.Maximum);
            content.Text = string.Format("{0:0.00} " + this.Units, value);
            if (transform)
            {
                body.RenderTransform = new TranslateTransform(0, -this.ConvertFromVoltageToPixel(value));
            }
        }

        private void NotifyAmplitudeChanged(ValueChangedEventArgs<double> e)
        {
            // Each Notify method checks for subscribers first, because raising an event with no
            // subscribers would throw on the null delegate.
            if (this.AmplitudeChanged != null)
            {
                this.AmplitudeChanged(this, e);
            }
        }

        private void NotifyOffsetChanged(ValueChangedEventArgs<double> e)
        {
            if (this.OffsetChanged != null)
            {
                this.OffsetChanged(this, e);
            }
        }

        private void NotifyFullRangeChanged(ValueChangedEventArgs<Range<double>> e)
        {
            if (this.FullRangeChanged != null)
            {
                this.FullRangeChanged(this, e);
            }
        }

        private void NotifyLinkedChanged(EventArgs e)
        {
            if (this.LinkedChanged != null)
            {
                this.LinkedChanged(this, e);
            }
        }

        private void CreateTicks()
        {
            this.BackgroundBar.Children.Clear();

            // One tick per whole number from the truncated minimum up to the maximum. For example,
            // range 0..8 gives 9 ticks.
            for (var i = (int)this.FullRange.Minimum; i <= this.FullRange.Maximum; i++)
            {
                this.BackgroundBar.Children.Add(this.CreateTick(i));
            }
        }

        private Line CreateTick(int value)
        {
            var line = new Line
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Width = ShortTickLength,
                Height = 1,
                Stretch = Stretch.Fill,
                X2 = 1,
                SnapsToDevicePixels = this.Is100PercentDpi
            };

            // The stroke comes from a resource reference, so it follows later changes to the brush
            // resource. The monitor mode is read only when the tick is created.
            if (InstrumentModeBehavior.GetMonitorMode(this) == MonitorMode.Power)
            {
                line.SetResourceReference(Shape.StrokeProperty, "MonitorPowerBackgroundBrush");
            }
            else
            {
                line.SetResourceReference(Shape.StrokeProperty, "SubduedTextBrush");
            }

            // Each tick is offset by value times the pixel spacing, measured from zero rather than
            // from FullRange.Minimum. The spacing uses a margin of two top-thumb heights.
            var range = this.FullRange.Maximum - this.FullRange.Minimum;
            var margin = this.topThumb.ActualHeight * 2;
            var spacingInPixels = (this.ActualHeight - margin) / range;
            line.RenderTransform = new TranslateTransform(0, spacingInPixels * value);

            // A maximum of 0 is excluded to avoid taking the remainder by zero. For example, a
            // maximum of 8 lengthens ticks at multiples of 2. A maximum of 10 is not divisible by
            // 4, so only the halves test applies and multiples of 5 are lengthened.
            var fullRangeMaximum = (int)this.FullRange.Maximum;
            if ((fullRangeMaximum != 0) && (fullRangeMaximum % 4 == 0) && (value % (fullRangeMaximum / 4) == 0))
            {
                line.Width = LongTickLength;
            }

            if ((fullRangeMaximum != 0) && (fullRangeMaximum % 2 == 0) && (value % (fullRangeMaximum / 2) == 0))
            {
                line.Width = LongTickLength;
            }

            return line;
        }

        private void ActiveVoltageMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click acts. Single clicks and a triple click (ClickCount 3) are
            // ignored.
            if (e.ClickCount != 2)
            {
                return;
            }

            e.Handled = true;
            // Resets to centre. The offset callback then coerces the 0 and raises OffsetChanged.
            this.Offset = 0;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Event handler.")]
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Disabled controls are drawn at 20% opacity. Any drag in progress stops counting as
            // user interaction.
            this.Opacity = this.IsEnabled ? 1 : .2;
            this.IsInUserInteraction = false;

            var allClickElements = new UIElement[] { this.topThumbClickPath, this.bottomThumbClickPath, this.offsetThumbClickPath, this.activeClick };
            foreach (var element in allClickElements)
            {
                // Only click highlights that are still visible are faded out.
                if (element.Opacity != 0)
                {
                    element.BeginAnimation(UIElement.OpacityProperty, this.animateToHidden);
                }
            }
        }

        private class InverseOpacityValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Both directions return 1 minus the value. Anything other than a double converted
                // to a double throws InvalidOperationException.
                if (targetType != typeof(double) || !(value is double))
                {
                    throw new InvalidOperationException();
                }

                return 1 - (double)value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (targetType != typeof(double) || !(value is double))
                {
                    throw new InvalidOperationException();
                }

                return 1 - (double)value;
            }
        }
    }
}
