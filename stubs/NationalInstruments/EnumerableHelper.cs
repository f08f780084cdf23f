// Stand-in for the vendor's EnumerableHelper and Verifier (NationalInstruments root namespace): the
// sequence helpers and argument checks that the library calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments
{
    /// <summary>
    /// Helper methods over sequences.
    /// </summary>
    public static class EnumerableHelper
    {
        /// <summary>
        /// Runs an action on each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs an action on each item together with its position.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in items)
            {
                action(item, index++);
            }
        }

        /// <summary>
        /// Adds every item to the list.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }

    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class Verifier
    {
        /// <summary>
        /// Throws when the argument is null.
        /// </summary>
        public static void VerifyArgumentIsNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Throws when the argument is null or holds no item.
        /// </summary>
        public static void VerifyArgumentIsNotNullOrEmpty<T>(IEnumerable<T> argument, string name)
        {
            VerifyArgumentIsNotNull(argument, name);
            if (!argument.Any())
            {
                throw new ArgumentException("The sequence is empty.", name);
            }
        }
    }
}
