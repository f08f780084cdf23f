// Stand-in for the vendor's graph host (NationalInstruments.Controls): the plots, the owner graph
// (GraphBase) and MixedGraph, which hands its data and axis-range changes to its DataProcessorBase
// and keeps the mapped data that comes back. Its render pass draws each shown digital plot through
// the plot's renderer, then the renderables added to the graph; analog plots are not drawn. The
// graph calls the MouseMove and MouseLeave handlers of the options its last render pass drew with.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NationalInstruments.Controls.Data;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Rendering;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// A plot of a graph.
    /// </summary>
    public interface IPlot
    {
        /// <summary>Gets the scales that the plot's data is mapped through.</summary>
        IEnumerable<object> Scales { get; }

        /// <summary>Gets whether the plot is shown.</summary>
        Visibility Visibility { get; }
    }

    /// <summary>
    /// The analog plot of a <see cref="MixedPlot"/>.
    /// </summary>
    public sealed class Plot
    {
        /// <summary>Gets or sets the scale of the x values.</summary>
        public IScale HorizontalScale { get; set; }

        /// <summary>Gets or sets the scale of the y values.</summary>
        public IScale VerticalScale { get; set; }
    }

    /// <summary>
    /// The digital plot of a <see cref="MixedPlot"/>.
    /// </summary>
    public sealed class DigitalPlot
    {
        private DigitalPlotRenderer renderer;
        private bool renderGroup;

        internal DigitalPlot()
        {
        }

        /// <summary>Gets the index of the plot in its graph.</summary>
        public int Index { get; internal set; }

        /// <summary>Gets the graph that holds the plot.</summary>
        public MixedGraph GraphParent { get; internal set; }

        /// <summary>Gets or sets the renderer that draws the plot; a plot with none is not drawn.</summary>
        public DigitalPlotRenderer Renderer
        {
            get
            {
                return this.renderer;
            }

            set
            {
                this.renderer = value;
                this.GraphParent?.InvalidateVisual();
            }
        }

        /// <summary>Gets or sets whether the plot's lines are drawn together as one group, as a bus is.</summary>
        public bool RenderGroup
        {
            get
            {
                return this.renderGroup;
            }

            set
            {
                this.renderGroup = value;
                this.GraphParent?.InvalidateVisual();
            }
        }
    }

    /// <summary>
    /// A plot of a <see cref="MixedGraph"/>, shown as its analog plot or as its digital plot.
    /// </summary>
    public sealed class MixedPlot : IPlot
    {
        private readonly DigitalPlot digitalPlot = new DigitalPlot();

        /// <summary>Initializes a plot that shows its analog plot until digital data reaches it.</summary>
        public MixedPlot()
        {
            this.AnalogPlot = new Plot();
            this.ActualPlot = this.AnalogPlot;
            this.Scales = new object[0];
        }

        /// <summary>Gets the analog plot; its scales are set by the graph's caller.</summary>
        public Plot AnalogPlot { get; }

        /// <summary>Gets the digital plot; its renderer is set by the graph's caller.</summary>
        public DigitalPlot DigitalPlot
        {
            get { return this.digitalPlot; }
        }

        /// <summary>Gets the plot shown: the digital plot while the raw data holds digital samples, else the analog plot.</summary>
        public object ActualPlot { get; private set; }

        /// <inheritdoc/>
        public IEnumerable<object> Scales { get; internal set; }

        /// <summary>Gets or sets whether the plot is shown; a collapsed plot's data is not mapped.</summary>
        public Visibility Visibility { get; set; }

        internal void Attach(MixedGraph graph, int index)
        {
            this.digitalPlot.GraphParent = graph;
            this.digitalPlot.Index = index;
        }

        internal void ShowDigital(bool digital)
        {
            this.ActualPlot = digital ? (object)this.digitalPlot : this.AnalogPlot;
        }
    }

    /// <summary>
    /// A graph whose plots and axes can be queried.
    /// </summary>
    public interface IQueryableGraph
    {
        /// <summary>Gets the plots, in index order.</summary>
        IList<IPlot> AllPlots { get; }

        /// <summary>Gets the scale that <paramref name="plot"/> uses in <paramref name="orientation"/>, or null.</summary>
        IScale GetAxis(IPlot plot, Orientation orientation);

        /// <summary>Gets the size of the plot area; the stand-in has no device-pixel size and reads no <paramref name="devicePixels"/>.</summary>
        Size GetPlotAreaSize(bool devicePixels);
    }

    /// <summary>
    /// The graph that owns a <see cref="DataProcessorBase"/>.
    /// </summary>
    public abstract class GraphBase : Control, IQueryableGraph
    {
        /// <summary>Gets the data entries, one per plot index.</summary>
        public abstract IList<object> Data { get; }

        /// <inheritdoc/>
        public abstract IList<IPlot> AllPlots { get; }

        /// <summary>Gets the size of the plot area: the graph's render size, as no axes or labels are drawn.</summary>
        public Size GetPlotAreaSize()
        {
            return this.RenderSize;
        }

        /// <inheritdoc/>
        Size IQueryableGraph.GetPlotAreaSize(bool devicePixels)
        {
            return this.GetPlotAreaSize();
        }

        /// <summary>Gets the scale that the observer from <see cref="GetAxisCore"/> watches; throws for a plot the graph does not hold.</summary>
        IScale IQueryableGraph.GetAxis(IPlot plot, Orientation orientation)
        {
            if (!this.ContainsPlotCore(plot))
            {
                throw new ArgumentException("The plot is not held by this graph.", nameof(plot));
            }

            var observer = this.GetAxisCore(plot, orientation);
            return observer == null ? null : Proxy.UnwrapTo<IScale>(observer.Value);
        }

        /// <summary>Gets whether <paramref name="plot"/> is one of this graph's.</summary>
        protected abstract bool ContainsPlotCore(IPlot plot);

        /// <summary>Gets the observer of the scale that <paramref name="plot"/> uses in <paramref name="orientation"/>.</summary>
        protected abstract IScaleObserver GetAxisCore(IPlot plot, Orientation orientation);
    }

    /// <summary>
    /// A graph of analog and digital plots. Data entry i belongs to plot i: setting or adding entries
    /// hands them to the processor, and a change of the range of an axis in <see cref="Axes"/> or of
    /// <see cref="DigitalAxis"/> asks the processor to invalidate and to remap the plots that use it.
    /// The mapped data comes back through <see cref="ReceiveData"/> and is kept in <see cref="ReceivedData"/>.
    /// New mapped data, and a renderable in <see cref="Renderers"/> raising Invalidated, ask for a
    /// new render pass (<see cref="OnRender"/>). The mouse moving over, or leaving, what that pass
    /// drew calls the MouseMove or MouseLeave handlers of the options it was drawn with.
    /// </summary>
    public abstract class MixedGraph : GraphBase
    {
        private readonly DataProcessorBase processor;
        private readonly ObservableCollection<object> data = new ObservableCollection<object>();
        private readonly ObservableCollection<MixedPlot> plots = new ObservableCollection<MixedPlot>();
        private readonly ObservableCollection<ICartesianAxis> axes = new ObservableCollection<ICartesianAxis>();
        private readonly List<IScaleObserver> allScales = new List<IScaleObserver>();
        private readonly Dictionary<int, RelativeDataCollection> receivedData = new Dictionary<int, RelativeDataCollection>();
        private readonly Dictionary<int, object> pendingData = new Dictionary<int, object>();
        private readonly HashSet<IScale> pendingScales = new HashSet<IScale>();
        private readonly ObservableCollection<IRenderable> renderers = new ObservableCollection<IRenderable>();
        private List<Axis<double>> watchedAxes = new List<Axis<double>>();
        private List<IRenderable> watchedRenderers = new List<IRenderable>();
        private HashSet<(RenderTargetOptionsEvent Event, EventHandler Handler)> mouseHandlers = new HashSet<(RenderTargetOptionsEvent, EventHandler)>();
        private bool handingOn;

        /// <summary>
        /// Initializes a graph that processes its data with <paramref name="processor"/>; the graph
        /// becomes the processor's owner once it is set up.
        /// </summary>
        protected MixedGraph(DataProcessorBase processor)
        {
            this.processor = processor;
            this.DigitalAxis = new DigitalAxis();
            this.DigitalAxis.RangeChanged += this.OnScaleRangeChanged;
            this.OnAxesChanged(this, null);
            this.axes.CollectionChanged += this.OnAxesChanged;
            this.plots.CollectionChanged += this.OnPlotsChanged;
            this.data.CollectionChanged += this.OnDataChanged;
            this.renderers.CollectionChanged += this.OnRenderersChanged;
            processor.SetOwner(this);
        }

        /// <inheritdoc/>
        public override IList<object> Data
        {
            get { return this.data; }
        }

        /// <summary>Gets the plots; plot i shows data entry i.</summary>
        public IList<MixedPlot> Plots
        {
            get { return this.plots; }
        }

        /// <inheritdoc/>
        public override IList<IPlot> AllPlots
        {
            get { return new ReadOnlyCollection<IPlot>(this.plots.ToArray<IPlot>()); }
        }

        /// <summary>Gets the cartesian axes; the graph watches the range of each.</summary>
        public IList<ICartesianAxis> Axes
        {
            get { return this.axes; }
        }

        /// <summary>Gets an observer of each axis in <see cref="Axes"/> and of <see cref="DigitalAxis"/>.</summary>
        public List<IScaleObserver> AllScales
        {
            get { return this.allScales; }
        }

        /// <summary>Gets the vertical axis of the digital plots.</summary>
        public DigitalAxis DigitalAxis { get; }

        /// <summary>Gets the renderables drawn over the plots, in order, at each render pass.</summary>
        public IList<IRenderable> Renderers
        {
            get { return this.renderers; }
        }

        /// <summary>Gets the last mapped data of each plot, by plot index.</summary>
        public IReadOnlyDictionary<int, RelativeDataCollection> ReceivedData
        {
            get { return this.receivedData; }
        }

        /// <summary>Sets the scales that the data of the plot at <paramref name="plotIndex"/> is mapped through.</summary>
        public void UpdatePlotScales(int plotIndex, IList<IScale> scales)
        {
            this.plots[plotIndex].Scales = scales.ToArray();
        }

        /// <summary>
        /// Keeps the mapped data of each plot. An empty collection is the processor's placeholder for
        /// a plot it did not map in this pass and leaves what the plot had.
        /// </summary>
        public void ReceiveData(IDictionary<int, RelativeDataCollection> data)
        {
            foreach (var entry in data)
            {
                if (entry.Value.Count > 0 || !this.receivedData.ContainsKey(entry.Key))
                {
                    this.receivedData[entry.Key] = entry.Value;
                }
            }

            this.InvalidateVisual();
        }

        /// <summary>
        /// The render pass: over a render target of the plot area, renders each shown digital plot
        /// that has a renderer and mapped data, with the samples that its mapped times carry in
        /// their "Digital Data" trait, then each renderable in <see cref="Renderers"/>.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = this.GetPlotAreaSize();
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }

            var target = new DrawingContextRenderTarget(drawingContext, size, VisualTreeHelper.GetDpi(this).PixelsPerDip, this.Foreground);
            foreach (var plot in this.plots.Where(plot => plot.Visibility == Visibility.Visible))
            {
                var digitalPlot = plot.ActualPlot as DigitalPlot;
                RelativeDataCollection mapped;
                if (digitalPlot == null || digitalPlot.Renderer == null
                    || !this.receivedData.TryGetValue(digitalPlot.Index, out mapped) || mapped.Count == 0)
                {
                    continue;
                }

                var samples = NamedValueTrait.GetNamedTraits(mapped[0].Traits, "Digital Data")
                    .Select(trait => trait.Value).OfType<Buffer<DigitalSample>>().FirstOrDefault();
                if (samples != null && samples.Size > 0)
                {
                    digitalPlot.Renderer.RenderGraph(new DigitalPlotRenderArgs(target, digitalPlot, samples, mapped, digitalPlot.RenderGroup));
                }
            }

            var renderArgs = new RenderArgs(target);
            foreach (var renderable in this.renderers)
            {
                renderable.Render(renderArgs);
            }

            this.mouseHandlers = target.MouseHandlers;
        }

        /// <inheritdoc/>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.CallMouseHandlers(RenderTargetOptionsEvent.MouseMove, e);
        }

        /// <inheritdoc/>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.CallMouseHandlers(RenderTargetOptionsEvent.MouseLeave, e);
        }

        private void CallMouseHandlers(RenderTargetOptionsEvent renderEvent, MouseEventArgs e)
        {
            foreach (var entry in this.mouseHandlers.Where(entry => entry.Event == renderEvent))
            {
                entry.Handler(this, e);
            }
        }

        private void OnAxesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.watchedAxes.ForEach(axis => axis.RangeChanged -= this.OnScaleRangeChanged);
            this.watchedAxes = this.axes.OfType<Axis<double>>().ToList();
            this.watchedAxes.ForEach(axis => axis.RangeChanged += this.OnScaleRangeChanged);
            this.allScales.Clear();
            this.allScales.AddRange(this.axes.Concat(new IScale[] { this.DigitalAxis })
                .Select(scale => new CartesianScaleObserver(this, scale)));
        }

        private void OnRenderersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.watchedRenderers.ForEach(renderable => renderable.Invalidated -= this.OnRenderableInvalidated);
            this.watchedRenderers = this.renderers.ToList();
            this.watchedRenderers.ForEach(renderable => renderable.Invalidated += this.OnRenderableInvalidated);
            this.InvalidateVisual();
        }

        private void OnRenderableInvalidated(object sender, RenderInvalidatedEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void OnPlotsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (var i = 0; i < this.plots.Count; i++)
            {
                this.plots[i].Attach(this, i);
            }

            // Plot indices may have moved, so every data entry is stale.
            this.processor.ProcessAllDataOnNextAction();
        }

        private void OnDataChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.pendingData.Clear();
                this.receivedData.Clear();
                this.processor.ClearDataSource();
                this.InvalidateVisual();
                return;
            }

            // Added and replaced entries are handed on; a removal or a move shifts every entry
            // from the lowest index it touched.
            int first = e.NewStartingIndex;
            int end = this.data.Count;
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                end = first + e.NewItems.Count;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove || e.OldStartingIndex < first)
            {
                first = e.OldStartingIndex;
            }

            for (var i = first; i < end; i++)
            {
                this.pendingData[i] = this.data[i];
            }

            this.HandOn();
        }

        private void OnScaleRangeChanged(object sender, EventArgs e)
        {
            this.pendingScales.Add((IScale)sender);
            this.HandOn();
        }

        /// <summary>
        /// Hands pending data entries, then pending range changes, to the processor, one step at a
        /// time. What arrives during a step (from a reader of ReceivedData, or from a data mapper
        /// widening an axis) is handed on after it; nothing is handed to a processor that reports
        /// it is busy.
        /// </summary>
        private void HandOn()
        {
            if (this.handingOn)
            {
                return;
            }

            this.handingOn = true;
            try
            {
                while (true)
                {
                    if (this.pendingData.Count > 0 && !this.processor.IsProcessingDataOnAnyThread)
                    {
                        var changed = new Dictionary<int, object>(this.pendingData);
                        this.pendingData.Clear();
                        changed.Keys.ToList().ForEach(index => this.receivedData.Remove(index));
                        this.processor.ProcessData(changed);
                        this.UpdateActualPlots(changed.Keys);
                    }
                    else if (this.pendingScales.Count > 0 && !this.processor.IsProcessingDataOnUIThread)
                    {
                        var scales = this.pendingScales.ToList();
                        this.pendingScales.Clear();
                        this.processor.Invalidate();
                        var indices = Enumerable.Range(0, this.plots.Count)
                            .Where(index => this.processor.GetScales(index).Any(scales.Contains)).ToList();
                        if (indices.Count > 0)
                        {
                            this.processor.RemapData(indices);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            finally
            {
                this.handingOn = false;
            }
        }

        /// <summary>A plot whose raw data holds digital samples shows its digital plot; any other its analog plot.</summary>
        private void UpdateActualPlots(IEnumerable<int> indices)
        {
            foreach (var index in indices.Where(index => index < this.plots.Count))
            {
                using (var raw = this.processor.GetRawData(index))
                {
                    this.plots[index].ShowDigital(raw.Any(buffer => buffer.DataType == typeof(DigitalSample)));
                }
            }
        }
    }
}
