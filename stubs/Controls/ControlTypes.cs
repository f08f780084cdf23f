// Stand-in for the vendor's control types (NationalInstruments.Controls and .Booleans): the numeric
// controls and the switch whose ValueChanged events the library subscribes to, the value
// formatters, and ArrowDirection. The controls have no input of their own in the stand-in, so
// nothing raises their events.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// The direction an arrow points.
    /// </summary>
    public enum ArrowDirection
    {
        /// <summary>To the left.</summary>
        Left,

        /// <summary>To the right.</summary>
        Right,

        /// <summary>Upwards.</summary>
        Up,

        /// <summary>Downwards.</summary>
        Down,
    }

    /// <summary>
    /// Formats values for display.
    /// </summary>
    public abstract class ValueFormatter
    {
    }

    /// <summary>
    /// A general-purpose value formatter.
    /// </summary>
    public class GeneralValueFormatter : ValueFormatter
    {
        /// <summary>Gets or sets the font of formatted values.</summary>
        public FontFamily FontFamily { get; set; }
    }

#pragma warning disable CS0067 // Raised by the vendor's input handling, which the stand-in does not have.

    /// <summary>
    /// A control that edits a numeric value.
    /// </summary>
    public abstract class NumericControl<TValue, TDelta> : Control
    {
        /// <summary>Raised when the value changes.</summary>
        public event EventHandler<ValueChangedEventArgs<TValue>> ValueChanged;
    }

    /// <summary>
    /// A text box that edits a 64-bit integer.
    /// </summary>
    public class NumericTextBoxInt64 : NumericControl<long, long>
    {
    }
}

namespace NationalInstruments.Controls.Booleans
{
    /// <summary>
    /// A switch that edits a boolean value.
    /// </summary>
    public class Switch : Control
    {
        /// <summary>Raised when the value changes.</summary>
        public event RoutedPropertyChangedEventHandler<bool> ValueChanged;
    }

#pragma warning restore CS0067
}
