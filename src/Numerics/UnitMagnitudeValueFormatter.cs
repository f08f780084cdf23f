namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;

    using NationalInstruments.Controls;

    /// <summary>
    /// Writes a <see cref="DigitPicker"/>'s value in the units of a metric prefix chosen for the
    /// value, for example 1234 as "1.234" with <see cref="DecimalPlacement"/> 3. The text holds
    /// the number alone; the caller shows the prefixed unit.
    /// </summary>
    public class UnitMagnitudeValueFormatter : ValueFormatter
    {
        private const int LowestPlacement = (int)MetricPrefix.Pico;
        private const int HighestPlacement = (int)MetricPrefix.Mega;

        private readonly DigitPicker picker;
        private int decimalPlacement;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitMagnitudeValueFormatter"/> class.
        /// </summary>
        /// <param name="picker">The picker whose values this formatter writes; its
        /// <see cref="DigitPicker.Magnitude"/> digit is always shown.</param>
        public UnitMagnitudeValueFormatter(DigitPicker picker)
        {
            Verifier.VerifyArgumentIsNotNull(picker, "picker");
            this.picker = picker;
            DigitsToDisplay = 4;
        }

        /// <summary>
        /// Occurs when <see cref="DecimalPlacement"/> changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<int>> DecimalPlacementChanged;

        /// <summary>
        /// Gets or sets the number of significant digits written.
        /// </summary>
        public int DigitsToDisplay { get; set; }

        /// <summary>
        /// Gets or sets the power of ten used for the value 0, a multiple of 3.
        /// </summary>
        public int PreferredDecimalPlacementForZero { get; set; }

        /// <summary>
        /// Gets the power of ten of the units of the last value written: a multiple of 3 from
        /// -12 (pico) to 6 (mega).
        /// </summary>
        public int DecimalPlacement
        {
            get { return decimalPlacement; }
        }

        /// <summary>
        /// Writes <paramref name="value"/> in the units of its metric prefix and updates
        /// <see cref="DecimalPlacement"/>.
        /// </summary>
        /// <param name="value">The value in base units.</param>
        /// <returns>The number in prefixed units, in the current culture.</returns>
        internal string Format(double value)
        {
            int placement = PreferredDecimalPlacementForZero;
            if (value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
            {
                // The largest multiple of 3 not above the exponent of the leading digit.
                int leadingExponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
                placement = (int)Math.Floor(leadingExponent / 3.0) * 3;
                placement = Math.Min(Math.Max(placement, LowestPlacement), HighestPlacement);
            }

            double scaled = value / Math.Pow(10, placement);

            if (placement != decimalPlacement)
            {
                int oldPlacement = decimalPlacement;
                decimalPlacement = placement;
                if (DecimalPlacementChanged != null)
                {
                    DecimalPlacementChanged(this, new ValueChangedEventArgs<int>(oldPlacement, placement, PropertyChangeSource.Code));
                }
            }

            // Enough decimals for DigitsToDisplay significant digits and for the picker's stepped
            // digit, so a step always shows.
            return DigitPicker.FormatDigits(scaled, DigitsToDisplay, placement - picker.Magnitude);
        }
    }
}
