// Stand-in for the vendor's buffer collections (NationalInstruments.Controls.Data): BufferCollection,
// BufferCollection<T> and RelativeDataCollection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.Controls.Data
{
    /// <summary>
    /// The buffers of one data set.
    /// </summary>
    public class BufferCollection : Collection<IBuffer>, IDisposable
    {
        /// <summary>An empty collection.</summary>
        public static readonly BufferCollection Empty = new BufferCollection();

        /// <summary>Initializes an empty collection.</summary>
        public BufferCollection()
        {
        }

        /// <summary>Initializes a collection of <paramref name="buffers"/>.</summary>
        public BufferCollection(IEnumerable<IBuffer> buffers)
            : base(buffers.ToList())
        {
        }

        /// <summary>Disposes every buffer.</summary>
        public void Dispose()
        {
            foreach (var buffer in this.OfType<IDisposable>())
            {
                buffer.Dispose();
            }
        }
    }

    /// <summary>
    /// Buffers of one value type.
    /// </summary>
    public class BufferCollection<T> : ReadOnlyCollection<Buffer<T>>
    {
        /// <summary>Initializes a collection of <paramref name="buffers"/>.</summary>
        public BufferCollection(IEnumerable<Buffer<T>> buffers)
            : base(buffers.ToList())
        {
        }
    }

    /// <summary>
    /// Buffers of values mapped to relative positions (0 to 1) on the plot area.
    /// </summary>
    public class RelativeDataCollection : ReadOnlyCollection<Buffer<double>>
    {
        /// <summary>An empty collection.</summary>
        public static new readonly RelativeDataCollection Empty = new RelativeDataCollection(new Buffer<double>[0]);

        /// <summary>Initializes a collection of <paramref name="buffers"/>.</summary>
        public RelativeDataCollection(Buffer<double>[] buffers)
            : base(buffers)
        {
        }
    }
}
