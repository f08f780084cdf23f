namespace NationalInstruments.SoftFrontPanel.Resources
{
    /// <summary>
    /// The user-visible strings of the controls.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Text of an OK button.
        /// </summary>
        public const string OK = "OK";

        /// <summary>
        /// Text of a Cancel button.
        /// </summary>
        public const string Cancel = "Cancel";

        /// <summary>
        /// Text of a Yes button.
        /// </summary>
        public const string Yes = "Yes";

        /// <summary>
        /// Text of a No button.
        /// </summary>
        public const string No = "No";

        /// <summary>
        /// The unit of voltage, volts.
        /// </summary>
        public const string V = "V";

        /// <summary>
        /// The unit of current, amperes.
        /// </summary>
        public const string A = "A";

        /// <summary>
        /// The name of the +6V power supply channel.
        /// </summary>
        public const string Positive6V = "+6V";

        /// <summary>
        /// The unit of frequency, hertz.
        /// </summary>
        public const string Hz = "Hz";
    }
}
