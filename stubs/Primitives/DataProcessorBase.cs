// Stand-in for the vendor's graph data processor base (NationalInstruments.Controls.Primitives): the
// members that a processor overrides, and the entries through which MixedGraph calls them.
using System.Collections.Generic;
using NationalInstruments.Controls.Data;

namespace NationalInstruments.Controls.Primitives
{
    /// <summary>
    /// Turns a graph's data entries into buffers mapped through the graph's scales, and hands them
    /// back to the graph.
    /// </summary>
    public abstract class DataProcessorBase
    {
        /// <summary>Gets the graph that owns the processor.</summary>
        public GraphBase Owner { get; private set; }

        /// <summary>Gets whether data is being processed on the graph's UI thread.</summary>
        public abstract bool IsProcessingDataOnUIThread { get; }

        /// <summary>Gets whether data is being processed on any thread.</summary>
        public abstract bool IsProcessingDataOnAnyThread { get; }

        /// <summary>Marks that all data is to be processed on the next process action.</summary>
        public abstract void ProcessAllDataOnNextAction();

        /// <summary>Gets the raw buffers of the data entry at <paramref name="dataIndex"/>.</summary>
        public abstract BufferCollection GetRawData(int dataIndex);

        /// <summary>Gets the scales of the plot at <paramref name="dataIndex"/>.</summary>
        public abstract IList<IScale> GetScales(int dataIndex);

        /// <summary>Clears the data source.</summary>
        public abstract void ClearDataSource();

        /// <summary>Updates what depends on the owner's scales; returns whether a remap was done.</summary>
        public abstract bool Invalidate();

        /// <summary>Called once <see cref="Owner"/> is set.</summary>
        protected abstract void OnOwnerInitialized();

        /// <summary>Processes the changed data entries, by plot index.</summary>
        protected abstract void ProcessDataCore(IDictionary<int, object> changedData);

        /// <summary>Maps the raw data again; returns whether it was done.</summary>
        protected abstract bool RemapDataCore(ICollection<int> dataIndices);

        /// <summary>Splits a data source into logical data sources; the stand-in graph never calls it.</summary>
        protected abstract IEnumerable<object> SplitDataSourceCore(object dataSource);

        internal void SetOwner(GraphBase owner)
        {
            this.Owner = owner;
            this.OnOwnerInitialized();
        }

        internal void ProcessData(IDictionary<int, object> changedData)
        {
            this.ProcessDataCore(changedData);
        }

        internal bool RemapData(ICollection<int> dataIndices)
        {
            return this.RemapDataCore(dataIndices);
        }
    }
}
