// Stand-in for the vendor's basic control value types: Range, ValueChangedEventArgs and
// PropertyChangeSource (NationalInstruments.Controls).
using System;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// Where a property change came from.
    /// </summary>
    public enum PropertyChangeSource
    {
        /// <summary>Set by code.</summary>
        Code,

        /// <summary>Set through an interaction.</summary>
        Interaction,

        /// <summary>Set by the user.</summary>
        User,

        /// <summary>Set through a property.</summary>
        Property,
    }

    /// <summary>
    /// Event data for a changed value.
    /// </summary>
    public class ValueChangedEventArgs<TValue> : EventArgs
    {
        /// <summary>Initializes the event data.</summary>
        public ValueChangedEventArgs(TValue oldValue, TValue newValue, PropertyChangeSource source)
        {
            this.NewValue = newValue;
        }

        /// <summary>Gets the new value.</summary>
        public TValue NewValue { get; }
    }

    /// <summary>
    /// A closed range of values.
    /// </summary>
    public class Range<T>
        where T : IComparable<T>
    {
        /// <summary>Initializes a range from <paramref name="minimum"/> to <paramref name="maximum"/>.</summary>
        public Range(T minimum, T maximum)
        {
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        /// <summary>Gets the lower end.</summary>
        public T Minimum { get; }

        /// <summary>Gets the upper end.</summary>
        public T Maximum { get; }

        /// <summary>Gets whether the value lies within both ends.</summary>
        public bool Contains(T value)
        {
            return this.Minimum.CompareTo(value) <= 0 && value.CompareTo(this.Maximum) <= 0;
        }
    }
}
