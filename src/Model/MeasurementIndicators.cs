namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// An indicator that marks a measurement on the graph. Times and voltages are relative to the
    /// plot area: 0.0 at the left or bottom, 1.0 at the right or top.
    /// </summary>
    public interface IMsoMeasurementIndicator
    {
    }

    /// <summary>
    /// Highlights the area between two times and two voltages; a NaN bound extends the area to the
    /// limit on that side.
    /// </summary>
    public class MsoMeasurementAreaIndicator : IMsoMeasurementIndicator
    {
        /// <summary>
        /// Gets or sets the first relative time.
        /// </summary>
        public double RelativeTimeOne { get; set; }

        /// <summary>
        /// Gets or sets the second relative time.
        /// </summary>
        public double RelativeTimeTwo { get; set; }

        /// <summary>
        /// Gets or sets the first relative voltage.
        /// </summary>
        public double RelativeVoltageOne { get; set; }

        /// <summary>
        /// Gets or sets the second relative voltage.
        /// </summary>
        public double RelativeVoltageTwo { get; set; }
    }

    /// <summary>
    /// Marks a voltage with a horizontal line.
    /// </summary>
    public class MsoMeasurementHorizontalLineIndicator : IMsoMeasurementIndicator
    {
        /// <summary>
        /// Gets or sets the relative voltage.
        /// </summary>
        public double RelativeVoltage { get; set; }
    }

    /// <summary>
    /// Marks a time with a vertical line.
    /// </summary>
    public class MsoMeasurementVerticalLineIndicator : IMsoMeasurementIndicator
    {
        /// <summary>
        /// Gets or sets the relative time.
        /// </summary>
        public double RelativeTime { get; set; }
    }

    /// <summary>
    /// Marks a point, with a text shown when the mouse is over it.
    /// </summary>
    public class MsoMeasurementPointIndicator : IMsoMeasurementIndicator
    {
        /// <summary>
        /// Gets or sets the relative time.
        /// </summary>
        public double RelativeTime { get; set; }

        /// <summary>
        /// Gets or sets the relative voltage.
        /// </summary>
        public double RelativeVoltage { get; set; }

        /// <summary>
        /// Gets or sets the text shown when the mouse is over the point; none when null or empty.
        /// </summary>
        public string DisplayText { get; set; }
    }
}
