/*
 * Combines several bound Visibility values with a logical OR for a multi-binding, and supports
 * only the forward direction.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    public class OrVisibilityValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns at the first Visible entry; Hidden and Collapsed both count as not visible,
            // so an empty array gives Collapsed.
            foreach (Visibility value in values)
            {
                if (value == Visibility.Visible)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
