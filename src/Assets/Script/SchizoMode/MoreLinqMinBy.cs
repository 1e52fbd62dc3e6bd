// MoreLinq's MinBy (every item with the least key), which the game means: Unity's .NET has no Enumerable.MinBy, and
// .NET's own one (a single item) makes the call ambiguous; declared in the global namespace, this one is found first.
using System;
using System.Collections.Generic;

public static class MoreLinqMinBy
{
    public static IEnumerable<TSource> MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        => MoreLinq.Extensions.MinByExtension.MinBy(source, selector);
}
