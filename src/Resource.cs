/*
 * Gathers the program's user-visible text and a few embedded assets in one static place. GetStream
 * opens a resource embedded in this assembly, and the static ApplicationIcon field uses it to load
 * the window icon. Most members are string constants: menu and dialog labels, messages, and format
 * strings whose numbered slots a caller fills with string.Format. PluginWrapper, for example,
 * fills PluginUseError with a plug-in's name, its assembly path and ApplicationName when a plug-in
 * call fails. Because these are const, their values are compiled into each caller, so changing one
 * needs a rebuild of the code that uses it.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Sealed, with only a private constructor, so code outside the class can neither derive from
    /// it nor create instances, and every member is reached through the type name.
    /// </summary>
    sealed class Resource
    {
        /// <summary>
        /// Private and empty, so nothing outside the class can create an instance; the class exists
        /// only to hold static members.
        /// </summary>
        private Resource()
        {
        }

        /// <summary>
        /// Builds the manifest name by prefixing ApplicationName and a dot, so
        /// "TextAnalysisTool.ico" is looked up as "TextAnalysisTool.NET.TextAnalysisTool.ico".
        /// GetManifestResourceStream returns null when no resource has that exact name, and the
        /// caller owns the returned stream.
        /// </summary>
        public static Stream GetStream(string name)
        {
            // GetExecutingAssembly is the assembly containing this method, so resources must be
            // embedded in the same assembly as this class; moving the class elsewhere would change
            // where the lookup happens.
            Assembly a = Assembly.GetExecutingAssembly();
            // The composed name must match the embedded resource's manifest name exactly, or the
            // result is null and a consumer such as the Icon constructor fails during static
            // initialization.
            return (a.GetManifestResourceStream(ApplicationName + "." + name));
        }

        // Non-localized items.

        public static readonly Icon ApplicationIcon = new Icon(Resource.GetStream("TextAnalysisTool.ico"));

        // Localized items.

        public const string AboutCopyright = "Copyright " + "\u00A9" + " 2000-2025\r\nby Sample Author\r\nauthor@sample.example\r\n\r\nProtected by United States\r\npatents 6,963,878 and 7,146,379.";

        /// <summary>
        /// Has one slot, {0}, which the caller fills with string.Format.
        /// </summary>
        public const string AboutTitle = "About {0}";

        /// <summary>
        /// Serves both as the name shown in messages, such as the {2} slot of PluginUseError, and
        /// as the prefix GetStream puts on resource names. Renaming it also changes every resource
        /// lookup. ApplicationIcon is declared above it yet can use it safely, because a const is
        /// fixed at compile time and does not depend on the order of static field initializers.
        /// </summary>
        public const string ApplicationName = @"TextAnalysisTool.NET";

        /// <summary>
        /// {0} receives the unrecognized argument text.
        /// </summary>
        public const string ArgumentUnrecognized = @"The following command line argument is not recognized and will be ignored: {0}.";
        /// <summary>
        /// {0} receives the name of the extra file that is being ignored.
        /// </summary>
        public const string ArgumentErrorMultipleConfigs = @"A /Config flag has already been supplied on the command line. Ignoring file: {0}.";
        /// <summary>
        /// Has no slots, so it can be shown as it is.
        /// </summary>
        public const string ArgumentErrorInvalidLineNumber = @"The value of the /Line command line argument could not be parsed into a positive integer. Ignoring.";

        /// <summary>
        /// Plain label used where text comes from the clipboard rather than from a file.
        /// </summary>
        public const string Clipboard = @"Clipboard";
        public const string ClipboardDataUnsupportedFormat = @"The data on the clipboard is in an unsupported format.";
        /// <summary>
        /// {0} receives the error detail from the failed clipboard operation.
        /// </summary>
        public const string ClipboardExchangeError = @"An error occurred while attempting to exchange data with the clipboard: {0}.";
        /// <summary>
        /// Verbatim strings cannot hold escape sequences, so the blank line is spliced in as a
        /// regular "\n\n" literal. The compiler joins constant strings, so the result is still a
        /// const.
        /// </summary>
        public const string CloseConfirmation = @"There are changes to the filter list that have not been saved." + "\n\n" + @"Do you want to save the filters?";

        /// <summary>
        /// Labels are bracketed, which sets them apart from real color names in the same list.
        /// </summary>
        public const string ColorCustom = @"[Custom]";
        public const string ColorDefault = @"[Default]";

        public const string ColumnHeaderShortcut = @"";
        /// <summary>
        /// Text for the filter list's column headers.
        /// </summary>
        public const string ColumnHeaderModifiers = @"Modifiers";
        public const string ColumnHeaderFilterPattern = @"Pattern";
        public const string ColumnHeaderHits = @"Hits";
        public const string ColumnHeaderDescription = @"Description";

        /// <summary>
        /// An ampersand marks the next letter as the control's keyboard access key in Windows
        /// Forms, so "&amp;Description:" shows "Description:" with D as the key.
        /// </summary>
        public const string DescriptionText = @"&Description:";

        /// <summary>
        /// Context-menu labels for the filter list; each ampersand picks that item's access key.
        /// </summary>
        public const string ContextMenuFilterAdd = @"Add &New Filter...";
        public const string ContextMenuFilterEdit = @"&Edit...";
        public const string ContextMenuFilterCopy = @"&Copy";
        public const string ContextMenuFilterPaste = @"P&aste";
        public const string ContextMenuFilterFindDialog = @"&Find...";
        public const string ContextMenuFilterFindPrevious = @"&Previous Match";
        public const string ContextMenuFilterFindNext = @"Ne&xt Match";
        public const string ContextMenuFilterMoveDown = @"Move &Down";
        public const string ContextMenuFilterMoveUp = @"Move &Up";
        public const string ContextMenuFilterRemove = @"&Remove";

        /// <summary>
        /// Button captions; the ampersands set access keys, and "Cancel" has none.
        /// </summary>
        public const string DialogApply = @"&Apply";
        public const string DialogCancel = @"Cancel";
        public const string DialogOK = @"&OK";
        public const string DialogMore = @"More >>";

        public const string DragDropText = @"Drag-and-dropped text";
        /// <summary>
        /// {0} receives the error detail from reading the dropped data.
        /// </summary>
        public const string DragDropError = @"An error occurred while attempting to access the dropped data: {0}.";

        public const string EncodingDialogTitle = @"Select character encoding";
        public const string EncodingDialogOther = @"Other encoding:";
        /// <summary>
        /// {0} receives the system default encoding's name.
        /// </summary>
        public const string EncodingDialogSystemDefault = @"System Default ({0})";

        /// <summary>
        /// {0} receives the error detail.
        /// </summary>
        public const string FileOpenError = @"An error occurred while attempting to read the file: {0}.";
        /// <summary>
        /// Windows Forms file-dialog filters are description|pattern pairs joined by pipes. Begin
        /// ends with a pipe and End does not, so Begin + End alone gives "Text Files
        /// (*.txt;*.log)|*.txt;*.log|All Files (*)|*", two entries. Any pairs placed between them
        /// must also end with a pipe.
        /// </summary>
        public const string FileOpenSaveFilterBegin = @"Text Files (*.txt;*.log)|*.txt;*.log|";
        public const string FileOpenSaveFilterEnd = @"All Files (*)|*";
        public const string FileSaveError = @"An error occurred while attempting to write the file: {0}.";

        public const string FilterCaseSensitive = @"C&ase-sensitive";
        public const string FilterForegroundColor = @"Text Co&lor:";
        public const string FilterBackgroundColor = @"&Background:";
        public const string FilterExcluding = @"E&xcluding";
        /// <summary>
        /// {0} receives the name the message refers to.
        /// </summary>
        public const string FilterFileParseError = @"The file is not a valid {0} filter file.";
        public const string FilterInvalidText = @"The text box must contain at least one character of text";
        /// <summary>
        /// A complete filter string of two pairs: filter files first, then all files.
        /// </summary>
        public const string FilterLoadSaveFilter = @"Filter Files (*.tat)|*.tat|All Files (*)|*";
        public const string FilterMarker = @"&Marker:";
        public const string FilterMatchesMarker = @"Marked by marker";
        /// <summary>
        /// Label text describing how a filter matches a line.
        /// </summary>
        public const string FilterMatchesText = @"Matches text";
        public const string FilterRegularExpression = @"&Regular expression";
        public const string FilterRegularExpressionToolTip = @"Right-click this checkbox for help with regular expression syntax";
        public const string FilterRegularExpressionURL = @"https://msdn.microsoft.com/en-us/library/hs600312.aspx";
        public const string FilterRegularExpressionURLError = @"Unable to display the web page: {0}.";
        public const string FilterText = @"&Text:";
        public const string FilterTitleAdd = @"Add Filter";
        public const string FilterTitleEdit = @"Edit Filter";
        public const string MultiFilterTitleEdit = @"Edit Multiple Filters";

        // Placeholder text displayed in filter edit dialog controls when the selected filters have different values
        public const string MultipleValuesTextboxText = @"[multiple values]";
        public const string MultipleValuesComboboxText = @"[multiple]";

        /// <summary>
        /// Heading for the tool tip that lists matching filters.
        /// </summary>
        public const string FilterToolTipHeader = @"Matching Filters";

        /// <summary>
        /// The slots are reversed, so the second argument is printed first:
        /// string.Format(FilterToStringCyclesFormatString, "error", 3) gives "3. error".
        /// </summary>
        public const string FilterToStringCyclesFormatString = @"{1}. {0}";
        public const string FilterToStringMatches = @"";
        /// <summary>
        /// Short bracketed tags for a filter's options, one per setting, so a filter's options fit
        /// in one short line of text.
        /// </summary>
        public const string FilterToStringMarkedFormatString = @"[#]";
        public const string FilterToStringRegularExpression = @"[R]";
        public const string FilterToStringExcluding = @"[!]";
        public const string FilterToStringSensitive = @"[Aa]";
        public const string FilterToStringInsensitive = "";

        public const string FilterType = @"&Filter:";
        /// <summary>
        /// {0} receives one value shown in parentheses after the fixed wording.
        /// </summary>
        public const string UnnamedFilterLineTooltip = @"Unnamed filter ({0})";
        /// <summary>
        /// {0} is printed before the parentheses and {1} inside them.
        /// </summary>
        public const string NamedFilterLineTooltip = @"{0} ({1})";
        public const string FilterUnrecognized = @"One or more filter types were unrecognized and have not been loaded.";

        public const string FindReverse = @"Re&verse";
        public const string FindTitle = @"Find";

        /// <summary>
        /// {0} receives the upper bound; with 500 the message reads "Must specify a line number
        /// from 1 to 500".
        /// </summary>
        public const string GoToInvalidLineNumber = @"Must specify a line number from 1 to {0}";
        public const string GoToLine = @"&Line number:";
        public const string GoToTitle = @"Go To";

        /// <summary>
        /// {0} appears twice; string.Format puts the same argument in both places, so one value is
        /// enough.
        /// </summary>
        public const string HelpDocumentationConfirm = @"{0} is about to replace the current lines and filters with lines from its documentation file and a few sample filters." + "\n\n" + @"(To preserve your current data: cancel this operation, open a new {0} window, and view the documentation file in that window.)";

        public const string LineSource = "Source: ";

        /// <summary>
        /// Four slots, {0} to {3}; {1} and {2} are printed next to each other with no separator.
        /// </summary>
        public const string MainWindowTitleFormat = @"{0} - {1}{2} - {3}";

        /// <summary>
        /// Menu captions; each ampersand marks that item's access key, and a trailing "..." follows
        /// the usual convention for items that open a dialog.
        /// </summary>
        public const string MenuEdit = @"&Edit";
        public const string MenuEditCopy = @"&Copy";
        public const string MenuEditFind = @"&Find...";
        public const string MenuEditFindNext = @"Find &Next";
        public const string MenuEditFindPrevious = @"Find P&revious";
        public const string MenuEditGoTo = @"&Go To...";
        public const string MenuEditPaste = @"&Paste";
        public const string MenuEditCopyFilters = @"Copy F&ilters";
        public const string MenuEditPasteFilters = @"Paste Fi&lters";
        public const string MenuEditPluginSettings = @"Plug-in &Settings";
        public const string MenuEditSelectAll = @"Select &All";
        public const string MenuEditPreferences = @"Pr&eferences...";

        public const string MenuFile = @"&File";
        public const string MenuFileExit = @"E&xit";
        public const string MenuFileLoadFilters = @"&Load Filters...";
        public const string MenuFileOpen = @"&Open...";
        public const string MenuFileReload = @"&Reload";
        public const string MenuFileSaveCurrentLines = @"&Save Current Lines...";
        public const string MenuFileSaveFilters = @"Sa&ve Filters";
        public const string MenuFileSaveFiltersAs = @"S&ave Filters As...";
        public const string MenuFileAppendFilters = @"A&ppend to Existing Filters...";
        public const string MenuFileRecentFiles = @"Recent &Files";
        public const string MenuFileRecentFilters = @"Recent F&ilter Files";
        public const string MenuFileRecentFilesClear = @"&Clear Recent Files List";
        public const string MenuFileRecentFiltersClear = @"&Clear Recent Filter Files List";

        /// <summary>
        /// Filter menu captions, with access keys marked the same way.
        /// </summary>
        public const string MenuFilter = @"Fi&lters";
        public const string MenuFilterAddFilter = @"Add &New Filter...";
        public const string MenuFilterEnableAllFilters = @"E&nable All Filters";
        public const string MenuFilterDisableAllFilters = @"&Disable All Filters";
        public const string MenuFilterEditFilter = @"&Edit Selected Filter(s)...";
        public const string MenuFilterMatchPrev = @"&Previous Match";
        public const string MenuFilterMatchNext = @"Ne&xt Match";
        public const string MenuFilterRemoveFilter = @"&Remove Selected Filter";
        public const string MenuFilterRemoveAllFilters = @"Remove A&ll Filters";

        public const string MenuHelp = @"&Help";
        public const string MenuHelpAbout = @"&About";
        public const string MenuHelpDocumentation = @"&Documentation";

        /// <summary>
        /// View menu captions; the encoding and location entries are submenu items.
        /// </summary>
        public const string MenuView = @"&View";
        public const string MenuViewEncoding = @"E&ncoding";
        public const string MenuViewEncoding1252 = @"&Windows 1252";
        public const string MenuViewEncodingGB18030 = @"&GB18030";
        public const string MenuViewEncodingMoreEncodings = @"&More encodings...";
        public const string MenuViewEncodingSystemDefault = @"System &Default";
        public const string MenuViewEncodingUtf8 = @"UTF-&8";
        public const string MenuViewFilterListLocation = @"&Filter List Location";
        public const string MenuViewFilterListLocationBottom = @"&Bottom";
        public const string MenuViewFilterListLocationLeft = @"&Left";
        public const string MenuViewFilterListLocationRight = @"&Right";
        public const string MenuViewFilterListLocationTop = @"&Top";
        public const string MenuViewShowOnlyFilteredLines = @"S&how Only Filtered Lines";
        public const string MenuViewShowFilterToolTip = @"Show Filt&er Tool Tip";
        public const string MenuViewShowLineNumbers = @"Show &Line Numbers";
        public const string MenuViewShowMarkers = @"Show &Markers";
        public const string MenuViewShowMarkersAlways = @"&Always";
        public const string MenuViewShowMarkersNever = @"&Never";
        public const string MenuViewShowMarkersWhenInUse = @"&Only When In Use";
        public const string MenuViewZoomIn = @"Zoom &In";
        public const string MenuViewZoomOut = @"Zoom &Out";
        public const string MenuViewZoomReset = @"&Reset Zoom";

        /// <summary>
        /// Preferences dialog captions and messages.
        /// </summary>
        public const string PreferencesDialogDefaults = @"Restore &Defaults";
        public const string PreferencesDialogImport = @"&Import...";
        public const string PreferencesDialogExport = @"&Export...";
        /// <summary>
        /// Inside a verbatim string a doubled quote stands for one quote character, so the text
        /// shows "{0}" inside plain quotes around the encoding name.
        /// </summary>
        public const string PreferencesDialogEncodingValidationError = @"The character encoding ""{0}"" is not present on this operating system. Some common encodings are ""UTF-8"", ""GB18030"", and ""Windows-1252"".";
        /// <summary>
        /// {0} and {1} receive the lower and upper bounds of the valid range.
        /// </summary>
        public const string PreferencesDialogValidationError = @"The value should be an integer between {0} and {1}.";
        public const string PreferencesImportTitle = @"Import";
        public const string PreferencesExportTitle = @"Export";
        public const string PreferencesExportError = @"An error occurred while attempting to write the file: {0}.";
        public const string PreferencesImportError = @"An error occurred while attempting to read the file: {0}.";
        public const string PreferencesSaveError = @"An error occurred while attempting to save preferences: {0}.";
        /// <summary>
        /// A filter string of two pairs: XML files, then all files.
        /// </summary>
        public const string PreferencesImportExportFilter = @"XML Files (*.xml)|*.xml;|All Files (*)|*";
        /// <summary>
        /// Built from constant pieces joined by "\n", like CloseConfirmation.
        /// </summary>
        public const string PreferencesExportChangedMessage = @"The settings have been changed." + "\n" + @"Do you wish to apply the settings before exporting them?";
        public const string PreferencesImportChangedMessage = @"The settings have been changed." + "\n" + @"Do you want to overwrite your changes?";
        public const string PreferencesImportParseError = @"The file is not a valid {0} configuration file.";
        public const string PreferencesTitle = @"Preferences";

        /// <summary>
        /// {0} receives the name placed at the start of the sentence.
        /// </summary>
        public const string ReplaceLinesConfirmation = @"{0} is about to replace the current text.";
        public const string ReplacementCharacter = @"�";

        /// <summary>
        /// Short status-bar labels, each next to the tool tip that explains it.
        /// </summary>
        public const string StatusFilteredLinesAbbreviation = @"Fil";
        public const string StatusFilteredLinesToolTip = @"Filtered Lines";
        public const string StatusFilterListDirtyIndicator = @"*";
        public const string StatusNoFileLoaded = @"[No file loaded]";
        public const string StatusNoFilterFile = @"[No filter file]";
        public const string StatusSelectedLinesAbbreviation = @"Sel";
        public const string StatusSelectedLinesToolTip = @"Selected Lines";
        public const string StatusTotalLinesAbbreviation = @"Total";
        public const string StatusTotalLinesToolTip = @"Total Lines";
        /// <summary>
        /// A .NET custom numeric format. The backslash makes % a literal character, so 150 formats
        /// as "150 %". An unescaped % would multiply the value by 100 and give "15000 %".
        /// </summary>
        public const string StatusZoomLevelNumberFormat = @"0 \%";
        public const string StatusZoomLevelToolTip = @"Zoom Level";

        public const string ToggleMarker = "Toggle Marker";
        /// <summary>
        /// {0} and {1} are joined by " ... ".
        /// </summary>
        public const string TruncatedLineFormat = @"{0} ... {1}";
        public const string TruncatedLineMessage = @"[TextAnalysisTool.NET could not display the whole line. Filtering, copying, and searching are unaffected.]";

        public const string UnexpectedError = @"An unexpected error occurred: {0}.";
        /// <summary>
        /// Has no slots, so it can be shown without formatting.
        /// </summary>
        public const string UnhandledSecurityException = @"Sorry, a system security exception has occurred and the application is about to terminate!" + "\n\n" + @"The most common cause of this problem is attempting to run the application from a network share (by default the .NET Framework does not allow this).  Please copy the executable to your machine and try again.  If the error persists, please report this problem.";
        /// <summary>
        /// Three slots: {0} and {1} on one line joined by " - ", and {2} on the next line.
        /// </summary>
        public const string UnhandledException = @"Sorry, an unhandled exception has occurred and the application is about to terminate!" + "\n\n" + @"Please report this problem and include the following details:" + "\n\n" + @"{0} - {1}" + "\n" + @"{2}";

        public const string PasteTextConfirmationDialogTitle = @"Confirm Paste";
        public const string PasteTextConfirmationMessage = @"Replace the current text with the contents of the clipboard?";
        /// <summary>
        /// The ampersand makes D the checkbox's access key.
        /// </summary>
        public const string PasteTextConfirmationNeverAskAgainMessage = @"&Don't show this message again.";

        /// <summary>
        /// {0} receives the plug-in's name and {1} the error detail, following the wording of the
        /// text.
        /// </summary>
        public const string FileOpenErrorPlugin = @"An error occurred while attempting to read the file (via plug-in {0}): {1}.";

        public const string MenuHelpPlugins = @"Installed &plug-ins";
        public const string PluginsInstalledNone = @"There are no plug-ins installed." + "\n\n" + @"(Please see the documentation for information about how to install plug-ins.)";
        /// <summary>
        /// Ends with a newline, so entries appended after it each start on their own line.
        /// </summary>
        public const string PluginsInstalledHeader = @"The following plug-ins are installed:" + "\n";
        /// <summary>
        /// Six slots, {0} to {5}, each entry ending with "\n", so a header followed by several
        /// entries gives one line per plug-in.
        /// </summary>
        public const string PluginsInstalledEntry = @"{0}) {1}: {2} ({3})  [{4}, {5}]" + "\n";
        /// <summary>
        /// Uses only {0} and {1}; a disabled entry shows the fixed tag instead of the other four
        /// values.
        /// </summary>
        public const string PluginsInstalledEntryDisabled = @"{0}) {1}: [Disabled]" + "\n";
        /// <summary>
        /// Formatted twice. The doubled braces survive the first string.Format as a literal {0}:
        /// Format(PluginLoadError, "a.dll") gives "...plug-in file a.dll: {0}.", and a second
        /// Format then fills in the error text.
        /// </summary>
        public const string PluginLoadError = @"An error occurred while attempting to load plug-in file {0}: {{0}}.";
        /// <summary>
        /// PluginWrapper.CallPluginSafely fills {0} with the plug-in type's Name, {1} with its
        /// AssemblyLocation and {2} with ApplicationName. It shows the message when a plug-in call
        /// throws anything other than FileLoadException, and then disables that wrapper.
        /// </summary>
        public const string PluginUseError = @"An error occurred while attempting to use the {0} plug-in (from {1}).  The plug-in has been disabled for this instance of {2}.";

        /// <summary>
        /// Category heading for the Behavior options; each option below has a matching Name and
        /// Description pair.
        /// </summary>
        public const string OptionsBehaviorCategory = "Behavior";
        public const string OptionsBehaviorMaxNumberOfRecentItemsName = "Max Number of Recent Items";
        public const string OptionsBehaviorMaxNumberOfRecentItemsDescription = "Maximum number of recent files or recent filter files displayed in the corresponding File menus.";
        public const string OptionsBehaviorFileNameDisplayStyleName = "File Name Display Style";
        public const string OptionsBehaviorFileNameDisplayStyleDescription = "How to display the file name in the title bar.";
        public const string OptionsBehaviorFileNameDisplayLengthName = "File Name Display Length";
        public const string OptionsBehaviorFileNameDisplayLengthDescription = "Length of the file name to display in the title bar. Only used for styles RetainPathEnd and RetainPathRootAndEnd.";
        public const string OptionsBehaviorBeepOnSearchEndName = "Beep on Search End";
        /// <summary>
        /// Describes the beep setting; the Description strings are prose with no format slots.
        /// </summary>
        public const string OptionsBehaviorBeepOnSearchEndDescription = "If set to true, will play a beep when the search wraps around the document.";
        public const string OptionsBehaviorPasteTextOverwriteName = "Overwrite Text on Paste";
        public const string OptionsBehaviorPasteTextOverwriteDescription = "Indicates whether attempts to paste text into the tool will always replace the current text, leave it alone, or ask the user.";
        public const string OptionsBehaviorCopyLineNumbersName = "Copy Line Numbers";
        public const string OptionsBehaviorCopyLineNumbersDescription = "Indicates when to include line numbers when copying text to the clipboard.";
        public const string OptionsBehaviorDefaultEncodingName = "Default Encoding";
        public const string OptionsBehaviorDefaultEncodingDescription = "The character encoding used to read a file. This can be overridden by UTF byte order marks or via the View/Encoding menu.";
        public const string OptionsBehaviorFiltersDirtiedName = "Mark Filters Changed";
        public const string OptionsBehaviorFiltersDirtiedDescription = "Selects when the filter list is considered changed. AddRemoveEdit excludes changes like enable, disable, and move.";
        public const string OptionsBehaviorFiltersColumnLayoutName = "Remember Filter Column Layout";
        public const string OptionsBehaviorFiltersColumnLayoutDescription = "Remember the order and width of columns in the filter list.";
        public const string OptionsBehaviorShowFilterToolTipName = "Show Filter Tool Tip";
        public const string OptionsBehaviorShowFilterToolTipDescription = "Show a tool tip with the filters that match the line the pointer is over.";
        public const string OptionsBehaviorShowLineNumbersName = "Show Line Numbers";
        public const string OptionsBehaviorShowLineNumbersDescription = "Indicates whether or not to show line numbers.";
        public const string OptionsBehaviorShowMarkersColumnName = "Show Markers Column";
        public const string OptionsBehaviorShowMarkersColumnDescription = "Indicates when to show the markers column next to the lines of text.";
        public const string OptionsBehaviorTabSizeName = "Tab Size";
        /// <summary>
        /// This is a regular string, not a verbatim one, so "\\t" becomes a backslash followed by
        /// t; the description shows the two characters \t instead of a real tab.
        /// </summary>
        public const string OptionsBehaviorTabSizeDescription = "Character width of each Tab character ('\\t').";

        /// <summary>
        /// Category heading for the color and font options, again as Name and Description pairs.
        /// </summary>
        public const string OptionsColorsAndFontsCategory = "Colors and Fonts";
        public const string OptionsColorsAndFontsWindowTextColorName = "Window Text Color";
        public const string OptionsColorsAndFontsWindowTextColorDescription = "The text color in the line display area.";
        public const string OptionsColorsAndFontsWindowColorName = "Window Color";
        public const string OptionsColorsAndFontsWindowColorDescription = "The background color in the line display area.";
        public const string OptionsColorsAndFontsGrayTextColorName = "Gray Text Color";
        public const string OptionsColorsAndFontsGrayTextColorDescription = "The text color used both in the Markers Column and for the grayed out text in the line display area.";
        public const string OptionsColorsAndFontsGrayBackgroundColorName = "Gray Background Color";
        public const string OptionsColorsAndFontsGrayBackgroundColorDescription = "The background color used both in the Markers Column and for the grayed out text in the line display area.";
        public const string OptionsColorsAndFontsHighlightTextColorName = "Highlight Text Color";
        public const string OptionsColorsAndFontsHighlightTextColorDescription = "The text color used for the selected lines in the line display area.";
        public const string OptionsColorsAndFontsHighlightColorName = "Highlight Color";
        public const string OptionsColorsAndFontsHighlightColorDescription = "The background color used for the selected lines in the line display area.";
        public const string OptionsColorsAndFontsFilterHighlightColorName = "Filter Highlight Color";
        public const string OptionsColorsAndFontsFilterHighlightColorDescription = "The background color used for the selected filters in the filter display area.";
        public const string OptionsColorsAndFontsFilterHighlightBoxColorName = "Filter Highlight Box Color";
        public const string OptionsColorsAndFontsFilterHighlightBoxColorDescription = "The focus box color drawn around the selected filters in the filter display area.";
        public const string OptionsColorsAndFontsLineFontName = "Line Font";
        public const string OptionsColorsAndFontsLineFontDescription = "The font used for displaying lines.";

        // Enumeration local names.

        public const string Bottom = "Bottom";
        /// <summary>
        /// Display names for the four sides, grouped under the enumeration heading above.
        /// </summary>
        public const string Left = "Left";
        public const string Right = "Right";
        public const string Top = "Top";

        // KeyboardShortcut.

        public const string CtrlDown = "Ctrl+Down";
        /// <summary>
        /// Key-combination display text for keyboard shortcuts, one for each arrow key with Ctrl.
        /// </summary>
        public const string CtrlLeft = "Ctrl+Left";
        public const string CtrlRight = "Ctrl+Right";
        public const string CtrlUp = "Ctrl+Up";
    }
}
