using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure;
using System.Linq;
using NationalInstruments.SoftFrontPanel.Model;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Descriptor to represent the DecodedSoftwareBusData.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1002:DoNotExposeGenericLists",
        Justification = "Since we're not going to have all subsets of DecodedSoftwareBusData , this will not be reused.")]
    public struct DecodedSoftwareBusDataDescriptor : IOpMultiSample<DecodedSoftwareBusData>
    {
        /// <summary>
        /// Name of the decoded data wrapped traits.
        /// </summary>
        public const string DecodedData = "Decoded";

        /// <summary>
        /// Gets the data type's default value.
        /// </summary>
        /// <returns>
        /// Not supported for this data type.
        /// </returns>
        public DecodedSoftwareBusData GetDefaultValue()
        {
            // Only decomposition is supported; this always throws.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Composes the given value dimensions into our data type.
        /// </summary>
        /// <param name="dimensionValues">The dimension values.</param>
        /// <param name="composeOption">The composition/decomposition option.</param>
        /// <returns>
        /// Not supported for this data type.
        /// </returns>
        public DecodedSoftwareBusData Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Decomposes the specified value into its dimension values.
        /// </summary>
        /// <param name="value">The value to decompose.</param>
        /// <param name="decomposeOption">The composition/decomposition option.</param>
        /// <returns>
        /// Returns list of dimension values for the specified data type.
        /// </returns>
        public IList<IBuffer> Decompose(DecodedSoftwareBusData value, Trait decomposeOption)
        {
            // Attached to the data buffer in every branch, including the empty one, so consumers
            // always find the channel count.
            var largestSampleSize = new NamedValueTrait("Largest Sample Size", value.ChannelCount);

            // Requires timestamps and one sample per timestamp; otherwise empty buffers are
            // returned.
            if (value.Timestamps != null && value.DigitalSamples.Length == value.Timestamps.Length)
            {
                var channelCount = value.ChannelCount;
                // With no samples the default sample is compared; if its count differs from the
                // channel count the empty result is used.
                var firstSample = value.DigitalSamples.CurrentValue.FirstOrDefault();
                // Only samples as wide as the channel count are emitted, so a width mismatch
                // renders nothing rather than truncated lines.
                if (channelCount == firstSample.Count)
                {
                    var timestampsDataStore = new NumericArrayDataStore<long>(value.Timestamps.CurrentValue, value.Timestamps.Length);
                    var timestampsDataBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(timestampsDataStore, Unit.None);
                    // Only the index trait is added; unlike the compressed waveform, no
                    // increasing-time trait is claimed.
                    timestampsDataBuffer.Traits.Add(IndexBufferTrait.Instance);

                    var dataStore = new NumericArrayDataStore<DigitalSample>(value.DigitalSamples.CurrentValue, value.DigitalSamples.Length);
                    var dataBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(dataStore, Unit.None);
                    dataBuffer.Traits.Add(largestSampleSize);

                    // Each decoded string is tied to the timestamp index in the matching entry of
                    // DecodedTimestampIndices, so both arrays must have at least
                    // DecodedData.Length entries.
                    for (var i = 0; i < value.DecodedData.Length; ++i)
                    {
                        // The index is narrowed from long to int and scoped to a single sample.
                        var decodedTimestampIndex = new TraitScope((int)value.DecodedTimestampIndices.CurrentValue[i], 1);
                        var decodedDataString = new NamedValueTrait(decodedTimestampIndex, DecodedData, value.DecodedData.CurrentValue[i]);
                        dataBuffer.Traits.Add(decodedDataString);
                    }

                    return new IBuffer[]
                    {
                        timestampsDataBuffer,
                        dataBuffer,
                    };
                }
            }

            var zeroTimestamps = new NumericArrayDataStore<long>(new long[0], 0);
            var zeroBufferTimestamps = NumericArrayBufferPool.CreateNumericArrayBuffer(
                zeroTimestamps,
                Unit.None);

            var zeroDataStore = new NumericArrayDataStore<DigitalSample>(new DigitalSample[0], 0);
            var zeroDataBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(zeroDataStore, Unit.None);
            zeroDataBuffer.Traits.Add(largestSampleSize);

            return new IBuffer[]
            {
                zeroBufferTimestamps,
                zeroDataBuffer,
            };
        }

        /// <summary>
        /// Gets the dimension data types for values decomposed from or expected to compose the data type.
        /// </summary>
        /// <param name="value">The value of the data type.</param>
        /// <param name="decomposeOption">The <see cref="Trait"/> that specifies a special decomposition option.</param>
        /// <returns>A list of data types from slowest to fastest dimension.</returns>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(DecodedSoftwareBusData value, Trait decomposeOption)
        {
            var list = new Type[]
            {
                typeof(long),
                typeof(DigitalSample),
            };

            return new ReadOnlyCollection<Type>(list);
        }
    }
}
