/*
 * Offers search items by int index, by count and as a list; it is not IEnumerable, though foreach
 * still works.
 */
using System.Collections.Generic;

namespace VallaLio.Impl
{
    internal interface IMarkerSearchItemCollection
    {
        IMarkerSearchItem this[int key] { get; }

        IEnumerator<IMarkerSearchItem> GetEnumerator();

        int Count { get; }

        List<IMarkerSearchItem> SearchItems { get; }
    }
}
