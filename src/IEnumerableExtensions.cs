/*
 * Returns the first element whose selector value equals the maximum, and it enumerates the source
 * twice to find it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class IEnumerableExtensions {
    public static TSource MaxBy<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
    {
        var max = source.Max(selector);
        return source.First(c => selector(c).Equals(max));
    }
}
