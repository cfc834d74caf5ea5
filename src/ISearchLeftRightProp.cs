namespace VallaLio.Impl
{
    /// <summary>
    /// Settings and state for a left or right search from a start index within a point range.
    /// </summary>
    internal interface ISearchLeftRightProp
    {
        bool UseThreshold { get; set; }

        float Threshold { get; set; }

        int MinRange { get; set; }

        int MaxRange { get; set; }

        float SearchValue { get; set; }       //Target value

        /// <summary>
        /// Set by the search, so it must be cleared before the search runs again.
        /// </summary>
        bool FoundIt { get; set; }            //will be used to determine whether or not the peak has been found

        int StartIndex { get; set; }
    }
}
