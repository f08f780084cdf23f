using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>Graph control used to display digital/analog plots.</summary>
    public class VirtualBenchGraph : MixedGraph
    {
        /// <summary>Initializes a new instance of the <see cref="VirtualBenchGraph"/> class.</summary>
        public VirtualBenchGraph()
            : this(CreateGraphDataProcessor())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="VirtualBenchGraph"/> class.</summary>
        /// <param name="processor">The <see cref="DataProcessorBase"/> instance to wrap.</param>
        protected VirtualBenchGraph(DataProcessorBase processor)
            : base(processor)
        {
        }

        /// <summary>An <see cref="IDictionary{TKey,TValue}">IDictionary&lt;Tuple&lt;IPlot,Orientation&gt;,IScaleObserver&gt;</see> instance keyed back to the orientation of the instance the associated <see cref="IScaleObserver"/> is observing.</summary>
        private readonly IDictionary<Tuple<IPlot, Orientation>, IScaleObserver> scaleMap = new Dictionary<Tuple<IPlot, Orientation>, IScaleObserver>();

        private readonly IScaleObserver[] defaultScaleObservers = new IScaleObserver[3];


        internal static DataProcessorBase CreateGraphDataProcessor()
        {
            return new VirtualBenchGraphDataProcessor();
        }

        /// <summary>Determines whether the given <paramref name="plot"/> is an object that is published by this <see cref="VirtualBenchGraph"/>.</summary>
        /// <param name="plot">An <see cref="IPlot"/> object to verify.</param>
        /// <returns>True if the given <paramref name="plot"/> is an object that is published by this <see cref="VirtualBenchGraph"/>; otherwise, false.</returns>
        protected override bool ContainsPlotCore(IPlot plot)
        {
            // Every plot is treated as belonging to this graph.
            return true;
        }

        /// <summary>Gets an <see cref="IScaleObserver"/> that contains the <see cref="IPlot"/> object specified by the given <paramref name="plot"/> and <paramref name="orientation"/> criteria.</summary>
        /// <param name="plot">The <see cref="IPlot"/> used to find the corresponding <see cref="IScaleObserver"/>.</param>
        /// <param name="orientation">The <see cref="Orientation"/> of the <see cref="IScale"/> to retrieve.</param>
        /// <returns>An <see cref="IScaleObserver"/> that contains the <see cref="IPlot"/> object specified by the given <paramref name="plot"/> and <paramref name="orientation"/> criteria.</returns>
        protected override IScaleObserver GetAxisCore(IPlot plot, Orientation orientation)
        {
            var key = new Tuple<IPlot, Orientation>(plot, orientation);

            // Digital and unwrapped plots are cached per plot and orientation. Analog plots are
            // never cached, so a scale reassigned on the plot is picked up on the next call. A
            // cached null is looked up again, so an axis added later is found.
            IScaleObserver cachedObserver;
            if (this.scaleMap.TryGetValue(key, out cachedObserver) && cachedObserver != null)
                return cachedObserver;

            MixedPlot mixedPlot;

            Proxy.TryUnwrapTo(plot, out mixedPlot);

            // Analog traces follow their own or the graph's cartesian scales. Any other trace
            // inside a MixedPlot uses the horizontal cartesian axis and the digital axis.
            if (mixedPlot != null && mixedPlot.ActualPlot is Plot)
            {

                var scale = GetAnalogPlotScale((Plot)mixedPlot.ActualPlot, orientation);

                var scaleObserver = this.AllScales.Find(s => object.ReferenceEquals(s.Value, scale));

                if (scaleObserver == null)
                {
                    // If no published axis owns the scale, reuse the default observer cached for
                    // this orientation when it watches this scale (or there is no scale): slot 0 is
                    // horizontal and slot 1 is vertical. Slot 2 is never used here.
                    scaleObserver = (orientation == Orientation.Horizontal) ? defaultScaleObservers[0] : defaultScaleObservers[1];
                    if (scale != null && scaleObserver != null && !object.ReferenceEquals(scaleObserver.Value, scale))
                        scaleObserver = null;
                }

                if (orientation == Orientation.Horizontal)
                {
                    // A default observer is built only when neither a published axis nor a cached
                    // one for this scale exists. The out argument stores it in the cache slot so
                    // later calls reuse it.
                    return scaleObserver ?? UpdateCartesianDefaultScaleObserver(scale, orientation, out defaultScaleObservers[0]);
                }

                return scaleObserver ?? UpdateCartesianDefaultScaleObserver(scale, orientation, out defaultScaleObservers[1]);
            }

            if (mixedPlot != null)
            {
                if (orientation == Orientation.Horizontal)
                {
                    var cartAxis = this.AllScales.Find(s => s.Value is ICartesianAxis && ((ICartesianAxis) s.Value).Orientation == orientation);
                    // A null result from Find is cached as well, but it is looked up again on the
                    // next call.
                    this.scaleMap[key] = cartAxis;

                    return cartAxis;
                }

                var digitalAxis = this.AllScales.Find(s => s.Value is DigitalAxis);
                this.scaleMap[key] = digitalAxis;

                return digitalAxis;
            }

            // A plot that does not unwrap to a MixedPlot gets the same axes as a non-analog mixed
            // plot.
            if (orientation == Orientation.Horizontal)
            {
                var cartAxis = this.AllScales.Find(s => s.Value is ICartesianAxis && ((ICartesianAxis)s.Value).Orientation == Orientation.Horizontal);
                this.scaleMap[key] = cartAxis;

                return cartAxis;
            }

            var axis = this.AllScales.Find(s => s.Value is DigitalAxis);

            this.scaleMap[key] = axis;

            return axis;
        }

        private IScale GetAnalogPlotScale(Plot plot, Orientation orientation)
        {
            // A scale assigned to the plot takes precedence, and the graph's first axis of the
            // matching orientation is the fallback. The result can be null.
            if (orientation == Orientation.Horizontal)
                return plot.HorizontalScale ??
                       this.Axes.FirstOrDefault(axis => axis.Orientation == Orientation.Horizontal);

            return plot.VerticalScale ??
                   this.Axes.FirstOrDefault(axis => axis.Orientation == Orientation.Vertical);
        }

        private IScaleObserver UpdateCartesianDefaultScaleObserver(IScale scale, Orientation orientation, out IScaleObserver scaleObserver)
        {
            // When there is no scale at all, a new axis with the requested orientation is created
            // so the observer always has something to watch.
            var scaleToObserve = scale ?? new AxisDouble { Orientation = orientation };

            scaleObserver = new CartesianScaleObserver(this, scaleToObserve);
            return scaleObserver;
        }
    }
}
