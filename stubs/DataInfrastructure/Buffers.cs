// Stand-in for the vendor's data buffers (NationalInstruments.DataInfrastructure): Unit, IBuffer,
// Buffer<T>, WritableBuffer<T> and the RawDataStore<T> that holds a buffer's values.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// The unit of a buffer's values.
    /// </summary>
    public sealed class Unit
    {
        /// <summary>No unit.</summary>
        public static readonly Unit None = new Unit();

        private Unit()
        {
        }
    }

    /// <summary>
    /// A buffer of values of any type, with its unit and traits.
    /// </summary>
    public interface IBuffer
    {
        /// <summary>Gets the traits.</summary>
        TraitCollection Traits { get; }

        /// <summary>Gets the number of values.</summary>
        int Size { get; }

        /// <summary>Gets the type of the values.</summary>
        Type DataType { get; }

        /// <summary>Gets the unit.</summary>
        Unit Unit { get; }

        /// <summary>Gets whether the buffer was disposed.</summary>
        bool IsDisposed { get; }

        /// <summary>
        /// Gets a buffer over the same values whose traits are those that <paramref name="filter"/>
        /// returns for each trait (null drops it); all traits when there is no filter.
        /// </summary>
        IBuffer GetReadable(Func<Trait, Trait> filter = null);
    }

    /// <summary>
    /// A buffer of values of type <typeparamref name="T"/>.
    /// </summary>
    public class Buffer<T> : IBuffer, IDisposable
    {
        private readonly RawDataStore<T> store;

        internal Buffer(RawDataStore<T> store, Unit unit, IEnumerable<Trait> traits)
        {
            this.store = store;
            this.Unit = unit;
            this.Traits = new TraitCollection();
            if (traits != null)
            {
                this.Traits.UnionWith(traits);
            }

            store.AddReference();
        }

        /// <inheritdoc/>
        public TraitCollection Traits { get; }

        /// <inheritdoc/>
        public int Size
        {
            get { return this.store.Size; }
        }

        /// <inheritdoc/>
        public Type DataType
        {
            get { return typeof(T); }
        }

        /// <inheritdoc/>
        public Unit Unit { get; }

        /// <inheritdoc/>
        public bool IsDisposed { get; private set; }

        /// <summary>Gets a value.</summary>
        public T this[int index]
        {
            get { return this.store[index]; }
        }

        /// <inheritdoc/>
        public IBuffer GetReadable(Func<Trait, Trait> filter = null)
        {
            var traits = filter == null ? this.Traits : this.Traits.Select(filter).Where(trait => trait != null);
            return new Buffer<T>(this.store, this.Unit, traits);
        }

        /// <summary>
        /// Maps every value into a new buffer of <paramref name="unit"/> that carries <paramref name="traits"/>.
        /// </summary>
        public Buffer<TResult> Transform<TResult>(Func<T, TResult> map, Unit unit, IEnumerable<Trait> traits)
        {
            var values = new TResult[this.Size];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = map(this.store[i]);
            }

            return new Buffer<TResult>(new ArrayDataStore<TResult>(values), unit, traits);
        }

        /// <summary>Releases the buffer's reference to its values.</summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.IsDisposed = true;
                this.store.RemoveReference();
            }
        }
    }

    /// <summary>
    /// A buffer being filled, which is then made readable.
    /// </summary>
    public sealed class WritableBuffer<T> : IDisposable
    {
        private readonly RawDataStore<T> store;
        private readonly Unit unit;

        internal WritableBuffer(RawDataStore<T> store, Unit unit)
        {
            this.store = store;
            this.unit = unit;
        }

        /// <summary>Gets an indexer that writes the values, or null when they are not held in an array.</summary>
        public ArrayDataStoreIndexer? TryGetArrayIndexer()
        {
            var array = this.store.GetUnderlyingArrayForIndexer();
            return array == null ? (ArrayDataStoreIndexer?)null : new ArrayDataStoreIndexer(array);
        }

        /// <summary>Makes a readable buffer over the written values.</summary>
        public Buffer<T> MakeReadable()
        {
            return new Buffer<T>(this.store, this.unit, null);
        }

        /// <summary>Ends the writing.</summary>
        public void Dispose()
        {
            this.store.RemoveReference();
        }

        /// <summary>
        /// Writes the values of an array-held buffer.
        /// </summary>
        public struct ArrayDataStoreIndexer
        {
            private readonly T[] array;

            internal ArrayDataStoreIndexer(T[] array)
            {
                this.array = array;
            }

            /// <summary>Gets or sets a value.</summary>
            public T this[int index]
            {
                get { return this.array[index]; }
                set { this.array[index] = value; }
            }
        }
    }

    /// <summary>
    /// Values held in an array, which no pool recycles.
    /// </summary>
    internal sealed class ArrayDataStore<T> : RawDataStore<T>
    {
        private readonly T[] array;

        public ArrayDataStore(T[] array)
        {
            this.array = array;
        }

        public override int Size
        {
            get { return this.array.Length; }
        }

        public override BufferPool BufferPool
        {
            get { return null; }
        }

        public override bool IsVolatile
        {
            get { return false; }
        }

        public override T this[int index]
        {
            get { return this.array[index]; }
            set { this.array[index] = value; }
        }

        // Nothing recycles an array store, so there is no reference count to keep.
        public override void AddReference()
        {
        }

        public override void RemoveReference()
        {
        }

        public override RawDataStore<T> Copy()
        {
            return new ArrayDataStore<T>((T[])this.array.Clone());
        }

        protected internal override T[] GetUnderlyingArrayForIndexer()
        {
            return this.array;
        }
    }
}

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Holds the values of a buffer.
    /// </summary>
    public abstract class RawDataStore<T>
    {
        /// <summary>Gets the number of values.</summary>
        public abstract int Size { get; }

        /// <summary>Gets the pool that recycles the store, or null.</summary>
        public abstract BufferPool BufferPool { get; }

        /// <summary>Gets whether the values may change.</summary>
        public abstract bool IsVolatile { get; }

        /// <summary>Gets or sets a value.</summary>
        public abstract T this[int index] { get; set; }

        /// <summary>Counts a buffer that uses the store.</summary>
        public abstract void AddReference();

        /// <summary>Releases a buffer that used the store.</summary>
        public abstract void RemoveReference();

        /// <summary>Copies the values into an independent store.</summary>
        public abstract RawDataStore<T> Copy();

        /// <summary>Gets the array that holds the values, or null.</summary>
        protected internal abstract T[] GetUnderlyingArrayForIndexer();
    }
}
