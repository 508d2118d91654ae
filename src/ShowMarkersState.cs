namespace TextAnalysisTool.NET
{
    /// <summary>
    /// The show marker state.
    /// </summary>
    ///
    // This enumeration is defined outside the AppSettings.cs file because it upsets the 
    // setting creation serialization / deserialization process to have the same class 
    // name as an enumeration defined inside the enumerating class.
    public enum ShowMarkersState
    {
        /// <summary>Never show markers.</summary>
        Never = 0,
        /// <summary>Only show markers when they are in use.</summary>
        WhenInUse,
        /// <summary>Always show markers.</summary>
        Always
    }
}
