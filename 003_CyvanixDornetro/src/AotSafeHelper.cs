using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Plain loops in place of the generic LINQ calls that fail under ahead-of-time compilation.
    /// </summary>
    public static class AotSafeHelper
    {
        public static int SumAotSafe<T>(IEnumerable<T> source, Func<T, int> selector)
        {
            var sum = 0;
            foreach (var item in source)
            {
                sum += selector(item);
            }
            return sum;
        }

        public static TResult[] ToSelectedArray<TSource, TResult>(TSource[] source, Func<TSource, TResult> selector)
        {
            var result = new TResult[source.Length];
            for (var i = 0; i < source.Length; i++)
            {
                result[i] = selector(source[i]);
            }
            return result;
        }
    }
}
