// Stand-in for the UniLinq package (Unity-safe LINQ): the extension methods the game calls, forwarded to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniLinq
{
    public static class Enumerable
    {
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) => System.Linq.Enumerable.Where(source, predicate);
        public static int Count<T>(this IEnumerable<T> source) => System.Linq.Enumerable.Count(source);
        public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) => System.Linq.Enumerable.OrderBy(source, key);
        public static List<T> ToList<T>(this IEnumerable<T> source) => System.Linq.Enumerable.ToList(source);
        public static T First<T>(this IEnumerable<T> source) => System.Linq.Enumerable.First(source);
        public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second) => System.Linq.Enumerable.Except(first, second);
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) => System.Linq.Enumerable.Distinct(source);
    }
}
