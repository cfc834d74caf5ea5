/*
 * Holds a settable search result for each side, left and right.
 */
namespace VallaLio.Impl
{
    internal interface ISearchLeftRightResult
    {
        ISearchResult LeftResult { get; set; }

        ISearchResult RightResult { get; set; }
    }
}
