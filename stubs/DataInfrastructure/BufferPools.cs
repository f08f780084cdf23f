// Stand-in for the vendor's buffer pools (NationalInstruments.DataInfrastructure): BufferPool and
// SequenceBufferPool make buffers from values, sizes, sequences and joins.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Makes buffers.
    /// </summary>
    public class BufferPool
    {
        /// <summary>The default pool.</summary>
        public static readonly BufferPool Default = new BufferPool();

        /// <summary>Initializes a pool.</summary>
        protected BufferPool()
        {
        }

        /// <summary>Gets an empty buffer.</summary>
        public static Buffer<T> GetEmptyBuffer<T>()
        {
            return Default.GetBuffer(new T[0], Unit.None);
        }

        /// <summary>
        /// Joins buffers end to end. Their traits go through <paramref name="traitFilter"/> (null
        /// drops a trait); all are kept when there is no filter.
        /// </summary>
        public static Buffer<T> Join<T>(IEnumerable<Buffer<T>> buffers, Unit unit, Func<Trait, Trait> traitFilter = null)
        {
            var parts = buffers.ToList();
            var values = new List<T>();
            var traits = new List<Trait>();
            foreach (var part in parts)
            {
                for (var i = 0; i < part.Size; i++)
                {
                    values.Add(part[i]);
                }

                traits.AddRange(traitFilter == null ? part.Traits : part.Traits.Select(traitFilter).Where(trait => trait != null));
            }

            var joined = Default.GetBuffer(values, unit);
            joined.Traits.UnionWith(traits);
            return joined;
        }

        /// <summary>Gets a buffer that holds a copy of <paramref name="values"/>.</summary>
        public Buffer<T> GetBuffer<T>(IEnumerable<T> values, Unit unit)
        {
            return this.CreateBuffer(new ArrayDataStore<T>(values.ToArray()), unit);
        }

        /// <summary>Gets a buffer of <paramref name="size"/> values to fill.</summary>
        public WritableBuffer<T> GetWritableBuffer<T>(int size, Unit unit)
        {
            return new WritableBuffer<T>(new ArrayDataStore<T>(new T[size]), unit);
        }

        /// <summary>Makes a buffer over a store.</summary>
        protected Buffer<T> CreateBuffer<T>(RawDataStore<T> store, Unit unit)
        {
            return new Buffer<T>(store, unit, null);
        }
    }

    /// <summary>
    /// Makes buffers of generated sequences.
    /// </summary>
    public static class SequenceBufferPool
    {
        /// <summary>
        /// Makes a buffer of <paramref name="count"/> values from <paramref name="start"/> that
        /// advance by <paramref name="step"/> once every <paramref name="stride"/> values:
        /// value i is start + (i / stride) * step. A stride of 1 gives start + i * step; a stride of
        /// 2 gives each time to two consecutive samples, as the analog waveform's SampleStride
        /// does on its full-range path.
        /// </summary>
        public static Buffer<double> CreateIntervalBuffer(int count, Unit unit, double start, double step, int stride)
        {
            var values = new double[count];
            for (var i = 0; i < count; i++)
            {
                values[i] = start + ((i / stride) * step);
            }

            return BufferPool.Default.GetBuffer(values, unit);
        }

        /// <summary>Makes a buffer that repeats <paramref name="value"/> <paramref name="count"/> times.</summary>
        public static Buffer<T> CreateConstantBuffer<T>(int count, Unit unit, T value)
        {
            return BufferPool.Default.GetBuffer(Enumerable.Repeat(value, count), unit);
        }
    }
}
