namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;

    /// <summary>
    /// Metric prefixes for a unit. Each value is the prefix's power of ten, so the prefixes sort
    /// by exponent.
    /// </summary>
    public enum MetricPrefix
    {
        /// <summary>pico, 10^-12.</summary>
        Pico = -12,

        /// <summary>nano, 10^-9.</summary>
        Nano = -9,

        /// <summary>micro, 10^-6.</summary>
        Micro = -6,

        /// <summary>milli, 10^-3.</summary>
        Milli = -3,

        /// <summary>No prefix, 10^0.</summary>
        None = 0,

        /// <summary>kilo, 10^3.</summary>
        Kilo = 3,

        /// <summary>mega, 10^6.</summary>
        Mega = 6,
    }

    /// <summary>
    /// Converts between metric prefixes, their exponents and their symbols.
    /// </summary>
    public static class MetricUnitsUtility
    {
        /// <summary>
        /// Gets the power of ten of a prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The exponent, for example 3 for kilo.</returns>
        public static int ExponentForPrefix(this MetricPrefix prefix)
        {
            return (int)prefix;
        }

        /// <summary>
        /// Gets the symbol written before a unit for a prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The symbol, for example "k" for kilo; empty for <see cref="MetricPrefix.None"/>.</returns>
        public static string StringForPrefix(this MetricPrefix prefix)
        {
            switch (prefix)
            {
                case MetricPrefix.Pico: return "p";
                case MetricPrefix.Nano: return "n";
                case MetricPrefix.Micro: return "\u03bc";
                case MetricPrefix.Milli: return "m";
                case MetricPrefix.None: return string.Empty;
                case MetricPrefix.Kilo: return "k";
                case MetricPrefix.Mega: return "M";
                default: throw new ArgumentOutOfRangeException("prefix");
            }
        }

        /// <summary>
        /// Gets the prefix for a power of ten.
        /// </summary>
        /// <param name="exponent">A multiple of 3 from -12 to 6.</param>
        /// <returns>The prefix whose exponent is <paramref name="exponent"/>.</returns>
        public static MetricPrefix MetricPrefixForExponent(int exponent)
        {
            if (!Enum.IsDefined(typeof(MetricPrefix), exponent))
            {
                throw new ArgumentOutOfRangeException("exponent", exponent, "No metric prefix has this exponent.");
            }

            return (MetricPrefix)exponent;
        }
    }
}
