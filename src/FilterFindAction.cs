namespace TextAnalysisTool.NET
{
    /// <summary>
    /// The find and load actions for text filters.
    /// </summary>
    public enum FilterFindAction
    {
        /// <summary>Find Previous Text Filter</summary>
        Previous = 0,
        /// <summary>Find Next Text Filter</summary>
        Next,
        /// <summary>Load Text Filters</summary>
        Load
    }
}
