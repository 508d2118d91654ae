/*
 * Acts as the controller of a text-filtering desktop tool: it owns the loaded lines, the filter
 * set, their two displays and the main window, and keeps them in step. Lines come from a file
 * (which a plug-in may read), the clipboard, dropped text or an embedded resource. Each load and
 * each filter change ends in FilterAndDisplayLines, which reapplies the filters and redraws the
 * line view. Filters are saved to and loaded from an XML file. Run loads plug-ins, applies the
 * command-line arguments and starts the message loop, while Main hooks the exception handlers and
 * loads and saves the settings around Run. XmlColor wraps Color so it can be written as XML text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace TextAnalysisTool.NET
{
	internal sealed class CTextAnalysisTool : IDisposable
	{
		/// <summary>
		/// Not readonly because each load replaces the whole collection; the current instance is
		/// handed to the list box on every FilterAndDisplayLines call.
		/// </summary>
		private LineCollection m_lineCollection;

		private readonly LineCollectionDisplay m_lineCollectionDisplay;

		private readonly FilterCollection m_filterCollection;

		private readonly FilterCollectionDisplay m_filterCollectionDisplay;

		private readonly MainWindow m_mainWindow;

		// loaded lines
		private LoadSource m_loadSource;
		/// <summary>
		/// The long form is the full file path or a fixed label; the short form is the bare file
		/// name or the same label. GetLoadSourceNames decides which one the title shows.
		/// </summary>
		private string m_lineSourceLong;
		private string m_lineSourceShort;

		// filters
		private string m_currentFileName;
		/// <summary>
		/// Assigned through the FilterFileName setter so that the window title refreshes whenever
		/// it changes.
		/// </summary>
		private string m_filterFileName;

		// finding
		private Filter m_findFilter;

		// plug-ins
		private readonly ArrayList m_plugins;

		/// <summary>
		/// Load replaces the current filters, Append adds to them, and Save writes them out.
		/// Numbering starts at 1, so the default value 0 matches no operation.
		/// </summary>
		private enum FiltersFileOperations
		{
			Load = 1,
			Append,
			Save
		}

		/// <summary>
		/// None means no lines are available. Only File gets a settings-dependent display name in
		/// the title; every other source shows its stored label unchanged.
		/// </summary>
		private enum LoadSource
		{
			None = 0,
			File,
			Clipboard,
			DragDropText,
			ResourceStream
		}

		// Max length of filenames/paths to show in error messages
		public const int MaxPathShownInError = 50;

		// Max length of filenames/paths to show in menus
		public const int MaxPathShownInMenus = 70;

		/// <summary>
		/// Construction order matters. Both collections and displays must exist before MainWindow
		/// and UpdateUIFonts use them. SetCurrentEncoding does not reload anything here, because
		/// m_currentFileName is still null.
		/// </summary>
		public CTextAnalysisTool()
		{
			m_lineCollection = new LineCollection();
			m_lineCollectionDisplay = new LineCollectionDisplay(this);

			m_filterCollection = new FilterCollection(this);
			// Keeps the title's dirty marker in step with edits made to the filters.
			m_filterCollection.DirtyStatusChanged +=
				filterCollection_DirtyStatusChanged;
			m_filterCollectionDisplay = new FilterCollectionDisplay(this, m_filterCollection, m_lineCollectionDisplay);

			m_mainWindow = new MainWindow(this, m_lineCollectionDisplay, m_filterCollectionDisplay);

			m_loadSource = LoadSource.None;
			m_lineSourceLong = Resource.StatusNoFileLoaded;
			m_lineSourceShort = Resource.StatusNoFileLoaded;

			// Initialize UI fonts to that set in settings.
			UpdateUIFonts(Settings.FontSize, Settings.ZoomPercent);

			// Initialize reader encoding to default
			SetCurrentEncoding(Settings.DefaultEncodingIsSystemDefault ? null : Settings.DefaultEncodingName);

			m_plugins = new ArrayList();
			SetMainWindowTitle();
		}

		private void filterCollection_DirtyStatusChanged(object sender, DirtyStatusChangedEventArgs e)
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

		public IList Plugins
		{
			get
			{
				return ArrayList.ReadOnly(m_plugins);
			}
		}

		/// <summary>
		/// For RetainPathEnd with a display length of 10, the path "logs\app\server.log" (19 chars)
		/// keeps its last 10 chars and gets a prefix, giving "...server.log". A path no longer than
		/// the limit gets no prefix. Any other style returns the bare fileName.
		/// </summary>
		private string GetDisplayedFileName(string fileFullPath, string fileName)
		{
			string s = fileName;
			if (Settings.FileNameDisplayStyle == FileNameDisplayStyle.FullPath)
			{
				s = fileFullPath;
			}
			else if (Settings.FileNameDisplayStyle == FileNameDisplayStyle.RetainPathEnd)
			{
				int len = Math.Min(fileFullPath.Length, Settings.FileNameDisplayLength);
				s = fileFullPath.Substring(fileFullPath.Length - len);
				if (len < fileFullPath.Length)
				{
					s = "..." + s;
				}
			}
			else if (Settings.FileNameDisplayStyle == FileNameDisplayStyle.RetainPathRootAndEnd)
			{
				s = StringExtensions.ShortenPath(fileFullPath, Settings.FileNameDisplayLength);
			}
			return s;
		}

		/// <summary>
		/// errorMessageFormat is updated as each stage begins, so the error box names the step that
		/// failed. If the load fails, the lines are cleared and the source reverts to None. The
		/// title refresh and LinesChanged run on both success and failure.
		/// </summary>
		private void LoadLines(LoadSource source, string data)
		{
			// Nulled first, so a failed load or a non-file load disables ReloadLines. It also
			// stops the SetCurrentEncoding calls below from triggering a reload of the previous
			// file.
			m_currentFileName = null;
			string errorMessageFormat = Resource.UnexpectedError;
			Cursor origCursor = m_mainWindow.Cursor;
			try
			{
				m_mainWindow.Cursor = Cursors.WaitCursor;

				switch (source)
				{
				case LoadSource.File:
					errorMessageFormat = Resource.FileOpenError;
					FileInfo fi = new FileInfo(data);
					string filePath = fi.FullName;
					m_loadSource = LoadSource.File;
					m_lineSourceLong = filePath;
					m_lineSourceShort = fi.Name;

					// Allow plug-ins to take over file reading (only one!)
					TextReader r = null;
					// Plug-ins are asked in list order (sorted in Run). The first one that
					// supports the path and returns a non-null reader wins.
					foreach (PluginWrapper pw in m_plugins)
					{
						// The plug-in name is filled in now, and "{0}" is put back so
						// ShowMessageBox can later insert the exception message.
						errorMessageFormat = String.Format(Resource.FileOpenErrorPlugin, pw.Name, "{0}");
						if (pw.IsFileTypeSupported(filePath))
						{
							r = pw.GetReaderForFile(filePath);
							if (r != null)
								break;
						}
					}
					if (r == null)
					{
						// No one has helped us out - just do it ourselves
						errorMessageFormat = Resource.FileOpenError;
						// FileShare.ReadWrite lets a file that another process still has open for
						// writing be read. Passing true lets a byte-order mark override
						// CurrentEncoding.
						r = new StreamReader(fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), CurrentEncoding,
						                     true);
					}

					// Read lines
					using (r)
					{
						// using (r) disposes whichever reader was chosen, whether it came from a
						// plug-in or was created here.
						m_lineCollection = new LineCollection(r);
					}

					// Successfully loaded -- now we can update our current file name
					m_currentFileName = filePath;
					break;
				case LoadSource.Clipboard:
					errorMessageFormat = Resource.ClipboardExchangeError;
					m_loadSource = LoadSource.Clipboard;
					m_lineSourceLong = Resource.Clipboard;
					m_lineSourceShort = Resource.Clipboard;
					try
					{
						// GetData returns null when no Unicode text is on the clipboard, and
						// StringReader rejects null with ArgumentNullException, which is turned
						// into the unsupported-format message.
						using (TextReader sr = new StringReader((string)Clipboard.GetData(DataFormats.UnicodeText)))
						{
							SetCurrentEncoding("utf-8");
							m_lineCollection = new LineCollection(sr);
						}
					}
					catch (ArgumentNullException)
					{
						throw new Exception(Resource.ClipboardDataUnsupportedFormat);
					}
					break;
				case LoadSource.DragDropText:
					errorMessageFormat = Resource.DragDropError;
					m_loadSource = LoadSource.DragDropText;
					m_lineSourceLong = Resource.DragDropText;
					m_lineSourceShort = Resource.DragDropText;
					using (TextReader sr = new StringReader(data))
					{
						SetCurrentEncoding("utf-8");
						m_lineCollection = new LineCollection(sr);
					}
					break;
				case LoadSource.ResourceStream:
					m_loadSource = LoadSource.ResourceStream;
					m_lineSourceLong = data;
					m_lineSourceShort = data;
					// No stage-specific message is set for resource streams, so any failure here
					// reports the generic unexpected-error text.
					using (TextReader sr = new StreamReader(Resource.GetStream(data)))
					{
						SetCurrentEncoding("utf-8");
						m_lineCollection = new LineCollection(sr);
					}
					break;
				}
				m_mainWindow.StatusMessage = Resource.LineSource + m_lineSourceLong;
			}
			catch (Exception e)
			{
				// The exception message fills the {0} placeholder in whichever format was current
				// when the failure happened.
				ShowMessageBox(errorMessageFormat, e, MessageBoxIcon.Error);
				m_lineCollection = new LineCollection(); // clear lines
				m_mainWindow.StatusMessage = Resource.StatusNoFileLoaded;
				m_loadSource = LoadSource.None;
			}
			finally
			{
				m_mainWindow.Cursor = origCursor;
			}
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

		public void ReloadLines()
		{
			// The list box does the rereading from the stored path. ReloadLinesPossible is true
			// only after a successful file load.
			m_lineCollectionDisplay.ListBox.Reload(m_currentFileName);
		}

		public bool ReloadLinesPossible
		{
			get
			{
				return (m_currentFileName != null);
			}
		}

		/// <summary>
		/// The short file name is rebuilt from the current settings each time, so a change of
		/// display style shows up the next time the title is set.
		/// </summary>
		private void GetLoadSourceNames(out string shortName, out string longName)
		{
			shortName = m_lineSourceShort;
			longName = m_lineSourceLong;

			if (m_loadSource == LoadSource.None)
			{
				shortName = Resource.StatusNoFileLoaded;
				longName = Resource.StatusNoFileLoaded;
			}
			else if (m_loadSource == LoadSource.File)
			{
				shortName = GetDisplayedFileName(m_lineSourceLong, m_lineSourceShort);
				longName = m_lineSourceLong;
			}
		}

		public void SetMainWindowTitle()
		{
			string filterFile = null;
			if (!String.IsNullOrEmpty(m_filterFileName))
			{
				try
				{
					// Any exception from GetFileName is ignored, which leaves the no-filter-file
					// label in place.
					filterFile = Path.GetFileName(m_filterFileName);
				}
				catch
				{
				}
			}
			if (String.IsNullOrEmpty(filterFile)) filterFile = Resource.StatusNoFilterFile;

			string loadSourceShort;
			string loadSourceLong;
			GetLoadSourceNames(out loadSourceShort, out loadSourceLong);

			// Four arguments are passed in this order: source name, filter file name, dirty marker
			// (empty when clean) and application name.
			m_mainWindow.Text = string.Format(Resource.MainWindowTitleFormat, loadSourceShort, filterFile,
			                                  (FilterCollection.IsDirty ? Resource.StatusFilterListDirtyIndicator : ""), Resource.ApplicationName);
		}

		/// <summary>
		/// On Save, the root element records the version and the show-only-filtered state, and each
		/// filter writes its own child element. The file name and dirty flag change only after a
		/// complete write. On Load or Append, the filters are parsed into a temporary list, so the
		/// collection is untouched unless the whole file parses.
		/// </summary>
		private void LoadOrSaveFilters(FiltersFileOperations op, string fileName)
		{
			// Note this serialization code doesn't implement the "save only filters that are relevant to the current set of lines"
			// feature - that is implemented in the UI code
			if (FiltersFileOperations.Save == op)
			{
				try
				{
					// FileMode.Create truncates an existing file; FileShare.Read lets other
					// readers open it during the write.
					using (TextWriter tw = new StreamWriter(File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8))
					{
						using (XmlTextWriter xtw = new XmlTextWriter(tw))
						{
				            xtw.Formatting = Formatting.Indented;
				            xtw.WriteStartDocument(true);
				            xtw.WriteStartElement("TextAnalysisTool.NET");
				            // The load path requires this attribute and rejects a file without it.
				            xtw.WriteAttributeString("version", ReleaseVersionString);
				            xtw.WriteAttributeString("showOnlyFilteredLines", 
				                m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines.ToString());

				            xtw.WriteStartElement("filters");

				            foreach (Filter f in m_filterCollection.Filters)
				            {
				                f.ToXml(xtw);
				            }

				            xtw.WriteEndElement();
				            xtw.WriteEndElement();
				            xtw.WriteEndDocument();
						}
                    }
					FilterFileName = fileName;
					FilterCollection.ClearDirtyFlag();
				}
				catch (Exception e)
				{
					ShowMessageBox(Resource.FileSaveError, e, MessageBoxIcon.Error);
				}
			}
			else // Load or Append
			{
				try
				{
                    ArrayList filters = new ArrayList();
                    bool foundShowOnlyFilteredLines = false, showOnlyFilteredLines = false; // Support for filter files from early versions of TAT .NET.
                    bool unrecognisedFilters = false;
					using (TextReader tr = new StreamReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
					{
						using (XmlTextReader xr = new XmlTextReader(tr))
						{
							// Null resolvers on both the reader and the document stop external
							// DTDs or entities from being fetched during Load.
							xr.XmlResolver = null;
							XmlDocument xd = new XmlDocument();
							xd.XmlResolver = null;
	                    	xd.Load(xr);

		                    // Each check passes ApplicationException, which the catch below maps
		                    // to the parse-error message.
		                    ToolBox.Utility.ThrowExceptionIf("TextAnalysisTool.NET" != xd.DocumentElement.Name, null, typeof(ApplicationException));
		                    ToolBox.Utility.ThrowExceptionIf(xd.DocumentElement.Attributes.GetNamedItem("version") == null, null, typeof(ApplicationException));

		                    XmlNode showOnlyFilteredLinesNode = xd.DocumentElement.Attributes.GetNamedItem("showOnlyFilteredLines");
		                    if (showOnlyFilteredLinesNode != null) { foundShowOnlyFilteredLines = true; showOnlyFilteredLines = Boolean.Parse(showOnlyFilteredLinesNode.Value); }

		                    XmlNodeList filterListNodes = xd.DocumentElement.SelectNodes("filters");
		                    // Exactly one filters element must be present; zero or several are
		                    // rejected.
		                    ToolBox.Utility.ThrowExceptionIf(1 != filterListNodes.Count, null, typeof(ApplicationException));

		                    // This builds filter[@type and @enabled and @excluding]. Filter
		                    // elements missing any of those attributes are skipped silently and
		                    // are not counted as unrecognised.
		                    string query = string.Format("{0}[@{1} and @{2} and @{3}]", "filter", "type", "enabled", "excluding");
		                    XmlNodeList matchedFiltersList = filterListNodes[0].SelectNodes(query);
		                    foreach (XmlNode xn in matchedFiltersList)
		                    {
		                        // A null result marks an unrecognised filter. It is dropped, and a
		                        // single information box is shown after parsing finishes.
		                        Filter f = Filter.FromXml(xn);
		                        if (f == null)
		                            unrecognisedFilters = true;
		                        else
		                            filters.Add(f);
		                    }
						}
					}

                    if (unrecognisedFilters)
                    {
                        ShowMessageBox(Resource.FilterUnrecognized, MessageBoxIcon.Information);
                    }

					// Only a full Load clears the dirty flag; after Append the flag is left to the
					// collection.
					if (op == FiltersFileOperations.Load)
					{
						m_filterCollection.ReplaceAll(filters);
						FilterCollection.ClearDirtyFlag();
					}
					else
					{
						m_filterCollection.AddRange(filters);
					}

                    // Support for filter files from early versions of TAT .NET.
                    if (foundShowOnlyFilteredLines) m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines = showOnlyFilteredLines;
					FilterFileName = fileName;
				}
				catch (Exception e)
				{
					string details;
					// These types cover the validation checks, malformed XML, and Boolean.Parse
					// rejecting a bad showOnlyFilteredLines value; they get the generic parse
					// message. Other failures, such as I/O errors, show their own message.
					if (e is ApplicationException || e is XmlException || e is FormatException || e is OverflowException || e is ArgumentOutOfRangeException)
					{
						details = String.Format(Resource.FilterFileParseError, Resource.ApplicationName);
					}
					else
					{
						details = e.Message;
					}
					// The path is cut to MaxPathShownInError chars, and the details text goes on
					// the next line.
					ShowMessageBox(Resource.FileOpenError, StringExtensions.ShortenPath(fileName, MaxPathShownInError), details, MessageBoxIcon.Error);
					// A failed Load removes all current filters; a failed Append keeps them.
					if (op == FiltersFileOperations.Load) m_filterCollection.RemoveAll();
				}
			}
		}

		public void SaveFiltersToFile(string fileName)
		{
			LoadOrSaveFilters(FiltersFileOperations.Save, fileName);
		}

		public void LoadFiltersFromFile(string fileName, bool replaceFilters = true)
		{
			// The default of true maps to Load, so callers must pass false to append.
			FiltersFileOperations op = replaceFilters ? FiltersFileOperations.Load : FiltersFileOperations.Append;
			LoadOrSaveFilters(op, fileName);
		}

		public void SaveCurrentLinesToFile(string fileName)
		{
			Cursor origCursor = m_mainWindow.Cursor;
			try
			{
				m_mainWindow.Cursor = Cursors.WaitCursor;
				// The list box decides which lines are written; they are always encoded as UTF-8,
				// and an existing file is overwritten.
				using (TextWriter tw = new StreamWriter(File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8))
                {
                    m_lineCollectionDisplay.ListBox.OutputLinesToStream(tw);
                }
			}
			catch (Exception e)
			{
				ShowMessageBox(Resource.FileSaveError, e, MessageBoxIcon.Error);
			}
			finally
			{
				m_mainWindow.Cursor = origCursor;
			}
		}

		public void CopySelectedLinesToClipboard()
		{
			try
			{
                DataObject dataObject = new DataObject();
                // Two formats are offered: HTML built from the first string form
                // (GetSelectedLinesAsString(true)) and plain text from the second (false). Passing
                // true to SetDataObject keeps the data after the application exits.
                dataObject.SetData(DataFormats.Html, ConvertToHtmlClipboardFormat(m_lineCollectionDisplay.ListBox.GetSelectedLinesAsString(true)));
                dataObject.SetData(DataFormats.UnicodeText, m_lineCollectionDisplay.ListBox.GetSelectedLinesAsString(false));
				Clipboard.SetDataObject(dataObject, true);
			}
			catch (ExternalException e)
			{
				ShowMessageBox(Resource.ClipboardExchangeError, e, MessageBoxIcon.Error);
			}
		}

        /// <summary>
        /// Builds the clipboard HTML payload: a text header giving byte offsets, then the HTML
        /// opening, the fragment and the closing. Offsets count bytes, which is why the fragment is
        /// measured as UTF-8 bytes. The header and wrappers are ASCII, so their char counts equal
        /// their byte counts.
        /// </summary>
        private static MemoryStream ConvertToHtmlClipboardFormat(string s)
        {
        	// Code adapted from sample
            byte[] fragmentBytes = Encoding.UTF8.GetBytes(s);
            // See http://msdn.microsoft.com/library/en-us/winui/winui/windowsuserinterface/dataexchange/clipboard/htmlclipboardformat.asp
        	string headermask =
                "Version:1.0\nStartHTML:{0:d10}\nEndHTML:{1:d10}\nStartFragment:{2:d10}\nEndFragment:{3:d10}\n";
            // Each of the four {n:d10} placeholders is 7 chars in the mask but expands to 10 digits,
            // so the formatted header is 12 chars longer than the mask; the offsets rely on this
            // fixed width.
            const int bytecount = 12; // 10 digits + '\n' + 1 because the indexes seems to start at 1 rather than 0?  (Stolen from sample code.)
            string htmlstart = "<html>\n<body>\n<!--StartFragment -->\n";
            string htmlend = "<!--EndFragment -->\n</body>\n</html>";
            int headerlength = headermask.Length + bytecount;
            // Example: a 5-byte fragment gives htmllength = headerlength + 36 + 5 + 35.
            int htmllength = headerlength + htmlstart.Length + fragmentBytes.Length + htmlend.Length;
            int starthtml = headerlength;  // As per format (with 1-index?!?)
            int startfragment = headerlength + htmlstart.Length;
            int endfragment = startfragment + fragmentBytes.Length;
            string header = string.Format(headermask, starthtml, htmllength, startfragment, endfragment);

            byte[][] blocks = new byte[][] {
                                               Encoding.UTF8.GetBytes(header),
                                               Encoding.UTF8.GetBytes(htmlstart),
                                               fragmentBytes,
                                               Encoding.UTF8.GetBytes(htmlend)
                                           };
        	int totalLength = 0;
            foreach ( byte[] block in blocks ) totalLength += block.Length;

            // Capacity is the exact sum of the four blocks, which are written back to back in
            // header, start, fragment, end order.
            MemoryStream m = new MemoryStream(totalLength);
        	foreach (byte[] block in blocks) m.Write(block,0,block.Length);
			return m;
        }

		/// <summary>
		/// The dialog is seeded with the selected line's text, and an optional filter fills in its
		/// settings. The resulting filter is kept in m_findFilter so later FindNextMatch calls
		/// reuse it.
		/// </summary>
		public void ShowFindDialog(bool findReverse, Filter filter = null)
		{
			using (FindDialog fd = new FindDialog(m_lineCollectionDisplay.ListBox.GetSelectedLineText(), findReverse))
			{
				if (filter != null)
					fd.ConfigureFromFilter(filter);
				if (DialogResult.OK == fd.ShowDialog(m_mainWindow))
				{
					m_findFilter = fd.FilterObject;
					// InitializeAccepts and UninitializeAccepts bracket the first search run from
					// the dialog.
					m_findFilter.InitializeAccepts();
					FindNextMatch(fd.Reverse);
					m_findFilter.UninitializeAccepts();
				}
			}
		}

		/// <summary>
		/// m_findFilter stays null until the find dialog is first confirmed; FindNextMatchPossible
		/// reports whether it has been set.
		/// </summary>
		public void FindNextMatch(bool reverse)
		{
			m_lineCollectionDisplay.ListBox.FindNextMatch(m_findFilter, reverse);
		}

		public bool FindNextMatchPossible
		{
			get
			{
				return (m_findFilter != null);
			}
		}

		/// <summary>
		/// Packs the color as 0x00BBGGRR, dropping alpha. For example R=0x12, G=0x34, B=0x56 gives
		/// 0x563412.
		/// </summary>
		private int ArgbToColorDialogInt(Color color)
		{
			return (color.B << 16) | (color.G << 8) | color.R;
		}

		/// <summary>
		/// Collects the distinct custom (non-named) colors used by the current filters, in order of
		/// first use, so the color dialog can offer them.
		/// </summary>
		private int[] GetCustomColors(bool backgroundColors)
		{
			List<int> custColors = new List<int>();
			foreach (Filter f in m_filterCollection.Filters)
			{
				Color color = (backgroundColors) ? f.BackgroundColor : f.ForegroundColor;
				if (!color.IsKnownColor)
				{
					int colorAsInt = ArgbToColorDialogInt(color);
					if (!custColors.Contains(colorAsInt))
						custColors.Add(colorAsInt);
				}
			}
			return custColors.ToArray();
		}

		public void ShowAddFilterDialog()
		{
			// GetCustomColors is passed as a method so the dialog can ask for either the
			// foreground or the background set.
			using (FilterDialog fd = new FilterDialog(m_lineCollectionDisplay.ListBox.GetSelectedLineText(), GetCustomColors))
			{
				if (DialogResult.OK == fd.ShowDialog(m_mainWindow))
					m_filterCollection.Add(fd.FilterObject);
			}
		}

		public void ShowEditFilterDialog(Filter editFilter)
		{
			using (FilterDialog fd = new FilterDialog(null, editFilter, GetCustomColors))
			{
				if (DialogResult.OK == fd.ShowDialog(m_mainWindow))
					m_filterCollection.Replace(editFilter, fd.FilterObject);
			}
		}

		/// <summary>
		/// The multi-filter overload replaces the whole selected group with the dialog's FilterList
		/// in one call.
		/// </summary>
		public void ShowEditFilterDialog(List<Filter> selectedFilters)
		{
			using (FilterDialog fd = new FilterDialog(null, selectedFilters, GetCustomColors))
			{
				if (DialogResult.OK == fd.ShowDialog(m_mainWindow))
				{
					m_filterCollection.Replace(selectedFilters, fd.FilterList);
				}
			}
		}

		public void ShowAboutDialog()
		{
			using (AboutDialog ad = new AboutDialog(ReleaseVersionString))
			{
				ad.ShowDialog(m_mainWindow);
			}
		}

		public bool LinesLoaded
		{
			get
			{
				// Counts lines rather than checking the load source, so an empty file counts as no
				// lines loaded.
				return (m_lineCollection.Count > 0);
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

		public int NumberLinesFiltered
		{
			get
			{
				return m_filterCollection.FilteredLines.Count;
			}
		}

		public bool FiltersPresent
		{
			get { return (m_filterCollection.Filters.Count > 0);}
		}

		/// <summary>
		/// Both the raw and the filtered collections must refresh their lengths.
		/// </summary>
		public void UpdateLinesLength()
		{
			m_lineCollection.RefreshLinesLength();
			m_filterCollection.RefreshLinesLength();
		}

		/// <summary>
		/// Always refreshes the filter panel, then updates the total-line and selection counts.
		/// FiltersChanged lets its caller skip the panel refresh.
		/// </summary>
		public void LinesChanged()
		{
			FilterAndDisplayLines(true);
			m_mainWindow.SetStatusTotalLines();
			m_mainWindow.SetStatusSelection();
		}

		public void FiltersChanged(bool updateFilterDisplay)
		{
			FilterAndDisplayLines(updateFilterDisplay);
		}

		/// <summary>
		/// ResumeRedrawForm sits in a finally block so the window is not left frozen if filtering
		/// throws. The line view is refilled only after redraw has resumed.
		/// </summary>
		private void FilterAndDisplayLines(bool updateFilterDisplay)
		{
			Cursor origCursor = m_mainWindow.Cursor;
			try
			{
				// Because we clear and re-add the filtered lines, we need to suppress redraw during this operation.  Otherwise,
				// listTextFiltered will try to redraw itself between operations.
				m_mainWindow.Cursor = Cursors.WaitCursor;
				try
				{
					m_mainWindow.SuspendRedrawForm();
					m_filterCollection.FilterLines(m_lineCollection);
				}
				finally
				{
					m_mainWindow.ResumeRedrawForm();
				}
				if (updateFilterDisplay)
					m_filterCollectionDisplay.UpdateDisplay();
				m_lineCollectionDisplay.ListBox.DisplayLines(m_lineCollection, m_filterCollection.FilteredLines, false);
				m_mainWindow.SetStatusFilteredLines();
			}
			finally
			{
				m_mainWindow.Cursor = origCursor;
			}
		}

		public void Run(string[] args)
		{
			// Display the empty lines and filters first (start the ball rolling!), so that /config
			// and any message shown before a file is loaded find the line view filled.
			LinesChanged();

			// Find, and load, plugins
			FileInfo myFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
			// Only DLLs whose names match TATPlugin_*.dll in the executable's folder are tried. A
			// failure in one DLL is reported, and the remaining files are still scanned.
			foreach (string file in Directory.GetFiles(myFileInfo.DirectoryName, "TATPlugin_*.dll"))
			{
				try
				{
					Assembly pluginAssembly = Assembly.LoadFrom(file);

					Type[] types = pluginAssembly.GetTypes();
					foreach (Type type in types)
					{
						try
						{
							// Each type in the assembly is offered to PluginWrapper; types it
							// rejects by throwing are skipped.
							m_plugins.Add(new PluginWrapper(type));
						}
						catch (Exception)
						{
							// Squish to allow a single dll to provide multiple plugins (i.e. at least one has to do this, simply so we don't deal with the opposite!).
						}
					}
				}
				catch (Exception e)
				{
					ShowMessageBox(String.Format(Resource.PluginLoadError, file), e, MessageBoxIcon.Error);
				}
			}
			// The order comes from PluginWrapper's own comparison and also fixes which plug-in
			// LoadLines asks first.
			m_plugins.Sort();
			m_mainWindow.CreatePluginSettingsMenu(m_plugins);

			// Process command line arguments
			bool haveLoadedLines = false;
			bool haveOverriddenSettings = false;
			int lineNumberToSelect = 0;
			if (args.Length > 0)
			{
				// "/line:25" gives option "line" and value "25"; "-clipboard" gives "clipboard"
				// with no value. "/tmp/a.log" fails the match because "/a.log" follows the option,
				// so it is treated as a file to load.
				Regex commandLineArgsDecoder = new Regex(@"^[/-](?<option>\w+)(:(?<value>.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (string arg in args)
				{
					Match m = commandLineArgsDecoder.Match(arg);
					if (m.Success)
					{
						string option = m.Result("${option}").ToLower();
						string specifiedValue = m.Result("${value}");
						// Filters from the command line are appended, so several /filters
						// arguments accumulate.
						if (String.Equals("filters", option) && (!String.IsNullOrEmpty(specifiedValue)))
						{
							LoadFiltersFromFile(specifiedValue, false);
						}
						else if (String.Equals("config", option) && (!String.IsNullOrEmpty(specifiedValue)))
						{
							// Only the first /config is applied; each later one produces a warning
							// and is ignored.
							if (!haveOverriddenSettings)
							{
								OptionsBehaviorProperties importedSettings;
								if (Settings.ImportConfiguration(specifiedValue, out importedSettings))
								{
									m_mainWindow.UpdateSettingsChanged(importedSettings);
								}
								haveOverriddenSettings = true;
							}
							else
							{
								ShowMessageBox(Resource.ArgumentErrorMultipleConfigs, specifiedValue, MessageBoxIcon.Warning);
							}
						}
						else if (String.Equals("line", option) && (!String.IsNullOrEmpty(specifiedValue)))
						{
							// TryParse leaves 0 on failure, and non-positive values stay at or
							// below 0, so the selection step below is skipped in both cases.
							if (!Int32.TryParse(specifiedValue, out lineNumberToSelect) || lineNumberToSelect <= 0)
							{
								ShowMessageBox(Resource.ArgumentErrorInvalidLineNumber, MessageBoxIcon.Warning);
							}
						}
						else if (String.Equals("clipboard", option))
						{
							// The first line source wins; later clipboard or file arguments are
							// ignored without a message.
							if (!haveLoadedLines)
							{
								LoadLinesFromClipboard();
								haveLoadedLines = true;
							}
						}
						else
						{
							ShowMessageBox(Resource.ArgumentUnrecognized, arg, MessageBoxIcon.Error);
						}
					}
					else
					{
						if (!haveLoadedLines)
						{
							LoadLinesFromFile(arg);
							haveLoadedLines = true;
						}
					}
				}
			}

			// Select the specified line, if any, and the line was loaded from an input file
			if (haveLoadedLines && (lineNumberToSelect > 0))
			{
				m_lineCollectionDisplay.ListBox.SelectLineNumber(Math.Min(lineNumberToSelect, m_lineCollection.Count));
			}

			// Once loaded, we shouldn't ask questions about dirty filters because they invariably come from other effects
			FilterCollection.ClearDirtyFlag();

			// Load recent files into the menus now, after the initial operations so we don't update it unnecessarily.
			m_mainWindow.UpdateRecentFilesMenus();
			m_mainWindow.UpdateRecentFilterFilesMenus();

			// Run app
			Application.Run(m_mainWindow);
		}

		public static void ShowMessageBox(string message, MessageBoxIcon icon)
		{
			MessageBox.Show(message, Resource.ApplicationName, MessageBoxButtons.OK, icon);
		}

		public static DialogResult ShowMessageBox(string message,
		                                          MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			return MessageBox.Show(message, Resource.ApplicationName, buttons, icon);
		}

		public static void ShowMessageBox(string message, string details, MessageBoxIcon icon)
		{
			ShowMessageBox(String.Format(message, details), icon);
		}

		/// <summary>
		/// The parameter fills {0} in the message, and the details go on a new line after it.
		/// </summary>
		public static void ShowMessageBox(string message, string parameter, string details, MessageBoxIcon icon)
		{
			ShowMessageBox(String.Format(message, parameter) + "\n" + details, icon);
		}

		public static void ShowMessageBox(string message, Exception e, MessageBoxIcon icon)
		{
			ShowMessageBox(message, e.Message, icon);
		}

		/// <summary>
		/// A SecurityException gets a fixed message; any other exception is reported with the
		/// assembly name, release string and full exception text before the application exits. A
		/// failure while reporting is ignored.
		/// </summary>
		private static void UnhandledException(Exception e)
		{
			try
			{
				string message;
				if (e is SecurityException)
				{
					message = Resource.UnhandledSecurityException;
				}
				else
				{
					message = String.Format(Resource.UnhandledException, Assembly.GetExecutingAssembly().FullName, ReleaseVersionString, e.ToString());
				}
				ShowMessageBox(message, MessageBoxIcon.Error);
				Application.Exit();
			}
			catch (Exception)
			{
				// then we're effed, aren't we?
			}
		}

		private static void AddUnhandledExceptionHandler()
		{
			// Add the event handler for handling UI thread exceptions to the event.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			UnhandledException(e.ExceptionObject as Exception);
		}
		/// <summary>
		/// Covers exceptions raised on the UI thread inside the message loop; the AppDomain handler
		/// covers the rest.
		/// </summary>
		private static void OnThreadException(object sender, ThreadExceptionEventArgs t)
		{
			UnhandledException(t.Exception);
		}

		public static string ReleaseVersionString
		{
			get
			{
				// The assembly build number is read as a count of days from a fixed base date, and
				// the result is shown as year-month-day in invariant culture.
				int dateCounterDays = Assembly.GetExecutingAssembly().GetName().Version.Build;
				DateTime d = (new DateTime(2000,1,1)).AddDays(dateCounterDays);
				return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The size is scaled by the zoom, so 9 at 150 percent gives 13.5. If creation fails,
		/// defaultFont is returned; only when none was given is a 10-point font in the settings'
		/// default family built.
		/// </summary>
		public static Font SafeCreateFont(string fontFamily, float size, int zoomPercent = 100, Font defaultFont = null)
		{
			Font newFont = defaultFont;
			try
			{
				newFont = new Font(fontFamily, size * (zoomPercent / 100f));
			}
			catch
			{
				if (newFont == null)
				{
					newFont = new Font(Settings.DefaultFontFamily, 10);
				}
			}
			return newFont;
		}

		public void UpdateUIFonts(float newFontSize, int zoomPercent = 100)
		{
			// Only the filter panel's font is changed here, keeping its font family and applying
			// the same zoom scaling.
			m_filterCollectionDisplay.Font = new Font(m_filterCollectionDisplay.Font.FontFamily, newFontSize * (zoomPercent / 100f));
			m_filterCollectionDisplay.Refresh();
		}

		public bool CurrentEncodingIsSystemDefault { get; private set; }

		public Encoding CurrentEncoding { get; set; }

		/// <summary>
		/// Resets to the system default first, so an empty name, "System Default" in any letter
		/// case, or a name GetEncoding rejects all leave the default in place. If a file is loaded,
		/// it is then reread in the new encoding.
		/// </summary>
		public void SetCurrentEncoding(string encodingName)
		{
			CurrentEncoding = Encoding.Default;
			CurrentEncodingIsSystemDefault = true;
			try
			{
				if (!String.IsNullOrEmpty(encodingName) && (String.Compare(encodingName, "System Default", true)) != 0)
				{
					CurrentEncoding = Encoding.GetEncoding(encodingName);
					CurrentEncodingIsSystemDefault = false;
				}
			}
			catch
			{
			}

			if (ReloadLinesPossible)
				ReloadLines();
		}

		/// <summary>
		/// Same fallback rule as SetCurrentEncoding, but with no state change or reload.
		/// </summary>
		public static Encoding SafeGetEncoding(string encodingName)
		{
			try
			{
				return String.IsNullOrEmpty(encodingName) ? Encoding.Default : Encoding.GetEncoding(encodingName);
			}
			catch
			{
				return Encoding.Default;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Use SupressFinalize in case a subclass
			// of this type implements a finalizer.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// m_disposed makes repeated calls harmless; the three UI objects are disposed only on the
		/// first call with disposing true.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!m_disposed)
			{
				// If disposing equals true, dispose all the managed and unmanaged resources.
				if (disposing)
				{
					m_lineCollectionDisplay.Dispose();
					m_filterCollectionDisplay.Dispose();
					m_mainWindow.Dispose();
				}
				m_disposed = true;
			}
		}

		bool m_disposed = false;

		/// <summary>
		/// Windows Forms clipboard and drag-and-drop need a single-threaded apartment. The handlers
		/// are attached before Settings.Load so a failure there is reported, and settings are saved
		/// only if Run returns normally.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				AddUnhandledExceptionHandler();
				Application.ThreadException += OnThreadException;
				Application.EnableVisualStyles();

				// Load in all the app settings.
				Settings.Load();

				// Run the app
				new CTextAnalysisTool().Run(args);

				// Save all the app settings.
				Settings.Save();
			}
			catch (Exception e)
			{
				UnhandledException(e);
			}
		}
	}

	#region Supporting Types
	// In order to serialize colors using attributes, we need to wrap up Color in a class.
	public class XmlColor
	{
		private Color m_value = Color.Empty;

		public XmlColor()
		{
		}

		public XmlColor(Color source)
		{
			m_value = source;
		}

		/// <summary>
		/// A null wrapper converts to default(Color), and default(Color) converts back to null, so
		/// an empty color passes both ways as null.
		/// </summary>
		public static implicit operator Color(XmlColor xc)
		{
			return xc == null ? default(Color) : xc.m_value;
		}

		public static implicit operator XmlColor(Color c)
		{
			return (c == default(Color)) ? null : new XmlColor(c);
		}

		/// <summary>
		/// The getter writes Color.ToString text, for example "Color [Red]" for a named color; the
		/// setter hands the text to StringColorConverter.
		/// </summary>
		[XmlText]
		public string Default
		{
			get
			{
				return m_value.ToString();
			}
			set
			{
				StringColorConverter scc = new StringColorConverter();
				m_value = (Color)scc.ConvertFromString(value);
			}
		}
	}
	#endregion
}
