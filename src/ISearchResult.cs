/*
 * Declares minimum and maximum values with a min and a max index.
 */
namespace VallaLio.Impl
{
    internal interface ISearchResult
    {
        float MinVal { get; set; }

        float MaxVal { get; set; }

        int MinIndex { get; set; }

        int MaxIndex { get; set; }
    }
}
