namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Defines whether pasted text overwrites the text of existing lines.
    /// </summary>
    ///
    // This enumeration is defined outside the AppSettings.cs file because it upsets the 
    // setting creation serialization / deserialization process to have the same class 
    // name as an enumeration defined inside the enumerating class.
    public enum PasteTextOverwriteEnum
    {
        /// <summary>Always ask before replacing lines of text with pasted text.</summary>
        AlwaysAsk = 0,
        /// <summary>Always overwrite the text contained within existing text lines.</summary>
        OverwriteAlwaysDontAsk = 1,
        /// <summary>Never overwrite text contained within existing text lines. Only insert text.</summary>
        OverwriteNeverDontAsk = 2
    }
}
