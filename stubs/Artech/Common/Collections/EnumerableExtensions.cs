// Stand-in for the host IDE SDK: questions asked of sequences (is it empty, the first item that matches) and their items cast to another type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Collections
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> items) => !items.Any();

        public static T FirstThat<T>(this IEnumerable<T> items, Func<T, bool> match) => items.FirstOrDefault(match);

        /// <summary>The items, each cast to U.</summary>
        public static IEnumerable<U> Convert<T, U>(this IEnumerable<T> items) => items.Cast<U>();

        /// <summary>The first item (default when none).</summary>
        public static T FirstOf<T>(this IEnumerable<T> items) => items.FirstOrDefault();
    }
}
