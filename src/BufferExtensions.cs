using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using NationalInstruments.Restricted;
using NationalInstruments.Controls.Data;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Provides helper methods for converting between buffer types.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "NationalInstruments.DataInfrastructure.IBuffer")]
    internal static class BufferExtensions
    {
        /// <summary>
        /// Predefined value for Aggregator scope.
        /// </summary>
        public const string Aggregator = "New Samples Aggregator";

        /// <summary>
        /// Predefined value for Slice Taken property when auto-slicing
        /// </summary>
        public const string SliceTaken = "Slice Taken";

        /// <summary>
        /// The IsMultiSample trait for image data
        /// </summary>
        public const string IsMultiSample = "IsMultiSample";

        /// <summary>
        /// The invalid data Trait.
        /// </summary>
        public const string InvalidData = "Invalid Data";

        /// <summary>
        /// The generated data Trait.
        /// </summary>
        public const string GeneratedData = "Generated Data";

        /// <summary>
        /// Gets the digital data trait.
        /// </summary>
        public const string DigitalData = "Digital Data";

        /// <summary>
        /// The observed data source trait.
        /// </summary>
        public const string ObservedDataSource = "Observed Data Source";

        /// <summary>
        /// The disable pre-cull trait.
        /// </summary>
        public const string DisablePreCull = "Disable Pre-Cull";

        /// <summary>
        /// The zero value.
        /// </summary>
        public const string ZeroValue = "Zero Value";

        /// <summary>
        /// The enable post-mapping decimation trait.
        /// </summary>
        public const string EnablePostMappingDecimation = "Enable Post-Mapping Decimation";

        /// <summary>
        /// The find extremes across all values trait.
        /// </summary>
        public const string FindExtremesAcrossAllValues = "Find Extremes Across All Values";

        /// <summary>
        /// The valid interval trait.
        /// </summary>
        private const string ValidInterval = "Valid Interval";

        /// <summary>
        /// The get buffer maker.
        /// </summary>
        private static readonly IGenericMaker<Func<object, IBuffer>> GetBufferMaker;

        /// <summary>
        /// The get strongly typed buffer maker.
        /// </summary>
        private static readonly IGenericMaker<Func<object, IBuffer>> GetStronglyTypedBufferMaker;

        /// <summary>
        /// The join buffers maker.
        /// </summary>
        private static readonly IGenericMaker<Func<IList<IBuffer>, IBuffer>> JoinBuffersMaker;

        /// <summary>
        /// The expand buffer maker.
        /// </summary>
        private static readonly IGenericMaker<Func<IBuffer, IList<int>, IBuffer>> ExpandBufferMaker;

        /// <summary>
        /// Determines if the scope is the global scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <returns><c>true</c> if the global scope; otherwise, <c>false</c>.</returns>
        public static bool IsGlobalScope(this TraitScope scope)
        {
            // A scope with no Length covers the whole buffer.
            return !scope.Length.HasValue;
        }

        /// <summary>
        /// Gets a list of all the points that are to be removed from plots due to NaN or atMarginIndex values
        /// </summary>
        /// <param name="xValues">
        /// The X buffer from which to get the cull locations
        /// </param>
        /// <param name="yValues">
        /// The Y buffer from which to get the cull locations
        /// </param>
        /// <returns>
        /// An IList&lt;int&gt; of cull locations
        /// </returns>
        public static IList<int> GetCullLocations(Buffer<double> xValues, Buffer<double> yValues)
        {
		    // Removing NaN or AtMarginIndex locations
		    var culls = xValues.Traits.GetTraits<NamedIndicesTrait>()
                                      .Concat(yValues.Traits.GetTraits<NamedIndicesTrait>());

		    // Indices from the X and Y traits are merged, so a point is culled if either
		    // coordinate is marked.
		    return NamedIndicesTrait.GetAllIndices(culls, "Remove Locations");
	    }

        public static BufferCollection GetReadableBuffers(this IList<IBuffer> buffers, Func<Trait, Trait> traitFilter = null)
        {
            // Null and empty input both yield the shared empty collection.
            if (buffers == null || buffers.Count == 0)
            {
                return BufferCollection.Empty;
            }

            var array = new IBuffer[buffers.Count];
            for (var i = 0; i < array.Length; i++)
            {
                var buffer = buffers[i];
                // traitFilter is passed through to each buffer unchanged, including when it is
                // null.
                array[i] = buffer.GetReadable(traitFilter);
            }
            
            return new BufferCollection(array);
        }

        /// <summary>
        /// Binary search over a buffer sorted by comparer. It returns how many elements equal
        /// value, and index is the first equal element or else the insertion point. For example,
        /// searching [1,3,3,3,5] for 3 gives index 1 and returns 3. Searching it for 4 gives index
        /// 4 and returns 0.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static int BinarySearch<TData>(this Buffer<TData> buffer, TData value, IOpComparison<TData> comparer, out int index)
        {
            var lo = 0;
            var hi = buffer.Size;
            while (hi > lo)
            {
                // Compare midpoint.
                int mi = lo + ((hi - lo) >> 1);
                // mi is computed as lo plus half the gap, which avoids the int overflow that lo +
                // hi could cause.
                var midpoint = buffer[mi];
                var compareValue = comparer.Compare(midpoint, value);
                if (compareValue < 0)
                {
                    lo = mi + 1;
                }
                else if (compareValue > 0)
                {
                    hi = mi;
                }
                else
                {
                    var found = mi;

                    // We found a value, now we have to find the range for this value.
                    // Iterate below this value for behind elements that are equal.
                    var origHi = hi;
                    // Narrows [lo, found) to the first element not less than value, which is the
                    // start of the equal run.
                    hi = mi;
                    while (hi > lo)
                    {
                        mi = lo + ((hi - lo) >> 1);
                        midpoint = buffer[mi];
                        compareValue = comparer.Compare(midpoint, value);
                        if (compareValue < 0)
                        {
                            lo = mi + 1;
                        }
                        else
                        {
                            hi = mi;
                        }
                    }

                    index = lo;
                    // Restarts from found up to the original hi to find the first element greater
                    // than value.
                    lo = found;
                    hi = origHi;

                    // Iterate above this value for after elements that are equal.
                    while (hi > lo)
                    {
                        mi = lo + ((hi - lo) >> 1);
                        midpoint = buffer[mi];
                        compareValue = comparer.Compare(midpoint, value);
                        if (compareValue <= 0)
                        {
                            lo = mi + 1;
                        }
                        else
                        {
                            hi = mi;
                        }
                    }

                    // The end of the equal run minus its start is the count of equal elements.
                    return lo - index;
                }
            }

            // Not found, so lo is where value would be inserted.
            index = lo;
            return 0;
        }

        /// <summary>
        /// Converts a value to a Buffer.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "0#")]
        public static Buffer<TData> GetBuffer<TData>(this TData value)
        {
            return new[] { value }.ToBuffer();
        }

        /// <summary>
        /// Converts a value (object type) to a Buffer
        /// </summary>
        public static IBuffer GetBuffer(object value)
        {
            // value must be non-null, and the maker is chosen by its runtime type.
            var method = GetBufferMaker.Make(value.GetType());
            var buffer = method(value);
            return buffer;
        }

        /// <summary>
        /// Converts an IEnumerable&lt;T&gt; to a culled Buffer&lt;T&gt;.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "0#")]
        public static Buffer<TData> ToBuffer<TData>(this IEnumerable<TData> samples, params Trait[] traits)
        {
            var buffer = BufferPool.Default.GetBuffer(samples, Unit.None);
            buffer.Traits.UnionWith(traits);
            return buffer;
        }

        /// <summary>
        /// Converts an IEnumerable&lt;T&gt; to an unculled Buffer&lt;T&gt;.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords"), SuppressMessage("Microsoft.Contracts", "CC1052"), SuppressMessage("Microsoft.Contracts", "CC1049"), SuppressMessage("Microsoft.Contracts", "CC1055"), SuppressMessage("Microsoft.Contracts", "CC1036", Justification = "The warning appears to be a bug in the code contracts rewriter (or averification bubbling up."), ContractVerification(false)]
        public static Buffer<TData> ToBuffer<TData>(this IEnumerable<TData> samples, Buffer<TData> referenceBuffer)
        {
            // Only the unit is taken from the reference; its traits are not copied.
            var buffer = BufferPool.Default.GetBuffer(samples, referenceBuffer.Unit);
            
            return buffer;
        }

        public static IBuffer ToStronglyTypedBuffer<TExpected>(this IList<object> list)
        {
            // An empty list has no element to read a type from, so TExpected decides the buffer
            // type.
            if (list.Count == 0)
            {
                return BufferPool.GetEmptyBuffer<TExpected>();
            }

            // All elements are assumed to share the runtime type of the first one. The Cast in
            // GetStronglyTypedBuffer throws on any that do not.
            var bufferType = list[0].GetType();
            var method = GetStronglyTypedBufferMaker.Make(bufferType);
            return method(list);
        }

        public static IBuffer JoinBuffers(this IList<IBuffer> buffers)
        {
            // A single buffer is returned readable without joining. An empty list throws at
            // buffers[0].
            if (buffers.Count == 1)
            {
                return buffers[0].GetReadable();
            }

            // The typed join is chosen by the first buffer's data type.
            var dataType = buffers[0].DataType;
            var method = JoinBuffersMaker.Make(dataType);
            var buffer = method(buffers);
            return buffer;
        }

        /// <summary>
        /// Expands the specified buffer to fit the join location indices of the reference buffer.
        /// </summary>
        /// <param name="buffer">The buffer to expand.</param>
        /// <param name="reference">The reference buffer containing the join location indices.</param>
        /// <returns>The expanded buffer</returns>
        public static IBuffer Expand(this IBuffer buffer, IBuffer reference)
        {
            // An empty buffer is returned itself, not a copy.
            if (buffer.Size == 0)
            {
                return buffer;
            }

            var joinLocations = NamedIndicesTrait.GetAllIndices(reference.Traits, "Join Locations");
            // The total size closes the last section. For example, join locations [10,25] on a
            // reference of size 40 become [10,25,40], giving three sections.
            joinLocations.Add(reference.Size); // Add the size so we get the last section.

            var method = ExpandBufferMaker.Make(buffer.DataType);
            var expandedBuffer = method(buffer, joinLocations);
            return expandedBuffer;
        }

        /// <summary>
        /// Determines wheter or not the entire buffer contains a single value.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Constant")]
        public static bool IsConstant<T>(this Buffer<T> buffer)
        {
            // An empty buffer counts as constant.
            if (buffer.Size == 0)
            {
                return true;
            }

            // Only the endpoints are compared. With a monotonic trait, equal ends imply that every
            // value in between is equal.
            return EqualityComparer<T>.Default.Equals(buffer[0], buffer[buffer.Size - 1]) && buffer.Traits.GetMonotonicity() != Monotonicity.None;
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [ContractVerification(false)]
        private static IBuffer GetStronglyTypedBuffer<TData>(IEnumerable<object> values)
        {
            return BufferPool.Default.GetBuffer(values.Cast<TData>(), Unit.None);
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [ContractVerification(false)]
        private static IBuffer JoinBuffers<TData>(IList<IBuffer> buffers)
        {
            // The unit is kept only when every buffer shares it; otherwise it becomes None.
            var unit = buffers[0].Unit == Unit.None ? Unit.None : buffers.Select(b => b.Unit).Aggregate((l, r) => l == r ? l : Unit.None);

            // This code does assume that the buffers are in "forward" order.
            return BufferPool.Join(buffers.Cast<Buffer<TData>>(), unit);
        }

        /// <summary>
        /// Expands a buffer based on the join locations.
        /// </summary>
        /// <param name="buffer">The buffer to expand.</param>
        /// <param name="joinLocations">The join locations.</param>
        /// <returns>The expanded buffer.</returns>
        private static IBuffer ExpandBuffer<TData>(Buffer<TData> buffer, IList<int> joinLocations)
        {
            // Element i of the buffer is repeated across section i, so the buffer needs at least
            // as many elements as there are join locations.
            int previousLocation = 0;
            var comparer = EqualityComparer<TData>.Default;
            var parts = new List<Buffer<TData>>(joinLocations.Count);
            for (int i = 0; i < joinLocations.Count; i++)
            {
                var value = buffer[i];
                var joinLocation = joinLocations[i];

                // Join locations tells us _where_ the join happened, not the index of the join location.
                // The first location simply tells us how big the first buffer is - if the buffer is of size 10, the
                // join location is 10, therefore, this number will be equal to the number of times to repeat the
                // value, regardless of its location.
                var size = joinLocation - previousLocation;

                // If this is not the first part of the buffer and the first value is the same as the previous last value,
                // we need to join these two constant locations into 1.
                if (i > 0 && comparer.Equals(value, buffer[i - 1]))
                {
                    // Adjacent equal values merge into one part. For example, values [2,2,7] with
                    // locations [10,25,40] give one part of 25 twos, then 15 sevens.
                    var index = parts.Count - 1;
                    // The part being replaced is disposed as it is removed.
                    using (var lastPart = parts[index])
                    {
                        size += lastPart.Size;
                        parts.RemoveAt(index);
                    }
                }

                // Add a constant buffer of size n for value m.
                parts.Add(SequenceBufferPool.CreateConstantBuffer(size, buffer.Unit, value));
                previousLocation = joinLocation;
            }

            var unit = buffer.Unit;
            var buffers = parts;
            // Traits from the parts are dropped by the t => null filter; only the selected source
            // traits are copied afterwards.
            var joinedBuffer = BufferPool.Join(buffers, unit, t => null);
            var query = new TraitQueryOptions
            {
                Scope = TraitScope.BufferScope,
                ScopeComparison = ScopeComparison.SorterOrEqual
            };
            foreach (var trait in buffer.Traits.GetTraits(query))
            {
                // Index traits refer to positions in the source buffer and would not match the
                // expanded one. Interval and Stride are excluded below for the same kind of
                // reason.
                if (trait is IndicesTrait)
                {
                    continue;
                }

                var namedValueTrait = trait as NamedValueTrait;
                if (namedValueTrait == null || (!namedValueTrait.Name.OrdinalEqual("Interval") && !namedValueTrait.Name.OrdinalEqual("Stride")))
                {
                    joinedBuffer.Traits.Add(trait);
                }
            }

            // The parts are disposed after the join; only the joined buffer is returned.
            parts.DisposeAll();
            return joinedBuffer;
        }

        /// <summary>
        /// Converts a double to a buffer.
        /// </summary>
        /// <param name="obj">The double.</param>
        /// <returns><see cref="IBuffer"/>.</returns>
        private static IBuffer GetBufferFromDouble(object obj)
        {
            return ((double)obj).GetBuffer();
        }

        /// <summary>
        /// Expands and double buffer to fit the join locations.
        /// </summary>
        /// <param name="buffer">The buffer to expand.</param>
        /// <param name="joinLocations">The join locations.</param>
        /// <returns>The expanded buffer.</returns>
        private static IBuffer ExpandDoubleBuffer(IBuffer buffer, IList<int> joinLocations)
        {
            var doubleBuffer = (Buffer<double>)buffer; // cast should be safe; maker guarantee
            return ExpandBuffer(doubleBuffer, joinLocations);
        }

        /// <summary>
        /// Expands an int buffer to fit the join locations.
        /// </summary>
        /// <param name="buffer">The Buffer to expand.</param>
        /// <param name="joinLocations">The join locations.</param>
        /// <returns>The expanded buffer.</returns>
        private static IBuffer ExpandIntBuffer(IBuffer buffer, IList<int> joinLocations)
        {
            var intBuffer = (Buffer<int>)buffer; // cast should be safe; maker guarantee
            return ExpandBuffer(intBuffer, joinLocations);
        }
    }
}
