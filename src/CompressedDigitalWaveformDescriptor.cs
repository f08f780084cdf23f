using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.SoftFrontPanel.Model;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Descriptor to represent the CompressedDigitalWaveform.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1002:DoNotExposeGenericLists",
        Justification = "Since we're not going to have all subsets of StandardDigitalWaveform , this will not be reused.")]
    public struct CompressedDigitalWaveformDescriptor : IOpMultiSample<CompressedDigitalWaveform>
    {
        /// <summary>
        /// Gets the data type's default value.
        /// </summary>
        /// <returns>
        /// Not supported for this data type.
        /// </returns>
        public CompressedDigitalWaveform GetDefaultValue()
        {
            // Only decomposition is supported; asking for a default value always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Composes the given value dimensions into our data type.
        /// </summary>
        /// <param name="dimensionValues">The dimension values.</param>
        /// <param name="composeOption">The composition/decomposition option.</param>
        /// <returns>
        /// Not supported for this data type.
        /// </returns>
        public CompressedDigitalWaveform Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            // Building a waveform back from buffers is not supported and always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Decomposes the specified value into its dimension values.
        /// </summary>
        /// <param name="value">The value to decompose.</param>
        /// <param name="decomposeOption">The composition/decomposition option.</param>
        /// <returns>
        /// Returns list of dimension values for the specified data type.
        /// </returns>
        public IList<IBuffer> Decompose(CompressedDigitalWaveform value, Trait decomposeOption)
        {
            // A disabled waveform, or one whose data and timestamp counts disagree, yields two
            // empty buffers instead of misaligned samples; for example 10 states with 9 timestamps
            // renders nothing.
            if (!value.Enabled.CurrentValue ||
                value.Data.Length != value.Timestamps.Length)
            {
                // Order matters: timestamps come first, then states, matching the
                // slowest-to-fastest order reported by GetDimensionDataTypes.
                var emptyTimestamps = new NumericArrayDataStore<long>(new long[0], 0);
                var emptyBufferTimestamps = NumericArrayBufferPool.CreateNumericArrayBuffer(
                    emptyTimestamps,
                    Unit.None);

                var emptyDataStore = new NumericArrayDataStore<DigitalState>(new DigitalState[0], 0);
                var emptyDataBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(emptyDataStore, Unit.None);

                return new IBuffer[]
                {
                    emptyBufferTimestamps,
                    emptyDataBuffer
                };
            }

            var timestampsDataStore = new NumericArrayDataStore<long>(value.Timestamps.CurrentValue, value.Timestamps.Length);
            var timestampsDataBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(timestampsDataStore, Unit.None);
            // Marks the timestamps as the index dimension and as increasing, so consumers may rely
            // on sorted time; the empty branch adds neither trait.
            timestampsDataBuffer.Traits.Add(IndexBufferTrait.Instance);
            timestampsDataBuffer.Traits.Add(MonotonicityTrait.StreamIncreasing);

            var dataStore = new NumericArrayDataStore<DigitalState>(value.Data.CurrentValue, value.Data.Length);
            var dataBuffer = NumericArrayBufferPool.CreateNumericArrayBuffer(dataStore, Unit.None);
            return new IBuffer[]
            {
                timestampsDataBuffer,
                dataBuffer,
            };
        }

        /// <summary>
        /// Gets the dimension data types for values decomposed from or expected to compose the data type.
        /// </summary>
        /// <param name="value">The value of the data type.</param>
        /// <param name="decomposeOption">The <see cref="Trait"/> that specifies a special decomposition option.</param>
        /// <returns>A list of data types from slowest to fastest dimension.</returns>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(CompressedDigitalWaveform value, Trait decomposeOption)
        {
            // The first type is long for the timestamps and the second is DigitalSample, even
            // though Decompose fills the data buffer with DigitalState values.
            var list = new Type[]
            {
                typeof(long),
                typeof(DigitalSample),
            };

            return new ReadOnlyCollection<Type>(list);
        }
    }
}
