namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// How an MSO channel acquires its samples.
    /// </summary>
    public enum MsoSampleMode
    {
        /// <summary>
        /// Plain samples, drawn as a standard waveform.
        /// </summary>
        Normal,

        /// <summary>
        /// Digital phosphor: the samples come with an intensity image.
        /// </summary>
        Digital,
    }

    /// <summary>
    /// The protocol of a software bus.
    /// </summary>
    public enum BusType
    {
    }

    /// <summary>
    /// The analog channels of the MSO.
    /// </summary>
    public enum AnalogChannelName
    {
        /// <summary>
        /// Analog channel 1.
        /// </summary>
        Ch1,
    }

    /// <summary>
    /// The digital channels of the MSO.
    /// </summary>
    public enum DigitalChannelName
    {
    }

    /// <summary>
    /// The mode the instrument panel is in.
    /// </summary>
    public enum MonitorMode
    {
        /// <summary>
        /// The panel controls the instrument.
        /// </summary>
        Control,

        /// <summary>
        /// The panel only monitors the instrument, in power mode; settings views that close on
        /// entering a monitor mode close.
        /// </summary>
        Power,
    }
}
