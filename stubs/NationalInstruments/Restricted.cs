// Stand-in for the vendor's NationalInstruments.Restricted and NationalInstruments.Core helpers:
// IGenericMaker, LazyMap, LazyLocalMap, the string and disposal extensions, DelegateHelpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Makes a delegate for a generic method closed over a type.
    /// </summary>
    public interface IGenericMaker<TDelegate>
    {
        /// <summary>Makes the delegate for <paramref name="type"/>.</summary>
        TDelegate Make(Type type);
    }

    /// <summary>
    /// A map whose missing entries are created by a factory when they are read.
    /// </summary>
    public class LazyMap<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> entries = new Dictionary<TKey, TValue>();
        private readonly Func<TKey, TValue> factory;

        /// <summary>Initializes a map that creates missing entries with <paramref name="factory"/>.</summary>
        public LazyMap(Func<TKey, TValue> factory)
        {
            this.factory = factory;
        }

        /// <summary>Gets the keys present now, without creating any.</summary>
        public IEnumerable<TKey> CurrentKeys
        {
            get { return this.entries.Keys.ToList(); }
        }

        /// <summary>Gets an entry, creating it when missing, or replaces it.</summary>
        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!this.entries.TryGetValue(key, out value))
                {
                    value = this.factory(key);
                    this.entries[key] = value;
                }

                return value;
            }

            set
            {
                this.entries[key] = value;
            }
        }

        /// <summary>Gets whether an entry is present now, without creating it.</summary>
        public bool CurrentlyContainsKey(TKey key)
        {
            return this.entries.ContainsKey(key);
        }
    }

    /// <summary>
    /// A thread-local lazy map; the library only names the type.
    /// </summary>
    public class LazyLocalMap<TKey, TValue>
    {
    }

    /// <summary>
    /// String and disposal extensions.
    /// </summary>
    public static class RestrictedExtensions
    {
        /// <summary>Compares two strings ordinally.</summary>
        public static bool OrdinalEqual(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.Ordinal);
        }

        /// <summary>Disposes every item.</summary>
        public static void DisposeAll(this IEnumerable<IDisposable> items)
        {
            foreach (var item in items)
            {
                item.Dispose();
            }
        }
    }
}

namespace NationalInstruments.Core
{
    /// <summary>
    /// Delegate helpers.
    /// </summary>
    public static class DelegateHelpers
    {
        /// <summary>Invokes the action when there is one.</summary>
        public static void InvokeIfNotNull(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
