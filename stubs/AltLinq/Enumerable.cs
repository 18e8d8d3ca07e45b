// Stand-in for AltLinq: the LINQ members the game calls with `using AltLinq;`, handed on to System.Linq.
using System;
using System.Collections.Generic;
using Linq = System.Linq.Enumerable;

namespace AltLinq
{
    public static class Enumerable
    {
        public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return Linq.Where(source, predicate);
        }

        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            return Linq.Select(source, selector);
        }

        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source)
        {
            return Linq.FirstOrDefault(source);
        }

        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return Linq.FirstOrDefault(source, predicate);
        }

        public static bool Any<TSource>(this IEnumerable<TSource> source)
        {
            return Linq.Any(source);
        }

        public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return Linq.Any(source, predicate);
        }

        public static int Count<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return Linq.Count(source, predicate);
        }

        public static IEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return Linq.OrderByDescending(source, keySelector);
        }

        public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source)
        {
            return Linq.ToArray(source);
        }

        public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
        {
            return Linq.ToList(source);
        }
    }
}
