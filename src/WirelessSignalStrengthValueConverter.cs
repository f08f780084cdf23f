namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using NationalInstruments.SoftFrontPanel.Resources;

    /// <summary>
    /// The converter for the wireless instrument signal strength.
    /// </summary>
    public class WirelessSignalStrengthValueConverter : IValueConverter
    {
        /// <summary>
        /// Converts signal strength reported by the device to the index used.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double signalStrengthPercent = System.Convert.ToDouble(value);

            // Bands are half-open: below 1 gives 0, [1,34) gives 1, [34,67) gives 2, and
            // everything else gives 3, including values over 100 and NaN.
            if (signalStrengthPercent < 1)
            {
                return 0;
            }

            if (signalStrengthPercent >= 1 && signalStrengthPercent < 34)
            {
                return 1;
            }

            if (signalStrengthPercent >= 34 && signalStrengthPercent < 67)
            {
                return 2;
            }

            return 3;
        }

        /// <summary>
        /// Converts back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Not supported; always throws.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must be one-way, because the band index cannot recover the original
            // percent.
            throw new System.NotSupportedException();
        }
    }
}
