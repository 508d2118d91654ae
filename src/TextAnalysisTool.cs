/*
 * Ties a line collection, a filter collection and their displays to the main window. Text comes
 * from a file, the clipboard, dropped text or a named resource; each load replaces the line
 * collection and then re-runs every filter over it. Filters are saved to and loaded from an XML
 * file whose root element carries a version and a show-only-filtered flag. Loading can replace the
 * current filters or append to them. Run parses command-line switches before the message loop
 * starts, and Main wraps everything in process-wide handlers for unhandled exceptions.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Owns the main window and both display objects and disposes them. Every load, filter edit,
    /// find and clipboard operation passes through this object, which then calls
    /// FilterAndDisplayLines to refresh the view.
    /// </summary>
    sealed class TextAnalysisTool : IDisposable
    {
        /// <summary>
        /// Selects the branch of LoadLines that reads the input. The data argument means something
        /// different for each value: a path, nothing, the dropped text itself, or a resource name.
        /// </summary>
        enum LoadSource
        {
            File                = 1,
            Clipboard           = 2,
            DragDropText        = 3,
            ResourceStream      = 4,
        }

        /// <summary>
        /// Not readonly, because every load swaps in a new collection; on a failed load it becomes
        /// an empty collection rather than null.
        /// </summary>
        private LineCollection                  m_lineCollection;
        /// <summary>
        /// Shared with the filter display and the main window, which receive it in the constructor;
        /// its ListBox handles selection, find, reload and output.
        /// </summary>
        private readonly LineCollectionDisplay  m_lineCollectionDisplay;
        private readonly FilterCollection       m_filterCollection;
        private readonly FilterCollectionDisplay        m_filterCollectionDisplay;
        private readonly MainWindow             m_mainWindow;
        /// <summary>
        /// The short source label that forms the first part of the window title, such as a bare
        /// file name or "Clipboard".
        /// </summary>
        private string                          m_lineSourceShort;
        /// <summary>
        /// Set only after a file has been read successfully; every other source, and any failed
        /// load, leaves it null, which turns ReloadLinesPossible off.
        /// </summary>
        private string                          m_currentFileName;
        private string                          m_filterFileName;
        /// <summary>
        /// Stays null until the first confirmed find dialog; after that it is reused by
        /// FindNextMatch so the same search can repeat in either direction.
        /// </summary>
        private Filter                          m_findFilter;

        /// <summary>
        /// Maximum path length passed to ShortenPath when a filter-file read error names the file.
        /// </summary>
        public const int                        MaxPathShownInError = 50;
        public const int                        MaxPathShownInMenus = 70;   // Size of menus is unbounded and this maintains a sane size

        /// <summary>
        /// The construction order matters: the line display must exist before the filter display
        /// and the main window, which both take it as an argument. SetMainWindowTitle comes last
        /// because it reads the window and the filter collection's dirty flag.
        /// </summary>
        public TextAnalysisTool()
        {
            m_lineCollection = new LineCollection();
            m_lineCollectionDisplay = new LineCollectionDisplay(this);
            m_filterCollection = new FilterCollection(this);
            // Subscribing here keeps the trailing "*" in the title in step with unsaved filter
            // edits.
            m_filterCollection.DirtyStatusChanged += m_filterCollection_DirtyStatusChanged;
            m_filterCollectionDisplay = new FilterCollectionDisplay(this, m_filterCollection, m_lineCollectionDisplay);
            m_mainWindow = new MainWindow(this, m_lineCollectionDisplay, m_filterCollectionDisplay);
            m_lineSourceShort = "[No file loaded]";
            SetMainWindowTitle();
        }

        /// <summary>
        /// Only rebuilds the title; the event arguments are not inspected, because IsDirty is read
        /// again from the collection.
        /// </summary>
        void m_filterCollection_DirtyStatusChanged(object sender, DirtyStatusChangedEventArgs e)
        {
            SetMainWindowTitle();
        }

        public FilterCollection FilterCollection
        {
            get
            {
                return m_filterCollection;
            }
        }

        /// <summary>
        /// Setting this property always rebuilds the title. It is set only after a filter save or
        /// load succeeds, so a failed read keeps the old name in the title.
        /// </summary>
        public string FilterFileName
        {
            get
            {
                return m_filterFileName;
            }

            private set
            {
                m_filterFileName = value;
                SetMainWindowTitle();
            }
        }

        /// <summary>
        /// On success, m_lineCollection holds the new lines, the status bar shows "Source: " plus
        /// the details text, and m_lineSourceShort names the source. On any exception, a message
        /// box built from the branch's msgBoxMessage and the exception text appears, and the state
        /// falls back to an empty collection with "[No file loaded]". Either way the title is
        /// rebuilt and LinesChanged re-filters and redraws.
        /// </summary>
        private void LoadLines(LoadSource source, string data)
        {
            // Cleared first so that a load from another source, or a failed file load, leaves no
            // stale path for ReloadLines.
            m_currentFileName = null;
            string details = null;
            string msgBoxMessage = "An unexpected error occurred: {0}.";
            // Captured before the wait cursor is set so that the finally block can restore it even
            // when reading throws.
            Cursor originalApplicationCursor = m_mainWindow.Cursor;

            try
            {
                m_mainWindow.Cursor = Cursors.WaitCursor;
                switch (source)
                {
                    case LoadSource.File:
                        msgBoxMessage = "An error occurred while attempting to read the file: {0}.";
                        // For a file, details holds the full path for the status bar, while the
                        // title uses only the name part, for example "app.log".
                        FileInfo fileInfo = new FileInfo(data);
                        string fullName = fileInfo.FullName;
                        details = fullName;
                        m_lineSourceShort = fileInfo.Name;
                        TextReader textReader = null;
                        if (null == textReader)
                        {
                            // ReaderWriterShare.ShareReadWrite is necessary if reading from a file that is open in another app
                            msgBoxMessage = "An error occurred while attempting to read the file: {0}.";
                            // The final argument makes a byte-order mark override
                            // Encoding.Default, so files marked as UTF-8 or UTF-16 still decode
                            // correctly.
                            textReader = new StreamReader(fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default, true);
                        }

                        {
                            // The reader is disposed right after LineCollection has consumed it,
                            // which also closes the file handle.
                            using (textReader)
                            {
                                m_lineCollection = new LineCollection(textReader);
                            }
                        }

                        // Assigned only after the read completes, so an exception above leaves the
                        // field null.
                        m_currentFileName = fullName;
                        break;

                    // GetData returns null when the clipboard holds no Unicode text; StringReader
                    // then throws ArgumentNullException, which is turned into the message about an
                    // unsupported format.
                    case LoadSource.Clipboard:
                        msgBoxMessage = "An error occurred while attempting to exchange data with the clipboard: {0}.";
                        details = "Clipboard";
                        m_lineSourceShort = "Clipboard";
                        try
                        {
                            using (TextReader textReaderClipboard = new StringReader((string)Clipboard.GetDataObject().GetData(DataFormats.UnicodeText)))
                            {
                                m_lineCollection = new LineCollection(textReaderClipboard);
                            }
                        }
                        catch (ArgumentNullException)
                        {
                            throw new Exception("The data on the clipboard is in an unsupported format.");
                        }
                        break;

                    case LoadSource.DragDropText:
                        msgBoxMessage = "An error occurred while attempting to access the dropped data: {0}.";
                        details = "Drag-and-dropped text";
                        m_lineSourceShort = "Drag-and-dropped text";
                        using (TextReader textReaderDragDrop = new StringReader(data))
                        {
                            m_lineCollection = new LineCollection(textReaderDragDrop);
                        }
                        break;

                    // No specific message is set for a resource, so a failure here shows the
                    // generic "unexpected error" text.
                    case LoadSource.ResourceStream:
                        details = data;
                        m_lineSourceShort = data;
                        using (TextReader textReaderResource = new StreamReader(Resource.GetStream(data)))
                        {
                            m_lineCollection = new LineCollection(textReaderResource);
                        }
                        break;
                }

                // Skipped when an exception is thrown; the catch block sets its own status text
                // instead.
                m_mainWindow.StatusMessage = "Source: " + details;
            }
            catch (Exception e)
            {
                ShowMessageBox(msgBoxMessage, e, MessageBoxIcon.Stop);
                // Makes sure LinesLoaded and NumberLinesLoaded report zero after a failed load
                // instead of keeping earlier lines half-replaced.
                m_lineCollection = new LineCollection();
                m_mainWindow.StatusMessage = "[No file loaded]";
                m_lineSourceShort = "[No file loaded]";
            }
            finally
            {
                m_mainWindow.Cursor = originalApplicationCursor;
            }

            // Runs outside the try block, so the title and the filtered view are refreshed after
            // both successful and failed loads.
            SetMainWindowTitle();
            LinesChanged();
        }

        public void LoadLinesFromFile(string fileName)
        {
            LoadLines(LoadSource.File, fileName);
        }

        public void LoadLinesFromClipboard()
        {
            LoadLines(LoadSource.Clipboard, null);
        }

        public void LoadLinesFromDragDropText(string lines)
        {
            LoadLines(LoadSource.DragDropText, lines);
        }

        public void LoadLinesFromResourceStream(string streamName)
        {
            LoadLines(LoadSource.ResourceStream, streamName);
        }

        /// <summary>
        /// Only meaningful when ReloadLinesPossible is true; the stored full path is handed to the
        /// list box.
        /// </summary>
        public void ReloadLines()
        {
            m_lineCollectionDisplay.ListBox.Reload(m_currentFileName);
        }

        public bool ReloadLinesPossible
        {
            get
            {
                return null != m_currentFileName;
            }
        }

        /// <summary>
        /// Builds a title of the form "source - filterfile* - TextAnalysisTool.NET", for example
        /// "app.log - rules.xml* - TextAnalysisTool.NET" when the filters have unsaved changes, or
        /// "app.log - [No filter file] - TextAnalysisTool.NET" when no filter file is set.
        /// </summary>
        private void SetMainWindowTitle()
        {
            string filterFileNameShortened = null;
            if (!String.IsNullOrEmpty(m_filterFileName))
            {
                // Path.GetFileName can throw on a malformed path; in that case the name stays null
                // and is replaced below.
                try
                {
                    filterFileNameShortened = Path.GetFileName(m_filterFileName);
                }
                catch
                {
                    // Invalid path; ignore exception
                }
            }

            // Covers three cases: no filter file, a path that failed to parse, and a path that
            // ends in a separator, which gives an empty file name.
            if (String.IsNullOrEmpty(filterFileNameShortened))
            {
                filterFileNameShortened = "[No filter file]";
            }

            // Don't localize mainWindow title
            m_mainWindow.Text = String.Format("{0} - {1}{2} - {3}", m_lineSourceShort, filterFileNameShortened, FilterCollection.IsDirty ? "*" : "", "TextAnalysisTool.NET");
        }

        /// <summary>
        /// Load replaces every filter, Append adds to the current ones, and Save writes them out;
        /// Load and Append share the same parsing path.
        /// </summary>
        private enum FiltersFileOperations
        {
            Load        = 1,
            Append      = 2,
            Save        = 3,
        }

        /// <summary>
        /// Save writes the XML and then records the file name and clears the dirty flag. Load and
        /// Append first parse the whole file into a local list, and touch the filter collection
        /// only if every step succeeds. Any error is reported in a message box instead of being
        /// propagated to the caller.
        /// </summary>
        private void LoadOrSaveFilters(FiltersFileOperations op, string fileName)
        {
            if (FiltersFileOperations.Save == op) // Save
            {
                try
                {
                    // FileMode.Create truncates an existing file. FileShare.Read lets other
                    // programs read the file while it is being written.
                    using (TextWriter textWriter = new StreamWriter(File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8))
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
                    {
                        xmlWriter.Formatting = Formatting.Indented;
                        // The true argument writes standalone="yes" in the XML declaration.
                        xmlWriter.WriteStartDocument(true);
                        // Don't localize this text
                        xmlWriter.WriteStartElement("TextAnalysisTool.NET");
                        // On load, the version attribute only has to be present; its value is
                        // never compared.
                        xmlWriter.WriteAttributeString("version", ReleaseVersionString);
                        // Written as Boolean.ToString, so "True" or "False", which matches the
                        // Boolean.Parse call on load.
                        xmlWriter.WriteAttributeString("showOnlyFilteredLines", m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines.ToString());
                        xmlWriter.WriteStartElement("filters");
                        foreach (Filter filter in m_filterCollection.Filters)
                        {
                            xmlWriter.WriteStartElement("filter");
                            xmlWriter.WriteAttributeString("enabled", filter.Enabled ? "y" : "n");
                            xmlWriter.WriteAttributeString("excluding", filter.Excluding ? "y" : "n");
                            // A null description is written as an empty attribute, so loading
                            // always yields a non-null string.
                            xmlWriter.WriteAttributeString("description", null != filter.Description ? filter.Description : String.Empty);
                            // Empty colors are left out entirely; on load, a missing attribute
                            // leaves the color as Color.Empty, so the round trip keeps "no color".
                            if (Color.Empty != filter.ForegroundColor)
                            {
                                xmlWriter.WriteAttributeString("foreColor", filter.ForegroundColor.ToRgbString());
                            }
                            if (Color.Empty != filter.BackgroundColor)
                            {
                                xmlWriter.WriteAttributeString("backColor", filter.BackgroundColor.ToRgbString());
                            }

                            // Each filter type adds its own attributes, and the type attribute
                            // decides which constructor the loader will use.
                            if (filter is MatchesTextFilter)
                            {
                                MatchesTextFilter mtFilter = (MatchesTextFilter)filter;
                                xmlWriter.WriteAttributeString("type", "matches_text");
                                xmlWriter.WriteAttributeString("case_sensitive", mtFilter.CaseSensitive ? "y" : "n");
                                xmlWriter.WriteAttributeString("regex", mtFilter.RegularExpression ? "y" : "n");
                                xmlWriter.WriteAttributeString("text", mtFilter.Text);
                            }
                            else if (filter is MarkedFilter)
                            {
                                MarkedFilter markedFilter = (MarkedFilter)filter;
                                xmlWriter.WriteAttributeString("type", "marked");
                                // The in-memory marker runs from 0 to 7 but is written as 1 to 8;
                                // for example, marker 2 is saved as "3".
                                xmlWriter.WriteAttributeString("marker", (markedFilter.Marker + 1).ToString(CultureInfo.CurrentCulture));
                            }
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                    }
                    // Reached only after the writer's using blocks have completed, so a failed
                    // write neither renames the filter file nor clears the dirty flag.
                    FilterFileName = fileName;
                    FilterCollection.ClearDirtyFlag();
                }
                catch (Exception e)
                {
                    ShowMessageBox("An error occurred while attempting to write the file: {0}.", e, MessageBoxIcon.Stop);
                }
            }
            else
            {
                try
                {
                    // Filters are collected here rather than added directly, so that a parse error
                    // halfway through leaves the collection untouched.
                    ArrayList filters = new ArrayList();
                    bool showOnlyFilteredLinesSpecified = false;
                    bool showOnlyFilteredLinesValue = false;
                    bool badFilterDetected = false;

                    // ReaderWriterShare.ShareReadWrite is probably irrelevant when loading, as outside apps are unlikely to have a write-lock on a saved filter file
                    using (TextReader textReader = new StreamReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    using (XmlTextReader xmlReader = new XmlTextReader(textReader))
                    {
                        // With no resolver, external entities and DTDs are not fetched while
                        // parsing.
                        xmlReader.XmlResolver = null;
                        XmlDocument xmlDoc = new XmlDocument();
                        // Malformed XML throws XmlException here, which the catch block reports as
                        // an invalid filter file.
                        xmlDoc.Load(xmlReader);

                        // Don't localize this text
                        ToolBox.Utility.ThrowExceptionIf("TextAnalysisTool.NET" != xmlDoc.DocumentElement.Name, null, typeof(ApplicationException));
                        // ThrowExceptionIf raises ApplicationException for a wrong root name or a
                        // missing version; the catch block maps both to the "not a valid filter
                        // file" message.
                        ToolBox.Utility.ThrowExceptionIf(null == xmlDoc.DocumentElement.Attributes.GetNamedItem("version"), null, typeof(ApplicationException));

                        XmlNode showOnlyFilteredLinesValueNode = xmlDoc.DocumentElement.Attributes.GetNamedItem("showOnlyFilteredLines");
                        if (null != showOnlyFilteredLinesValueNode)
                        {
                            showOnlyFilteredLinesSpecified = true;
                            // Any value other than "True" or "False", in any letter case, throws
                            // FormatException, which fails the whole load.
                            showOnlyFilteredLinesValue = Boolean.Parse(showOnlyFilteredLinesValueNode.Value);
                        }

                        // Don't localize this text
                        XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes("filters");
                        // Exactly one "filters" element is required; zero or two reject the file.
                        ToolBox.Utility.ThrowExceptionIf(1 != nodeList.Count, null, typeof(ApplicationException));

                        // Don't localize this text
                        string selectNodePath = String.Format("{0}[@{1} and @{2} and @{3}]", "filter", "type", "enabled", "excluding");
                        // The XPath predicate keeps only filter elements that have type, enabled
                        // and excluding attributes; others are skipped without being reported.
                        foreach (XmlNode filterNode in nodeList[0].SelectNodes(selectNodePath))
                        {
                            XmlAttributeCollection attributes = filterNode.Attributes;

                            // Don't localize this text
                            bool enabled = attributes.GetNamedItem("enabled").Value.FromYNToBool();
                            bool excluding = attributes.GetNamedItem("excluding").Value.FromYNToBool();
                            Color foregroundColor = Color.Empty;
                            Color backgroundColor = Color.Empty;
                            string description = String.Empty;

                            // Don't localize this text
                            XmlNode foreColorNode = attributes.GetNamedItem("foreColor");
                            // Don't localize this text
                            XmlNode colorNode = attributes.GetNamedItem("color");
                            XmlNode foreground = null;
                            // It's ok if foreground ends up being null, because we can't test for foregroundColor null-Empty-ness here that easily
                            foreground = (null != foreColorNode) ? foreColorNode : colorNode;
                            // The "color" attribute is read only when "foreColor" is absent, so
                            // older files that used "color" still load their foreground.
                            if (null != foreground)
                            {
                                // Ugh. Opaque enough to want to refactor this to some deeper function in the class libraries
                                foregroundColor = Color.FromArgb(Convert.ToInt32(foreground.Value, 16) | unchecked((int)0xFF000000));
                            }

                            // Don't localize this text
                            XmlNode backColorNode = attributes.GetNamedItem("backColor");
                            if (null != backColorNode)
                            {
                                // The attribute is parsed as hexadecimal and OR-ed with an opaque
                                // alpha byte, so "FF0000" becomes 0xFFFF0000, opaque red. Text
                                // that is not hex throws FormatException, and values above the int
                                // range throw OverflowException.
                                backgroundColor = Color.FromArgb(Convert.ToInt32(backColorNode.Value, 16) | unchecked((int)0xFF000000));
                            }

                            // Don't localize this text
                            XmlNode descriptionNode = attributes.GetNamedItem("description");
                            if (null != descriptionNode)
                            {
                                description = descriptionNode.Value;
                            }


                            // Don't localize this text
                            string type = attributes.GetNamedItem("type").Value;
                            // Type names are compared by exact, case-sensitive equality.
                            if ("matches_text" == type)
                            {
                                // Don't localize this text
                                XmlNode caseSensitiveNode = attributes.GetNamedItem("case_sensitive");
                                XmlNode regexNode = attributes.GetNamedItem("regex");
                                XmlNode textNode = attributes.GetNamedItem("text");
                                // A matches_text filter must have all three of its attributes; if
                                // any is missing, the whole file is rejected, not just this
                                // filter.
                                ToolBox.Utility.ThrowExceptionIf(null == caseSensitiveNode || null == regexNode || null == textNode, null, typeof(ApplicationException));

                                bool caseSensitive = caseSensitiveNode.Value.FromYNToBool();
                                bool regularExpression = regexNode.Value.FromYNToBool();
                                string text = textNode.Value;

                                // An empty search text is rejected, since it would match every
                                // line.
                                ToolBox.Utility.ThrowExceptionIf(0 == text.Length, null, typeof(ApplicationException));

                                filters.Add(new MatchesTextFilter(enabled, excluding, foregroundColor, backgroundColor, text, caseSensitive, regularExpression, description));
                            }
                            else if ("marked" == type)
                            {
                                // Don't localize this text
                                XmlNode markerNode = attributes.GetNamedItem("marker");
                                ToolBox.Utility.ThrowExceptionIf(null == markerNode, null, typeof(ApplicationException));

                                // File-based markers are (1..8), but the filter code internaly tracks 0..7
                                int marker = Int32.Parse(markerNode.Value, CultureInfo.CurrentCulture) - 1;

                                // After subtracting one, values outside 0 to 7 are rejected; for
                                // example, a file marker of "9" gives 8, which throws.
                                ToolBox.Utility.ThrowExceptionIf(marker < 0 || marker >= 8, null, typeof(ApplicationException));

                                filters.Add(new MarkedFilter(enabled, excluding, foregroundColor, backgroundColor, marker, description));
                            }
                            else
                            {
                                // An unknown type only sets a flag. The other filters still load,
                                // and the user gets a single informational message afterwards.
                                badFilterDetected = true;
                            }
                        }
                    }

                    // Shown before the collection changes, but without stopping the load.
                    if (true == badFilterDetected)
                    {
                        ShowMessageBox("One or more filter types were unrecognized and have not been loaded.", MessageBoxIcon.Information);
                    }

                    if (FiltersFileOperations.Load == op)
                    {
                        // A full replace counts as a clean state, so the dirty flag is cleared.
                        // Append does not clear it, because the merged set differs from anything
                        // on disk.
                        m_filterCollection.ReplaceAll(filters);
                        FilterCollection.ClearDirtyFlag();
                    }
                    else
                    {
                        m_filterCollection.AddRange(filters);
                    }

                    // The display mode changes only when the file explicitly specifies it;
                    // otherwise the current setting is kept.
                    if (true == showOnlyFilteredLinesSpecified)
                    {
                        m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines = showOnlyFilteredLinesValue;
                    }
                    // Append mode also takes the appended file's name as the current filter file.
                    FilterFileName = fileName;
                }
                catch (Exception e)
                {
                    // Format-related exceptions give a fixed "not a valid filter file" text; I/O
                    // and other errors show the framework's own message.
                    string details;
                    // Don't localize
                    if (e is ApplicationException || e is XmlException || e is FormatException || e is OverflowException || e is ArgumentOutOfRangeException)
                    {
                        details = String.Format("The file is not a valid {0} filter file.", "TextAnalysisTool.NET");
                    }
                    else
                    {
                        details = e.Message;
                    }
                    // The shortened path fills the {0} and the details follow on a new line, for
                    // example "An error occurred while attempting to read the file: rules.xml."
                    // followed by the reason.
                    ShowMessageBox("An error occurred while attempting to read the file: {0}.", fileName.ShortenPath(MaxPathShownInError), details, MessageBoxIcon.Stop);
                    // A failed Load removes every filter; a failed Append keeps the ones present
                    // before it, since parsed filters are only applied after the whole file succeeds.
                    if (FiltersFileOperations.Load == op)
                    {
                        m_filterCollection.RemoveAll();
                    }
                }
            }
        }

        public void SaveFiltersToFile(string fileName)
        {
            LoadOrSaveFilters(FiltersFileOperations.Save, fileName);
        }

        /// <summary>
        /// By default the file replaces the current filters; passing false appends, which is how
        /// the /filters switch adds each file in turn.
        /// </summary>
        public void LoadFiltersFromFile(string fileName, bool replaceFilters = true)
        {
            FiltersFileOperations op = replaceFilters ? FiltersFileOperations.Load : FiltersFileOperations.Append;
            LoadOrSaveFilters(op, fileName);
        }

        /// <summary>
        /// Writes whatever the list box outputs as UTF-8, overwriting any existing file, with the
        /// wait cursor shown during the write.
        /// </summary>
        public void SaveCurrentLinesToFile(string fileName)
        {
            Cursor originalApplicationCursor = m_mainWindow.Cursor;
            try
            {
                m_mainWindow.Cursor = Cursors.WaitCursor;

                // ReaderWriterShare.Read is necessary if writing to a file that is open for viewing in another app
                using (TextWriter textWriter = new StreamWriter(File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8))
                {
                    // The list box decides which lines are written; this method only supplies the
                    // stream.
                    m_lineCollectionDisplay.ListBox.OutputLinesToStream(textWriter);
                }
            }
            catch (Exception e)
            {
                ShowMessageBox("An error occurred while attempting to write the file: {0}.", e, MessageBoxIcon.Stop);
            }
            finally
            {
                m_mainWindow.Cursor = originalApplicationCursor;
            }
        }

        /// <summary>
        /// Puts the selected lines on the clipboard in two formats, so that rich editors can paste
        /// the HTML and plain editors the text.
        /// </summary>
        public void CopySelectedLinesToClipboard()
        {
            try
            {
                DataObject dataObject = new DataObject();

                // The true argument requests the HTML-ready form of the selection, which is then
                // wrapped in the CF_HTML header by ConvertToHtmlClipboardFormat.
                dataObject.SetData(DataFormats.Html, ConvertToHtmlClipboardFormat(m_lineCollectionDisplay.ListBox.GetSelectedLinesAsString(true)));
                // The false autoConvert argument stops the framework from adding other text
                // formats derived from this one.
                dataObject.SetData(DataFormats.UnicodeText, false, m_lineCollectionDisplay.ListBox.GetSelectedLinesAsString(false));

                // The true argument keeps the data on the clipboard after the application exits.
                // Only ExternalException, which the clipboard raises when another process holds
                // it, is caught here.
                Clipboard.SetDataObject(dataObject, true);
            }
            catch (ExternalException e)
            {
                ShowMessageBox("An error occurred while attempting to exchange data with the clipboard: {0}.", e, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Builds a CF_HTML payload: a header that gives byte offsets, an HTML leader, the
        /// fragment, and a trailer. All offsets count UTF-8 bytes from the start of the header. The
        /// header template is 88 characters, and formatting adds 12, so it is 100 bytes. That makes
        /// StartHTML 100 and StartFragment 136, after the 36-byte leader. For a 5-byte fragment,
        /// EndFragment is 141, and EndHTML is 176 after the 35-byte trailer.
        /// </summary>
        private static MemoryStream ConvertToHtmlClipboardFormat(string s)
        {
            byte[] b2 = Encoding.UTF8.GetBytes(s);

            // See http://msdn.microsoft.com/en-us/library/aa767917(VS.85).aspx
            string format = "Version:1.0\nStartHTML:{0:d10}\nEndHTML:{1:d10}\nStartFragment:{2:d10}\nEndFragment:{3:d10}\n";
            // Each of the four "{n:d10}" placeholders grows by 3 characters once formatted
            int count = 12;
            // Leader and trailer are ASCII only, so their character counts equal their UTF-8 byte
            // counts, which the offset arithmetic relies on.
            string leader = "<html>\n<body>\n<!--StartFragment -->\n";
            string trailer = "<!--EndFragment -->\n</body>\n</html>";

            // Formatting with d10 zero-pads every number to exactly ten digits, so the header
            // length is known before the offsets are filled in.
            int formatLengthBytes = format.Length + count;
            int startHTML = formatLengthBytes;
            // b2.Length is used rather than s.Length, because non-ASCII characters take several
            // bytes in UTF-8.
            int endHTML = startHTML + leader.Length + b2.Length + trailer.Length;
            int startFragment = startHTML + leader.Length;
            int endFragment = startFragment + b2.Length;

            string clipboardHeaderString = String.Format(format, startHTML, endHTML, startFragment, endFragment);

            // These byte arrays are written in exactly the order the offsets assume: header,
            // leader, fragment, trailer.
            byte[][] bytes = new byte[][]{
                                            Encoding.UTF8.GetBytes(clipboardHeaderString),
                                            Encoding.UTF8.GetBytes(leader),
                                            b2,
                                            Encoding.UTF8.GetBytes(trailer)
                                        };

            // Clipboard format for HTML wants UTF-8 encoding
            int totalLengthBytes = 0;
            foreach (byte[] bytesToAdd in bytes)
            {
                totalLengthBytes += bytesToAdd.Length;
            }
            // Presizing to the total length avoids growing the buffer. The stream's position ends
            // up at the end after writing.
            MemoryStream retval = new MemoryStream(totalLengthBytes);

            foreach (byte[] bytesToWrite in bytes)
            {
                retval.Write(bytesToWrite, 0, bytesToWrite.Length);
            }

            return retval;
        }

        /// <summary>
        /// The dialog is seeded with the selected line's text. On OK, the dialog's filter becomes
        /// the stored find filter and the first search runs at once, in the direction chosen in the
        /// dialog.
        /// </summary>
        public void ShowFindDialog(bool findReverse)
        {
            using (FindDialog findDialog = new FindDialog(m_lineCollectionDisplay.ListBox.GetSelectedLineText(), findReverse))
            {
                if (DialogResult.OK == findDialog.ShowDialog(m_mainWindow))
                {
                    m_findFilter = findDialog.FilterObject;
                    // Prepares the filter for matching before FindNextMatch uses it; later repeat
                    // searches reuse the already-prepared filter.
                    m_findFilter.InitializeAccepts();
                    FindNextMatch(findDialog.Reverse);
                }
            }
        }

        /// <summary>
        /// Callers are expected to check FindNextMatchPossible first, because m_findFilter is null
        /// until a find dialog has been confirmed.
        /// </summary>
        public void FindNextMatch(bool reverse)
        {
            m_lineCollectionDisplay.ListBox.FindNextMatch(m_findFilter, reverse);
        }

        public bool FindNextMatchPossible
        {
            get
            {
                return null != m_findFilter;
            }
        }

        /// <summary>
        /// Packs the channels as 0x00BBGGRR, the order the color dialog's custom colors use; for
        /// example, pure red (255, 0, 0) becomes 0x0000FF, which is 255.
        /// </summary>
        private int ArgbToColorDialogInt(Color color)
        {
            return color.B << 16 | color.G << 8 | color.R; 
        }

        /// <summary>
        /// Passed to FilterDialog as a delegate so its color pickers can offer the colors already
        /// used by existing filters. The true argument selects background colors and false selects
        /// foreground colors.
        /// </summary>
        private int[] GetCustomColors(bool backgroundColors)
        {
            List<int> colors = new List<int>();

            foreach (Filter filter in m_filterCollection.Filters)
            {
                Color filterColor = backgroundColors ? filter.BackgroundColor : filter.ForegroundColor;
                // Named system colors are skipped; the remaining colors are converted and added
                // once each, in filter order.
                if (!filterColor.IsKnownColor)
                {
                    int color = ArgbToColorDialogInt(filterColor);
                    if (!colors.Contains(color))
                    {
                        colors.Add(color);
                    }
                }
            }

            return colors.ToArray();
        }

        public void ShowAddFilterDialog()
        {
            // The selected line's text pre-fills a new filter; a null filter argument tells the
            // dialog to create one rather than edit.
            using (FilterDialog filterDialog = new FilterDialog(m_lineCollectionDisplay.ListBox.GetSelectedLineText(), null, this.GetCustomColors))
            {
                if (DialogResult.OK == filterDialog.ShowDialog(m_mainWindow))
                {
                    m_filterCollection.Add(filterDialog.FilterObject);
                }
            }
        }

        /// <summary>
        /// On OK, the edited filter object is swapped in place of the original in the collection;
        /// on cancel, nothing changes.
        /// </summary>
        public void ShowEditFilterDialog(Filter editFilter)
        {
            using (FilterDialog filterDialog = new FilterDialog(null, editFilter, this.GetCustomColors))
            {
                if (DialogResult.OK == filterDialog.ShowDialog(m_mainWindow))
                {
                    m_filterCollection.Replace(editFilter, filterDialog.FilterObject);
                }
            }
        }

        public void ShowAboutDialog()
        {
            using (AboutDialog aboutDialog = new AboutDialog(ReleaseVersionString))
            {
                aboutDialog.ShowDialog(m_mainWindow);
            }
        }

        /// <summary>
        /// True only when the current collection holds at least one line; after a failed load it is
        /// false.
        /// </summary>
        public bool LinesLoaded
        {
            get
            {
                return 0 != m_lineCollection.Count;
            }
        }

        public bool LinesVisible
        {
            get
            {
                return m_lineCollectionDisplay.ListBox.LinesVisible;
            }
        }

        public int NumberLinesLoaded
        {
            get
            {
                return m_lineCollection.Count;
            }
        }

        public int NumberLinesSelected
        {
            get
            {
                return m_lineCollectionDisplay.ListBox.NumberLinesSelected;
            }
        }

        /// <summary>
        /// Counts the lines the last filtering pass accepted, so the value is current only after
        /// FilterAndDisplayLines has run.
        /// </summary>
        public int NumberLinesFiltered
        {
            get
            {
                return m_filterCollection.FilteredLines.Count;
            }
        }

        public bool FiltersPresent
        {
            get
            {
                return 0 != m_filterCollection.Filters.Count;
            }
        }

        /// <summary>
        /// Both the lines and the filtered-line collection are refreshed, so lengths stay
        /// consistent between the full view and the filtered view.
        /// </summary>
        public void UpdateLinesLength()
        {
            m_lineCollection.RefreshLinesLength();
            m_filterCollection.RefreshLinesLength();
        }

        /// <summary>
        /// Used after the line set changes. It always refreshes the filter display and also updates
        /// the total and selection counts in the status bar, which FiltersChanged does not.
        /// </summary>
        public void LinesChanged()
        {
            FilterAndDisplayLines(true);
            m_mainWindow.SetStatusTotalLines();
            m_mainWindow.SetStatusSelection();
        }

        /// <summary>
        /// The caller decides whether the filter list needs redrawing; the lines are always
        /// re-filtered and redrawn.
        /// </summary>
        public void FiltersChanged(bool updateFilterDisplay)
        {
            FilterAndDisplayLines(updateFilterDisplay);
        }

        /// <summary>
        /// Re-runs all filters over the current lines, optionally redraws the filter list, then
        /// hands the lines and the filtered set to the list box and updates the filtered-count
        /// status.
        /// </summary>
        private void FilterAndDisplayLines(bool updateFilterDisplay)
        {
            Cursor originalApplicationCursor = m_mainWindow.Cursor;
            try
            {
                m_mainWindow.Cursor = Cursors.WaitCursor;

                try
                {
                    // Redraw is suspended only while filtering, and the nested finally resumes it
                    // even if FilterLines throws, so the window is never left frozen.
                    m_mainWindow.SuspendRedraw();
                    m_filterCollection.FilterLines(m_lineCollection);
                }
                finally
                {
                    m_mainWindow.ResumeRedraw();
                }

                if (updateFilterDisplay)
                {
                    m_filterCollectionDisplay.UpdateDisplay();
                }

                // Runs after filtering so the list box sees the newly filtered set.
                m_lineCollectionDisplay.ListBox.DisplayLines(m_lineCollection, m_filterCollection.FilteredLines, false);
                m_mainWindow.SetStatusFilteredLines();
            }
            finally
            {
                m_mainWindow.Cursor = originalApplicationCursor;
            }
        }

        /// <summary>
        /// Handles the arguments in order, then refreshes if nothing was loaded, goes to the
        /// requested line, clears the dirty flag, updates the recent-file menus and starts the
        /// message loop, which blocks until the main window closes.
        /// </summary>
        public void Run(string[] args)
        {
            bool lineFileLoaded = false;
            bool filterFileLoaded = false;
            bool configFileLoaded = false;

            // Initializes to zero (which then later means "not specified")
            int lineNumberToGoTo = 0;

            // A switch starts with / or - and takes an optional ":value"; for example, "-Line:42"
            // gives option "line" and value "42". Any argument that does not match the pattern is
            // treated as a file of lines.
            if (0 != args.Length)
            {
                Regex argRegex = new Regex(@"^[/-](?<option>\w+)(:(?<value>.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (string arg in args)
                {
                    Match match = argRegex.Match(arg);
                    if (match.Success)
                    {
                        // Switch names are lowercased, so /FILTERS and /filters behave alike,
                        // while values keep their case.
                        string option = match.Result("${option}").ToLower();
                        string value = match.Result("${value}");
                        // A known switch given without a value falls through to the
                        // unrecognized-argument message.
                        if (option.Equals("filters") && !String.IsNullOrEmpty(value))
                        {
                            // Each /filters switch appends, so several filter files accumulate in
                            // command-line order.
                            LoadFiltersFromFile(value, false);
                            filterFileLoaded = true;
                        }
                        else if (option.Equals("config") && !String.IsNullOrEmpty(value))
                        {
                            // Only the first /config is imported; later ones produce a warning
                            // naming the ignored file.
                            if (false == configFileLoaded)
                            {
                                OptionsBehaviorProperties behaviorProperties = new OptionsBehaviorProperties();
                                if (Settings.ImportConfiguration(value, behaviorProperties))
                                {
                                    m_mainWindow.UpdateSettingsChanged(behaviorProperties);
                                }
                                configFileLoaded = true;
                            }
                            else
                            {
                                TextAnalysisTool.ShowMessageBox("A /Config flag has already been supplied on the command line. Ignoring file: {0}.", value, MessageBoxIcon.Warning);
                            }
                        }
                        else if (option.Equals("line") && !String.IsNullOrEmpty(value))
                        {
                            // A parse failure makes TryParse store zero, and zero or negative
                            // values also warn. Both leave a value that is not positive, so the
                            // jump below is skipped.
                            if (!Int32.TryParse(value, out lineNumberToGoTo) || 0 >= lineNumberToGoTo)
                            {
                                TextAnalysisTool.ShowMessageBox("The value of the /Line command line argument could not be parsed into a positive integer. Ignoring.", MessageBoxIcon.Warning);
                            }
                        }
                        else
                        {
                            ShowMessageBox("The following command line argument is not recognized and will be ignored: {0}.", arg, MessageBoxIcon.Stop);
                        }
                    }
                    else if (false == lineFileLoaded)
                    {
                        // Only the first plain argument is loaded; any later plain arguments are
                        // ignored without a message.
                        LoadLinesFromFile(arg);
                        lineFileLoaded = true;
                    }
                }
            }

            // A file load or filter load has already triggered a refresh; otherwise this call
            // draws the initial empty view and fills the status bar.
            if (false == lineFileLoaded && false == filterFileLoaded)
            {
                LinesChanged();
            }

            if (true == lineFileLoaded && 0 < lineNumberToGoTo)
            {
                m_lineCollectionDisplay.ListBox.SelectLineNumber(Math.Min(lineNumberToGoTo, m_lineCollection.Count));
            }

            // Clears the dirty flag so that filters appended from the command line do not mark the
            // title as unsaved at startup.
            m_filterCollection.ClearDirtyFlag();
            m_mainWindow.UpdateRecentFilesMenus();
            m_mainWindow.UpdateRecentFilterFilesMenus();

            Application.Run(m_mainWindow);
        }

        /// <summary>
        /// Every overload uses the application name as the caption and shows only an OK button,
        /// except the overload that takes explicit buttons and returns the result.
        /// </summary>
        public static void ShowMessageBox(string message, MessageBoxIcon icon)
        {
            MessageBox.Show(message, "TextAnalysisTool.NET", MessageBoxButtons.OK, icon);
        }

        public static DialogResult ShowMessageBox(string message, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            return MessageBox.Show(message, "TextAnalysisTool.NET", buttons, icon);
        }

        /// <summary>
        /// The details string fills the {0} placeholder in the message.
        /// </summary>
        public static void ShowMessageBox(string message, string details, MessageBoxIcon icon)
        {
            ShowMessageBox(String.Format(message, details), icon);
        }

        /// <summary>
        /// The parameter fills {0} and the details text follows on its own line.
        /// </summary>
        public static void ShowMessageBox(string message, string parameter, string details, MessageBoxIcon icon)
        {
            ShowMessageBox(String.Format(message, parameter) + "\n" + details, icon);
        }

        /// <summary>
        /// Uses only the exception's Message, without its type or stack trace.
        /// </summary>
        public static void ShowMessageBox(string message, Exception e, MessageBoxIcon icon)
        {
            ShowMessageBox(message, e.Message, icon);
        }

        // Catches all unhandled exceptions and terminates (Windows Forms doesn't ordinarily do this)
        private static void UnhandledException(Exception e)
        {
            // Everything runs inside a try block so that a failure while showing the message
            // cannot raise yet another unhandled exception.
            try
            {
                string s;
                // Special case message for security error, otherwise standard message
                if (e is SecurityException)
                {
                    s = "Sorry, a system security exception has occurred and the application is about to terminate!\n\nThe most common cause of this problem is attempting to run the application from a network share (by default the .NET Framework does not allow this).  Please copy the executable to your machine and try again.  If the error persists, please report this problem.";
                }
                else
                {
                    // The general message includes the assembly's full name, the release string
                    // and the full exception text, so a report contains a stack trace.
                    s = String.Format("Sorry, an unhandled exception has occurred and the application is about to terminate!\n\nPlease report this problem and include the following details:\n\n{0} - {1}\n{2}", Assembly.GetExecutingAssembly().FullName, ReleaseVersionString, e.ToString());
                }

                // Display the message -- remember that MessageBox doesn't seem to work during some exceptions.

                ShowMessageBox(s, MessageBoxIcon.Stop);

                // Exit the application by closing the open forms.
                // The application will effectively hang if the unhandled exception occurred on a thread that isn't the main GUI thread and a MessageBox was shown.
                Application.Exit();
            }
            catch (Exception)
            {
                // During severe exceptions, MessageBox will probably throw a new exception.  In that case, do nothing, as before.
            }
        }

        // Receives notifications of unhandled exceptions in the current AppDomain
        private static void AddUnhandledExceptionHandler()
        {
            // Covers exceptions from any thread of the application domain, not just the UI thread,
            // which Application.ThreadException handles.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        // This variant handles unhandled exceptions raised in the AppDomain
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so the as-cast gives null when a non-Exception
            // object was thrown.
            UnhandledException(e.ExceptionObject as Exception);
        }

        // This variant handles unhandled exceptions raised on the Windows Forms UI thread
        private static void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            // Handling this event stops Windows Forms from showing its own continue-or-quit
            // exception dialog.
            UnhandledException(t.Exception);
        }

        // This progam uses days since 2000-01-01 as the build number of its version.  This decodes that number to provide the release date.
        public static string ReleaseVersionString
        {
            get
            {
                // The result is formatted with the invariant culture, so the string looks the same
                // under every locale.
                int daysSince2000 = Assembly.GetExecutingAssembly().GetName().Version.Build;
                DateTime releaseDate = new DateTime(2000, 1, 1).AddDays(daysSince2000);
                return releaseDate.ToString(@"yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
        }

        // Creates a font scaled by the zoom percentage; falls back to the given default font, or to the default font family
        public static Font SafeCreateFont(string fontFamily, float size, int zoomPercent = 100, Font defaultFont = null)
        {
            // Starting from the default means that a failed construction returns the caller's font
            // unchanged.
            Font retval = defaultFont;
            try
            {
                // The point size is scaled linearly, so 9 points at a zoom of 150 becomes 13.5
                // points.
                retval = new Font(fontFamily, size * (zoomPercent / 100F));
            }
            // Attempt to retain the inherited font (which is likely the default font) if it's not possible to create a new one
            catch
            {
                if (null == retval)
                {
                    // A 10-point font in the default family is used only when creation failed and
                    // no default font was given.
                    retval = new Font(Settings.DefaultFontFamily, 10F);
                }
            }

            return retval;
        }

        /// <summary>
        /// Makes repeated Dispose calls do nothing after the first.
        /// </summary>
        bool m_disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the three owned UI objects are disposed. The line and filter collections are left
        /// to the garbage collector.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }

            if (disposing)
            {
                m_lineCollectionDisplay.Dispose();
                m_filterCollectionDisplay.Dispose();
                m_mainWindow.Dispose();
            }

            m_disposed = true;
        }

        /// <summary>
        /// Windows Forms, the clipboard and drag-and-drop need a single-threaded apartment on the
        /// UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Both handlers are installed before any settings or UI code runs, so failures
                // during startup also reach UnhandledException.
                AddUnhandledExceptionHandler();
                Application.ThreadException += OnThreadException;
                Application.EnableVisualStyles();

                Settings.Load();

                // Run returns only after the main window closes; settings are saved after that.
                new TextAnalysisTool().Run(args);

                Settings.Save();
            }
            catch (Exception e)
            {
                // Anything that escapes to here, including errors from Settings.Load or
                // Settings.Save, takes the same reporting path as other unhandled exceptions.
                UnhandledException(e);
            }
        }
    }
}
