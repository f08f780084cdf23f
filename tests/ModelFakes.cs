/*
 * Provides minimal in-memory versions of the model interfaces that the descriptor tests pass to
 * Decompose. Every attribute wraps a settable CurrentValue, so a test can build a model, hand it
 * to a waveform, and then change one property to steer a branch. The defaults describe a plain,
 * enabled waveform in normal sample mode with no intensity grid, start 0, delta 1 and stride 1. A
 * test therefore sets only what it checks.
 */
using System.Collections.Generic;
using NationalInstruments;
using NationalInstruments.SoftFrontPanel.Model;

namespace NationalInstruments.SoftFrontPanel.Controls.Tests
{
    // Model objects as the library's caller hands them in.
    internal class Attribute<T>
    {
        public Attribute(T value)
        {
            this.CurrentValue = value;
        }

        /// <summary>
        /// This is settable so a test can change a value after the model that owns it has been
        /// built.
        /// </summary>
        public T CurrentValue { get; set; }
    }

    internal sealed class BooleanAttribute : Attribute<bool>, IBooleanAttribute
    {
        public BooleanAttribute(bool value) : base(value) { }
    }

    internal sealed class IntegerAttribute : Attribute<long>, IIntegerAttribute
    {
        public IntegerAttribute(long value) : base(value) { }
    }

    internal sealed class DoubleAttribute : Attribute<double>, IDoubleAttribute
    {
        public DoubleAttribute(double value) : base(value) { }
    }

    internal sealed class SampleModeAttribute : Attribute<MsoSampleMode>, IEnumAttribute<MsoSampleMode>
    {
        public SampleModeAttribute(MsoSampleMode value) : base(value) { }
    }

    internal class ArrayAttribute<T> : Attribute<T[]>
    {
        public ArrayAttribute(params T[] values) : base(values) { }

        public int Length
        {
            // Throws NullReferenceException if CurrentValue has been set to null.
            get { return this.CurrentValue.Length; }
        }
    }

    internal sealed class IntegerArrayAttribute : ArrayAttribute<long>, IIntegerArrayAttribute
    {
        public IntegerArrayAttribute(params long[] values) : base(values) { }
    }

    internal sealed class DoubleArrayAttribute : ArrayAttribute<double>, IDoubleArrayAttribute
    {
        public DoubleArrayAttribute(params double[] values) : base(values) { }
    }

    internal sealed class StringArrayAttribute : ArrayAttribute<string>, IStringArrayAttribute
    {
        public StringArrayAttribute(params string[] values) : base(values) { }
    }

    internal sealed class DigitalStateArrayAttribute : ArrayAttribute<DigitalState>, IDigitalStateArrayAttribute
    {
        public DigitalStateArrayAttribute(params DigitalState[] values) : base(values) { }
    }

    internal sealed class DigitalSampleArrayAttribute : ArrayAttribute<DigitalSample>, IDigitalSampleArrayAttribute
    {
        public DigitalSampleArrayAttribute(params DigitalSample[] values) : base(values) { }
    }

    internal sealed class IntensityAttribute : Attribute<byte[]>, IIntensityAttribute
    {
        /// <summary>
        /// The grid holds width × height zero bytes. The tests check only its size and identity,
        /// never its contents.
        /// </summary>
        public IntensityAttribute(int width, int height) : base(new byte[width * height])
        {
            this.Width = width;
            this.Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    internal sealed class AnalogWaveformModel : IAnalogWaveform
    {
        public AnalogWaveformModel(params double[] samples)
        {
            this.Samples = new DoubleArrayAttribute(samples);
            // The end index is inclusive, so it is one less than the sample count; an empty sample
            // list gives −1.
            this.VisibleSamplesEndIndex = new IntegerAttribute(samples.Length - 1);
        }

        /// <summary>
        /// Normal mode keeps phosphor output off until a test selects digital mode.
        /// </summary>
        public IEnumAttribute<MsoSampleMode> SampleMode { get; set; } = new SampleModeAttribute(MsoSampleMode.Normal);

        /// <summary>
        /// Null by default, which on its own keeps phosphor output off.
        /// </summary>
        public IIntensityAttribute Intensity { get; set; }

        public IDoubleAttribute IntensityVoltageStart { get; set; } = new DoubleAttribute(0);

        public IDoubleAttribute IntensityVoltageDelta { get; set; } = new DoubleAttribute(0);

        public IDoubleAttribute IntensityTimeStartInTBTicks { get; set; } = new DoubleAttribute(0);

        public IDoubleAttribute IntensityTimeDeltaInTBTicks { get; set; } = new DoubleAttribute(0);

        public IDoubleAttribute Start { get; set; } = new DoubleAttribute(0);

        /// <summary>
        /// With start 0 and delta 1, each sample's time equals its index by default.
        /// </summary>
        public IDoubleAttribute Delta { get; set; } = new DoubleAttribute(1);

        public IIntegerAttribute VisibleSamplesStartIndex { get; set; } = new IntegerAttribute(0);

        public IIntegerAttribute VisibleSamplesEndIndex { get; set; }

        public IDoubleArrayAttribute Samples { get; }

        /// <summary>
        /// A stride of 1 leaves full-range times unscaled.
        /// </summary>
        public IIntegerAttribute SampleStride { get; set; } = new IntegerAttribute(1);
    }

    internal sealed class AnalogChannel : IMsoAnalogChannel
    {
        public IBooleanAttribute Enabled { get; } = new BooleanAttribute(true);

        public IDoubleAttribute VerticalDivisionsOffset { get; set; } = new DoubleAttribute(0);

        public double VoltsPerDivision { get; set; } = 1;

        /// <summary>
        /// This is linear scaling with no offset: 2 divisions at 0.5 V per division give 1 V.
        /// </summary>
        public double ConvertDivisionsToVolts(double divisions)
        {
            return divisions * this.VoltsPerDivision;
        }
    }

    internal sealed class Timing : ITiming
    {
        public IDoubleAttribute HorizontalDivisionsOnScreen { get; set; } = new DoubleAttribute(10);

        public IIntegerAttribute DivisionCount { get; set; } = new IntegerAttribute(10);
    }

    internal sealed class ParametricPlot : IParametricPlot
    {
        public IDoubleArrayAttribute XValues { get; set; }

        public IDoubleArrayAttribute YValues { get; set; }
    }

    internal sealed class XYChannel : IMsoXYChannel
    {
        public IParametricPlot ParametricData { get; set; }

        public IBooleanAttribute Enabled { get; } = new BooleanAttribute(true);

        /// <summary>
        /// An empty analog model, so an XY channel carries non-null but sample-free analog data.
        /// </summary>
        public IAnalogWaveform Data { get; } = new AnalogWaveformModel();
    }

    internal sealed class DigitalChannel : IMsoDigitalChannel
    {
        public IIntegerArrayAttribute Timestamps { get; set; }
    }

    internal sealed class SoftwareBus : ISoftwareBus
    {
        public IDigitalSampleArrayAttribute DigitalSamples { get; set; }

        /// <summary>
        /// Defaults are empty arrays rather than null, so code reading them finds zero entries.
        /// </summary>
        public IReadOnlyList<IMsoDigitalChannel> DigitalChannels { get; set; } = new IMsoDigitalChannel[0];

        public IStringArrayAttribute DecodedData { get; set; } = new StringArrayAttribute();

        public IIntegerArrayAttribute DecodedTimestampIndices { get; set; } = new IntegerArrayAttribute();

        public BusType BusType { get; set; }
    }
}
