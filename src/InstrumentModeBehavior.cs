using System.Windows;
using NationalInstruments.SoftFrontPanel.Model;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Carries the instrument's <see cref="MonitorMode"/> down the element tree, so that controls
    /// and settings windows can follow it.
    /// </summary>
    public static class InstrumentModeBehavior
    {
        /// <summary>
        /// Identifies the MonitorMode attached property. It is inherited by child elements and
        /// defaults to <see cref="MonitorMode.Control"/>.
        /// </summary>
        public static readonly DependencyProperty MonitorModeProperty =
            DependencyProperty.RegisterAttached("MonitorMode", typeof(MonitorMode),
                typeof(InstrumentModeBehavior),
                new FrameworkPropertyMetadata(MonitorMode.Control, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Gets the monitor mode of an element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The monitor mode.</returns>
        public static MonitorMode GetMonitorMode(DependencyObject element)
        {
            return (MonitorMode)element.GetValue(MonitorModeProperty);
        }

        /// <summary>
        /// Sets the monitor mode of an element and, through inheritance, of its children.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The monitor mode.</param>
        public static void SetMonitorMode(DependencyObject element, MonitorMode value)
        {
            element.SetValue(MonitorModeProperty, value);
        }
    }
}
