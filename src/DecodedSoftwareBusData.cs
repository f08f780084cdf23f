using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.SoftFrontPanel.Model;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.DataInfrastructure;
using System.Linq;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// The decoded software bus waveform.
    /// </summary>
    [DataTypeDescriptor(typeof(DecodedSoftwareBusDataDescriptor))]
    public sealed class DecodedSoftwareBusData
    {
        private readonly ISoftwareBus bus;

        /// <summary>
        /// Initializes a new instance of the <see cref="DecodedSoftwareBusData"/> class.
        /// </summary>
        /// <param name="bus">The bus.</param>
        public DecodedSoftwareBusData(ISoftwareBus bus)
        {
            this.bus = bus;
        }

        /// <summary>
        /// Gets the digital samples.
        /// </summary>
        /// <value>
        /// The digital samples.
        /// </value>
        public IDigitalSampleArrayAttribute DigitalSamples
        {
            // Reads straight through to the bus each time, so values follow the bus as it changes.
            get { return bus.DigitalSamples; }
        }

        /// <summary>
        /// Gets the timestamps.
        /// </summary>
        /// <value>
        /// The timestamps.
        /// </value>
        public IIntegerArrayAttribute Timestamps
        {
            get
            {
                // Timestamps are borrowed from the first channel; with no channels this is null,
                // which Decompose treats as no data.
                return bus.DigitalChannels.Count == 0 ? null : bus.DigitalChannels.FirstOrDefault().Timestamps;
            }
        }

        /// <summary>
        /// Gets the decoded data.
        /// </summary>
        /// <value>
        /// The decoded data.
        /// </value>
        public IStringArrayAttribute DecodedData
        {
            get { return bus.DecodedData; }
        }

        /// <summary>
        /// Gets the decoded timestamp indices.
        /// </summary>
        /// <value>
        /// The decoded timestamp indices.
        /// </value>
        public IIntegerArrayAttribute DecodedTimestampIndices
        {
            get { return bus.DecodedTimestampIndices; }
        }

        /// <summary>
        /// Gets the number of channels.
        /// </summary>
        /// <value>
        /// The number of channels.
        /// </value>
        public int ChannelCount
        {
            // Number of digital channels on the bus; Decompose checks this against the first
            // sample's width.
            get { return bus.DigitalChannels.Count; }
        }

        /// <summary>
        /// Gets the type of the bus.
        /// </summary>
        /// <value>
        /// The type of the bus.
        /// </value>
        public BusType BusType
        {
            get { return bus.BusType; }
        }
    }
}
