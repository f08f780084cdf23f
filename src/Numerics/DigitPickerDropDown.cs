namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Result of offering typed text to an <see cref="IDigitPickerDropDownStrategy"/>.
    /// </summary>
    public enum DigitPickerDropDownAcceptanceOutcome
    {
        /// <summary>The text was converted and the value may be used.</summary>
        Valid,

        /// <summary>The text or exponent could not be converted.</summary>
        Invalid,

        /// <summary>The converted value is outside the picker's range.</summary>
        OutOfRange,

        /// <summary>No value was produced, for example for a key that is not a shortcut.</summary>
        NaN,
    }

    /// <summary>
    /// Decides how text typed into a <see cref="DigitPicker"/> becomes a value: which entries its
    /// drop-down offers and whether an entry or shortcut key is accepted.
    /// </summary>
    public interface IDigitPickerDropDownStrategy
    {
        /// <summary>Gets the width of the drop-down list.</summary>
        double DropDownWidth { get; }

        /// <summary>Gets the index of the entry selected when the drop-down opens.</summary>
        int DefaultDropDownIndex { get; }

        /// <summary>Gets the template that shows each <see cref="DigitPickerDropDownInfo"/>.</summary>
        DataTemplate ItemTemplate { get; }

        /// <summary>Creates the drop-down entries for the typed text.</summary>
        /// <param name="currentText">The typed text.</param>
        /// <param name="factory">Creates the entries.</param>
        /// <returns>The entries; empty when there is nothing to offer.</returns>
        IList<DigitPickerDropDownInfo> CreateDropDownSuggestions(string currentText, DigitPickerDropDownInfoFactory factory);

        /// <summary>Called each time the user changes the text.</summary>
        /// <param name="currentText">The typed text.</param>
        /// <param name="factory">Creates entries.</param>
        void CurrentTextChanged(string currentText, DigitPickerDropDownInfoFactory factory);

        /// <summary>Converts the text read with the chosen entry's exponent.</summary>
        /// <param name="text">The typed text.</param>
        /// <param name="exponent">The power of ten of the chosen entry.</param>
        /// <param name="convertedValue">The value in base units.</param>
        /// <returns>Whether the value may be used.</returns>
        DigitPickerDropDownAcceptanceOutcome TryAcceptOption(string text, int exponent, out double convertedValue);

        /// <summary>Converts the text read with the exponent a shortcut key stands for.</summary>
        /// <param name="text">The typed text.</param>
        /// <param name="shortcutKey">The key typed after the number.</param>
        /// <param name="convertedValue">The value in base units.</param>
        /// <returns>Whether the value may be used; <see cref="DigitPickerDropDownAcceptanceOutcome.NaN"/> when the key is no shortcut.</returns>
        DigitPickerDropDownAcceptanceOutcome TryAcceptShortcut(string text, char shortcutKey, out double convertedValue);
    }

    /// <summary>
    /// One entry of a <see cref="DigitPicker"/>'s drop-down: the typed number read in one unit.
    /// </summary>
    public sealed class DigitPickerDropDownInfo
    {
        internal DigitPickerDropDownInfo(bool isEnabled, string text, string units, int exponent, char shortcutKey)
        {
            IsEnabled = isEnabled;
            Text = text;
            Units = units;
            Exponent = exponent;
            ShortcutKey = shortcutKey;
        }

        /// <summary>Gets a value indicating whether the entry can be chosen.</summary>
        public bool IsEnabled { get; private set; }

        /// <summary>Gets the typed text.</summary>
        public string Text { get; private set; }

        /// <summary>Gets the units the text is read in, for example "kHz".</summary>
        public string Units { get; private set; }

        /// <summary>Gets the power of ten of <see cref="Units"/>.</summary>
        public int Exponent { get; private set; }

        /// <summary>Gets the key that picks this entry, or '\0' when there is none.</summary>
        public char ShortcutKey { get; private set; }

        /// <summary>Gets <see cref="ShortcutKey"/> as text; empty when there is none.</summary>
        public string ShortcutText
        {
            get { return ShortcutKey == '\0' ? string.Empty : ShortcutKey.ToString(); }
        }
    }

    /// <summary>
    /// Creates <see cref="DigitPickerDropDownInfo"/> entries for an <see cref="IDigitPickerDropDownStrategy"/>.
    /// </summary>
    public sealed class DigitPickerDropDownInfoFactory
    {
        /// <summary>Creates an entry.</summary>
        /// <param name="isEnabled">Whether the entry can be chosen.</param>
        /// <param name="text">The typed text.</param>
        /// <param name="units">The units the text is read in.</param>
        /// <param name="exponent">The power of ten of <paramref name="units"/>.</param>
        /// <param name="shortcutKey">The key that picks the entry, or '\0'.</param>
        /// <returns>The entry.</returns>
        public DigitPickerDropDownInfo Create(bool isEnabled, string text, string units, int exponent, char shortcutKey)
        {
            return new DigitPickerDropDownInfo(isEnabled, text, units, exponent, shortcutKey);
        }
    }
}
