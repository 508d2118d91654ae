namespace TextAnalysisTool.NET
{
    /// <summary>
    /// A clipboard copy setting to indicate whether the copied lines should contain their line numbers.
    /// </summary>
    ///
    // This enumeration is defined outside the AppSettings.cs file because it upsets the 
    // setting creation serialization / deserialization process to have the same class 
    // name as an enumeration defined inside the enumerating class.
    public enum CopyLineNumbersState
    {
        /// <summary>Never copy lines with line numbers.</summary>
        Never = 0,
        /// <summary>Copy lines with line numbers only when line numbers are visible.</summary>
        WhenVisible = 1
    }
}
