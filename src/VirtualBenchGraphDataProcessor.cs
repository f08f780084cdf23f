namespace NationalInstruments.SoftFrontPanel.Controls
{
    using NationalInstruments;
    using NationalInstruments.Controls;
    using NationalInstruments.Controls.Data;
    using NationalInstruments.Controls.Primitives;
    using NationalInstruments.Controls.Rendering;
    using NationalInstruments.DataInfrastructure;
    using NationalInstruments.Restricted;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// Specialized data processor that is optimized for processing large data sets for the soft scope.
    /// </summary>
    public sealed class VirtualBenchGraphDataProcessor : DataProcessorBase
    {
        /// <summary>
        /// Cache for storing raw data sets that are passed to the data processor.
        /// </summary>
        private readonly LazyMap<int, BufferCollection> rawDataCache = new LazyMap<int, BufferCollection>((int index) => new BufferCollection());

        /// <summary>
        /// Dictionary for mapping 1D U32 data buffers into a singular location indexed based on their plot index.
        /// </summary>
        private readonly Dictionary<int, RelativeDataCollection> receivedPipelineData;

        /// <summary>
        /// Whether or not the data processor is processing data on a background or the UI thread.
        /// </summary>
        private bool processingData;

        /// <summary>
        /// Initializes a new instance of the VirtualBenchGraphDataProcessor class.
        /// </summary>
        public VirtualBenchGraphDataProcessor()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VirtualBenchGraphDataProcessor class.
        /// </summary>
        /// <param name="stepTimerManager">The LazyLocalMap instance containing the step timers.</param>
        /// <param name="chartTimer">The graph timer the data processor should use to delay events.</param>
        public VirtualBenchGraphDataProcessor(LazyLocalMap<string, Stopwatch> stepTimerManager, Stopwatch chartTimer)
        {
            // Receives the pipeline's mapped buffers per plot index; SendDataToOwner hands this
            // map to the graph and then clears it, so each entry lives for one process or remap
            // pass.
            this.receivedPipelineData = new Dictionary<int, RelativeDataCollection>();
        }

        /// <summary>
        /// Gets a value indicating whether the Process method is called on the Graph UI Thread.
        /// </summary>
        public override bool IsProcessingDataOnUIThread
        {
            // Reports true only while ProcessDataCore is running, because the flag is set at its
            // start and cleared at its end.
            get { return this.processingData; }
        }

        /// <summary>
        /// Gets a value indicating whether the Process method is called on the Graph UI Thread or
        /// optimized alterative thread.
        /// </summary>
        public override bool IsProcessingDataOnAnyThread
        {
            get { return this.processingData; }
        }

        /// <summary>
        /// Gets the dispatcher linked to the thread being used for retrieving and processing data.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return this.Owner.Dispatcher; }
        }

        /// <summary>
        /// Gets or sets a filter that when set specifies which changed data updates should be
        /// processed and converted into data buffers.
        /// </summary>
        public Func<IDictionary<int, object>, bool> FilterChangedData { get; set; }

        /// <summary>
        /// Mark the data processor that it should process all data on the next process action.
        /// </summary>
        public override void ProcessAllDataOnNextAction()
        {
        }

        /// <summary>
        /// Gets the raw data buffers at the specified index.
        /// </summary>
        /// <param name="dataIndex">Index of the data to retrieve.</param>
        /// <returns>A sequence of data buffers at the specified index, pass null for an empty sequence.</returns>
        public override BufferCollection GetRawData(int dataIndex)
        {
            var dataSource = BufferCollection.Empty;
            if (this.rawDataCache != null)
            {
                // A cached collection holding any disposed buffer is disposed as a whole and
                // reported as empty rather than returned in part.
                if (this.rawDataCache[dataIndex].Any(b => b.IsDisposed))
                {
                    this.rawDataCache[dataIndex].Dispose();
                    return dataSource;
                }
            }

            if (this.rawDataCache != null)
            {
                dataSource = this.rawDataCache[dataIndex].GetReadableBuffers();
            }

            return dataSource;
        }

        /// <summary>
        /// Gets the scales for the specified plot index.
        /// </summary>
        /// <param name="dataIndex">Index of the data set to get scales for.</param>
        /// <returns>A list of scales corresponding the the plot at the specified index.</returns>
        public override IList<IScale> GetScales(int dataIndex)
        {
            // Assumes the owner is a MixedGraph and that dataIndex is within AllPlots; either
            // failing throws.
            var plot = ((MixedGraph)this.Owner).AllPlots[dataIndex];
            return plot.Scales.Select(Proxy.UnwrapTo<IScale>).ToList();
        }

        /// <summary>
        /// Informs the data processor to clear its data source.
        /// </summary>
        public override void ClearDataSource()
        {
        }

        /// <summary>
        /// For MixedGraph remaps all rawDataBuffers. Nothing for other graphs.
        /// </summary>
        /// <returns>True if the remap was performed. False if remap requested by not performed (processor can't remap 
        /// either because it is busy or not supported.</returns>
        public override bool Invalidate()
        {
            var shouldInvalidate = false;

            var queryableGraph = this.Owner as IQueryableGraph;
            var mixedGraph = queryableGraph as NationalInstruments.Controls.MixedGraph;

            // Walks every plot index cached so far; CurrentKeys does not create entries the way
            // the indexer does.
            foreach (var plotIndex in this.rawDataCache.CurrentKeys)
            {
                // A cached index past the current plot count is skipped; the indices after it in
                // the enumeration still get their scales.
                if (plotIndex >= queryableGraph.AllPlots.Count)
                {
                    continue;
                }

                var checkedPlot = queryableGraph.AllPlots[plotIndex];
                var xScale = queryableGraph.GetAxis(checkedPlot, Orientation.Horizontal);
                var yScale = queryableGraph.GetAxis(checkedPlot, Orientation.Vertical);

                // Update scales on mixed graph.
                mixedGraph.UpdatePlotScales(plotIndex, new IScale[] { xScale, yScale });
            }

            // Always returns false, even after scales were pushed to the mixed graph.
            return shouldInvalidate;
        }

        /// <summary>
        /// This method is used to do initialization once the Owner is set.
        /// </summary>
        protected override void OnOwnerInitialized()
        {
        }

        /// <summary>
        /// Processes the inputed data.
        /// </summary>
        /// <param name="changedData">
        /// Dictionary containing data indexes as keys and an IList of data specified at the data index.
        /// </param>
        protected override void ProcessDataCore(IDictionary<int, object> changedData)
        {
            #region Guard Clauses

            // Re-entry while a pass is under way is dropped instead of queued, and a filter
            // returning false also skips the whole update.
            if (this.processingData ||
                (this.FilterChangedData != null && !this.FilterChangedData(changedData)))
            {
                return;
            }

            #endregion

            // Set before any work so RemapDataCore and a nested ProcessDataCore back off until
            // this pass ends; it is cleared even when the pass throws.
            this.processingData = true;
            try
            {
                IDictionary<int, object> validData = new Dictionary<int, object>();
                foreach (var plotIndex in changedData.Keys)
                {
                    // Plots whose axes are not ready are left out entirely, so their cached raw data
                    // keeps its previous value.
                    if (this.HasInitializedScales(plotIndex))
                    {
                        validData.Add(plotIndex, changedData[plotIndex]);
                    }
                }

                bool validSize = this.IsPlotAreaSizeValid();
                // The size check result is passed on, but PublishRawData caches the data whatever its
                // value.
                this.PublishRawData(validData, validSize);

                // Remove Mapping Data of Plots that are Hidden
                IDictionary<int, object> validDataToMap = new Dictionary<int, object>();
                foreach (var key in validData.Keys)
                {
                    // Collapsed plots still get their raw data cached above but are neither mapped nor
                    // sent.
                    if (this.Owner.AllPlots[key].Visibility != Visibility.Collapsed)
                    {
                        validDataToMap.Add(key, changedData[key]);
                    }
                }

                this.MapData(validDataToMap.Keys);
                // Must run after MapData so only plots left without mapped data get an empty
                // placeholder, giving the graph one entry per plot.
                this.PrepareEmptyDataForPublish();
                this.SendDataToOwner(validDataToMap.Keys);
            }
            finally
            {
                this.processingData = false;
            }
        }

        /// <summary>
        /// Creates a RelativeDataCollection out of the original buffers that were received.
        /// </summary>
        /// <param name="dataIndices">Collection of indices to remap.</param>
        /// <returns>true indicates that remapping was performed successfully.</returns>
        protected override bool RemapDataCore(ICollection<int> dataIndices)
        {
            if (this.processingData)
            {
                return false;
            }

            // Remaps every cached plot, not only dataIndices, so all entries stay in step with the
            // current axes.
            this.MapData(this.rawDataCache.CurrentKeys);
            this.SendDataToOwner(dataIndices);
            return true;
        }

        /// <summary>
        /// Splits the data source into multiple logical data sources.
        /// </summary>
        /// <param name="dataSource">Source to split into multiple logical sources.</param>
        /// <returns>List of logical data sources.</returns>
        protected override IEnumerable<object> SplitDataSourceCore(object dataSource)
        {
            throw new NotSupportedException();
        }

        #region Helper methods

        /// <summary>
        /// Checks if the axes for the plot at the specified index are valid for autoscaling
        /// or the cartesian min max methods.
        /// </summary>
        /// <param name="plotIndex">Index of the plot to check.</param>
        /// <returns>True if the plot is properly initialized.</returns>
        private bool HasInitializedScales(int plotIndex)
        {
            var data = this.Owner.Data[plotIndex];

            if (data is AnalogWaveform || data is XYWaveform)
            {
                // Analog and XY data need both scales of the plot's own analog plot; all other
                // data only needs some horizontal axis on the graph.
                var hScale = ((MixedGraph)this.Owner).Plots[plotIndex].AnalogPlot.HorizontalScale;
                var vScale = ((MixedGraph)this.Owner).Plots[plotIndex].AnalogPlot.VerticalScale;
                return hScale != null && vScale != null;
            }
            else
            {
                var horizontalAxis = ((MixedGraph)this.Owner).Axes.FirstOrDefault(axis => axis.Orientation == Orientation.Horizontal);
                return horizontalAxis != null;
            }
        }

        private BufferCollection ConvertDecomposedDigitalBuffers(IList<IBuffer> decomposedDigitalBuffers)
        {
            IList<IBuffer> buffers = new List<IBuffer>();
            foreach (var buffer in decomposedDigitalBuffers)
            {
                if (buffer.DataType == typeof(DigitalState))
                {
                    var digitalStateBuffer = (Buffer<DigitalState>)buffer;
                    // Digital states become DigitalSample buffers carrying the source traits, and
                    // a "Largest Sample Size" trait of 1 is added.
                    var digitalSampleBuffer = digitalStateBuffer.Transform(dState
                        => DigitalSample.FromDigitalState(dState), Unit.None, buffer.Traits);
                    digitalSampleBuffer.Traits.Add(new NamedValueTrait("Largest Sample Size", 1));
                    buffers.Add(digitalSampleBuffer);
                    continue;
                }

                if (buffer.DataType == typeof(DigitalSample))
                {
                    buffers.Add(buffer);
                    continue;
                }

                // Any other buffer is taken to hold long values and is widened to double; a
                // different element type throws an invalid cast here.
                buffers.Add(((Buffer<long>)buffer).Transform(val => (double)val, Unit.None, buffer.Traits));
            }

            return new BufferCollection(buffers);
        }

        /// <summary>
        /// Publishes the raw data set.
        /// </summary>
        /// <param name="data">Item data being published.</param>
        /// <param name="hasValidSize">Whether or not the plot area is a valid size for rendering.</param>
        private void PublishRawData(IDictionary<int, object> data, bool hasValidSize)
        {
            foreach (var changedData in data)
            {
                // Only one branch applies per value; an unrecognised type leaves buffs empty and
                // caches an empty collection.
                var analogWaveform = changedData.Value as AnalogWaveform;
                var digitalWaveform = changedData.Value as CompressedDigitalWaveform;
                var digitalBusData = changedData.Value as DecodedSoftwareBusData;
                var xyWaveform = changedData.Value as XYWaveform;

                IList<IBuffer> buffs = new List<IBuffer>();

                if (analogWaveform != null)
                {
                    var descriptor = new AnalogWaveformDescriptor();
                    buffs.AddRange(descriptor.Decompose(analogWaveform));
                }
                else if (digitalWaveform != null)
                {
                    var descriptor = new CompressedDigitalWaveformDescriptor();
                    buffs.AddRange(this.ConvertDecomposedDigitalBuffers(descriptor.Decompose(digitalWaveform)));
                }
                else if (digitalBusData != null)
                {
                    var descriptor = new DecodedSoftwareBusDataDescriptor();
                    buffs.AddRange(this.ConvertDecomposedDigitalBuffers(descriptor.Decompose(digitalBusData)));
                }
                else if (xyWaveform != null)
                {
                    var descriptor = new XYWaveformDescriptor();
                    buffs.AddRange(descriptor.Decompose(xyWaveform));
                }

                // Each buffer is tagged with its plot index so it can be traced back to its plot
                // once it reaches the pipeline.
                buffs.ForEach(b => b.Traits.Add(new NamedValueTrait(
                    "Index", changedData.Key)));
                // Replaces the whole collection for the plot rather than appending.
                this.rawDataCache[changedData.Key] = new BufferCollection(buffs);
            }
        }

        /// <summary>
        /// Prepares empty buffers for each existing plot that has no valid data to publish.
        /// </summary>
        private void PrepareEmptyDataForPublish()
        {
            // Create Dummy Buffers to send to rendering pipeline.
            for (int i = 0; i < ((MixedGraph)this.Owner).AllPlots.Count; i++)
            {
                if (!this.receivedPipelineData.ContainsKey(i))
                {
                    this.receivedPipelineData[i] = RelativeDataCollection.Empty;
                }
            }
        }

        /// <summary>
        /// Maps the x and y data from a scale if dimension data wasn't already provided.
        /// </summary>
        /// <param name="dataIndices">Collection of data indices to map.</param>
        private void MapData(IEnumerable<int> dataIndices)
        {
            List<IBuffer> digitalBuffers = new List<IBuffer>();
            foreach (int key in dataIndices)
            {
                // The buffer count decides the kind: 3 means X, Y and Z of an XY waveform, 2 means
                // X and Y of an analog or digital waveform. Any other count is not mapped.
                var dataBufferIsXYAnalog = (this.rawDataCache[key].Count == 3);
                var dataBufferIsAnalog = this.rawDataCache[key].Count == 2;

                if (this.rawDataCache.CurrentlyContainsKey(key))
                {
                    if (dataBufferIsAnalog || dataBufferIsXYAnalog)
                    {
                        var mixedGraph = (MixedGraph)this.Owner;
                        if ((this.Owner.Data[key] is AnalogWaveform || this.Owner.Data[key] is XYWaveform))
                        {
                            var analogPlot = mixedGraph.Plots[key].AnalogPlot;
                            if (analogPlot.HorizontalScale == null ||
                                analogPlot.VerticalScale == null)
                            {
                                continue;
                            }

                            // Dimension 0 goes through the horizontal scale and dimension 1
                            // through the vertical scale, both taken as AxisDouble; another axis
                            // type throws.
                            var xBuff = this.MapDataFromScale((AxisDouble)analogPlot.HorizontalScale, key, 0);
                            var yBuff = this.MapDataFromScale((AxisDouble)analogPlot.VerticalScale, key, 1);

                            if (dataBufferIsXYAnalog)
                            {
                                // Z is passed through without going through a scale.
                                var zBuff = (Buffer<double>)this.rawDataCache[key][2].GetReadable();

                                this.receivedPipelineData[key] =
                                    new RelativeDataCollection(new[] { xBuff, yBuff, zBuff });
                            }
                            else
                            {
                                this.receivedPipelineData[key] = new RelativeDataCollection(new[] { xBuff, yBuff });
                            }
                        }
                        else
                        {
                            // Digital plots map only their time buffer, through the graph's first
                            // horizontal axis; the samples travel as a trait on that buffer.
                            var horizontalAxis = mixedGraph.Axes.First(axis => axis.Orientation == Orientation.Horizontal);
                            var xBuff = this.MapDataFromScale((AxisDouble)horizontalAxis, key, 0);

                            xBuff.Traits.Add(new NamedValueTrait("Digital Data", this.rawDataCache[key][1].GetReadable()));
                            var digitalData = new RelativeDataCollection(new[] { xBuff });

                            // digitalBuffers builds up over the loop, so each digital plot widens
                            // the range over all digital plots seen so far in this call.
                            digitalBuffers.Add(this.rawDataCache[key][1]);
                            var list = new BufferCollection<DigitalSample>(digitalBuffers.Cast<Buffer<DigitalSample>>());

                            var mapper = mixedGraph.DigitalAxis.GetDataMapper(mixedGraph) as DigitalSampleMapper;
                            mapper.AdjustRange(list, 0, 0);
                            this.receivedPipelineData[key] = digitalData;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the provided scale to map data.
        /// </summary>
        /// <param name="scale">The scale to map the provided data through.</param>
        /// <param name="dataIndex">Index of the data set to map from.</param>
        /// <param name="dimensionIndex">Dimension of the data set to map from.</param>
        /// <returns>The mapped data.</returns>
        private Buffer<double> MapDataFromScale(AxisDouble scale, int dataIndex, int dimensionIndex)
        {
            var mapper = Proxy.UnwrapTo<IRangeDataMapper<double>>(scale.GetDataMapper(scale));
            return mapper.Map((Buffer<double>)this.rawDataCache[dataIndex][dimensionIndex]);
        }

        /// <summary>
        /// Checks if the plot area is a valid size.
        /// </summary>
        /// <returns>True if the size is valid.</returns>
        private bool IsPlotAreaSizeValid()
        {
            var plotSize = this.Owner.GetPlotAreaSize();
            // A plot area smaller than one pixel on either side counts as invalid.
            return plotSize.Width >= 1 && plotSize.Height >= 1;
        }

        /// <summary>
        /// Sends the mapped data to the owning graph.
        /// </summary>
        /// <param name="dataIndices">Collection of data indices to tell the owner to remap.</param>
        private void SendDataToOwner(ICollection<int> dataIndices)
        {
            // Nothing is sent when no plot produced data; otherwise the map is cleared after
            // sending so the next pass starts empty.
            if (this.receivedPipelineData.Count > 0)
            {
                var mixedGraph = (MixedGraph)this.Owner;
                mixedGraph.ReceiveData(this.receivedPipelineData);
                this.receivedPipelineData.Clear();
            }
        }
        #endregion
    }
}
