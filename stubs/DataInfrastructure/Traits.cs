// Stand-in for the vendor's buffer traits (NationalInstruments.DataInfrastructure): trait scopes,
// the trait collection and the trait kinds that the library adds and reads.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>How a trait's scope is compared with a query's scope.</summary>
    public enum ScopeComparison
    {
        /// <summary>The trait's scope lies within the query's scope.</summary>
        SorterOrEqual,
    }

    /// <summary>Whether buffer values are ordered.</summary>
    public enum Monotonicity
    {
        /// <summary>No known order.</summary>
        None,

        /// <summary>Values never decrease.</summary>
        Increasing,
    }

    /// <summary>
    /// The part of a buffer that a trait applies to: a start and a length, or the whole buffer.
    /// </summary>
    public struct TraitScope
    {
        /// <summary>The scope of the whole buffer.</summary>
        public static readonly TraitScope BufferScope = default(TraitScope);

        /// <summary>Initializes a scope of <paramref name="length"/> values from <paramref name="start"/>.</summary>
        public TraitScope(int start, int length)
        {
            this.StartIndex = start;
            this.Length = length;
        }

        /// <summary>Gets the first index, or null for the whole buffer.</summary>
        public int? StartIndex { get; }

        /// <summary>Gets the length, or null for the whole buffer.</summary>
        public int? Length { get; }

        internal bool LiesWithin(TraitScope outer)
        {
            return !outer.Length.HasValue
                || (this.Length.HasValue && this.StartIndex >= outer.StartIndex
                    && this.StartIndex + this.Length <= outer.StartIndex + outer.Length);
        }
    }

    /// <summary>Options of a trait query.</summary>
    public class TraitQueryOptions
    {
        /// <summary>Gets or sets the scope queried.</summary>
        public TraitScope Scope { get; set; }

        /// <summary>Gets or sets how scopes are compared.</summary>
        public ScopeComparison ScopeComparison { get; set; }
    }

    /// <summary>
    /// Extra information carried by a buffer, over the whole buffer or a part of it.
    /// </summary>
    public abstract class Trait
    {
        /// <summary>Initializes a trait over <paramref name="scope"/>.</summary>
        protected Trait(TraitScope scope)
        {
            this.Scope = scope;
        }

        /// <summary>Gets the part of the buffer that the trait applies to.</summary>
        public TraitScope Scope { get; }
    }

    /// <summary>
    /// The traits of a buffer; each trait is held once.
    /// </summary>
    public sealed class TraitCollection : IEnumerable<Trait>
    {
        private readonly List<Trait> traits = new List<Trait>();

        /// <summary>Adds a trait that is not yet held.</summary>
        public void Add(Trait trait)
        {
            if (!this.traits.Contains(trait))
            {
                this.traits.Add(trait);
            }
        }

        /// <summary>Adds each trait that is not yet held.</summary>
        public void UnionWith(IEnumerable<Trait> traits)
        {
            foreach (var trait in traits)
            {
                this.Add(trait);
            }
        }

        /// <summary>Gets the traits of one kind.</summary>
        public IEnumerable<T> GetTraits<T>()
            where T : Trait
        {
            return this.traits.OfType<T>();
        }

        /// <summary>Gets the traits whose scope lies within the query's scope.</summary>
        public IEnumerable<Trait> GetTraits(TraitQueryOptions options)
        {
            return this.traits.Where(trait => trait.Scope.LiesWithin(options.Scope));
        }

        /// <summary>Gets the order that a monotonicity trait claims, or None.</summary>
        public Monotonicity GetMonotonicity()
        {
            var trait = this.GetTraits<MonotonicityTrait>().FirstOrDefault();
            return trait == null ? Monotonicity.None : trait.Monotonicity;
        }

        /// <inheritdoc/>
        public IEnumerator<Trait> GetEnumerator()
        {
            return this.traits.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>A trait that holds buffer indices.</summary>
    public abstract class IndicesTrait : Trait
    {
        /// <summary>Initializes the trait.</summary>
        protected IndicesTrait(TraitScope scope, int[] indices)
            : base(scope)
        {
            this.Indices = indices;
        }

        /// <summary>Gets the indices.</summary>
        public int[] Indices { get; }
    }

    /// <summary>Indices held under a name.</summary>
    public sealed class NamedIndicesTrait : IndicesTrait
    {
        /// <summary>Initializes the trait.</summary>
        public NamedIndicesTrait(TraitScope scope, string name, int[] indices)
            : base(scope, indices)
        {
            this.Name = name;
        }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <summary>Gets the sorted indices that the named traits hold, each once.</summary>
        public static IList<int> GetAllIndices(IEnumerable<Trait> traits, string name)
        {
            return traits.OfType<NamedIndicesTrait>()
                .Where(trait => trait.Name == name)
                .SelectMany(trait => trait.Indices)
                .Distinct()
                .OrderBy(index => index)
                .ToList();
        }
    }

    /// <summary>A value held under a name.</summary>
    public sealed class NamedValueTrait : Trait
    {
        /// <summary>Initializes a trait over the whole buffer.</summary>
        public NamedValueTrait(string name, object value)
            : this(TraitScope.BufferScope, name, value)
        {
        }

        /// <summary>Initializes a trait over <paramref name="scope"/>.</summary>
        public NamedValueTrait(TraitScope scope, string name, object value)
            : base(scope)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <summary>Gets the value.</summary>
        public object Value { get; }

        /// <summary>Gets the traits of that name, in order.</summary>
        public static IEnumerable<NamedValueTrait> GetNamedTraits(IEnumerable<Trait> traits, string name)
        {
            return traits.OfType<NamedValueTrait>().Where(trait => trait.Name == name);
        }
    }

    /// <summary>Marks the buffer that indexes the other dimensions.</summary>
    public sealed class IndexBufferTrait : Trait
    {
        /// <summary>The shared instance.</summary>
        public static readonly IndexBufferTrait Instance = new IndexBufferTrait();

        private IndexBufferTrait()
            : base(TraitScope.BufferScope)
        {
        }
    }

    /// <summary>Claims an order of the buffer's values.</summary>
    public sealed class MonotonicityTrait : Trait
    {
        /// <summary>Values that never decrease.</summary>
        public static readonly MonotonicityTrait StreamIncreasing = new MonotonicityTrait(Monotonicity.Increasing);

        private MonotonicityTrait(Monotonicity monotonicity)
            : base(TraitScope.BufferScope)
        {
            this.Monotonicity = monotonicity;
        }

        /// <summary>Gets the order claimed.</summary>
        public Monotonicity Monotonicity { get; }
    }
}
