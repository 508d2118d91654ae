/*
 * Holds every preference and the window layout in static properties that the rest of the program
 * reads directly. The static constructor sets defaults, Load replaces them from the settings file
 * and Save writes them back. ToOptions and FromOptions copy the preferences to and from an
 * OptionsBehaviorProperties object, which the import and export paths work on. Preferences travel
 * through one XmlSerializer, while each window-state value is a plain element whose text comes
 * from its type converter. Any failure while loading restores all defaults rather than keeping a
 * half-read set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// The preferences and the window state. Load and Save keep them in Settings.xml in the user's
    /// application-data folder, with the preferences stored as an OptionsBehaviorProperties
    /// element, the same form that ImportConfiguration and ExportConfiguration use for a file.
    /// </summary>
    static class Settings
    {
        /// <summary>
        /// The name of the system's generic monospace family, so the actual font can differ from
        /// one platform to another.
        /// </summary>
        public static readonly string DefaultFontFamily = System.Drawing.FontFamily.GenericMonospace.Name;

        // Zoom In and Zoom Out step by 10; the smallest step keeps the font size above zero.
        private const int MinimumZoomPercent = 10;
        private const int MaximumZoomPercent = 500;

        /// <summary>
        /// Resolves to the per-user application-data folder, then a folder named after the
        /// application, then Settings.xml; that folder may not exist before the first Save, which
        /// creates it.
        /// </summary>
        private static readonly string SettingsFileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Resource.ApplicationName,
            "Settings.xml");

        /// <summary>
        /// One serializer serves Load, Save, ImportConfiguration and ExportConfiguration, so the
        /// settings file and an exported file hold the same element; building an XmlSerializer is
        /// costly, so it is made once.
        /// </summary>
        private static readonly XmlSerializer OptionsSerializer = new XmlSerializer(typeof(OptionsBehaviorProperties));

        /// <summary>
        /// Backing field for ZoomPercent, so that its setter can clamp; the static constructor's
        /// Reset sets it to 100 before anything can read it.
        /// </summary>
        private static int m_zoomPercent;

        /// <summary>
        /// Runs Reset so every property has its default before any code reads Settings, even if
        /// Load is never called or fails.
        /// </summary>
        static Settings()
        {
            Reset();
        }

        #region Preferences

        public static int MaxNumberOfRecentItems { get; set; }
        public static FileNameDisplayStyle FileNameDisplayStyle { get; set; }
        public static int FileNameDisplayLength { get; set; }
        public static bool BeepOnSearchEnd { get; set; }
        public static PasteTextOverwriteEnum PasteTextOverwrite { get; set; }
        public static bool ShowLineNumbers { get; set; }
        public static bool ShowFilterToolTip { get; set; }
        public static CopyLineNumbersState CopyLineNumbers { get; set; }
        public static ShowMarkersState ShowMarkersColumn { get; set; }
        public static FiltersDirtiedState FiltersDirtied { get; set; }
        public static bool RememberFilterColumnLayout { get; set; }
        public static int TabSize { get; set; }
        public static string DefaultEncodingName { get; set; }

        /// <summary>
        /// The name is compared case-insensitively, so "system default" also gives true; any other
        /// text, including an empty name, gives false.
        /// </summary>
        public static bool DefaultEncodingIsSystemDefault
        {
            get { return String.Compare(DefaultEncodingName, "System Default", true) == 0; }
        }

        public static Color WindowText { get; set; }
        public static Color Window { get; set; }
        public static Color GrayText { get; set; }
        public static Color GrayBackground { get; set; }
        public static Color HighlightText { get; set; }
        public static Color Highlight { get; set; }
        public static Color FilterHighlight { get; set; }
        public static Color FilterHighlightBox { get; set; }
        public static string FontFamily { get; set; }
        public static float FontSize { get; set; }

        /// <summary>
        /// "Text:width" pairs of the filter list columns; never null.
        /// </summary>
        public static string FilterColumnLayout { get; set; }

        #endregion

        #region Window state

        /// <summary>
        /// Manual once a window rectangle has been loaded, so the window reopens where it was.
        /// </summary>
        public static FormStartPosition WindowPositionStart { get; private set; }
        public static FormWindowState WindowPositionState { get; set; }
        public static Rectangle WindowPositionRectangle { get; set; }
        public static DockStyle FilterListLocation { get; set; }
        public static int SplitterPositionPercent { get; set; }

        /// <summary>
        /// A value outside 10-500 is clamped to the nearest end.
        /// </summary>
        public static int ZoomPercent
        {
            get { return m_zoomPercent; }
            // For example 5 becomes 10, 600 becomes 500 and 110 stays 110; the value Load reads
            // from the file passes through here too, so an edited file cannot set a zoom out of
            // range.
            set { m_zoomPercent = Math.Max(MinimumZoomPercent, Math.Min(MaximumZoomPercent, value)); }
        }

        /// <summary>
        /// Get-only lists: Reset and Load clear and refill these same instances, so a reference to
        /// them held elsewhere stays current.
        /// </summary>
        public static List<string> RecentFiles { get; } = new List<string>();
        public static List<string> RecentFilterFiles { get; } = new List<string>();
        public static string LastFileDirectory { get; set; }
        public static string LastFilterDirectory { get; set; }
        public static int FindDialogWidth { get; set; }

        #endregion

        /// <summary>
        /// Builds a fresh object on each call, so editing the result changes nothing here until it
        /// is passed to FromOptions; the family name and size are joined into one Font through
        /// SafeCreateFont, and FromOptions splits them back.
        /// </summary>
        public static OptionsBehaviorProperties ToOptions()
        {
            return new OptionsBehaviorProperties
            {
                MaxNumberOfRecentItems = MaxNumberOfRecentItems,
                FileNameDisplayStyle = FileNameDisplayStyle,
                FileNameDisplayLength = FileNameDisplayLength,
                BeepOnSearchEnd = BeepOnSearchEnd,
                PasteTextOverwrite = PasteTextOverwrite,
                ShowLineNumbers = ShowLineNumbers,
                ShowFilterToolTip = ShowFilterToolTip,
                CopyLineNumbers = CopyLineNumbers,
                ShowMarkersColumn = ShowMarkersColumn,
                FiltersDirtied = FiltersDirtied,
                RememberFilterColumnLayout = RememberFilterColumnLayout,
                TabSize = TabSize,
                DefaultEncodingName = DefaultEncodingName,
                WindowTextColor = WindowText,
                WindowColor = Window,
                GrayTextColor = GrayText,
                GrayBackgroundColor = GrayBackground,
                HighlightTextColor = HighlightText,
                HighlightColor = Highlight,
                FilterHighlightColor = FilterHighlight,
                FilterHighlightBoxColor = FilterHighlightBox,
                LineFont = CTextAnalysisTool.SafeCreateFont(FontFamily, FontSize),
                FilterColumnLayout = FilterColumnLayout,
            };
        }

        /// <summary>
        /// A new OptionsBehaviorProperties starts at its DefaultValue attributes.
        /// </summary>
        public static OptionsBehaviorProperties ToDefaultOptions()
        {
            return new OptionsBehaviorProperties();
        }

        /// <summary>
        /// The reverse of ToOptions: options and its LineFont must not be null, and the window
        /// state and recent lists are left untouched.
        /// </summary>
        public static void FromOptions(OptionsBehaviorProperties options)
        {
            MaxNumberOfRecentItems = options.MaxNumberOfRecentItems;
            FileNameDisplayStyle = options.FileNameDisplayStyle;
            FileNameDisplayLength = options.FileNameDisplayLength;
            BeepOnSearchEnd = options.BeepOnSearchEnd;
            PasteTextOverwrite = options.PasteTextOverwrite;
            ShowLineNumbers = options.ShowLineNumbers;
            ShowFilterToolTip = options.ShowFilterToolTip;
            CopyLineNumbers = options.CopyLineNumbers;
            ShowMarkersColumn = options.ShowMarkersColumn;
            FiltersDirtied = options.FiltersDirtied;
            RememberFilterColumnLayout = options.RememberFilterColumnLayout;
            TabSize = options.TabSize;
            DefaultEncodingName = options.DefaultEncodingName;
            WindowText = options.WindowTextColor;
            Window = options.WindowColor;
            GrayText = options.GrayTextColor;
            GrayBackground = options.GrayBackgroundColor;
            HighlightText = options.HighlightTextColor;
            Highlight = options.HighlightColor;
            FilterHighlight = options.FilterHighlightColor;
            FilterHighlightBox = options.FilterHighlightBoxColor;
            // Only the family name and the size are kept, so any style on LineFont is not stored.
            FontFamily = options.LineFont.FontFamily.Name;
            FontSize = options.LineFont.Size;
            FilterColumnLayout = options.FilterColumnLayout;
        }

        /// <summary>
        /// On failure shows why, leaves options null and returns false.
        /// </summary>
        public static bool ImportConfiguration(string fileName, out OptionsBehaviorProperties options)
        {
            // A missing file, an I/O error or XML that does not deserialize into
            // OptionsBehaviorProperties all land in the catch below.
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    options = (OptionsBehaviorProperties)OptionsSerializer.Deserialize(stream);
                }
                return true;
            }
            catch (Exception)
            {
                options = null;
                // The path is shortened to MaxPathShownInError characters so that a deep path
                // still fits the message box.
                CTextAnalysisTool.ShowMessageBox(
                    Resource.PreferencesImportError,
                    StringExtensions.ShortenPath(fileName, CTextAnalysisTool.MaxPathShownInError),
                    String.Format(Resource.PreferencesImportParseError, Resource.ApplicationName),
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// The StreamWriter creates the file or overwrites an existing one; errors are shown rather
        /// than thrown, so the caller learns nothing about success.
        /// </summary>
        public static void ExportConfiguration(string fileName, OptionsBehaviorProperties options)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(fileName))
                {
                    OptionsSerializer.Serialize(writer, options);
                }
            }
            catch (Exception e)
            {
                CTextAnalysisTool.ShowMessageBox(Resource.PreferencesExportError, e, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A missing or unreadable file leaves every value at its default.
        /// </summary>
        public static void Load()
        {
            // Reset first so a second Load starts from defaults and empties the recent lists
            // before AddRange; without it, entries would repeat.
            Reset();
            try
            {
                // Throws if the file is missing or is not XML, which the catch turns back into
                // defaults.
                XElement settings = XElement.Load(SettingsFileName);
                // Element returns null when the preferences element is absent, so CreateReader
                // then throws and the defaults are kept.
                using (XmlReader reader = settings.Element("OptionsBehaviorProperties").CreateReader())
                {
                    // FromOptions must run before the recent lists are read, because the Take
                    // calls below use the MaxNumberOfRecentItems just loaded.
                    FromOptions((OptionsBehaviorProperties)OptionsSerializer.Deserialize(reader));
                }
                // Each Read throws when its element is absent, and everything read so far then
                // goes back to its default.
                WindowPositionState = Read<FormWindowState>(settings, "WindowPositionState");
                WindowPositionRectangle = Read<Rectangle>(settings, "WindowPositionRectangle");
                FilterListLocation = Read<DockStyle>(settings, "FilterListLocation");
                SplitterPositionPercent = Read<int>(settings, "SplitterPositionPercent");
                ZoomPercent = Read<int>(settings, "ZoomPercent");
                LastFileDirectory = Read<string>(settings, "LastFileDirectory");
                LastFilterDirectory = Read<string>(settings, "LastFilterDirectory");
                FindDialogWidth = Read<int>(settings, "FindDialogWidth");
                // File order is kept; with MaxNumberOfRecentItems at 5, a sixth RecentFile element
                // and any after it are dropped.
                RecentFiles.AddRange(settings.Elements("RecentFile").Select(e => e.Value).Take(MaxNumberOfRecentItems));
                RecentFilterFiles.AddRange(settings.Elements("RecentFilterFile").Select(e => e.Value).Take(MaxNumberOfRecentItems));
                // An empty rectangle means none was saved, so the start position stays at
                // WindowsDefaultBounds.
                if (!WindowPositionRectangle.IsEmpty)
                {
                    WindowPositionStart = FormStartPosition.Manual;
                }
            }
            catch (Exception)
            {
                // Clears whatever was set before the failure, so loaded and default values are
                // never mixed.
                Reset();
            }
        }

        public static void Save()
        {
            try
            {
                // The preferences are first serialized into a separate document; the using block
                // closes the writer, which completes that document before its Root is taken into
                // the settings element.
                XDocument options = new XDocument();
                using (XmlWriter writer = options.CreateWriter())
                {
                    OptionsSerializer.Serialize(writer, ToOptions());
                }
                // Root is the OptionsBehaviorProperties element, which Load finds by that name;
                // the window values follow it as sibling elements, with one RecentFile or
                // RecentFilterFile element for each entry.
                XElement settings = new XElement("Settings",
                    options.Root,
                    Write("WindowPositionState", WindowPositionState),
                    Write("WindowPositionRectangle", WindowPositionRectangle),
                    Write("FilterListLocation", FilterListLocation),
                    Write("SplitterPositionPercent", SplitterPositionPercent),
                    Write("ZoomPercent", ZoomPercent),
                    Write("LastFileDirectory", LastFileDirectory),
                    Write("LastFilterDirectory", LastFilterDirectory),
                    Write("FindDialogWidth", FindDialogWidth),
                    RecentFiles.Select(f => new XElement("RecentFile", f)),
                    RecentFilterFiles.Select(f => new XElement("RecentFilterFile", f)));
                // Creates the per-user folder on the first save; if the folder already exists,
                // this does nothing.
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFileName));
                settings.Save(SettingsFileName);
            }
            catch (Exception e)
            {
                // As with export, the error is shown and not rethrown.
                CTextAnalysisTool.ShowMessageBox(Resource.PreferencesSaveError, e, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Restores every value; it is called by the static constructor and at both the start and
        /// the failure of Load.
        /// </summary>
        private static void Reset()
        {
            FromOptions(ToDefaultOptions());
            // Load switches this to Manual only when it finds a non-empty rectangle.
            WindowPositionStart = FormStartPosition.WindowsDefaultBounds;
            WindowPositionState = FormWindowState.Normal;
            WindowPositionRectangle = Rectangle.Empty;
            FilterListLocation = DockStyle.Bottom;
            SplitterPositionPercent = 75;
            ZoomPercent = 100;
            RecentFiles.Clear();
            RecentFilterFiles.Clear();
            LastFileDirectory = String.Empty;
            LastFilterDirectory = String.Empty;
            FindDialogWidth = 0;
        }

        /// <summary>
        /// Converts with the invariant culture, so the text reads back the same under any locale;
        /// for example, ZoomPercent 110 is written as "110", and Read&lt;int&gt; turns that back
        /// into 110.
        /// </summary>
        private static XElement Write<T>(string name, T value)
        {
            return new XElement(name, TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value));
        }

        /// <summary>
        /// The reverse of Write; a missing element makes Element return null, and the Value access
        /// then throws, which the catch in Load handles.
        /// </summary>
        private static T Read<T>(XElement settings, string name)
        {
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(settings.Element(name).Value);
        }
    }
}
