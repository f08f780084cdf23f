namespace NationalInstruments.SoftFrontPanel.Controls
{
    using NationalInstruments.DataInfrastructure.Descriptors;
    using NationalInstruments.SoftFrontPanel.Model;
    using SoftFrontPanel.Controls;
    using NationalInstruments.Controls;

    /// <summary>
    /// Provides an interface to pass analog waveform.
    /// </summary>
    [DataTypeDescriptor(typeof(AnalogWaveformDescriptor))]
    public sealed class AnalogWaveform : ISfpWaveform
    {
        #region Fields

        /// <summary>
        /// The grid is 8 divisions tall, centered on the offset, so half of it (4 divisions) lies
        /// below the center.
        /// </summary>
        private const int VerticalDivisions = 8;

        private readonly NationalInstruments.SoftFrontPanel.Model.IAnalogWaveform waveform;

        private readonly IMsoAnalogChannel channel;

        private readonly NationalInstruments.Controls.Axis<double> horizontalAxis;

        private readonly NationalInstruments.SoftFrontPanel.Model.ITiming timing;

        private readonly NationalInstruments.SoftFrontPanel.Model.IIntegerAttribute phosphorIntensity;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AnalogWaveform class.
        /// </summary>
        /// <param name="waveform"> The analog waveform to be displayed.</param>
        /// <param name="channel">The channel for the current waveform.</param>
        public AnalogWaveform(NationalInstruments.SoftFrontPanel.Model.IAnalogWaveform waveform, IMsoAnalogChannel channel)
        {
            // The two-argument constructor leaves horizontalAxis, timing and phosphorIntensity
            // null. PhosphorIntensity then throws when read, and HorizontalAxis and Timing return
            // null.
            this.waveform = waveform;
            this.channel = channel;
        }

        /// <summary>
        /// Initializes a new instance of the AnalogWaveform class.
        /// </summary>
        /// <param name="waveform">The analog waveform to be displayed.</param>
        /// <param name="channel">The channel for the current waveform.</param>
        /// <param name="horizontalAxis">The horizontal axis.</param>
        /// <param name="timing">The timing for the waveform.</param>
        /// <param name="phosphorIntensity">The phosphor intensity attribute.</param>
        public AnalogWaveform(
            NationalInstruments.SoftFrontPanel.Model.IAnalogWaveform waveform,
            IMsoAnalogChannel channel,
            NationalInstruments.Controls.Axis<double> horizontalAxis,
            NationalInstruments.SoftFrontPanel.Model.ITiming timing,
            IIntegerAttribute phosphorIntensity)
            : this(waveform, channel)
        {
            this.horizontalAxis = horizontalAxis;
            this.timing = timing;
            this.phosphorIntensity = phosphorIntensity;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the waveform data.
        /// </summary>
        public NationalInstruments.SoftFrontPanel.Model.IAnalogWaveform Waveform
        {
            get { return this.waveform; }
        }

        /// <summary>
        /// Gets a value indicating whether the IChannel is enabled or disabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                // This reads the live attribute on every access and is not cached.
                return this.channel.Enabled.CurrentValue;
            }
        }

        /// <summary>
        /// Gets the Y-axis coordinate of the first pixel of the intensity area of the waveform.
        /// </summary>
        public double MinimumVisibleIntensityVoltage
        {
            get { return this.waveform.IntensityVoltageStart.CurrentValue; }
        }

        /// <summary>
        /// Gets the Y-axis coordinate range for the intensity area of the waveform.
        /// </summary>
        public double IntensityVoltageRange
        {
            // The span is the per-pixel voltage step times the intensity image height. For
            // example, a step of 0.01 V over 200 rows gives 2 V.
            get { return this.waveform.IntensityVoltageDelta.CurrentValue * this.waveform.Intensity.Height; }
        }

        /// <summary>
        /// Gets the Y-axis coordinate of the first pixel of the waveform.
        /// </summary>
        public double MinimumVisibleVoltage
        {
            // The bottom of the screen is 4 divisions below center, shifted by the channel offset.
            // For example, with an offset of 1, this converts -5 divisions to volts.
            get
            {
                // Voltage limits
                double minimumMargin =
                    this.channel.ConvertDivisionsToVolts(-this.channel.VerticalDivisionsOffset.CurrentValue -
                                                   (VerticalDivisions / 2.0));

                return minimumMargin;
            }
        }

        /// <summary>
        /// Gets the Y-axis coordinate range for the waveform.
        /// </summary>
        public double VoltageRange
        {
            get
            {
                // This is the full-screen span of all 8 divisions converted to volts, paired with
                // MinimumVisibleVoltage as the Y range.
                double voltageDelta = this.channel.ConvertDivisionsToVolts(VerticalDivisions);
                return voltageDelta;
            }
        }

        /// <summary>
        /// Gets the X-axis coordinate of the first pixel of the intensity area of the waveform.
        /// </summary>
        public double IntensityTimeStartInTBTicks
        {
            get { return this.waveform.IntensityTimeStartInTBTicks.CurrentValue; }
        }

        /// <summary>
        /// Gets the X-axis coordinate range for the intensity area of the waveform.
        /// </summary>
        public double IntensityTimeDeltaInTBTicks
        {
            get { return this.waveform.IntensityTimeDeltaInTBTicks.CurrentValue; }
        }

        /// <summary>
        /// Gets for setting the phosphor intensity value.
        /// </summary>
        public double PhosphorIntensity
        {
            get
            {
                // Only valid when built with the five-argument constructor.
                return this.phosphorIntensity.CurrentValue;
            }
        }

        /// <summary>
        /// Gets the sample mode of the waveform.
        /// </summary>
        public MsoSampleMode WaveformSampleMode
        {
            get { return this.waveform.SampleMode.CurrentValue; }
        }

        /// <summary>
        /// Gets horizontal axis in the measurement domain.
        /// </summary>
        public NationalInstruments.Controls.Axis<double> HorizontalAxis
        {
            get { return this.horizontalAxis; }
        }

        /// <summary>
        /// Gets timing for the analog waveform.
        /// </summary>
        public ITiming Timing
        {
            get { return this.timing; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to disable digital phosphor supersampling. 
        /// </summary>
        public bool DisableDigitalPhosphor { get; set; }

        #endregion
    }
}
