// Stand-in for Microsoft.Expression.Drawing.Core (not served by any registry): only AddRange.
using System.Collections.Generic;

namespace Microsoft.Expression.Drawing.Core
{
    public static class CommonExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> newItems)
        {
            foreach (T item in newItems)
            {
                collection.Add(item);
            }
        }
    }
}
