namespace TextAnalysisTool.NET
{
    /// <summary>
    /// The user can set the file name display style in various ways shown below.
    /// The file name display style determines how file names are displayed in the window title bar.
    /// </summary>
    public enum FileNameDisplayStyle
    {
        /// <summary>Display the file name only without the extension.</summary>
        FileNameOnly = 0,
        /// <summary>Full path.</summary>
        FullPath,
        /// <summary>Long path with tail end retained. For example C:\...\TextFiles\Friday\File.log</summary>
        RetainPathEnd,
        /// <summary>
        /// Long path with root and tail end retained. 
        /// For example drive letter C:, first folder name, ellipses, and the tail end C:\Windows\...\TextFiles\Friday\File.log.
        /// </summary>
        RetainPathRootAndEnd
    }
}
