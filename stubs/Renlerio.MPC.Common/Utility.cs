// Stand-in for the platform's Renlerio.Core.Utility helpers.
using System.Collections.Generic;

namespace Renlerio.Core.Utility
{
    public static class DelimitedString
    {
        public static string Build(IEnumerable<string> items, string delimiter)
        {
            return string.Join(delimiter, items);
        }
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
