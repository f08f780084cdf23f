using System.Collections.Generic;

namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// A bus of digital channels decoded in software.
    /// </summary>
    public interface ISoftwareBus
    {
        /// <summary>
        /// Gets the samples of the bus, one per timestamp; each holds one state per channel.
        /// </summary>
        IDigitalSampleArrayAttribute DigitalSamples { get; }

        /// <summary>
        /// Gets the digital channels of the bus.
        /// </summary>
        IReadOnlyList<IMsoDigitalChannel> DigitalChannels { get; }

        /// <summary>
        /// Gets the decoded values.
        /// </summary>
        IStringArrayAttribute DecodedData { get; }

        /// <summary>
        /// Gets, for each decoded value, the index of the timestamp it belongs to.
        /// </summary>
        IIntegerArrayAttribute DecodedTimestampIndices { get; }

        /// <summary>
        /// Gets the protocol of the bus.
        /// </summary>
        BusType BusType { get; }
    }

    /// <summary>
    /// A digital MSO channel.
    /// </summary>
    public interface IMsoDigitalChannel
    {
        /// <summary>
        /// Gets the timestamps of the channel's samples.
        /// </summary>
        IIntegerArrayAttribute Timestamps { get; }
    }
}
