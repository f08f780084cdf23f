/*
 * Lets a user enter a number through a digit picker while a unit combo box chooses the metric
 * prefix the number is shown in. The formatter placed on the picker decides the decimal placement
 * (exponent), and this control serves as the picker's drop-down strategy, building prefix
 * suggestions, converting typed text with a chosen exponent, and mapping shortcut letters to
 * exponents. The combo box items are kept in the same order as supportedMetricPrefixes, so an
 * index in one is an index in the other. Whenever code changes the combo selection, it raises
 * unregisterCounter first so the selection handler does not rescale the value.
 */
namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using NationalInstruments.Controls;
    using NationalInstruments.Controls.Rendering;
    using NationalInstruments.DataInfrastructure;
    using NationalInstruments.SoftFrontPanel.Model;
    using NationalInstruments.SoftFrontPanel.Resources;

    /// <summary>
    /// This control provides a simple way for users to enter magnitudes.
    /// </summary>
    /// <example>
    /// <code language="xml">
    /// &lt;Controls:DigitControl x:Name="MyDigitControl" Range="0, 10.0"
    ///     ValueChanged="DigitValueChanged" DigitsAfterDecimal="1"
    ///     DigitsToDisplay="2" Value="3.12465"/&gt;
    /// </code>
    /// </example>
    public sealed partial class DigitControl : UserControl, IDigitPickerDropDownStrategy
    {
        /// <summary>
        /// Identifies the <see cref="Range"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register(
                "Range",
                typeof(Range<double>),
                typeof(DigitControl),
                new PropertyMetadata(new Range<double>(0, 1)));

        /// <summary>
        /// Identifies the <see cref="Magnitude"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MagnitudeProperty =
            DependencyProperty.Register(
                "Magnitude",
                typeof(int),
                typeof(DigitControl),
                new PropertyMetadata(-3, OnMagnitudeChanged));

        /// <summary>
        /// Identifies the <see cref="Units"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register(
                "Units",
                typeof(string),
                typeof(DigitControl),
                new PropertyMetadata(UnitsChanged));

        /// <summary>
        /// Identifies the <see cref="DigitsToDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitsToDisplayProperty =
            DependencyProperty.Register(
                "DigitsToDisplay",
                typeof(int),
                typeof(DigitControl),
                new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="MaximumDigitsToDisplay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumDigitsToDisplayProperty =
            DependencyProperty.Register(
                "MaximumDigitsToDisplay",
                typeof(int),
                typeof(DigitControl),
                new PropertyMetadata(3));

        /// <summary>
        /// The micro sign is shown in prefixes but cannot be typed directly, so
        /// PhysicalKeyForShortcutCharacter maps it to the 'U' key.
        /// </summary>
        private const char ShortcutCharacterForMicroPrefix = '\u03bc';
        /// <summary>
        /// Read once when the type is first initialized, so Application.Current must exist and hold
        /// a NormalFontFamily resource by then.
        /// </summary>
        private static readonly FontFamily UnitComboFontFamily = (FontFamily)Application.Current.Resources["NormalFontFamily"];

        /// <summary>
        /// Upper-case letters that may become shortcuts; a unit label is scanned for the first of
        /// these that is still free.
        /// </summary>
        private static readonly ISet<char> ShortcutKeys = new HashSet<char>
        {
            'H', // for Hz
            'S', // for s
            'K', // for kB or kV
            'M', // for MB, Mb or MV
            'U', // for μ
            'N', // for nA
            'P', // for pA
        };

        /// <summary>
        /// Keyed by the displayed character, with the physical key as the value; suggestions use it
        /// in reverse to turn 'U' back into 'μ'.
        /// </summary>
        private static readonly IDictionary<char, char> PhysicalKeyForShortcutCharacter = new Dictionary<char, char>
        {
            { ShortcutCharacterForMicroPrefix, 'U' }, // user hits 'U' to get 'μ'
        };

        /// <summary>
        /// Maps an upper-case physical key to a prefix exponent; it is rebuilt from scratch by
        /// UpdateShortcutKeys whenever the units or prefixes change.
        /// </summary>
        private readonly IDictionary<char, int> magnitudeExponentForShortcutCharacter = new Dictionary<char, int>();
        /// <summary>
        /// Sorted list whose indexes match both the combo box items and the drop-down indexes; it
        /// starts with only the no-prefix entry.
        /// </summary>
        private readonly IList<MetricPrefix> supportedMetricPrefixes = new List<MetricPrefix> { MetricPrefix.None };

        private int digitsAfterDecimal;
        /// <summary>
        /// Exponent of the first prefix in list order whose scaled value fits Range during the last
        /// suggestion build, or null when none fit.
        /// </summary>
        private int? lowestDropDownMagnitude;
        private UnitMagnitudeValueFormatter unitMagnitudeValueFormatter;
        /// <summary>
        /// Nesting count. While it is above zero, UnitDropDownItemSelected ignores selection
        /// changes made by code.
        /// </summary>
        private int unregisterCounter = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitControl"/> class.
        /// </summary>
        public DigitControl()
        {
            // Creates digitPicker and SelectedUnitControl, so it must run before anything below
            // touches them.
            InitializeComponent();
            unitMagnitudeValueFormatter = new UnitMagnitudeValueFormatter(digitPicker) { DigitsToDisplay = 4 };
            digitPicker.ValueFormatter = unitMagnitudeValueFormatter;
            // Items are regenerated by UpdateItemSource from supportedMetricPrefixes, so none from
            // markup are kept.
            SelectedUnitControl.Items.Clear();
            // With the default Range of 0 to 1 and DigitsToDisplay 0, this gives the picker a
            // magnitude range of 0 to 0.
            UpdateMagnitudeRange();
            SetupBindings();
            // Set after SetupBindings so the UnitsChanged callback builds the shortcut map; with
            // only the no-prefix entry, "Hz" yields 'H' for exponent 0.
            Units = Strings.Hz;
        }

        /// <summary>
        /// Occurs when the <see cref="Value"/> property changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<double>> ValueChanged;

        double IDigitPickerDropDownStrategy.DropDownWidth
        {
            get { return ActualWidth; }
        }

        int IDigitPickerDropDownStrategy.DefaultDropDownIndex
        {
            get
            {
                // The formatter's current exponent is turned back into a prefix so the drop-down
                // opens on the prefix now displayed.
                var prefix = MetricUnitsUtility.MetricPrefixForExponent(unitMagnitudeValueFormatter.DecimalPlacement);
                // IndexOf gives -1 when that prefix is not supported, which means no default item.
                return supportedMetricPrefixes.IndexOf(prefix);
            }
        }

        DataTemplate IDigitPickerDropDownStrategy.ItemTemplate
        {
            get
            {
                // The template is found by data type, so a DataTemplate for
                // DigitPickerDropDownInfo must be reachable from this control's resources.
                DataTemplateKey key = new DataTemplateKey(typeof(DigitPickerDropDownInfo));
                return (DataTemplate)this.FindResource(key);
            }
        }

        /// <summary>
        /// Gets or sets the number of digits after the decimal point.
        /// </summary>
        /// <value>The number of digits after the decimal point.</value>
        public int DigitsAfterDecimal
        {
            get
            {
                return digitsAfterDecimal;
            }

            set
            {
                // Zero is allowed and makes the units digit the lowest editable one.
                if (value < 0)
                {
                    throw new ArgumentException("Cannot request a negative number of digits after the double.");
                }

                // The lowest picker magnitude becomes -value; for example, 2 lets the hundredths
                // digit be edited.
                digitsAfterDecimal = value;
                UpdateMagnitudeRange();
            }
        }

        /// <summary>
        /// Gets or sets the range of allowed values in this <see cref="DigitControl"/>.
        /// </summary>
        /// <value>The range of allowed values in this <see cref="DigitControl"/>.</value>
        public Range<double> Range
        {
            get { return (Range<double>)GetValue(RangeProperty); }
            set
            {
                // The picker and the magnitude range are synced here in the CLR setter rather than
                // in a property callback, so only assignments through this property update them.
                SetValue(RangeProperty, value);
                digitPicker.Range = value;
                UpdateMagnitudeRange();
                // The picker may adjust its digit count for the new range; copying it back also
                // recomputes the magnitude range through that setter.
                DigitsToDisplay = digitPicker.DigitsToDisplay;
            }
        }

        /// <summary>
        /// Gets or sets the magnitude of the most significant digit displayed by the DigitControl.
        /// </summary>
        /// <value>The magnitude.</value>
        public int Magnitude
        {
            get { return (int)GetValue(MagnitudeProperty); }
            set
            {
                // OnMagnitudeChanged also pushes the value to the picker, which covers changes
                // made through SetValue instead of this setter.
                SetValue(MagnitudeProperty, value);
                digitPicker.Magnitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of this <see cref="DigitControl"/>.
        /// </summary>
        /// <value>The value of this <see cref="DigitControl"/>.</value>
        public double Value
        {
            get
            {
                return digitPicker.Value;
            }

            set
            {
                // The value is clamped to Range before it reaches the picker; with a range of 0 to
                // 10, 12 becomes 10 and -1 becomes 0.
                var constrainedValue = Math.Max(Range.Minimum, value);
                constrainedValue = Math.Min(constrainedValue, Range.Maximum);
                digitPicker.Value = constrainedValue;
            }
        }

        /// <summary>
        /// Gets or sets the units displayed by this <see cref="DigitControl"/>.
        /// </summary>
        /// <value>The units displayed by this <see cref="DigitControl"/>.</value>
        public string Units
        {
            get { return (string)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of digits that this <see cref="DigitControl"/> will display.
        /// </summary>
        /// <value>The digits to display.</value>
        public int DigitsToDisplay
        {
            get { return (int)GetValue(DigitsToDisplayProperty); }
            set
            {
                SetValue(DigitsToDisplayProperty, value);
                digitPicker.DigitsToDisplay = value;
                UpdateMagnitudeRange();
            }
        }

        /// <summary>
        /// Gets or sets the maximum digits to display.
        /// </summary>
        /// <value> Indicates maximum digits to display.</value>
        public int MaximumDigitsToDisplay
        {
            get { return (int)GetValue(MaximumDigitsToDisplayProperty); }
            set
            {
                SetValue(MaximumDigitsToDisplayProperty, value);
                digitPicker.MaximumDigitsToDisplay = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum change from any individual interaction with the <see cref="DigitControl"/>.
        /// </summary>
        /// <remarks>
        /// Setting this value to 10.0 would mean that any single interaction with the
        /// <see cref="DigitControl"/> would only change the <see cref="Value"/> property by ten times.
        /// (up or down)
        /// </remarks>
        public double MinimumValueChange
        {
            get { return digitPicker.MinimumValueChange; }
            set { digitPicker.MinimumValueChange = value; }
        }

        /// <summary>
        /// Checks that <see cref="Value"/> is within <see cref="Range"/>.
        /// If not, <see cref="Value"/> will be coerced so that it is.
        /// </summary>
        public void CheckRange()
        {
            digitPicker.CheckRange();
        }

        /// <summary>
        /// Updates <see cref="MetricPrefix"/>es supported by the control in addition to "null" prefix.
        /// </summary>
        /// <param name="metricPrefixes"><see cref="MetricPrefix"/>es to be supported.</param>
        /// <param name="desiredInitialPrefixForZero"><see cref="MetricPrefix"/> to be used for value 0. It must be one of the supported prefixes.</param>
        public void UpdateSupportedMetricPrefixes(IEnumerable<MetricPrefix> metricPrefixes, MetricPrefix desiredInitialPrefixForZero)
        {
            // The argument is checked before the current list is cleared.
            Verifier.VerifyArgumentIsNotNullOrEmpty(metricPrefixes, "metricPrefixes");

            // The list is replaced entirely, so the no-prefix entry stays supported only if the
            // caller passes it.
            supportedMetricPrefixes.Clear();
            // Sorting by the enum value fixes the order used by the combo box, suggestions and
            // shortcut assignment.
            supportedMetricPrefixes.AddRange(metricPrefixes.OrderBy(prefix => prefix));
            UpdateShortcutKeys();
            // Items are rebuilt from the text currently shown so that out-of-range prefixes are
            // disabled right away.
            UpdateItemSource(digitPicker.FormattedValue);

            // If the requested prefix for zero is not in the new set, the first prefix in sorted
            // order is used instead.
            var prefixForZero = supportedMetricPrefixes.Contains(desiredInitialPrefixForZero)
                                ? desiredInitialPrefixForZero
                                : supportedMetricPrefixes.First();
            unitMagnitudeValueFormatter.PreferredDecimalPlacementForZero = prefixForZero.ExponentForPrefix();
            // The value is written again with the new prefix for zero, and the box selects the prefix
            // it is shown in; the counter keeps that selection from rescaling the value.
            digitPicker.ForceUpdateFormattedValue();
            unregisterCounter++;
            SelectedUnitControl.SelectedIndex = ((IDigitPickerDropDownStrategy)this).DefaultDropDownIndex;
            unregisterCounter--;
        }

        /// <summary>
        /// Returns an empty list for text that does not parse; otherwise it returns one entry per
        /// supported prefix whose scaled value lies in Range.
        /// </summary>
        IList<DigitPickerDropDownInfo> IDigitPickerDropDownStrategy.CreateDropDownSuggestions(string currentText, DigitPickerDropDownInfoFactory factory)
        {
            double numericValue;
            // Spaces are removed because the formatted text can contain them; parsing uses the
            // current culture.
            if (!double.TryParse(currentText.Replace(" ", string.Empty), out numericValue))
            {
                return new DigitPickerDropDownInfo[] { };
            }

            List<DigitPickerDropDownInfo> dropDownInfos = new List<DigitPickerDropDownInfo>();
            // Reset so that it reflects only this call.
            lowestDropDownMagnitude = null;
            foreach (MetricPrefix prefix in supportedMetricPrefixes)
            {
                int exponent = prefix.ExponentForPrefix();
                double candidateValue = numericValue * Math.Pow(10, exponent);

                // For example, text "2.5" with exponents 0, 3 and 6 gives 2.5, 2500 and 2500000;
                // with a range of 0 to 1e6, only the first two produce entries.
                if (Range.Contains(candidateValue))
                {
                    if (!lowestDropDownMagnitude.HasValue)
                    {
                        lowestDropDownMagnitude = exponent;
                    }

                    char shortcutCharacter = '\0';
                    // Shortcut keys are always letters, so the default pair (zero character,
                    // exponent 0) can only mean that no key maps to this exponent.
                    KeyValuePair<char, int> magnitudeExponentPair = magnitudeExponentForShortcutCharacter.SingleOrDefault(pair => pair.Value == exponent);
                    if (!magnitudeExponentPair.Equals(default(KeyValuePair<char, int>)))
                    {
                        shortcutCharacter = magnitudeExponentPair.Key;
                        // The physical key is swapped back for the character it stands for, so 'U'
                        // is offered as 'μ'.
                        KeyValuePair<char, char> physicalKeyPair = PhysicalKeyForShortcutCharacter.SingleOrDefault(pair => pair.Value == shortcutCharacter);
                        if (!physicalKeyPair.Equals(default(KeyValuePair<char, char>)))
                        {
                            shortcutCharacter = physicalKeyPair.Key;
                        }
                    }

                    // The shortcut character stays '\0' when no key is assigned to this exponent.
                    var info = factory.Create(
                        true,
                        currentText,
                        prefix.StringForPrefix() + Units,
                        exponent,
                        shortcutCharacter);

                    dropDownInfos.Add(info);
                }
            }

            return dropDownInfos;
        }

        void IDigitPickerDropDownStrategy.CurrentTextChanged(string currentText, DigitPickerDropDownInfoFactory factory)
        {
            // Each edit re-enables only the prefixes whose scaled value would still fit Range.
            UpdateItemSource(currentText);
        }

        DigitPickerDropDownAcceptanceOutcome IDigitPickerDropDownStrategy.TryAcceptOption(string text, int exponent, out double convertedValue)
        {
            // Spaces are removed for the same reason as in the suggestions, so "1 500" parses as
            // 1500.
            text = text.Replace(" ", string.Empty);

            // Validate the exponent
            bool isValidExponent = supportedMetricPrefixes.Any(metricPrefic => metricPrefic.ExponentForPrefix() == exponent);

            // Validate and convert the value
            double doubleValue;
            // An exponent that no supported prefix uses, or text that does not parse, gives
            // Invalid with NaN as the output.
            if (!isValidExponent || !double.TryParse(text, out doubleValue))
            {
                convertedValue = double.NaN;
                return DigitPickerDropDownAcceptanceOutcome.Invalid;
            }

            // For example, "1.5" with exponent 3 becomes 1500; with a range of 0 to 1000, the
            // method returns OutOfRange but still outputs 1500.
            doubleValue = doubleValue * Math.Pow(10, exponent);

            convertedValue = doubleValue;
            // Runs before the range check, so an accepted zero keeps the chosen prefix for display
            // even if zero lies outside Range.
            TryUpdateDecimalPlacementForZero(convertedValue, exponent);

            return digitPicker.Range.Contains(doubleValue)
                ? DigitPickerDropDownAcceptanceOutcome.Valid
                : DigitPickerDropDownAcceptanceOutcome.OutOfRange;
        }

        /// <summary>
        /// Attempts to accept a given keyboard shortcut.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="shortcutKey">The keyboard shortcut.</param>
        /// <param name="convertedValue">The converted value.</param>
        /// <returns>Returns an AcceptanceOutcome result.</returns>
        DigitPickerDropDownAcceptanceOutcome IDigitPickerDropDownStrategy.TryAcceptShortcut(string text, char shortcutKey, out double convertedValue)
        {
            // The field is cleared during the call and restored afterwards, so accepting a
            // shortcut leaves the last suggestion state unchanged.
            var preDropdownLowestMagnitude = lowestDropDownMagnitude;
            lowestDropDownMagnitude = null;

            DigitPickerDropDownAcceptanceOutcome result;
            int exponent;
            // Upper-casing lets 'k' and 'K' both reach the exponent stored under 'K'.
            if (magnitudeExponentForShortcutCharacter.TryGetValue(char.ToUpper(shortcutKey), out exponent))
            {
                result = ((IDigitPickerDropDownStrategy)this).TryAcceptOption(text, exponent, out convertedValue);
            }
            else
            {
                convertedValue = double.NaN;
                result = DigitPickerDropDownAcceptanceOutcome.NaN;
            }

            // A key with no mapping returns NaN, which is distinct from the Invalid outcome used
            // for bad text.
            lowestDropDownMagnitude = preDropdownLowestMagnitude;
            return result;
        }

        private static void UnitsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var dc = (DigitControl)o;
            dc.UpdateMagnitudeRange();
            dc.UpdateShortcutKeys();
        }

        private static void OnMagnitudeChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            var dc = (DigitControl)o;
            // Covers changes made through SetValue, which bypass the Magnitude setter.
            dc.digitPicker.Magnitude = dc.Magnitude;
        }

        /// <summary>
        /// Scans the label from left to right and takes the first character that, after mapping 'μ'
        /// to 'U' and upper-casing, is in ShortcutKeys and not already taken.
        /// </summary>
        private static bool TryGetShourcutCharacterForUnits(string units, ICollection<char> shortcutCharacters, out char shortcutCharacter)
        {
            Verifier.VerifyArgumentIsNotNull(units, "units");
            Verifier.VerifyArgumentIsNotNull(shortcutCharacters, "shortcutCharacters");

            for (int i = 0; i < units.Length; i++)
            {
                char character;
                var key = units[i];
                if (PhysicalKeyForShortcutCharacter.TryGetValue(key, out character))
                {
                    key = character;
                }

                // Keys are stored upper-case, so 'k' in "kHz" becomes 'K'.
                key = char.ToUpper(key);
                // A taken letter is skipped; for "ms", 'M' is used if free, otherwise 'S' if free.
                if (ShortcutKeys.Contains(key) && !shortcutCharacters.Contains(key))
                {
                    shortcutCharacter = key;
                    return true;
                }
            }

            // '\0' means the label has no usable letter, and the prefix gets no shortcut.
            shortcutCharacter = '\0';
            return false;
        }

        private void RangeChanged(object sender, ValueChangedEventArgs<Range<double>> e)
        {
            // A new range can change which prefixes fit the shown value, so the items are rebuilt.
            UpdateItemSource(this.digitPicker.FormattedValue);
        }

        private bool TryUpdateDecimalPlacementForZero(double value, int decimalPlacement, bool forceUpdate = false)
        {
            // double.Epsilon is the smallest positive double, so this check passes only for an
            // exact positive or negative zero.
            if (forceUpdate || Math.Abs(value) < double.Epsilon)
            {
                unitMagnitudeValueFormatter.PreferredDecimalPlacementForZero = decimalPlacement;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the selector list items source.
        /// </summary>
        /// <param name="currentText">The current text.</param>
        private void UpdateItemSource(string currentText)
        {
            // Text that is not a number leaves the existing items unchanged.
            double numericValue;
            if (!double.TryParse(currentText.Replace(" ", string.Empty), out numericValue))
            {
                return;
            }

            if (SelectedUnitControl == null)
            {
                return;
            }

            // The old selection is saved because clearing Items drops it; it is restored by index
            // after the rebuild.
            int currentlySelectedIndex = SelectedUnitControl.SelectedIndex;
            unregisterCounter++; // do not propagate selection changes

            if (SelectedUnitControl.Items.Count > 0)
            {
                ((ComboBoxItem)SelectedUnitControl.Items[0]).IsEnabled = true;
                SelectedUnitControl.SelectedIndex = 0; // to prevent null reference exception
            }

            SelectedUnitControl.Items.Clear();

            // One item is added per prefix, in list order, so the item index equals the prefix
            // index.
            foreach (MetricPrefix prefix in supportedMetricPrefixes)
            {
                int exponent = prefix.ExponentForPrefix();
                // Out-of-range prefixes are still listed but are disabled and shown at half
                // opacity; with text "500" and a range up to 1e5, exponent 3 gives 5e5 and is
                // disabled.
                bool isVisible = this.Range.Contains(numericValue * Math.Pow(10, exponent));

                var item = new ComboBoxItem
                {
                    Content = prefix.StringForPrefix() + Units,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    FontFamily = UnitComboFontFamily,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Opacity = isVisible ? 1 : 0.5,
                    IsEnabled = isVisible
                };
                // A resource reference keeps the text brush in step when the TextBrush resource is
                // replaced.
                item.SetResourceReference(ComboBoxItem.ForegroundProperty, "TextBrush");
                SelectedUnitControl.Items.Add(item);
            }

            // An index beyond the new prefix count cannot be restored, so the selection is
            // cleared.
            if (currentlySelectedIndex >= supportedMetricPrefixes.Count)
            {
                currentlySelectedIndex = -1;
            }

            // The prefix for zero is forced to the restored prefix so that a zero value keeps
            // showing in it.
            if (currentlySelectedIndex >= 0 && currentlySelectedIndex < supportedMetricPrefixes.Count)
            {
                int decimalPlacement = supportedMetricPrefixes[currentlySelectedIndex].ExponentForPrefix();
                TryUpdateDecimalPlacementForZero(Value, decimalPlacement, true);
            }

            // Restored while the counter is still raised, so this selection does not rescale the
            // value.
            SelectedUnitControl.SelectedIndex = currentlySelectedIndex;
            unregisterCounter--;
        }

        private void UnitDropDownItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // A nonzero counter means code, not the user, changed the selection.
            if (unregisterCounter != 0)
            {
                return;
            }

            int decimalPlacement = 0;
            var selectedIndex = SelectedUnitControl.SelectedIndex;
            // With no valid selection the exponent stays 0, so the digits are read as plain units.
            if (selectedIndex >= 0 && selectedIndex < supportedMetricPrefixes.Count)
            {
                decimalPlacement = supportedMetricPrefixes[selectedIndex].ExponentForPrefix();
            }

            // The target value is used instead of Value, so a change still in progress is scaled
            // as well.
            double currentValue = digitPicker.TargetValue;

            // Dividing by the current exponent and multiplying by the new one keeps the shown
            // digits and changes only the prefix; 2.5 shown with exponent 3 (2500) becomes 2.5e6
            // with exponent 6.
            currentValue = currentValue / Math.Pow(10, unitMagnitudeValueFormatter.DecimalPlacement);
            currentValue = currentValue * Math.Pow(10, decimalPlacement);

            // The Value setter clamps the rescaled number to Range.
            Value = currentValue;

            // For zero, the scaling changes nothing, so the picker is forced to redraw with the
            // new preferred prefix.
            if (TryUpdateDecimalPlacementForZero(currentValue, decimalPlacement))
            {
                digitPicker.ForceUpdateFormattedValue();
            }
        }

        private void SetupBindings()
        {
            // Makes the picker call back into this control for suggestions and for accepting typed
            // prefixes.
            digitPicker.DigitPickerDropDownStrategy = this;
            digitPicker.ValueChanged += ForwardValueChanged;
            SelectedUnitControl.SelectionChanged += UnitDropDownItemSelected;
            // When the formatter moves to another exponent, the combo box follows it under the
            // counter so the value is not rescaled; an unsupported prefix clears the selection.
            unitMagnitudeValueFormatter.DecimalPlacementChanged +=
                (sender, e) =>
                {
                    unregisterCounter++;
                    MetricPrefix prefix = MetricUnitsUtility.MetricPrefixForExponent(e.NewValue);
                    SelectedUnitControl.SelectedIndex = supportedMetricPrefixes.IndexOf(prefix);
                    unregisterCounter--;
                };
        }

        /// <summary>
        /// Called when the units or the prefix set change; earlier assignments win, so the order
        /// below decides which label gets a contested letter.
        /// </summary>
        private void UpdateShortcutKeys()
        {
            magnitudeExponentForShortcutCharacter.Clear();

            // The plain unit is handled first, so in "Hz" the 'H' goes to exponent 0 before any
            // prefixed label can claim it.
            if (supportedMetricPrefixes.Contains(MetricPrefix.None))
            {
                char shortcutCharacter;
                if (TryGetShourcutCharacterForUnits(Units, magnitudeExponentForShortcutCharacter.Keys, out shortcutCharacter))
                {
                    magnitudeExponentForShortcutCharacter[shortcutCharacter] = 0;
                }
            }

            // The remaining prefixes are taken in sorted list order, and each gets at most one
            // letter not already taken.
            foreach (MetricPrefix prefix in supportedMetricPrefixes.Where(prefix => prefix != MetricPrefix.None))
            {
                int exponent = prefix.ExponentForPrefix();
                var units = prefix.StringForPrefix() + Units;

                char shortcutCharacter;
                if (TryGetShourcutCharacterForUnits(units, magnitudeExponentForShortcutCharacter.Keys, out shortcutCharacter))
                {
                    magnitudeExponentForShortcutCharacter[shortcutCharacter] = exponent;
                }
            }
        }

        /// <summary>
        /// Limits which digit positions the picker lets the user edit, based on the decimals
        /// allowed and the size of the largest range bound.
        /// </summary>
        private void UpdateMagnitudeRange()
        {
            // For example, with DigitsAfterDecimal 1 the lowest editable position is tenths (-1).
            int humanMinMagnitudeLimit = -DigitsAfterDecimal;
            double maxAbsoluteValue = Math.Max(Math.Abs(Range.Minimum), Math.Abs(Range.Maximum));
            // The cast truncates toward zero; for a range of 0 to 1e6 with DigitsToDisplay 3, this
            // gives 6 + 1 - 3 = 4, and for a largest bound of 0.5 the logarithm becomes 0 instead
            // of -1.
            int humanMaxMagnitudeLimit = (int)Math.Log10(maxAbsoluteValue) + 1 - DigitsToDisplay;
            // Clamped so the highest editable position is never below the units digit.
            humanMaxMagnitudeLimit = Math.Max(humanMaxMagnitudeLimit, 0);
            digitPicker.MagnitudeRange = new Range<int>(humanMinMagnitudeLimit, humanMaxMagnitudeLimit);
        }

        /// <summary>
        /// Passes the picker's event arguments through unchanged, with this control as the sender.
        /// </summary>
        private void ForwardValueChanged(object sender, ValueChangedEventArgs<double> e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
    }
}
