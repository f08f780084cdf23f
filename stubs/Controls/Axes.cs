// Stand-in for the vendor's scales and axes (NationalInstruments.Controls): the scale interfaces,
// Axis<T>, AxisDouble and DigitalAxis, their data mappers, and the scale observer. Axis<T>,
// IRangeDataMapper<T>, DigitalAxis and DigitalSampleMapper load no WPF type.
using System;
using System.Windows.Controls;
using NationalInstruments.Controls.Data;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// A scale of a graph.
    /// </summary>
    public interface IScale
    {
    }

    /// <summary>
    /// Observes one scale of a graph.
    /// </summary>
    public interface IScaleObserver
    {
        /// <summary>Gets the observed scale.</summary>
        object Value { get; }
    }

    /// <summary>
    /// A scale laid along one direction of the plot area.
    /// </summary>
    public interface ICartesianAxis : IScale
    {
        /// <summary>Gets the direction of the axis.</summary>
        Orientation Orientation { get; }
    }

    /// <summary>
    /// Maps values to relative positions on the plot area.
    /// </summary>
    public interface IRangeDataMapper<T>
    {
        /// <summary>Maps every value of <paramref name="data"/> into a new buffer.</summary>
        Buffer<T> Map(Buffer<T> data);
    }

    /// <summary>
    /// An axis over a range of values.
    /// </summary>
    public class Axis<T>
        where T : IComparable<T>
    {
        private Range<T> range;

        /// <summary>Raised when <see cref="Range"/> is set to a different range.</summary>
        public event EventHandler RangeChanged;

        /// <summary>Gets or sets the range shown by the axis.</summary>
        public Range<T> Range
        {
            get
            {
                return this.range;
            }

            set
            {
                var old = this.range;
                this.range = value;
                if (old == null || value == null
                    || old.Minimum.CompareTo(value.Minimum) != 0 || old.Maximum.CompareTo(value.Maximum) != 0)
                {
                    this.RangeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    /// An axis of double values along one direction of the plot area.
    /// </summary>
    public class AxisDouble : Axis<double>, ICartesianAxis
    {
        /// <summary>Gets or sets the direction of the axis.</summary>
        public Orientation Orientation { get; set; }

        /// <summary>
        /// Gets the mapper of this axis: an <see cref="IRangeDataMapper{T}"/> of double that maps a
        /// value v to (v - Minimum) / (Maximum - Minimum) of the axis range at the time of mapping.
        /// Every <paramref name="owner"/> gets the same mapping.
        /// </summary>
        public object GetDataMapper(object owner)
        {
            return new RangeDataMapper(this);
        }
    }

    /// <summary>
    /// Maps double values through the range of an axis.
    /// </summary>
    internal sealed class RangeDataMapper : IRangeDataMapper<double>
    {
        private readonly Axis<double> axis;

        public RangeDataMapper(Axis<double> axis)
        {
            this.axis = axis;
        }

        public Buffer<double> Map(Buffer<double> data)
        {
            var minimum = this.axis.Range.Minimum;
            var span = this.axis.Range.Maximum - minimum;
            return data.Transform(value => (value - minimum) / span, Unit.None, data.Traits);
        }
    }

    /// <summary>
    /// The vertical axis of the digital plots of a <see cref="MixedGraph"/>. Its range is the span of
    /// plot indices shown, both ends included; see <see cref="DigitalSampleMapper"/> for the layout.
    /// </summary>
    public sealed class DigitalAxis : Axis<int>, IScale
    {
        private readonly DigitalSampleMapper mapper;

        /// <summary>Initializes an axis that shows plot index 0.</summary>
        public DigitalAxis()
        {
            this.Range = new Range<int>(0, 0);
            this.mapper = new DigitalSampleMapper(this);
        }

        /// <summary>Gets the mapper of this axis.</summary>
        public DigitalSampleMapper GetDataMapper()
        {
            return this.mapper;
        }

        /// <summary>Gets the mapper of this axis; every <paramref name="graph"/> gets the same one.</summary>
        public object GetDataMapper(object graph)
        {
            return this.mapper;
        }
    }

    /// <summary>
    /// Maps digital samples to relative heights (0 at the bottom of the plot area, 1 at the top).
    /// Layout: each plot index in the axis range takes one band of equal height, Range.Minimum at
    /// the top. A sample of one line takes that line's share of its plot's band, line 0 at the top
    /// of Count lines; a sample of all lines (Line -1) takes the whole band. Within its share, One
    /// and ForceUp sit at the top, Zero and ForceDown at the bottom and ForceOff in the middle, a
    /// tenth of the share being kept free above and below.
    /// </summary>
    public sealed class DigitalSampleMapper
    {
        private const double Margin = 0.1;

        private readonly Axis<int> axis;

        internal DigitalSampleMapper(Axis<int> axis)
        {
            this.axis = axis;
        }

        /// <summary>
        /// Maps a sample to its relative height: by its state on its line, or by its first state
        /// when it stands for all lines (a sample with no states maps as ForceOff).
        /// </summary>
        public double Map(DigitalSample sample)
        {
            var range = this.axis.Range;
            var height = 1.0 / (range.Maximum - range.Minimum + 1);
            var top = 1.0 - ((sample.Index - range.Minimum) * height);
            var state = sample.Count == 0 ? DigitalState.ForceOff : sample[Math.Max(sample.Line, 0)];
            if (sample.Line >= 0)
            {
                height /= sample.Count;
                top -= sample.Line * height;
            }

            switch (state)
            {
                case DigitalState.One:
                case DigitalState.ForceUp:
                    return top - (Margin * height);
                case DigitalState.Zero:
                case DigitalState.ForceDown:
                    return top - ((1.0 - Margin) * height);
                default:
                    return top - (0.5 * height);
            }
        }

        /// <summary>
        /// Widens the axis range to hold <paramref name="minimum"/>, <paramref name="maximum"/> and
        /// the plot index of each buffer (its "Index" trait). The range never narrows.
        /// </summary>
        public void AdjustRange(BufferCollection<DigitalSample> data, int minimum, int maximum)
        {
            var low = Math.Min(this.axis.Range.Minimum, minimum);
            var high = Math.Max(this.axis.Range.Maximum, maximum);
            foreach (var buffer in data)
            {
                foreach (var trait in NamedValueTrait.GetNamedTraits(buffer.Traits, "Index"))
                {
                    var index = Convert.ToInt32(trait.Value);
                    low = Math.Min(low, index);
                    high = Math.Max(high, index);
                }
            }

            this.axis.Range = new Range<int>(low, high);
        }
    }

    /// <summary>
    /// Observes one scale shown by a graph.
    /// </summary>
    public sealed class CartesianScaleObserver : IScaleObserver
    {
        /// <summary>Initializes an observer of <paramref name="scale"/>, which <paramref name="graph"/> shows.</summary>
        public CartesianScaleObserver(IQueryableGraph graph, IScale scale)
        {
            this.Value = scale;
        }

        /// <inheritdoc/>
        public object Value { get; }
    }
}
