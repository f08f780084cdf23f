namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    using NationalInstruments.Controls;

    /// <summary>
    /// Shows a number and lets the user step it digit by digit with the Up and Down keys and the
    /// mouse wheel, or type a new one. The digit left of the caret is the one stepped; without a
    /// caret on a digit, the <see cref="Magnitude"/> digit is.
    /// </summary>
    public class DigitPicker : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(DigitPicker),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Identifies the <see cref="Range"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register(
                "Range",
                typeof(Range<double>),
                typeof(DigitPicker),
                new PropertyMetadata(new Range<double>(0, 1), OnRangeChanged));

        /// <summary>
        /// Identifies the <see cref="Magnitude"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MagnitudeProperty =
            DependencyProperty.Register(
                "Magnitude",
                typeof(int),
                typeof(DigitPicker),
                new PropertyMetadata(-3, OnDisplayChanged, CoerceMagnitude));

        /// <summary>
        /// Identifies the <see cref="DigitsToDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitsToDisplayProperty =
            DependencyProperty.Register(
                "DigitsToDisplay",
                typeof(int),
                typeof(DigitPicker),
                new PropertyMetadata(4, OnDisplayChanged, CoerceDigitsToDisplay));

        private readonly TextBox textBox;
        private readonly Popup popup;
        private readonly ListBox dropDownList;
        private readonly DigitPickerDropDownInfoFactory dropDownInfoFactory = new DigitPickerDropDownInfoFactory();

        private UnitMagnitudeValueFormatter valueFormatter;
        private IDigitPickerDropDownStrategy dropDownStrategy;
        private PropertyChangeSource changeSource = PropertyChangeSource.Code;
        private bool settingText;
        private Range<int> magnitudeRange = new Range<int>(-15, 15);
        private int maximumDigitsToDisplay = 6;
        private double minimumValueChange;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitPicker"/> class.
        /// </summary>
        public DigitPicker()
        {
            textBox = new TextBox { TextAlignment = TextAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center };
            textBox.PreviewKeyDown += TextBoxPreviewKeyDown;
            textBox.PreviewTextInput += TextBoxPreviewTextInput;
            textBox.TextChanged += TextBoxTextChanged;
            textBox.LostKeyboardFocus += (sender, e) => CloseDropDownAndShowValue();

            // Entries take no focus, so typing stays in the text box while the list is open.
            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(UIElement.IsEnabledProperty, new Binding("IsEnabled")));
            itemStyle.Setters.Add(new Setter(UIElement.FocusableProperty, false));
            dropDownList = new ListBox { Focusable = false, ItemContainerStyle = itemStyle };
            dropDownList.PreviewMouseLeftButtonUp += DropDownListPreviewMouseLeftButtonUp;

            popup = new Popup
            {
                Child = dropDownList,
                PlacementTarget = textBox,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
            };

            var root = new Grid();
            root.Children.Add(textBox);
            root.Children.Add(popup);
            Content = root;
            ForceUpdateFormattedValue();
        }

        /// <summary>
        /// Occurs when <see cref="Value"/> changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<double>> ValueChanged;

        /// <summary>
        /// Occurs when <see cref="Range"/> changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<Range<double>>> RangeChanged;

        /// <summary>
        /// Gets or sets the value. Setting it does not coerce it into <see cref="Range"/>; see
        /// <see cref="CheckRange"/>.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the range the user can step and type within.
        /// </summary>
        public Range<double> Range
        {
            get { return (Range<double>)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        /// <summary>
        /// Gets the value the picker is moving to. The picker does not animate, so this is the
        /// value it holds.
        /// </summary>
        public double TargetValue
        {
            get { return Value; }
        }

        /// <summary>
        /// Gets or sets the power of ten of the least significant digit shown, kept within
        /// <see cref="MagnitudeRange"/>. It is the digit stepped when the caret is on no digit.
        /// </summary>
        public int Magnitude
        {
            get { return (int)GetValue(MagnitudeProperty); }
            set { SetValue(MagnitudeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the range of <see cref="Magnitude"/>. Digits from its minimum up to
        /// <see cref="DigitsToDisplay"/> digits above its maximum can be stepped.
        /// </summary>
        public Range<int> MagnitudeRange
        {
            get
            {
                return magnitudeRange;
            }

            set
            {
                magnitudeRange = value;
                CoerceValue(MagnitudeProperty);
            }
        }

        /// <summary>
        /// Gets or sets the number of digits from the least significant one that the user works
        /// with, from 1 to <see cref="MaximumDigitsToDisplay"/>. A new <see cref="Range"/> raises
        /// it to the integer digits of the range's largest bound, within that maximum.
        /// </summary>
        public int DigitsToDisplay
        {
            get { return (int)GetValue(DigitsToDisplayProperty); }
            set { SetValue(DigitsToDisplayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the largest <see cref="DigitsToDisplay"/>.
        /// </summary>
        public int MaximumDigitsToDisplay
        {
            get
            {
                return maximumDigitsToDisplay;
            }

            set
            {
                maximumDigitsToDisplay = Math.Max(1, value);
                CoerceValue(DigitsToDisplayProperty);
            }
        }

        /// <summary>
        /// Gets or sets the smallest change that one step makes.
        /// </summary>
        public double MinimumValueChange
        {
            get { return minimumValueChange; }
            set { minimumValueChange = value; }
        }

        /// <summary>
        /// Gets the text shown for <see cref="Value"/>.
        /// </summary>
        public string FormattedValue { get; private set; }

        /// <summary>
        /// Gets or sets the formatter that writes the value; when null, the value is written in
        /// base units by the formatter's rule: <see cref="DigitsToDisplay"/> significant digits,
        /// and at least down to the <see cref="Magnitude"/> digit.
        /// </summary>
        public UnitMagnitudeValueFormatter ValueFormatter
        {
            get
            {
                return valueFormatter;
            }

            set
            {
                valueFormatter = value;
                ForceUpdateFormattedValue();
            }
        }

        /// <summary>
        /// Gets or sets the strategy that turns typed text into a value. Without one, Enter
        /// accepts typed text that parses as a number within <see cref="Range"/>.
        /// </summary>
        public IDigitPickerDropDownStrategy DigitPickerDropDownStrategy
        {
            get { return dropDownStrategy; }
            set { dropDownStrategy = value; }
        }

        /// <summary>
        /// Coerces <see cref="Value"/> into <see cref="Range"/>.
        /// </summary>
        public void CheckRange()
        {
            double value = Value;
            double coerced = Math.Min(Math.Max(value, Range.Minimum), Range.Maximum);
            if (coerced != value)
            {
                SetCurrentValue(ValueProperty, coerced);
            }
        }

        /// <summary>
        /// Writes <see cref="Value"/> again and shows it, discarding any typed text.
        /// </summary>
        public void ForceUpdateFormattedValue()
        {
            FormattedValue = valueFormatter != null ? valueFormatter.Format(Value) : FormatDigits(Value, DigitsToDisplay, -Magnitude);
            settingText = true;
            textBox.Text = FormattedValue;
            settingText = false;
        }

        /// <summary>
        /// Gets the number of digits before the decimal point of a number, at least 1.
        /// </summary>
        internal static int IntegerDigits(double value)
        {
            value = Math.Abs(value);
            return value < 1 || double.IsNaN(value) || double.IsInfinity(value) ? 1 : (int)Math.Floor(Math.Log10(value)) + 1;
        }

        /// <summary>
        /// Writes a number with <paramref name="significantDigits"/> significant digits, and with
        /// at least <paramref name="minimumDecimals"/> decimals, from 0 to 15 in all.
        /// </summary>
        internal static string FormatDigits(double value, int significantDigits, int minimumDecimals)
        {
            int decimals = Math.Max(significantDigits - IntegerDigits(value), minimumDecimals);
            decimals = Math.Min(Math.Max(decimals, 0), 15);
            return value.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if (!popup.IsOpen && e.Delta != 0)
            {
                Step(Math.Sign(e.Delta));
                e.Handled = true;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DigitPicker)d;
            picker.ForceUpdateFormattedValue();
            if (picker.ValueChanged != null)
            {
                picker.ValueChanged(picker, new ValueChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, picker.changeSource));
            }
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DigitPicker)d).ForceUpdateFormattedValue();
        }

        private static object CoerceMagnitude(DependencyObject d, object value)
        {
            var range = ((DigitPicker)d).magnitudeRange;
            return Math.Min(Math.Max((int)value, range.Minimum), range.Maximum);
        }

        private static object CoerceDigitsToDisplay(DependencyObject d, object value)
        {
            return Math.Max(1, Math.Min((int)value, ((DigitPicker)d).maximumDigitsToDisplay));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DigitPicker)d;
            var range = (Range<double>)e.NewValue;
            int rangeDigits = IntegerDigits(Math.Max(Math.Abs(range.Minimum), Math.Abs(range.Maximum)));
            picker.SetCurrentValue(DigitsToDisplayProperty, Math.Max(picker.DigitsToDisplay, rangeDigits));
            if (picker.RangeChanged != null)
            {
                picker.RangeChanged(picker, new ValueChangedEventArgs<Range<double>>((Range<double>)e.OldValue, range, PropertyChangeSource.Code));
            }
        }

        /// <summary>
        /// Gets the power of ten of the digit at <paramref name="index"/>, counted from the
        /// decimal separator (or from the end when there is none).
        /// </summary>
        private static bool TryGetDigitExponent(string text, int index, out int exponent)
        {
            exponent = 0;
            if (index < 0 || index >= text.Length || !char.IsDigit(text[index]))
            {
                return false;
            }

            int point = text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            point = point < 0 ? text.Length : point;
            int digitsBetween = 0;
            for (int i = Math.Min(index, point) + 1; i < Math.Max(index, point); i++)
            {
                digitsBetween += char.IsDigit(text[i]) ? 1 : 0;
            }

            exponent = index < point ? digitsBetween : -digitsBetween - 1;
            return true;
        }

        private int DisplayedPlacement()
        {
            return valueFormatter != null ? valueFormatter.DecimalPlacement : 0;
        }

        private void SetValueFromInteraction(double value)
        {
            changeSource = PropertyChangeSource.Interaction;
            try
            {
                SetCurrentValue(ValueProperty, value);
            }
            finally
            {
                changeSource = PropertyChangeSource.Code;
            }
        }

        /// <summary>
        /// Steps the value up (1) or down (-1) by one unit of the digit at the caret, or of
        /// <see cref="Magnitude"/> when the caret is on no digit, and keeps the caret on it.
        /// </summary>
        private void Step(int direction)
        {
            int stepExponent;
            int caret = textBox.CaretIndex;
            if (textBox.IsKeyboardFocused
                && (TryGetDigitExponent(textBox.Text, caret - 1, out stepExponent) || TryGetDigitExponent(textBox.Text, caret, out stepExponent)))
            {
                stepExponent += DisplayedPlacement();
                stepExponent = Math.Min(Math.Max(stepExponent, magnitudeRange.Minimum), magnitudeRange.Maximum + DigitsToDisplay - 1);
            }
            else
            {
                stepExponent = Magnitude;
            }

            double step = Math.Max(Math.Pow(10, stepExponent), minimumValueChange);
            double target = Value + (direction * step);
            // Fifteen significant digits drop the binary noise of the sum, e.g. 0.1 + 0.2.
            target = double.Parse(target.ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            target = Math.Min(Math.Max(target, Range.Minimum), Range.Maximum);
            SetValueFromInteraction(target);

            string text = textBox.Text;
            int displayedExponent = stepExponent - DisplayedPlacement();
            for (int i = 0; i < text.Length; i++)
            {
                int exponent;
                if (TryGetDigitExponent(text, i, out exponent) && exponent == displayedExponent)
                {
                    textBox.CaretIndex = i + 1;
                    break;
                }
            }
        }

        private void CloseDropDownAndShowValue()
        {
            popup.IsOpen = false;
            ForceUpdateFormattedValue();
        }

        private void Commit(DigitPickerDropDownAcceptanceOutcome outcome, double convertedValue)
        {
            if (outcome == DigitPickerDropDownAcceptanceOutcome.Valid)
            {
                SetValueFromInteraction(convertedValue);
            }

            CloseDropDownAndShowValue();
            textBox.CaretIndex = textBox.Text.Length;
        }

        private void AcceptOption(DigitPickerDropDownInfo info)
        {
            double convertedValue;
            var outcome = dropDownStrategy.TryAcceptOption(info.Text, info.Exponent, out convertedValue);
            Commit(outcome, convertedValue);
        }

        private void AcceptTypedText()
        {
            var selected = dropDownList.SelectedItem as DigitPickerDropDownInfo;
            if (popup.IsOpen && selected != null && dropDownStrategy != null)
            {
                AcceptOption(selected);
                return;
            }

            // Without a strategy the text is read in base units; with one, only its entries and
            // shortcuts are accepted.
            double parsed = double.NaN;
            var outcome = DigitPickerDropDownAcceptanceOutcome.Invalid;
            if (dropDownStrategy == null && double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
            {
                outcome = Range.Contains(parsed) ? DigitPickerDropDownAcceptanceOutcome.Valid : DigitPickerDropDownAcceptanceOutcome.OutOfRange;
            }

            Commit(outcome, parsed);
        }

        private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                    int direction = e.Key == Key.Up ? 1 : -1;
                    if (popup.IsOpen)
                    {
                        // The list runs top to bottom, so Down moves to the next entry.
                        int index = dropDownList.SelectedIndex - direction;
                        dropDownList.SelectedIndex = Math.Min(Math.Max(index, 0), dropDownList.Items.Count - 1);
                    }
                    else
                    {
                        Step(direction);
                    }

                    e.Handled = true;
                    break;
                case Key.Enter:
                    AcceptTypedText();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    CloseDropDownAndShowValue();
                    e.Handled = true;
                    break;
            }
        }

        private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (dropDownStrategy == null || e.Text.Length != 1 || !char.IsLetter(e.Text[0]))
            {
                return;
            }

            // The number is the text as it stands without the letter (and without any selection
            // the letter would replace).
            string text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            double convertedValue;
            var outcome = dropDownStrategy.TryAcceptShortcut(text, e.Text[0], out convertedValue);
            // A key that is no shortcut is typed as usual, for example the 'e' of "1e3".
            if (outcome != DigitPickerDropDownAcceptanceOutcome.NaN)
            {
                e.Handled = true;
                Commit(outcome, convertedValue);
            }
        }

        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (settingText || dropDownStrategy == null)
            {
                return;
            }

            string text = textBox.Text;
            dropDownStrategy.CurrentTextChanged(text, dropDownInfoFactory);
            IList<DigitPickerDropDownInfo> suggestions = dropDownStrategy.CreateDropDownSuggestions(text, dropDownInfoFactory);
            if (suggestions.Count == 0)
            {
                popup.IsOpen = false;
                return;
            }

            double width = dropDownStrategy.DropDownWidth;
            int defaultIndex = dropDownStrategy.DefaultDropDownIndex;
            dropDownList.ItemTemplate = dropDownStrategy.ItemTemplate;
            dropDownList.Width = width > 0 ? width : double.NaN;
            dropDownList.ItemsSource = suggestions;
            dropDownList.SelectedIndex = defaultIndex >= 0 && defaultIndex < suggestions.Count ? defaultIndex : 0;
            popup.IsOpen = true;
        }

        private void DropDownListPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var container = ItemsControl.ContainerFromElement(dropDownList, (DependencyObject)e.OriginalSource);
            var info = container != null ? dropDownList.ItemContainerGenerator.ItemFromContainer(container) as DigitPickerDropDownInfo : null;
            if (info != null && info.IsEnabled)
            {
                AcceptOption(info);
                e.Handled = true;
            }
        }
    }
}
