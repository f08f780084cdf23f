namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// The acquired data of an analog MSO channel.
    /// </summary>
    public interface IAnalogWaveform
    {
        /// <summary>
        /// Gets the sample mode.
        /// </summary>
        IEnumAttribute<MsoSampleMode> SampleMode { get; }

        /// <summary>
        /// Gets the digital phosphor intensity image, or null when there is none.
        /// </summary>
        IIntensityAttribute Intensity { get; }

        /// <summary>
        /// Gets the voltage of the first row of the intensity image.
        /// </summary>
        IDoubleAttribute IntensityVoltageStart { get; }

        /// <summary>
        /// Gets the voltage step from one row of the intensity image to the next.
        /// </summary>
        IDoubleAttribute IntensityVoltageDelta { get; }

        /// <summary>
        /// Gets the time of the first column of the intensity image, in timebase ticks.
        /// </summary>
        IDoubleAttribute IntensityTimeStartInTBTicks { get; }

        /// <summary>
        /// Gets the time step from one column of the intensity image to the next, in timebase ticks.
        /// </summary>
        IDoubleAttribute IntensityTimeDeltaInTBTicks { get; }

        /// <summary>
        /// Gets the time of the first sample.
        /// </summary>
        IDoubleAttribute Start { get; }

        /// <summary>
        /// Gets the time step from one sample to the next.
        /// </summary>
        IDoubleAttribute Delta { get; }

        /// <summary>
        /// Gets the index of the first visible sample.
        /// </summary>
        IIntegerAttribute VisibleSamplesStartIndex { get; }

        /// <summary>
        /// Gets the index of the last visible sample.
        /// </summary>
        IIntegerAttribute VisibleSamplesEndIndex { get; }

        /// <summary>
        /// Gets the samples.
        /// </summary>
        IDoubleArrayAttribute Samples { get; }

        /// <summary>
        /// Gets the sample stride, handed on with the times of the samples.
        /// </summary>
        IIntegerAttribute SampleStride { get; }
    }

    /// <summary>
    /// An analog MSO channel.
    /// </summary>
    public interface IMsoAnalogChannel
    {
        /// <summary>
        /// Gets whether the channel is enabled.
        /// </summary>
        IBooleanAttribute Enabled { get; }

        /// <summary>
        /// Gets the vertical offset, in divisions.
        /// </summary>
        IDoubleAttribute VerticalDivisionsOffset { get; }

        /// <summary>
        /// Converts a number of vertical divisions to volts at the channel's scale.
        /// </summary>
        /// <param name="divisions">The divisions.</param>
        /// <returns>The volts.</returns>
        double ConvertDivisionsToVolts(double divisions);
    }

    /// <summary>
    /// The timing of the MSO.
    /// </summary>
    public interface ITiming
    {
        /// <summary>
        /// Gets the number of horizontal divisions on screen.
        /// </summary>
        IDoubleAttribute HorizontalDivisionsOnScreen { get; }

        /// <summary>
        /// Gets the number of horizontal divisions the acquisition spans.
        /// </summary>
        IIntegerAttribute DivisionCount { get; }
    }

    /// <summary>
    /// An XY MSO channel: one signal plotted against another.
    /// </summary>
    public interface IMsoXYChannel
    {
        /// <summary>
        /// Gets the plotted pairs of values.
        /// </summary>
        IParametricPlot ParametricData { get; }

        /// <summary>
        /// Gets whether the channel is enabled.
        /// </summary>
        IBooleanAttribute Enabled { get; }

        /// <summary>
        /// Gets the acquired data of the channel.
        /// </summary>
        IAnalogWaveform Data { get; }
    }

    /// <summary>
    /// A plot of Y values against X values.
    /// </summary>
    public interface IParametricPlot
    {
        /// <summary>
        /// Gets the X values.
        /// </summary>
        IDoubleArrayAttribute XValues { get; }

        /// <summary>
        /// Gets the Y values.
        /// </summary>
        IDoubleArrayAttribute YValues { get; }
    }
}
