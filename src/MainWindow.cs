/*
 * Builds the application's main form: a menu bar, a line list and a filter list divided by a
 * draggable splitter, and a status strip. The constructor takes the tool object and both display
 * controls ready-made. It wires every menu item to a click handler and the line list's events to
 * status-label updates. It then docks the controls according to saved settings. Most handlers hand
 * the work to the tool object or to one of the displays. Window bounds, splitter percentage,
 * recent-file lists and view options are read from and written to Settings. Enabled and checked
 * states of most menu items are set by one shared handler just before a drop-down opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// An empty designer category makes Visual Studio open this file as code rather than in the
    /// forms designer; the whole layout is built in the constructor.
    /// </summary>
    [DesignerCategory("")]
    internal sealed class MainWindow : Form
    {
        /// <summary>
        /// Tool object that owns the loaded lines, the filter collection, plugins and the current
        /// encoding; most commands below are forwarded to it.
        /// </summary>
        private readonly CTextAnalysisTool m_textAnalysisTool;
        /// <summary>
        /// Menu items kept as fields are the ones that Menu_Opening enables, checks or compares
        /// against, or that the recent-items methods repopulate; items needing no later update stay
        /// as constructor locals.
        /// </summary>
        private readonly FullyEnabledMenuItem m_menuFileReload;
        private readonly FullyEnabledMenuItem m_menuFileSaveCurrentLines;
        private readonly FullyEnabledMenuItem m_menuFile;
        private readonly FullyEnabledMenuItem m_menuFileRecentFiles;
        private readonly FullyEnabledMenuItem m_menuFileRecentFilters;
        private readonly FullyEnabledMenuItem m_menuFileSaveFilters;
        private readonly FullyEnabledMenuItem m_menuEditCopy;
        private readonly FullyEnabledMenuItem m_menuEditCopyLegacy;
        private readonly FullyEnabledMenuItem m_menuEditPaste;
        private readonly FullyEnabledMenuItem m_menuEditPasteLegacy;
        private readonly FullyEnabledMenuItem m_menuEditSelectAll;
        private readonly FullyEnabledMenuItem m_menuEditFind;
        private readonly FullyEnabledMenuItem m_menuEditFindReverse;
        private readonly FullyEnabledMenuItem m_menuEditFindPrevious;
        private readonly FullyEnabledMenuItem m_menuEditFindNext;
        private readonly FullyEnabledMenuItem m_menuEditGoTo;
        private readonly FullyEnabledMenuItem m_menuEditPreferences;
        private readonly FullyEnabledMenuItem m_menuEdit;
        private readonly FullyEnabledMenuItem m_menuViewEncoding;
        /// <summary>
        /// The four filter-list location items carry their DockStyle in Tag, and Menu_Opening
        /// checks the one equal to Settings.FilterListLocation.
        /// </summary>
        private readonly FullyEnabledMenuItem m_menuViewFilterListLeft;
        private readonly FullyEnabledMenuItem m_menuViewFilterListRight;
        private readonly FullyEnabledMenuItem m_menuViewFilterListTop;
        private readonly FullyEnabledMenuItem m_menuViewFilterListBottom;
        private readonly FullyEnabledMenuItem m_menuViewFilterListLocation;
        private readonly FullyEnabledMenuItem m_menuViewShowOnlyFilteredLines;
        private readonly FullyEnabledMenuItem m_menuViewShowLineNumbers;
        private readonly FullyEnabledMenuItem m_menuViewShowFilterToolTip;
        /// <summary>
        /// The three marker items carry a ShowMarkersState in Tag and act as a radio group, with
        /// exactly one checked.
        /// </summary>
        private readonly FullyEnabledMenuItem m_menuViewMarkersAlways;
        private readonly FullyEnabledMenuItem m_menuViewMarkersNever;
        private readonly FullyEnabledMenuItem m_menuViewMarkersWhenInUse;
        private readonly FullyEnabledMenuItem m_menuViewShowMarkers;
        private readonly FullyEnabledMenuItem m_menuViewZoomIn;
        private readonly FullyEnabledMenuItem m_menuViewZoomOut;
        private readonly FullyEnabledMenuItem m_menuViewZoomReset;
        private readonly FullyEnabledMenuItem m_menuView;
        private readonly FullyEnabledMenuItem m_menuFilterEditFilter;
        private readonly FullyEnabledMenuItem m_menuFilterRemoveFilter;
        private readonly FullyEnabledMenuItem m_menuFilterMatchPrev;
        private readonly FullyEnabledMenuItem m_menuFilterMatchNext;
        private readonly FullyEnabledMenuItem m_menuEditCopyFilters;
        private readonly FullyEnabledMenuItem m_menuEditPasteFilters;
        private readonly FullyEnabledMenuItem m_menuFilterEnableAllFilters;
        private readonly FullyEnabledMenuItem m_menuFilterDisableAllFilters;
        private readonly FullyEnabledMenuItem m_menuFilterRemoveAllFilters;
        private readonly FullyEnabledMenuItem m_menuFilter;
        /// <summary>
        /// Both displays are created outside this form and only configured and docked here.
        /// </summary>
        private readonly LineCollectionDisplay m_lineCollectionDisplay;
        /// <summary>
        /// Sits between the line list and the filter list; its dock side and thickness are set by
        /// SetFilterListLocation, and drags are turned into a saved percentage by OnSplitterMoving.
        /// </summary>
        private readonly Splitter m_splitter;
        private readonly FilterCollectionDisplay m_filterCollectionDisplay;
        /// <summary>
        /// The status labels are added to the strip in order: message, selection, filtered lines,
        /// total lines, zoom.
        /// </summary>
        private readonly StatusStrip m_statusStrip;
        private readonly ToolStripStatusLabel m_statusMessage;
        /// <summary>
        /// Not added to the strip at construction; it is inserted at index 1 only while
        /// only-filtered lines are shown and removed again when that view is turned off.
        /// </summary>
        private readonly ToolStripStatusLabel m_statusFiltering;
        private readonly ToolStripStatusLabel m_statusSelection;
        private readonly ToolStripStatusLabel m_statusLines;
        private readonly ToolStripStatusLabel m_statusTotal;
        private readonly ToolStripStatusLabel m_statusZoom;
        /// <summary>
        /// These remember the 1-based file-type choice last picked in each file dialog so the next
        /// dialog opens on it; all start at 1, and the two preferences indexes are only handed to
        /// OptionsDialog.
        /// </summary>
        private int m_fileOpenFilterIndex;
        private int m_fileSaveCurrentLinesFilterIndex;
        private int m_fileLoadFiltersFilterIndex;
        private int m_fileSaveFiltersFilterIndex;
        private int m_preferencesExportFilterIndex;
        private int m_preferencesImportFilterIndex;

        /// <summary>
        /// Layout is suspended for the whole build, so adding menus and controls does not trigger a
        /// layout pass each time; one pass runs at the end after docking is set.
        /// </summary>
        public MainWindow(CTextAnalysisTool textAnalysisTool, LineCollectionDisplay lineCollectionDisplay, FilterCollectionDisplay filterCollectionDisplay)
        {
            m_textAnalysisTool = textAnalysisTool;

            MenuStrip mainMenu = new MenuStrip();
            mainMenu.SuspendLayout();
            SuspendLayout();

            // Saved state and bounds are applied only when the saved start position is Manual; for
            // other start positions the form places itself and the saved rectangle is not used.
            StartPosition = Settings.WindowPositionStart;
            if (FormStartPosition.Manual == StartPosition)
            {
                WindowState = Settings.WindowPositionState;
                Bounds = Settings.WindowPositionRectangle;
            }

            MinimumSize = new Size(200, 200);
            Text = Resource.ApplicationName;
            Icon = Resource.ApplicationIcon;
            // Required for OnDragEnter and OnDragDrop to receive files or text dropped onto the
            // form.
            AllowDrop = true;

            // Closing runs through MainWindow_FormClosing, which can prompt to save filters and
            // cancel the close.
            FormClosing += new FormClosingEventHandler(this.MainWindow_FormClosing);


            // Prepare the File menu

            FullyEnabledMenuItem fileOpen = new FullyEnabledMenuItem(
                Resource.MenuFileOpen, null, FileOpen_Click,
                Keys.Control | Keys.O);

            // F5 reloads the current lines; Menu_Opening enables it only when ReloadLinesPossible
            // is true.
            m_menuFileReload = new FullyEnabledMenuItem(
                Resource.MenuFileReload, null, FileReload_Click,
                Keys.F5);

            m_menuFileSaveCurrentLines = new FullyEnabledMenuItem(
                Resource.MenuFileSaveCurrentLines, null, FileSaveCurrentLines_Click,
                Keys.Control | Keys.S);

            FullyEnabledMenuItem fileLoadFilters = new FullyEnabledMenuItem(
                Resource.MenuFileLoadFilters, null, FileLoadFilters_Click);

            m_menuFileSaveFilters = new FullyEnabledMenuItem(
                Resource.MenuFileSaveFilters, null, FileSaveFilters_Click);

            FullyEnabledMenuItem fileSaveFiltersAs = new FullyEnabledMenuItem(
                Resource.MenuFileSaveFiltersAs, null, FileSaveFiltersAs_Click);

            FullyEnabledMenuItem fileAppendFilters = new FullyEnabledMenuItem(
                Resource.MenuFileAppendFilters, null, FileAppendFilters_Click);

            // Left empty here; UpdateRecentFilesMenus fills it from Settings.RecentFiles, and the
            // filters submenu below is filled the same way.
            m_menuFileRecentFiles = new FullyEnabledMenuItem(Resource.MenuFileRecentFiles);

            m_menuFileRecentFilters = new FullyEnabledMenuItem(Resource.MenuFileRecentFilters);

            FullyEnabledMenuItem fileExit = new FullyEnabledMenuItem(
                Resource.MenuFileExit, null, FileExit_Click);

            m_menuFile = new FullyEnabledMenuItem(Resource.MenuFile);
            m_menuFile.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    fileOpen,
                    m_menuFileReload,
                    m_menuFileSaveCurrentLines,
                    new ToolStripSeparator(),
                    fileLoadFilters,
                    m_menuFileSaveFilters,
                    fileSaveFiltersAs,
                    fileAppendFilters,
                    new ToolStripSeparator(),
                    m_menuFileRecentFiles,
                    m_menuFileRecentFilters,
                    new ToolStripSeparator(),
                    fileExit
                });
            // Each top-level menu that needs live state hooks the same Menu_Opening handler, which
            // branches on the sender.
            m_menuFile.DropDownOpening += new EventHandler(Menu_Opening);


            // Prepare the Edit menu

            EventHandler copyClickEvent = new EventHandler(EditCopy_Click);
            m_menuEditCopy = new FullyEnabledMenuItem(
                Resource.MenuEditCopy, null, copyClickEvent,
                Keys.Control | Keys.C);
            // A hidden second item lets a second shortcut (Ctrl+Insert) share the Copy handler,
            // which a single item cannot do.
            m_menuEditCopyLegacy = new FullyEnabledMenuItem(
                "", null, copyClickEvent,
                Keys.Control | Keys.Insert);
            m_menuEditCopyLegacy.Visible = false;

            EventHandler pasteClickEvent = new EventHandler(EditPaste_Click);
            m_menuEditPaste = new FullyEnabledMenuItem(
                Resource.MenuEditPaste, null, pasteClickEvent,
                Keys.Control | Keys.V);
            // Shift+Insert, routed to the Paste handler.
            m_menuEditPasteLegacy = new FullyEnabledMenuItem(
                "", null, pasteClickEvent,
                Keys.Shift | Keys.Insert);
            m_menuEditPasteLegacy.Visible = false;

            // Shares the Copy handler, so it copies filters only when EditCopy_Click finds the
            // filter list focused with filters selected; in any other case it copies lines.
            m_menuEditCopyFilters = new FullyEnabledMenuItem(
                Resource.MenuEditCopyFilters, null, copyClickEvent);

            // Shares the Paste handler, which pastes filters whenever the clipboard holds them and
            // otherwise falls back to replacing the lines.
            m_menuEditPasteFilters = new FullyEnabledMenuItem(
                Resource.MenuEditPasteFilters, null, pasteClickEvent);

            m_menuEditSelectAll = new FullyEnabledMenuItem(
                Resource.MenuEditSelectAll, null, EditSelectAll_Click,
                Keys.Control | Keys.A);

            m_menuEditFind = new FullyEnabledMenuItem(
                Resource.MenuEditFind, null, EditFind_Click,
                Keys.Control | Keys.F);

            // Hidden and text-less, bound to EditFind_Click; that handler compares the sender with
            // this field to open the find dialog searching in reverse. No shortcut key is given to
            // it here.
            m_menuEditFindReverse = new FullyEnabledMenuItem(
                null, null, EditFind_Click);
            m_menuEditFindReverse.Visible = false;

            // F2 and F3 step backward and forward through matches of the last find; Menu_Opening
            // enables both only while lines are visible and FindNextMatchPossible is true.
            m_menuEditFindPrevious = new FullyEnabledMenuItem(
                Resource.MenuEditFindPrevious, null, EditFindPrevious_Click,
                Keys.F2);

            m_menuEditFindNext = new FullyEnabledMenuItem(
                Resource.MenuEditFindNext, null, EditFindNext_Click,
                Keys.F3);

            m_menuEditGoTo = new FullyEnabledMenuItem(
                Resource.MenuEditGoTo, null, EditGoTo_Click,
                Keys.Control | Keys.G);

            m_menuEditPreferences = new FullyEnabledMenuItem(
                Resource.MenuEditPreferences, null, EditPreferences_Click);

            m_menuEdit = new FullyEnabledMenuItem(Resource.MenuEdit);
            m_menuEdit.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    m_menuEditCopy,
                    m_menuEditCopyLegacy,
                    m_menuEditPaste,
                    m_menuEditPasteLegacy,
                    new ToolStripSeparator(),
                    m_menuEditCopyFilters,
                    m_menuEditPasteFilters,
                    new ToolStripSeparator(),
                    m_menuEditSelectAll,
                    new ToolStripSeparator(),
                    m_menuEditFind,
                    m_menuEditFindReverse,
                    m_menuEditFindPrevious,
                    m_menuEditFindNext,
                    new ToolStripSeparator(),
                    m_menuEditGoTo,
                    new ToolStripSeparator(),
                    m_menuEditPreferences
                });
            m_menuEdit.DropDownOpening += new EventHandler(Menu_Opening);


            // Prepare the View menu

            m_menuViewShowOnlyFilteredLines = new FullyEnabledMenuItem(
                Resource.MenuViewShowOnlyFilteredLines, null, new EventHandler(ViewShowOnlyFilteredLines_Click),
                Keys.Control | Keys.H);

            m_menuViewShowLineNumbers = new FullyEnabledMenuItem(
                Resource.MenuViewShowLineNumbers, null, ViewShowLineNumbers_Click);

            m_menuViewShowFilterToolTip = new FullyEnabledMenuItem(
                Resource.MenuViewShowFilterToolTip, null, ViewShowFilterToolTip_Click);

            // Tag is read back by ViewShowMarkers_Click to pick the new state and by Menu_Opening
            // to compare against Settings.ShowMarkersColumn.
            m_menuViewMarkersAlways = new FullyEnabledMenuItem(
                Resource.MenuViewShowMarkersAlways, null, ViewShowMarkers_Click);
            m_menuViewMarkersAlways.Tag = ShowMarkersState.Always;

            m_menuViewMarkersNever = new FullyEnabledMenuItem(
                Resource.MenuViewShowMarkersNever, null, ViewShowMarkers_Click);
            m_menuViewMarkersNever.Tag = ShowMarkersState.Never;

            m_menuViewMarkersWhenInUse = new FullyEnabledMenuItem(
                Resource.MenuViewShowMarkersWhenInUse, null, ViewShowMarkers_Click);
            m_menuViewMarkersWhenInUse.Tag = ShowMarkersState.WhenInUse;

            m_menuViewShowMarkers = new FullyEnabledMenuItem(Resource.MenuViewShowMarkers);
            m_menuViewShowMarkers.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    m_menuViewMarkersAlways,
                    m_menuViewMarkersNever,
                    m_menuViewMarkersWhenInUse
                });

            m_menuViewZoomIn = new FullyEnabledMenuItem(
                Resource.MenuViewZoomIn, null, ViewZoomIn_Click);
            // Only the displayed shortcut text is set for zoom in and zoom out; no ShortcutKeys
            // value is assigned to either item here, unlike zoom reset below.
            m_menuViewZoomIn.ShortcutKeyDisplayString = "Ctrl++";

            m_menuViewZoomOut = new FullyEnabledMenuItem(
                Resource.MenuViewZoomOut, null, ViewZoomOut_Click);
            m_menuViewZoomOut.ShortcutKeyDisplayString = "Ctrl+-";

            m_menuViewZoomReset = new FullyEnabledMenuItem(
                Resource.MenuViewZoomReset, null, ViewZoomReset_Click,
                Keys.Control | Keys.D0);

            // Ctrl+arrow moves the filter list to that side; the display text comes from
            // resources.
            m_menuViewFilterListLeft = new FullyEnabledMenuItem(
                Resource.Left, null, ViewFilterList_Click,
                Keys.Control | Keys.Left);
            m_menuViewFilterListLeft.Tag = DockStyle.Left;
            m_menuViewFilterListLeft.ShortcutKeyDisplayString = Resource.CtrlLeft;

            m_menuViewFilterListRight = new FullyEnabledMenuItem(
                Resource.Right, null, ViewFilterList_Click,
                Keys.Control | Keys.Right);
            m_menuViewFilterListRight.Tag = DockStyle.Right;
            m_menuViewFilterListRight.ShortcutKeyDisplayString = Resource.CtrlRight;

            m_menuViewFilterListTop = new FullyEnabledMenuItem(
                Resource.Top, null, ViewFilterList_Click,
                Keys.Control | Keys.Up);
            m_menuViewFilterListTop.Tag = DockStyle.Top;
            m_menuViewFilterListTop.ShortcutKeyDisplayString = Resource.CtrlUp;

            m_menuViewFilterListBottom = new FullyEnabledMenuItem(
                Resource.Bottom, null, ViewFilterList_Click,
                Keys.Control | Keys.Down);
            m_menuViewFilterListBottom.Tag = DockStyle.Bottom;
            m_menuViewFilterListBottom.ShortcutKeyDisplayString = Resource.CtrlDown;

            m_menuViewFilterListLocation = new FullyEnabledMenuItem(Resource.MenuViewFilterListLocation);
            m_menuViewFilterListLocation.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    m_menuViewFilterListLeft,
                    m_menuViewFilterListRight,
                    m_menuViewFilterListTop,
                    m_menuViewFilterListBottom
                });
            m_menuViewFilterListLocation.DropDownOpening += new EventHandler(Menu_Opening);

            // Each encoding item's Tag is a short encoding name that Menu_Opening compares with
            // CurrentEncoding.WebName. The empty Tag marks the system-default entry. The last item
            // has no Tag, so it is never checked and opens the full encoding dialog instead.
            m_menuViewEncoding = new FullyEnabledMenuItem(Resource.MenuViewEncoding);
            m_menuViewEncoding.DropDownOpening += new EventHandler(Menu_Opening);
            m_menuViewEncoding.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    new FullyEnabledMenuItem(Resource.MenuViewEncodingSystemDefault, null, ViewSetEncoding_Click) { Tag = "" },
                    new ToolStripSeparator(),
                    new FullyEnabledMenuItem(Resource.MenuViewEncoding1252, null, ViewSetEncoding_Click) { Tag = "Windows-1252" },
                    new FullyEnabledMenuItem(Resource.MenuViewEncodingGB18030, null, ViewSetEncoding_Click) { Tag = "GB18030" },                    
                    new FullyEnabledMenuItem(Resource.MenuViewEncodingUtf8, null, ViewSetEncoding_Click) { Tag = "utf-8" },                    
                    new ToolStripSeparator(),
                    new FullyEnabledMenuItem(Resource.MenuViewEncodingMoreEncodings, null, ViewSetEncodingDialog_Click),
                });

            // The View menu and two of its submenus each have their own Menu_Opening hook, because
            // each submenu raises its own DropDownOpening when it expands.
            m_menuView = new FullyEnabledMenuItem(Resource.MenuView);
            m_menuView.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    m_menuViewShowOnlyFilteredLines,
                    m_menuViewShowLineNumbers,
                    m_menuViewShowFilterToolTip,
                    m_menuViewShowMarkers,
                    new ToolStripSeparator(),
                    m_menuViewZoomIn,
                    m_menuViewZoomOut,
                    m_menuViewZoomReset,
                    new ToolStripSeparator(),
                    m_menuViewFilterListLocation,
                    m_menuViewEncoding
                });
            m_menuView.DropDownOpening += new EventHandler(Menu_Opening);


            // Prepare the Filter menu

            FullyEnabledMenuItem filterAddFilter = new FullyEnabledMenuItem(
                Resource.MenuFilterAddFilter, null, FilterAddFilter_Click,
                Keys.Control | Keys.N);

            m_menuFilterEditFilter = new FullyEnabledMenuItem(
                Resource.MenuFilterEditFilter, null, FilterEditFilter_Click);

            m_menuFilterRemoveFilter = new FullyEnabledMenuItem(
                Resource.MenuFilterRemoveFilter, null, FilterRemoveFilter_Click);

            // Shift+F8 and F8 move to the previous or next line matching the selected filter,
            // through the filter display's DoFind.
            m_menuFilterMatchPrev = new FullyEnabledMenuItem(
                Resource.MenuFilterMatchPrev, null, FilterMatchPrev_Click,
                Keys.Shift | Keys.F8);

            m_menuFilterMatchNext = new FullyEnabledMenuItem(
                Resource.MenuFilterMatchNext, null, FilterMatchNext_Click,
                Keys.F8);

            m_menuFilterEnableAllFilters = new FullyEnabledMenuItem(
                Resource.MenuFilterEnableAllFilters, null, FilterEnableAllFilters_Click);

            m_menuFilterDisableAllFilters = new FullyEnabledMenuItem(
                Resource.MenuFilterDisableAllFilters, null, FilterDisableAllFilters_Click);

            m_menuFilterRemoveAllFilters = new FullyEnabledMenuItem(
                Resource.MenuFilterRemoveAllFilters, null, FilterRemoveAllFilters_Click);

            m_menuFilter = new FullyEnabledMenuItem(Resource.MenuFilter);
            m_menuFilter.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    m_menuFilterMatchPrev,
                    m_menuFilterMatchNext,
                    new ToolStripSeparator(),
                    filterAddFilter,
                    new ToolStripSeparator(),
                    m_menuFilterEditFilter,
                    m_menuFilterRemoveFilter,
                    new ToolStripSeparator(),
                    m_menuFilterEnableAllFilters,
                    m_menuFilterDisableAllFilters,
                    m_menuFilterRemoveAllFilters
                });
            m_menuFilter.DropDownOpening += new EventHandler(Menu_Opening);


            // Prepare the Help menu

            FullyEnabledMenuItem helpDocumentation = new FullyEnabledMenuItem(
                Resource.MenuHelpDocumentation, null, HelpDocumentation_Click,
                Keys.F1);

            FullyEnabledMenuItem helpPlugins = new FullyEnabledMenuItem(
                Resource.MenuHelpPlugins, null, HelpPlugins_Click);

            FullyEnabledMenuItem helpAbout = new FullyEnabledMenuItem(
                Resource.MenuHelpAbout, null, HelpAbout_Click);

            // Not hooked to Menu_Opening, so its items keep their initial enabled state.
            FullyEnabledMenuItem menuHelp = new FullyEnabledMenuItem(Resource.MenuHelp);
            menuHelp.DropDownItems.AddRange(
                new ToolStripItem[]
                {
                    helpDocumentation,
                    new ToolStripSeparator(),
                    helpPlugins,
                    new ToolStripSeparator(),
                    helpAbout
                });


            // Prepare the overall menu structure

            mainMenu.Items.AddRange(
                new ToolStripItem[]
                {
                    m_menuFile,
                    m_menuEdit,
                    m_menuView,
                    m_menuFilter,
                    menuHelp
                });


            // Prepare the line collection display

            m_lineCollectionDisplay = lineCollectionDisplay;
            // The line list comes first in tab order and the filter list second.
            m_lineCollectionDisplay.TabIndex = 0;

            // Zoom changes update the zoom label; filter-view changes add or remove the filter
            // icon; selection changes refresh the selected-lines count.
            m_lineCollectionDisplay.ListBox.ZoomLevelChanged +=
                new EventHandler<LineCollectionDisplayListBox.ZoomLevelEventArgs>(m_lineCollectionDisplay_ZoomLevelChanged);

            m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLinesChanged +=
                new EventHandler<LineCollectionDisplayListBox.ShowOnlyFilteredLinesEventArgs>(m_lineCollectionDisplay_ShowOnlyFilteredLinesChanged);

            m_lineCollectionDisplay.ListBox.SelectedIndexChanged +=
                new EventHandler(m_lineCollectionDisplay_SelectedIndexChanged);

            // Double-clicking a line opens the add-filter dialog, the same as Ctrl+N.
            m_lineCollectionDisplay.ListBox.DoubleClick +=
                new EventHandler(m_lineCollectionDisplay_DoubleClick);


            // Prepare the 'splitter' that will split the window in two

            m_splitter = new Splitter();
            m_splitter.SplitterMoving +=
                new SplitterEventHandler(OnSplitterMoving);


            // Prepare the filter collection display

            m_filterCollectionDisplay = filterCollectionDisplay;
            // Fill lets the filter list take whatever space the docked line list and splitter
            // leave.
            m_filterCollectionDisplay.Dock = DockStyle.Fill;
            m_filterCollectionDisplay.TabIndex = 1;


            // Prepare the status bar

            float scale = ControlExtensions.GetDPIScalingFactor();

            // Item tooltips are turned on so each status label's ToolTipText shows on hover.
            m_statusStrip = new StatusStrip();
            m_statusStrip.Dock = DockStyle.Bottom;
            m_statusStrip.ShowItemToolTips = true;

            // Spring makes this label absorb the leftover strip width, which pushes the fixed-size
            // labels to the right.
            m_statusMessage = new ToolStripStatusLabel();
            m_statusMessage.AutoSize = true;
            m_statusMessage.TextAlign = ContentAlignment.MiddleLeft;
            m_statusMessage.Spring = true;
            m_statusMessage.Text = Resource.StatusNoFileLoaded;
            m_statusMessage.ToolTipText = Resource.StatusNoFileLoaded;
            m_statusStrip.Items.Add(m_statusMessage);

            m_statusFiltering = new ToolStripStatusLabel();
            m_statusFiltering.BorderStyle = Border3DStyle.Etched;
            m_statusFiltering.BorderSides = ToolStripStatusLabelBorderSides.Left;
            m_statusFiltering.AutoSize = false;
            m_statusFiltering.ImageAlign = ContentAlignment.MiddleCenter;
            // Reuses the menu text with '&' removed, since in menu text the ampersand only marks
            // the mnemonic character.
            m_statusFiltering.ToolTipText = m_menuViewShowOnlyFilteredLines.Text.Replace("&", "");
            m_statusFiltering.Image = Properties.Resources.FilterImage;


            // Fixed widths are given in logical units and multiplied by the DPI factor and
            // truncated; for example, 100 at a factor of 1.5 gives 150 pixels, and the zoom
            // label's 50 gives 75.
            m_statusSelection = new ToolStripStatusLabel();
            m_statusSelection.BorderStyle = Border3DStyle.Etched;
            m_statusSelection.BorderSides = ToolStripStatusLabelBorderSides.Left;
            m_statusSelection.AutoSize = false;
            m_statusSelection.TextAlign = ContentAlignment.MiddleLeft;
            m_statusSelection.Alignment = ToolStripItemAlignment.Left;
            m_statusSelection.Size = new Size((int)(100 * scale), m_statusSelection.Height);
            m_statusSelection.ToolTipText = Resource.StatusSelectedLinesToolTip;
            m_statusStrip.Items.Add(m_statusSelection);

            m_statusLines = new ToolStripStatusLabel();
            m_statusLines.BorderStyle = Border3DStyle.Sunken;
            m_statusLines.AutoSize = false;
            m_statusLines.TextAlign = ContentAlignment.MiddleLeft;
            m_statusLines.Size = new Size((int)(100 * scale), m_statusLines.Height);
            m_statusLines.ToolTipText = Resource.StatusFilteredLinesToolTip;
            m_statusStrip.Items.Add(m_statusLines);

            m_statusTotal = new ToolStripStatusLabel();
            m_statusTotal.AutoSize = false;
            m_statusTotal.TextAlign = ContentAlignment.MiddleLeft;
            m_statusTotal.Size = new Size((int)(100 * scale), m_statusTotal.Height);
            m_statusTotal.ToolTipText = Resource.StatusTotalLinesToolTip;
            m_statusStrip.Items.Add(m_statusTotal);

            m_statusZoom = new ToolStripStatusLabel();
            m_statusZoom.BorderStyle = Border3DStyle.Etched;
            m_statusZoom.BorderSides = ToolStripStatusLabelBorderSides.Left | ToolStripStatusLabelBorderSides.Right;
            m_statusZoom.AutoSize = false;
            m_statusZoom.TextAlign = ContentAlignment.MiddleCenter;
            m_statusZoom.Size = new Size((int)(50 * scale), m_statusZoom.Height);
            m_statusZoom.ToolTipText = Resource.StatusZoomLevelToolTip;
            // Initial text is the list box's current zoom, formatted the same way as in the
            // zoom-changed handler.
            m_statusZoom.Text = m_lineCollectionDisplay.ListBox.ZoomPercent.ToString(Resource.StatusZoomLevelNumberFormat);
            m_statusStrip.Items.Add(m_statusZoom);


            // Add the pre-prepared controls with proper Z-ordering

            Controls.AddRange(
                new Control[]
                {
                    filterCollectionDisplay,
                    m_splitter,
                    m_lineCollectionDisplay,
                    m_statusStrip
                });
            // Windows Forms docks controls from the end of the collection toward the front. The
            // menu strip, added last, takes its edge first, then the status strip, the line list
            // and the splitter. The Fill filter list, first in the collection, gets what remains.
            this.Controls.Add(mainMenu);
            // DisplayAreaHeight and ClientToDisplayArea read the menu height through this
            // property, so it must be set before either is used.
            MainMenuStrip = mainMenu;

            // Runs while layout is still suspended, so the docks and sizes it sets are applied in
            // the single layout pass below.
            SetFilterListLocation(Settings.FilterListLocation);

            mainMenu.ResumeLayout(false);
            mainMenu.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

            // FileDialog.FilterIndex is 1-based, so 1 selects the first entry of each dialog's
            // filter string.
            m_fileOpenFilterIndex = 1;
            m_fileSaveCurrentLinesFilterIndex = 1;
            m_fileLoadFiltersFilterIndex = 1;
            m_fileSaveFiltersFilterIndex = 1;
            m_preferencesExportFilterIndex = 1;
            m_preferencesImportFilterIndex = 1;
        }

        /// <summary>
        /// Adds a plugin-settings submenu to Edit that lists each plugin returning a settings
        /// dialog, with the plugin stored in the item's Tag for PluginSettings_Click. The submenu
        /// is added only when at least one plugin qualifies. With no such plugins, the Edit menu is
        /// left as is. GetSettingsDialog is called here only to test for null, and the click
        /// handler calls it again to show the dialog.
        /// </summary>
        public void CreatePluginSettingsMenu(ArrayList plugins)
        {
            FullyEnabledMenuItem pluginSettingsMenu = new FullyEnabledMenuItem(Resource.MenuEditPluginSettings);

            foreach (PluginWrapper plugin in plugins)
            {
                Form settingsDialog = plugin.GetSettingsDialog();
                if (null != settingsDialog)
                {
                    FullyEnabledMenuItem pluginMenuItem = new FullyEnabledMenuItem(plugin.Name, null, new EventHandler(PluginSettings_Click));
                    pluginMenuItem.Tag = plugin;
                    pluginSettingsMenu.DropDownItems.Add(pluginMenuItem);
                }
            }

            if (0 < pluginSettingsMenu.DropDownItems.Count)
            {
                m_menuEdit.DropDownItems.Add(pluginSettingsMenu);
            }
        }

        /// <summary>
        /// Indicates whether the user should be prompted to save the filters
        /// when performing a potentially destructive operation like exiting or removing all filters.
        /// -- The filter fileName is not empty (i.e., empty means we're working without an associated .TAT file)
        /// -- and the filters are dirty (i.e., there are unsaved changes)
        /// </summary>
        private bool ShouldPromptToSaveFilters()
        {
            return !string.IsNullOrEmpty(m_textAnalysisTool.FilterFileName)
                && m_textAnalysisTool.FilterCollection.IsDirty;
        }

        /// <summary>
        /// Yes/No/Cancel warning built from the CloseConfirmation text with the application name
        /// filled in; callers act on Yes and Cancel, and No means go ahead without saving.
        /// </summary>
        private DialogResult PromptToSaveFilters()
        {
            return CTextAnalysisTool.ShowMessageBox(
                string.Format(Resource.CloseConfirmation, Resource.ApplicationName),
                MessageBoxIcon.Warning,
                MessageBoxButtons.YesNoCancel);
        }

        /// <summary>
        /// If needed, prompts the User to save any unsaved changes to the Filters.
        /// </summary>
        /// <returns>true if an operation should be canceled, or false to go ahead with it</returns>
        private bool SaveFiltersIfNeeded()
        {
            // Yes saves straight to the current FilterFileName without a Save As dialog. No leaves
            // cancel false, so the caller carries on. Only Cancel makes it return true. When no
            // prompt is needed, it returns false at once.
            bool cancel = false;
            if (ShouldPromptToSaveFilters())
            {
                switch (PromptToSaveFilters())
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        // ShouldPromptToSaveFilters has already required a non-empty
                        // FilterFileName, so the save path is never empty here.
                        FileSaveFilters(m_textAnalysisTool.FilterFileName);
                        break;

                    case DialogResult.Cancel:
                        cancel = true;
                        break;
                }
            }
            return cancel;
        }

        /// <summary>
        /// Same prompt as SaveFiltersIfNeeded, but only for closes started by the user, Task
        /// Manager or Windows shutdown; other close reasons skip it. Cancel sets e.Cancel and keeps
        /// the window open. No falls through and the form closes without saving.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing ||
                e.CloseReason == CloseReason.TaskManagerClosing ||
                e.CloseReason == CloseReason.WindowsShutDown)
            {
                if (ShouldPromptToSaveFilters())
                {
                    switch (PromptToSaveFilters())
                    {
                        case DialogResult.Yes:
                            FileSaveFilters(m_textAnalysisTool.FilterFileName);
                            break;

                        case DialogResult.Cancel:
                            e.Cancel = true;
                            break;
                    }
                }
            }
        }

        private void m_lineCollectionDisplay_DoubleClick(object sender, EventArgs e)
        {
            m_textAnalysisTool.ShowAddFilterDialog();
        }

        /// <summary>
        /// The Contains checks keep repeated events from inserting the label twice or removing it
        /// when it is absent; index 1 places it just after the message label.
        /// </summary>
        private void m_lineCollectionDisplay_ShowOnlyFilteredLinesChanged(object sender, LineCollectionDisplayListBox.ShowOnlyFilteredLinesEventArgs e)
        {
            if (e.ShowOnlyFilteredLines && !m_statusStrip.Items.Contains(m_statusFiltering))
            {
                m_statusStrip.Items.Insert(1, m_statusFiltering);
            }
            else if (!e.ShowOnlyFilteredLines && m_statusStrip.Items.Contains(m_statusFiltering))
            {
                m_statusStrip.Items.Remove(m_statusFiltering);
            }

            SetStatusSelection();
        }

        /// <summary>
        /// Uses the same resource number format as the initial zoom text set in the constructor.
        /// </summary>
        private void m_lineCollectionDisplay_ZoomLevelChanged(object sender, LineCollectionDisplayListBox.ZoomLevelEventArgs e)
        {
            m_statusZoom.Text = e.ZoomLevel.ToString(Resource.StatusZoomLevelNumberFormat);
        }

        private void m_lineCollectionDisplay_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetStatusSelection();
        }

        /// <summary>
        /// Write-only; the text is copied into the tooltip too, so a message narrowed by the strip
        /// can still be read on hover.
        /// </summary>
        public string StatusMessage
        {
            set
            {
                m_statusMessage.Text = value;
                m_statusMessage.ToolTipText = value;
            }
        }

        /// <summary>
        /// Each count label is padded with a space on both sides, and the number is formatted with
        /// the current culture; an abbreviation X and 12 lines give " X: 12 ".
        /// </summary>
        public void SetStatusSelection()
        {
            m_statusSelection.Text = string.Format(
                CultureInfo.CurrentCulture, " {0}: {1} ", Resource.StatusSelectedLinesAbbreviation, m_textAnalysisTool.NumberLinesSelected);
        }

        /// <summary>
        /// Filtered count comes from NumberLinesFiltered, in the same padded format.
        /// </summary>
        public void SetStatusFilteredLines()
        {
            m_statusLines.Text = string.Format(
                CultureInfo.CurrentCulture, " {0}: {1} ", Resource.StatusFilteredLinesAbbreviation, m_textAnalysisTool.NumberLinesFiltered);
        }

        /// <summary>
        /// Total count comes from NumberLinesLoaded, in the same padded format.
        /// </summary>
        public void SetStatusTotalLines()
        {
            m_statusTotal.Text = string.Format(
                CultureInfo.CurrentCulture, " {0}: {1} ", Resource.StatusTotalLinesAbbreviation, m_textAnalysisTool.NumberLinesLoaded);
        }

        /// <summary>
        /// Builds the dialog filter from a fixed begin part, one entry per plugin that supplies
        /// both a description and a pattern, and a fixed end part. It counts one entry for each
        /// part as it goes. Plugins missing either string add nothing.
        /// </summary>
        private void FileOpen_Click(object sender, EventArgs e)
        {
            using(OpenFileDialog fileOpenDialog = new OpenFileDialog())
            {
                int numFilters = 0;
                StringBuilder sb = new StringBuilder();
                sb.Append(Resource.FileOpenSaveFilterBegin);
                ++numFilters;

                foreach(PluginWrapper plugin in m_textAnalysisTool.Plugins)
                {
                    string typeDescription = plugin.GetFileTypeDescription();
                    string typePattern = plugin.GetFileTypePattern();
                    if((null != typeDescription) && (null != typePattern))
                    {
                        // Argument 1 is used twice, so a description "Logs" with pattern "*.log"
                        // yields "Logs (*.log)|*.log|".
                        sb.AppendFormat("{0} ({1})|{1}|", typeDescription, typePattern);
                        ++numFilters;
                    }
                }

                sb.Append(Resource.FileOpenSaveFilterEnd);
                ++numFilters;

                fileOpenDialog.Filter = sb.ToString();
                // Clamped so the remembered index never points past the entries built now; with no
                // plugin entries numFilters is 2, so a remembered 3 becomes 2.
                fileOpenDialog.FilterIndex = Math.Min(m_fileOpenFilterIndex, numFilters);
                fileOpenDialog.InitialDirectory = Settings.LastFileDirectory;

                if(DialogResult.OK == fileOpenDialog.ShowDialog(this))
                {
                    // Only an OK result updates the remembered index, loads the file and promotes
                    // it in the recent list; Cancel changes nothing.
                    m_fileOpenFilterIndex = fileOpenDialog.FilterIndex;
                    LoadFile(fileOpenDialog.FileName);
                    UpdateRecentFiles(fileOpenDialog.FileName);
                }
            }
        }

        private void FileReload_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.ReloadLines();
        }

        private void FileSaveCurrentLines_Click(object sender, EventArgs e)
        {
            using(SaveFileDialog fileSaveCurrentLinesDialog = new SaveFileDialog())
            {
                // Uses only the begin and end parts of the open filter, with no plugin entries, so
                // its index is stored separately from the open dialog's.
                fileSaveCurrentLinesDialog.Filter = Resource.FileOpenSaveFilterBegin + Resource.FileOpenSaveFilterEnd;
                fileSaveCurrentLinesDialog.FilterIndex = m_fileSaveCurrentLinesFilterIndex;
                fileSaveCurrentLinesDialog.InitialDirectory = Settings.LastFileDirectory;
                if(DialogResult.OK == fileSaveCurrentLinesDialog.ShowDialog(this))
                {
                    m_fileSaveCurrentLinesFilterIndex = fileSaveCurrentLinesDialog.FilterIndex;
                    // The directory is stored before the lines are written, so it is kept even if
                    // the write fails.
                    Settings.LastFileDirectory = new FileInfo(fileSaveCurrentLinesDialog.FileName).DirectoryName;
                    m_textAnalysisTool.SaveCurrentLinesToFile(fileSaveCurrentLinesDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Records the file's directory as the last filter directory, then saves the filter
        /// collection to that file.
        /// </summary>
        private void FileSaveFilters(string fileName)
        {
            Settings.LastFilterDirectory = new FileInfo(fileName).DirectoryName;
            m_textAnalysisTool.SaveFiltersToFile(fileName);
        }

        /// <summary>
        /// Preloads the current filter file name. On OK it saves, remembers the file type index,
        /// and moves the file to the top of the recent filters list.
        /// </summary>
        private void FileSaveFiltersAs()
        {
            using(SaveFileDialog fileSaveFilterDialog = new SaveFileDialog())
            {
                fileSaveFilterDialog.Filter = Resource.FilterLoadSaveFilter;
                fileSaveFilterDialog.FilterIndex = m_fileSaveFiltersFilterIndex;
                fileSaveFilterDialog.InitialDirectory = Settings.LastFilterDirectory;
                fileSaveFilterDialog.FileName = m_textAnalysisTool.FilterFileName;

                if(DialogResult.OK == fileSaveFilterDialog.ShowDialog(this))
                {
                    m_fileSaveFiltersFilterIndex = fileSaveFilterDialog.FilterIndex;
                    FileSaveFilters(fileSaveFilterDialog.FileName);
                    UpdateRecentFilterFiles(fileSaveFilterDialog.FileName);
                }
            }
        }

        private void FileSaveFilters_Click(object sender, EventArgs e)
        {
            // Reached from the Save Filters item, which Menu_Opening enables only when
            // FilterFileName is non-empty.
            FileSaveFilters(m_textAnalysisTool.FilterFileName);
        }

        private void FileSaveFiltersAs_Click(object sender, EventArgs e)
        {
            FileSaveFiltersAs();
        }

        /// <summary>
        /// Replacing discards the current filters, so unsaved changes are offered for saving first,
        /// and Cancel stops the load.
        /// </summary>
        private void FileLoadFilters_Click(object sender, EventArgs e)
        {
            if (!SaveFiltersIfNeeded())
            {
                FileLoadOrAddFilters(true);
            }
        }

        /// <summary>
        /// Appending keeps the current filters, so no save prompt is shown.
        /// </summary>
        private void FileAppendFilters_Click(object sender, EventArgs e)
        {
            FileLoadOrAddFilters(false);
        }

        /// <summary>
        /// replaceFilters is passed through LoadFilters to LoadFiltersFromFile. The dialog, its
        /// remembered index and the recent-list update are shared by load and append.
        /// </summary>
        private void FileLoadOrAddFilters(bool replaceFilters)
        {
            using (OpenFileDialog fileLoadFiltersDialog = new OpenFileDialog())
            {
                fileLoadFiltersDialog.Filter = Resource.FilterLoadSaveFilter;
                fileLoadFiltersDialog.FilterIndex = m_fileLoadFiltersFilterIndex;
                fileLoadFiltersDialog.InitialDirectory = Settings.LastFilterDirectory;

                if (DialogResult.OK == fileLoadFiltersDialog.ShowDialog(this))
                {
                    m_fileLoadFiltersFilterIndex = fileLoadFiltersDialog.FilterIndex;
                    LoadFilters(fileLoadFiltersDialog.FileName, replaceFilters);
                    UpdateRecentFilterFiles(fileLoadFiltersDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Close raises FormClosing, where the unsaved-filters prompt can still cancel the exit.
        /// </summary>
        private void FileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Filters are copied only when the filter list has focus and filters are selected; in
        /// every other case, including Ctrl+C with the line list focused, the selected lines are
        /// copied.
        /// </summary>
        private void EditCopy_Click(object sender, System.EventArgs e)
        {
            if(m_filterCollectionDisplay.Focused && m_filterCollectionDisplay.FiltersSelected)
            {
                m_filterCollectionDisplay.CopySelectedFiltersToClipboard();
            }
            else
            {
                m_textAnalysisTool.CopySelectedLinesToClipboard();
            }
        }

        /// <summary>
        /// Filters on the clipboard take priority over text whichever control has focus. Lines are
        /// replaced only after CanReplaceExistingLines allows it, and if it declines, nothing is
        /// pasted.
        /// </summary>
        private void EditPaste_Click(object sender, EventArgs e)
        {
            if (FilterCollectionDisplay.ClipboardContainsFilters)
            {
                m_filterCollectionDisplay.PasteFiltersFromClipboard();
            }
            else if (CanReplaceExistingLines())
            {
                m_textAnalysisTool.LoadLinesFromClipboard();
            }
        }

        private void EditSelectAll_Click(object sender, EventArgs e)
        {
            m_lineCollectionDisplay.ListBox.SelectAll();
        }

        /// <summary>
        /// Reverse is true only when the hidden reverse item is the sender; Ctrl+F passes false.
        /// The null second argument is passed straight through.
        /// </summary>
        private void EditFind_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.ShowFindDialog(m_menuEditFindReverse == sender, null);
        }

        /// <summary>
        /// Passes false for Find Next (F3), while Find Previous (F2) below passes true.
        /// </summary>
        private void EditFindNext_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.FindNextMatch(false);
        }

        private void EditFindPrevious_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.FindNextMatch(true);
        }

        /// <summary>
        /// The go-to-line dialog belongs to the list box, not to this form.
        /// </summary>
        private void EditGoTo_Click(object sender, EventArgs e)
        {
            m_lineCollectionDisplay.ListBox.ShowGoToDialog();
        }

        /// <summary>
        /// Passes UpdateSettingsChanged into the dialog as a callback, so the dialog can apply
        /// options itself. On OK, the configured options are applied once more through the same
        /// method.
        /// </summary>
        private void EditPreferences_Click(object sender, EventArgs e)
        {
            using (OptionsDialog optionsDialog = new OptionsDialog(Settings.ToOptions(), m_preferencesImportFilterIndex, m_preferencesExportFilterIndex, UpdateSettingsChanged))
            {
                if (DialogResult.OK == optionsDialog.ShowDialog(this))
                {
                    UpdateSettingsChanged(optionsDialog.ConfiguredOptions);
                }
            }
        }

        /// <summary>
        /// Zoom in, out and reset act on the list box; the resulting zoom change reaches the status
        /// label through ZoomLevelChanged.
        /// </summary>
        private void ViewZoomReset_Click(object sender, EventArgs e)
        {
            m_lineCollectionDisplay.ListBox.ResetZoom();
        }

        /// <summary>
        /// Clicking the item that is already checked does nothing. Otherwise the three items are
        /// set so that only the clicked one is checked, and its Tag's state is applied.
        /// </summary>
        private void ViewShowMarkers_Click(object sender, EventArgs e)
        {
            FullyEnabledMenuItem menuItem = (FullyEnabledMenuItem)sender;
            if (!menuItem.Checked)
            {
                m_menuViewMarkersAlways.Checked = (menuItem == m_menuViewMarkersAlways);
                m_menuViewMarkersNever.Checked = (menuItem == m_menuViewMarkersNever);
                m_menuViewMarkersWhenInUse.Checked = (menuItem == m_menuViewMarkersWhenInUse);
                UpdateMarkersState((ShowMarkersState)menuItem.Tag);
            }
        }

        /// <summary>
        /// Stores the choice in Settings, then redraws the line list.
        /// </summary>
        private void UpdateMarkersState(ShowMarkersState showMarkersState)
        {
            Settings.ShowMarkersColumn = showMarkersState;
            m_lineCollectionDisplay.ListBox.RefreshDisplay();
        }

        /// <summary>
        /// The argument says where the filter list goes. The line list and splitter are docked to
        /// the opposite side and sized from the saved percentage, and the Fill filter list takes
        /// the rest. For Left with a 1000-pixel client width and 60 percent, the line list docks
        /// Right, 600 wide, starting at x=400, with the splitter just to its left.
        /// </summary>
        private void SetFilterListLocation(DockStyle dockStyle)
        {
            switch (dockStyle)
            {
                case DockStyle.Left:
                    m_splitter.Dock = DockStyle.Right;
                    m_lineCollectionDisplay.Dock = DockStyle.Right;
                    m_lineCollectionDisplay.Left = (ClientRectangle.Width - LineCollectionDisplayWidth);
                    m_lineCollectionDisplay.Width = LineCollectionDisplayWidth;
                    m_splitter.Left = m_lineCollectionDisplay.Left - m_splitter.Width;
                    break;

                case DockStyle.Right:
                    m_splitter.Dock = DockStyle.Left;
                    m_lineCollectionDisplay.Dock = DockStyle.Left;
                    m_lineCollectionDisplay.Left = 0;
                    m_lineCollectionDisplay.Width = LineCollectionDisplayWidth;
                    m_splitter.Left = m_lineCollectionDisplay.Right;
                    break;

                case DockStyle.Top:
                    m_splitter.Dock = DockStyle.Bottom;
                    m_lineCollectionDisplay.Dock = DockStyle.Bottom;
                    // Vertical cases use the display area height, which is the client height minus
                    // the status and menu strips, not the full client height.
                    m_lineCollectionDisplay.Top = (DisplayAreaHeight - LineCollectionDisplayHeight);
                    m_lineCollectionDisplay.Height = LineCollectionDisplayHeight;
                    m_splitter.Top = m_lineCollectionDisplay.Top - m_splitter.Height;
                    break;

                case DockStyle.Bottom:
                    m_splitter.Dock = DockStyle.Top;
                    m_lineCollectionDisplay.Dock = DockStyle.Top;
                    m_lineCollectionDisplay.Top = 0;
                    m_lineCollectionDisplay.Height = LineCollectionDisplayHeight;
                    m_splitter.Top = m_lineCollectionDisplay.Bottom;
                    break;
            }

            // Splitter thickness is 4 logical pixels scaled by DPI and truncated, so 6 at a factor
            // of 1.5. Left and Right set the Width with an east-west cursor; any other value sets
            // the Height with a north-south cursor.
            float scale = ControlExtensions.GetDPIScalingFactor();
            if (dockStyle == DockStyle.Left || dockStyle == DockStyle.Right)
            {
                m_splitter.Width = (int)(4 * scale);
                m_splitter.Cursor = Cursors.SizeWE;
            }
            else
            {
                m_splitter.Height = (int)(4 * scale);
                m_splitter.Cursor = Cursors.SizeNS;
            }
        }

        /// <summary>
        /// A click on the position already checked is ignored.
        /// </summary>
        private void ViewFilterList_Click(object sender, EventArgs e)
        {
            FullyEnabledMenuItem menuItem = (FullyEnabledMenuItem)sender;
            if (!menuItem.Checked)
            {
                // Layout is suspended while the docks change and resumed with an immediate layout
                // pass; the new position is also saved to Settings.
                SuspendLayout();
                DockStyle dockStyle = (DockStyle)menuItem.Tag;
                SetFilterListLocation(dockStyle);
                Settings.FilterListLocation = dockStyle;
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// The plugin comes from the item's Tag set in CreatePluginSettingsMenu; ShowDialog is
        /// called without an owner argument.
        /// </summary>
        private void PluginSettings_Click(object sender, EventArgs e)
        {
            FullyEnabledMenuItem menuItem = (FullyEnabledMenuItem)sender;
            if (!menuItem.Checked)
            {
                PluginWrapper plugin = (PluginWrapper)menuItem.Tag;
                plugin.GetSettingsDialog().ShowDialog();
            }
        }

        private void ViewZoomIn_Click(object sender, EventArgs e)
        {
            m_lineCollectionDisplay.ListBox.ZoomIn();
        }

        private void ViewZoomOut_Click(object sender, EventArgs e)
        {
            m_lineCollectionDisplay.ListBox.ZoomOut();
        }

        /// <summary>
        /// Flips the list box's flag; Menu_Opening reads the same flag back for the check mark.
        /// </summary>
        private void ViewShowOnlyFilteredLines_Click(object sender, EventArgs e)
        {
            m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines =
                !m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines;
        }

        /// <summary>
        /// Toggles the setting, then redraws the line list.
        /// </summary>
        private void ViewShowLineNumbers_Click(object sender, EventArgs e)
        {
            Settings.ShowLineNumbers = !Settings.ShowLineNumbers;
            m_lineCollectionDisplay.ListBox.RefreshDisplay();
        }

        /// <summary>
        /// Toggles the setting, then has the list box reconfigure its tooltip helpers.
        /// </summary>
        private void ViewShowFilterToolTip_Click(object sender, EventArgs e)
        {
            Settings.ShowFilterToolTip = !Settings.ShowFilterToolTip;
            m_lineCollectionDisplay.ListBox.ConfigureToolTipHelpers();
        }

        /// <summary>
        /// Passes the item's Tag unchanged: an empty string for the system-default item, while the
        /// encoding dialog passes null for the same choice.
        /// </summary>
        private void ViewSetEncoding_Click(object sender, EventArgs e)
        {
            FullyEnabledMenuItem menuItem = (FullyEnabledMenuItem)sender;
            m_textAnalysisTool.SetCurrentEncoding(menuItem.Tag as string);
        }

        /// <summary>
        /// Seeds the dialog with whether the current encoding is the system default and with its
        /// web name.
        /// </summary>
        private void ViewSetEncodingDialog_Click(object sender, EventArgs e)
        {
            using (EncodingDialog encodingDialog = new EncodingDialog())
            {
                encodingDialog.SetEncoding(m_textAnalysisTool.CurrentEncodingIsSystemDefault, m_textAnalysisTool.CurrentEncoding.WebName);

                if (DialogResult.OK == encodingDialog.ShowDialog(this))
                {
                    // On OK, null is passed when the dialog's system-default choice is set;
                    // otherwise the dialog's encoding name is passed.
                    m_textAnalysisTool.SetCurrentEncoding(encodingDialog.IsSystemDefault ? null : encodingDialog.EncodingName);
                }
            }
        }

        /// <summary>
        /// Same action as double-clicking a line.
        /// </summary>
        private void FilterAddFilter_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.ShowAddFilterDialog();
        }

        /// <summary>
        /// Menu_Opening enables Edit and Remove only when the filter list has focus and a filter is
        /// selected.
        /// </summary>
        private void FilterEditFilter_Click(object sender, EventArgs e)
        {
            m_filterCollectionDisplay.ShowEditFiltersDialog();
        }

        /// <summary>
        /// Removes the filter display's selected filter from its collection.
        /// </summary>
        private void FilterRemoveFilter_Click(object sender, EventArgs e)
        {
            m_filterCollectionDisplay.FilterCollection.Remove(m_filterCollectionDisplay.SelectedFilter);
        }

        /// <summary>
        /// Previous and next matches are found by the filter display for its selected filter.
        /// </summary>
        private void FilterMatchPrev_Click(object sender, EventArgs e)
        {
            m_filterCollectionDisplay.DoFind(FilterFindAction.Previous);
        }

        private void FilterMatchNext_Click(object sender, EventArgs e)
        {
            m_filterCollectionDisplay.DoFind(FilterFindAction.Next);
        }

        /// <summary>
        /// Enable and disable apply to every filter in the collection at once.
        /// </summary>
        private void FilterEnableAllFilters_Click(object sender, EventArgs e)
        {
            m_filterCollectionDisplay.FilterCollection.SetAllEnabledState(true);
        }

        private void FilterDisableAllFilters_Click(object sender, EventArgs e)
        {
            m_filterCollectionDisplay.FilterCollection.SetAllEnabledState(false);
        }

        /// <summary>
        /// Removing everything can lose unsaved changes, so the save prompt runs first; Cancel
        /// leaves the filters untouched.
        /// </summary>
        private void FilterRemoveAllFilters_Click(object sender, EventArgs e)
        {
            if (!SaveFiltersIfNeeded())
            {
                m_filterCollectionDisplay.FilterCollection.RemoveAll();
            }
        }

        /// <summary>
        /// Replaces the lines and filters with built-in documentation text and sample filters. The
        /// confirmation is skipped only when there are neither lines nor filters; otherwise OK is
        /// required, and Cancel changes nothing.
        /// </summary>
        private void HelpDocumentation_Click(object sender, EventArgs e)
        {
            // warn the user about clearing data before proceeding
            if (!m_textAnalysisTool.LinesLoaded && !m_textAnalysisTool.FiltersPresent ||
                DialogResult.OK == CTextAnalysisTool.ShowMessageBox(
                    string.Format(Resource.HelpDocumentationConfirm, Resource.ApplicationName),
                    MessageBoxIcon.Question,
                    MessageBoxButtons.OKCancel))
            {
                // load a bunch of sample/documentation lines to display
                m_filterCollectionDisplay.FilterCollection.ReplaceAll(new Filter[0]);
                // The filter collection is emptied first and refilled only after the lines and the
                // marked range are in place; the resource name is passed as-is.
                m_textAnalysisTool.LoadLinesFromResourceStream("TextAnalysisTool.NET.txt");

                // adjust some settings to better display the sample/documentation lines
                m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines = false;
                // Marks the range given by 10 and 27 in the list before the sample filters,
                // including a MarkedFilter, are installed.
                m_lineCollectionDisplay.ListBox.MarkLineNumberRange(10, 27);

                // load a bunch of sample filters to demonstrate
                m_filterCollectionDisplay.FilterCollection.ReplaceAll(new Filter[]
                {
                    new MatchesTextFilter(false, false, Color.White, Color.Green, "Section:", false, false),
                    new MarkedFilter(false, false, Color.Empty, Color.Empty, 0),
                    new MatchesTextFilter(false, false, Color.DarkGreen, Color.LightGray, "TextAnalysisTool.NET", false, false),
                    new MatchesTextFilter(false, false, Color.DarkBlue, Color.Empty, @"\bplug.?ins?\b", true, true),
                    new MatchesTextFilter(false, true, Color.Empty, Color.Empty, "the", true, false),
                });

                // give the appearance that nothing has changed (in case that was the current state and they don't want to save/overwrite it)
                m_textAnalysisTool.FilterCollection.ClearDirtyFlag();
                // Focus goes to the line list so keyboard commands act on the sample lines.
                m_lineCollectionDisplay.ListBox.Focus();
            }
        }

        /// <summary>
        /// Builds a single message-box text: the none text when there are no plugins, or else a
        /// header followed by one entry per plugin.
        /// </summary>
        private void HelpPlugins_Click(object sender, EventArgs e)
        {
            string pluginString;

            // Plugins.Count counts every loaded plugin, including ones that supply no file type.
            if (0 == m_textAnalysisTool.Plugins.Count)
            {
                pluginString = Resource.PluginsInstalledNone; 
            }
            else
            {
                pluginString = Resource.PluginsInstalledHeader;

                int count = 1;
                foreach (PluginWrapper plugin in m_textAnalysisTool.Plugins)
                {
                    string typeDescription = plugin.GetFileTypeDescription();
                    string typePattern = plugin.GetFileTypePattern();

                    // Plugins lacking a description or a pattern get the disabled entry format,
                    // which shows only number and name.
                    if ((null != typeDescription) && (null != typePattern))
                    {
                        pluginString += string.Format(
                            Resource.PluginsInstalledEntry,
                            count,
                            plugin.Name, typeDescription, typePattern,
                            plugin.AssemblyLocation, plugin.AssemblyVersion);
                    }
                    else
                    {
                        pluginString += string.Format(Resource.PluginsInstalledEntryDisabled, count, plugin.Name);
                    }

                    // Numbering runs from 1 and counts every plugin, disabled ones included, so
                    // the numbers follow plugin order.
                    ++count;
                }
            }

            // Shown even when no plugins exist, so the user always gets an answer.
            CTextAnalysisTool.ShowMessageBox(pluginString, MessageBoxIcon.Information);
        }

        private void HelpAbout_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.ShowAboutDialog();
        }

        /// <summary>
        /// Applies a set of options and reacts only to what changed. It is public and is also given
        /// to OptionsDialog as a callback, so it may run both from the dialog and after OK.
        /// </summary>
        public void UpdateSettingsChanged(OptionsBehaviorProperties options)
        {
            // Old tab size and encoding name must be captured before FromOptions overwrites
            // Settings, or no change could be detected.
            int oldTabSize = Settings.TabSize;

            string oldEncodingName = Settings.DefaultEncodingName;

            Settings.FromOptions(options);

            // update the display if either the font changed in size or its family
            if (m_lineCollectionDisplay.ListBox.Font.FontFamily.Name != Settings.FontFamily ||
                m_lineCollectionDisplay.ListBox.Font.Size != (Settings.FontSize * (Settings.ZoomPercent / 100.0f)))
            {
                // The current font size includes zoom, so the check above compares it with the
                // base size times zoom; base 10 at 150 percent expects 15. A mismatch in family or
                // size rebuilds the font through SafeCreateFont, which is also given the current
                // font.
                m_lineCollectionDisplay.ListBox.Font = CTextAnalysisTool.SafeCreateFont(Settings.FontFamily, Settings.FontSize, Settings.ZoomPercent, m_lineCollectionDisplay.ListBox.Font);
            }

            // if the encoding changed, inform the application
            if (String.Compare(oldEncodingName, Settings.DefaultEncodingName, ignoreCase: true) != 0)
            {
                // Names compare ignoring case. An encoding change takes priority: when both the
                // encoding and the tab size change, only SetCurrentEncoding is called, not
                // UpdateLinesLength.
                m_textAnalysisTool.SetCurrentEncoding(Settings.DefaultEncodingName);
            }
            // if the tab size changed, re-calculate the lines lengths
            else if (oldTabSize != Settings.TabSize)
            {
                m_textAnalysisTool.UpdateLinesLength();
            }

            // update the display to reflect any changes
            m_textAnalysisTool.SetMainWindowTitle();
            // Both displays are refreshed on every call, even when nothing visible changed.
            m_lineCollectionDisplay.ListBox.RefreshDisplay();
            m_filterCollectionDisplay.UpdateDisplay();

            // save all settings, since the user may have quit the application after doing this
            Settings.Save();
        }

        /// <summary>
        /// One handler serves six drop-downs. The sender says which menu is opening, and only that
        /// menu's items are updated.
        /// </summary>
        private void Menu_Opening(object sender, EventArgs e)
        {
            // Clipboard and state flags are read once before branching, though each branch uses
            // only some of them.
            bool linesVisible = m_textAnalysisTool.LinesVisible;
            bool filtersSelected = m_filterCollectionDisplay.FiltersSelected;
            bool clipTextAvailable = Clipboard.ContainsData(DataFormats.UnicodeText);
            bool clipFiltersAvailable = FilterCollectionDisplay.ClipboardContainsFilters;
            FullyEnabledMenuItem menuItem = (FullyEnabledMenuItem)sender;

            // Save Filters needs a file name, because its handler saves straight to
            // FilterFileName.
            if (menuItem == m_menuFile)
            {
                m_menuFileReload.Enabled = m_textAnalysisTool.ReloadLinesPossible;
                m_menuFileSaveCurrentLines.Enabled = linesVisible;
                m_menuFileSaveFilters.Enabled = !string.IsNullOrEmpty(m_textAnalysisTool.FilterFileName);
            }
            else if (menuItem == m_menuEdit)
            {
                bool filterFocused = m_filterCollectionDisplay.Focused;
                bool filterSelected = null != m_filterCollectionDisplay.SelectedFilter;
                // Copy is enabled when lines are visible or filters are selected, and the hidden
                // legacy items copy the state of their visible twins, so Ctrl+Insert and
                // Shift+Insert follow the same rules.
                m_menuEditCopy.Enabled = linesVisible || filtersSelected;
                m_menuEditCopyLegacy.Enabled
                    = m_menuEditCopy.Enabled;
                m_menuEditPaste.Enabled = clipTextAvailable || clipFiltersAvailable;
                m_menuEditPasteLegacy.Enabled
                    = m_menuEditPaste.Enabled;
                // Copy Filters needs the filter list focused with a selected filter; Paste Filters
                // depends only on filters being on the clipboard.
                m_menuEditCopyFilters.Enabled = filterFocused && filterSelected;
                m_menuEditPasteFilters.Enabled = FilterCollectionDisplay.ClipboardContainsFilters;
                m_menuEditSelectAll.Enabled = linesVisible;
                m_menuEditFind.Enabled = linesVisible;
                m_menuEditFindReverse.Enabled = linesVisible;
                // Previous and next need both visible lines and an earlier search to continue
                // from, as reported by FindNextMatchPossible.
                bool findPossible = linesVisible && m_textAnalysisTool.FindNextMatchPossible;
                m_menuEditFindPrevious.Enabled = findPossible;
                m_menuEditFindNext.Enabled = findPossible;
                m_menuEditGoTo.Enabled = linesVisible;
            }
            else if (menuItem == m_menuView)
            {
                // View toggles are enabled only once lines are loaded.
                m_menuViewShowOnlyFilteredLines.Enabled = m_textAnalysisTool.LinesLoaded;
                m_menuViewShowLineNumbers.Enabled = m_textAnalysisTool.LinesLoaded;
                m_menuViewShowFilterToolTip.Enabled = m_textAnalysisTool.LinesLoaded;
                m_menuViewShowMarkers.Enabled = m_textAnalysisTool.LinesLoaded;
                // Check marks are re-read from the list box and Settings, so changes made outside
                // the menu show correctly.
                m_menuViewShowOnlyFilteredLines.Checked = m_lineCollectionDisplay.ListBox.ShowOnlyFilteredLines;
                m_menuViewShowLineNumbers.Checked = Settings.ShowLineNumbers;
                m_menuViewShowFilterToolTip.Checked = Settings.ShowFilterToolTip;
                m_menuViewMarkersAlways.Checked = (Settings.ShowMarkersColumn == (ShowMarkersState)m_menuViewMarkersAlways.Tag);
                m_menuViewMarkersNever.Checked = (Settings.ShowMarkersColumn == (ShowMarkersState)m_menuViewMarkersNever.Tag);
                m_menuViewMarkersWhenInUse.Checked = (Settings.ShowMarkersColumn == (ShowMarkersState)m_menuViewMarkersWhenInUse.Tag);
            }
            else if (menuItem == m_menuViewFilterListLocation)
            {
                // Only items whose Tag is a DockStyle are considered, and the one matching the
                // saved location is checked.
                foreach (object dropDownItem in m_menuViewFilterListLocation.DropDownItems)
                {
                    if (dropDownItem is FullyEnabledMenuItem item && item.Tag is DockStyle dockStyle)
                    {
                        item.Checked = (dockStyle == Settings.FilterListLocation);
                    }
                }
            }
            else if (menuItem == m_menuFilter)
            {
                // Match previous and next need a selected filter and lines that are both loaded
                // and visible; the focus requirement applies only to Edit and Remove.
                bool filterFocused = m_filterCollectionDisplay.Focused;
                bool filterSelected = null != m_filterCollectionDisplay.SelectedFilter;
                bool canDoFindActions = m_textAnalysisTool.LinesLoaded && m_textAnalysisTool.LinesVisible;
                m_menuFilterEditFilter.Enabled = filterFocused && filterSelected;
                m_menuFilterRemoveFilter.Enabled = filterFocused && filterSelected;
                m_menuFilterMatchPrev.Enabled = filterSelected && canDoFindActions;
                m_menuFilterMatchNext.Enabled = filterSelected && canDoFindActions;
                // The all-filter commands need at least one filter present.
                bool filtersPresent = m_textAnalysisTool.FiltersPresent;
                m_menuFilterEnableAllFilters.Enabled = filtersPresent;
                m_menuFilterDisableAllFilters.Enabled = filtersPresent;
                m_menuFilterRemoveAllFilters.Enabled = filtersPresent;
            }
            else if (menuItem == m_menuViewEncoding)
            {
                // Separators fail the type test and are skipped.
                foreach (object dropDownItem in m_menuViewEncoding.DropDownItems)
                {
                    if (dropDownItem is FullyEnabledMenuItem item)
                    {
                        // note: we stash a short name in the menu's Tag, and compare it to the web/IANA name, as that provides the best matches
                        if (item.Tag is string encodingShortName)
                        {
                            // The empty-tag item is checked when the current encoding is the
                            // system default. Any item whose short name equals the current
                            // WebName, ignoring case, is checked too, so the system-default entry
                            // and a named entry can be checked together.
                            item.Checked = (m_textAnalysisTool.CurrentEncodingIsSystemDefault && (encodingShortName == ""))
                                || (String.Compare(encodingShortName, m_textAnalysisTool.CurrentEncoding.WebName, ignoreCase: true) == 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the width of the line collection display based on the current splitter position
        /// </summary>
        private int LineCollectionDisplayWidth
        {
            get
            {
                // Integer percentage, truncated; a 1000-pixel client width at 33 percent gives
                // 330.
                return ((ClientRectangle.Width * Settings.SplitterPositionPercent) / 100);
            }
        }

        /// <summary>
        /// Returns the height of area on which the main menu's 'display' items are displayed
        /// </summary>
        private int DisplayAreaHeight
        {
            get
            {
                // A client height of 600 with a 22-pixel status strip and a 24-pixel menu gives
                // 554.
                return ((ClientRectangle.Height - m_statusStrip.Height) - MainMenuStrip.Height);
            }
        }

        /// <summary>
        /// Returns the height of the line collection display based on the current splitter position
        /// </summary>
        private int LineCollectionDisplayHeight
        {
            get
            {
                // 554 at 40 percent gives 221, since 22160 / 100 truncates.
                return ((DisplayAreaHeight * Settings.SplitterPositionPercent) / 100);
            }
        }

        /// <summary>
        /// Converts a (client) coordinate to a 'display area' coordinate (i.e.,
        /// below the main menu).
        /// </summary>
        /// <param name="clientX">X coordinate in client coordinates</param>
        /// <param name="clientY">Y coordinate in client coordinates</param>
        /// <param name="displayX">Same coordinate converted into display coords</param>
        /// <param name="displayY">Same coordinate converted into display coords</param>
        private void ClientToDisplayArea(int clientX, int clientY, out int displayX, out int displayY)
        {
            // Only Y is shifted, by the menu height, since the menu strip is the only control
            // docked above the display area.
            displayX = clientX;
            displayY = clientY - MainMenuStrip.Height;
        }

        /// <summary>
        /// Suspends the filter display and then the line display; ResumeRedrawForm resumes them in
        /// the same order.
        /// </summary>
        public void SuspendRedrawForm()
        {
            m_filterCollectionDisplay.SuspendRedraw();
            m_lineCollectionDisplay.SuspendRedraw();
        }

        public void ResumeRedrawForm()
        {
            m_filterCollectionDisplay.ResumeRedraw();
            m_lineCollectionDisplay.ResumeRedraw();
        }

        /// <summary>
        /// Event handler that is called when the user moves the splitter
        /// </summary>
        private void OnSplitterMoving(object sender, SplitterEventArgs e)
        {
            // Turns the drag position into a percentage of the display area, measured from the
            // edge the line list is docked to, and saves it; OnLayout later applies it as
            // SplitPosition.
            int x, y;
            ClientToDisplayArea(e.X, e.Y, out x, out y);

            // Top and Left measure from the near edge; Bottom and Right measure from the far edge.
            // For Bottom with a display height of 500 and y=100, the result is 100*400/500 = 80
            // percent. Horizontal cases use the full client width.
            switch (m_lineCollectionDisplay.Dock)
            {
                case DockStyle.Top:
                    // update where the splitter is
                    Settings.SplitterPositionPercent = ((100 * y) / DisplayAreaHeight);
                    break;

                case DockStyle.Bottom:
                    // update where the splitter is
                    Settings.SplitterPositionPercent = (100 * ((DisplayAreaHeight - y)) / DisplayAreaHeight);
                    break;

                case DockStyle.Left:
                    // update where the splitter is
                    Settings.SplitterPositionPercent = ((100 * x) / ClientRectangle.Width);
                    break;

                case DockStyle.Right:
                    // update where the splitter is
                    Settings.SplitterPositionPercent = (100 * ((ClientRectangle.Width - x)) / ClientRectangle.Width);
                    break;
            }
        }

        /// <summary>
        /// Called when any layout event occurs.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            // Re-derives SplitPosition from the saved percentage on every layout, so resizing
            // keeps the line list at the same proportion. Height is used for Top and Bottom
            // splitters and width otherwise.
            if ((m_splitter.Dock == DockStyle.Top) || (m_splitter.Dock == DockStyle.Bottom))
            {
                m_splitter.SplitPosition = LineCollectionDisplayHeight;
            }
            else
            {
                m_splitter.SplitPosition = LineCollectionDisplayWidth;
            }
            // Runs after SplitPosition is set, so the base layout pass docks with the new size.
            base.OnLayout(e);
        }

        /// <summary>
        /// Offers Copy only for dropped files or Unicode text; other data leaves Effect unchanged.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                e.Effect = DragDropEffects.Copy;
            }
            base.OnDragEnter(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            // Files win over text when both are present.
            if (CanReplaceExistingLines())
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                    // Of several dropped files only the first is loaded, and it is promoted in the
                    // recent-files list. Unlike LoadFile, this path does not update
                    // LastFileDirectory.
                    if (1 <= filePaths.Length)
                    {
                        m_textAnalysisTool.LoadLinesFromFile(filePaths[0]);
                        UpdateRecentFiles(filePaths[0]);
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.UnicodeText))
                {
                    // Dropped text goes through its own load method rather than the clipboard
                    // loader.
                    m_textAnalysisTool.LoadLinesFromDragDropText((string)e.Data.GetData(DataFormats.UnicodeText));
                }
            }
            base.OnDragDrop(e);
        }

        /// <summary>
        /// Location and size changes both feed OnBoundsChanged, so the saved bounds follow every
        /// move and resize.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            OnBoundsChanged();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            OnBoundsChanged();
        }

        private void OnBoundsChanged()
        {
            // Bounds are saved only in the Normal state, so a maximized or minimized window keeps
            // the last restored rectangle for the next start.
            if (FormWindowState.Normal == WindowState)
            {
                Settings.WindowPositionRectangle = Bounds;
            }

            // The state is saved unless minimized, so the saved state is never Minimized.
            if (FormWindowState.Minimized != WindowState)
            {
                Settings.WindowPositionState = WindowState;
            }
        }

        /// <summary>
        /// Stores the file's directory as the next starting folder, then loads the lines.
        /// </summary>
        private void LoadFile(string fileName)
        {
            Settings.LastFileDirectory = new FileInfo(fileName).DirectoryName;
            m_textAnalysisTool.LoadLinesFromFile(fileName);
        }

        /// <summary>
        /// Stores the directory for the next filter dialog, then loads, replacing or appending as
        /// told.
        /// </summary>
        private void LoadFilters(string fileName, bool replaceFilters)
        {
            Settings.LastFilterDirectory = new FileInfo(fileName).DirectoryName;
            m_textAnalysisTool.LoadFiltersFromFile(fileName, replaceFilters);
        }

        /// <summary>
        /// Promotes the file, rebuilds the submenu from the updated list, and saves Settings.
        /// </summary>
        private void UpdateRecentFiles(string fileName)
        {
            UpdateRecentList(fileName, Settings.RecentFiles);
            UpdateRecentFilesMenus();

            // save settings here, because the user could potentially quit without going through the common application end point where we save all settings..
            Settings.Save();
        }

        /// <summary>
        /// Filter files keep their own list, submenu and Settings entry, separate from line files.
        /// </summary>
        private void UpdateRecentFilterFiles(string fileName)
        {
            UpdateRecentList(fileName, Settings.RecentFilterFiles);
            UpdateRecentFilterFilesMenus();

            // save settings here, because the user could potentially quit without going through the common application end point where we save all settings..
            Settings.Save();
        }

        /// <summary>
        /// Keeps a most-recent-first list without duplicates, compared ordinally ignoring case.
        /// With a maximum of 3 and the list [a, b, c], adding B moves b to the front with its
        /// stored casing, giving [b, a, c]. Adding d drops c, giving [d, a, b].
        /// </summary>
        private void UpdateRecentList(string fileName, List<string> recentList)
        {
            // if the item is already in the list, move it to the top and return!
            for (int i = 0; i < recentList.Count; ++i)
            {
                string recent = recentList[i];
                if (String.Equals(recent, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    // The stored entry, not the new name, is moved to the top, so an existing
                    // entry keeps its original casing.
                    recentList.RemoveAt(i);
                    recentList.Insert(0, recent);
                    return;
                }
            }

            // otherwise, we need to make room for a new one, and put it at the top.

            // remove the bottom one if we are at our max
            if (recentList.Count >= Settings.MaxNumberOfRecentItems)
            {
                recentList.RemoveAt(recentList.Count - 1);
            }

            // add the item to the top
            recentList.Insert(0, fileName);
        }

        /// <summary>
        /// Rebuilds the recent-files submenu from Settings.RecentFiles.
        /// </summary>
        public void UpdateRecentFilesMenus()
        {
            UpdateRecentItemsMenus(
                m_menuFileRecentFiles,
                Settings.RecentFiles,
                new EventHandler(FileMenuRecentFiles_Click),
                new EventHandler(FileMenuRecentFilesClear_Click),
                Resource.MenuFileRecentFilesClear);
        }

        public void UpdateRecentFilterFilesMenus()
        {
            UpdateRecentItemsMenus(
                m_menuFileRecentFilters,
                Settings.RecentFilterFiles,
                new EventHandler(FileMenuRecentFilters_Click),
                new EventHandler(FileMenuRecentFiltersClear_Click),
                Resource.MenuFileRecentFiltersClear);
        }

        /// <summary>
        /// Rebuilds the submenu from scratch: one numbered item per entry, then a separator and a
        /// Clear item, which is always present. The click handlers map an item back to its entry
        /// through its Index, which relies on entries being added first and in list order.
        /// </summary>
        public void UpdateRecentItemsMenus(FullyEnabledMenuItem recentItemsMenu, List<string> recentItemsList, EventHandler recentItemsMenu_Click, EventHandler recentItemsMenuClear_Click, string clearMenuText)
        {
            // Clearing first keeps repeated rebuilds from stacking copies of the items.
            recentItemsMenu.DropDownItems.Clear();
            // An empty list leaves the whole submenu disabled, so its Clear item is not reachable
            // then.
            recentItemsMenu.Enabled = (0 < recentItemsList.Count);
            for (int i = 0; i < recentItemsList.Count; ++i)
            {
                // Only the displayed text is shortened, to 70; the full path stays in Settings.
                string shortenedPath = recentItemsList[i].ShortenPath(70);

                // Windows accelerator keys can only go up to ten: 1-9 and 0.
                string accelerator = ((i + 1) < 10) ? "&" : string.Empty;
                // Items 1 to 9 get '&' before their number, making that digit the mnemonic; the
                // tenth item reads "10 path" with no mnemonic.
                string menuItemText = string.Format("{0}{1} {2}", accelerator, i + 1, shortenedPath);

                recentItemsMenu.DropDownItems.Add(new FullyEnabledMenuItem(menuItemText, null, recentItemsMenu_Click));
            }

            // The separator and Clear item come after every entry, so their indexes are never
            // below the list count.
            recentItemsMenu.DropDownItems.Add(new ToolStripSeparator());
            recentItemsMenu.DropDownItems.Add(new FullyEnabledMenuItem(clearMenuText, null, recentItemsMenuClear_Click));
        }

        /// <summary>
        /// Empties the stored list and rebuilds the submenu; Settings.Save is not called here.
        /// </summary>
        private void FileMenuRecentFilesClear_Click(object sender, EventArgs e)
        {
            Settings.RecentFiles.Clear();
            UpdateRecentFilesMenus();
        }

        /// <summary>
        /// Same as above for the recent filter files.
        /// </summary>
        private void FileMenuRecentFiltersClear_Click(object sender, EventArgs e)
        {
            Settings.RecentFilterFiles.Clear();
            UpdateRecentFilterFilesMenus();
        }

        /// <summary>
        /// The clicked item's Index selects the entry in Settings.RecentFiles.
        /// </summary>
        private void FileMenuRecentFiles_Click(object sender, EventArgs e)
        {
            FullyEnabledMenuItem recentFileItem = (FullyEnabledMenuItem)sender;
            if (null != recentFileItem)
            {
                int index = recentFileItem.Index;

                // The bound check skips the click when the index falls outside the current list.
                if (index < Settings.RecentFiles.Count)
                {
                    string fileName = Settings.RecentFiles[index];
                    LoadFile(fileName);
                    UpdateRecentFiles(fileName);
                }
            }
        }

        /// <summary>
        /// Loading a recent filter file always replaces the filters.
        /// </summary>
        private void FileMenuRecentFilters_Click(object sender, EventArgs e)
        {
            FullyEnabledMenuItem recentFileItem = (FullyEnabledMenuItem)sender;
            if (null != recentFileItem)
            {
                int index = recentFileItem.Index;

                // The save prompt runs only after the index check passes; Cancel leaves both the
                // filters and the list unchanged.
                if ((index < Settings.RecentFilterFiles.Count)
                    && !SaveFiltersIfNeeded())
                {
                    string fileName = Settings.RecentFilterFiles[index];
                    // Loads the chosen file, which also moves it to the top of the list.
                    LoadFilters(fileName, true);
                    UpdateRecentFilterFiles(fileName);
                }
            }
        }

        /// <summary>
        /// If any text or lines are present, prompts the user whether to replace them with the (predicted) paste operation.
        /// </summary>
        /// <returns>true if the paste can proceed, false if not (e.g. the user clicked to Cancel)</returns>
        private bool CanReplaceExistingLines()
        {
            // If the clipboard will be pasted onto the LineCollection, and lines are present: prompt first.
            if ((Clipboard.ContainsData(DataFormats.UnicodeText) || Clipboard.ContainsData(DataFormats.Text))
                && m_textAnalysisTool.LinesLoaded)
            {
                // Starts true only for the always-overwrite setting. The never-overwrite setting
                // leaves it false with no prompt, so the method returns false and the caller skips
                // the load.
                bool okToPaste = (PasteTextOverwriteEnum.OverwriteAlwaysDontAsk == Settings.PasteTextOverwrite);

                // If the user hasn't specified whether to paste or not: prompt them
                if (PasteTextOverwriteEnum.AlwaysAsk == Settings.PasteTextOverwrite)
                {
                    // Bring the main window forward before showing the prompt, in case it is not on top
                    Focus();
                    // The window is focused and activated so the dialog comes up above it.
                    Activate();
                    using (PasteTextConfirmationDialog pasteDialog = new PasteTextConfirmationDialog())
                    {
                        // Only an OK result from the dialog counts as permission to replace the
                        // lines.
                        okToPaste = DialogResult.OK == pasteDialog.ShowDialog();

                        // When the user opts not to be asked again, the answer just given becomes
                        // the stored setting, so later calls skip the dialog.
                        if (!pasteDialog.AskAgain)
                        {
                            if (okToPaste)
                            {
                                Settings.PasteTextOverwrite = PasteTextOverwriteEnum.OverwriteAlwaysDontAsk;
                            }
                            else
                            {
                                Settings.PasteTextOverwrite = PasteTextOverwriteEnum.OverwriteNeverDontAsk;
                            }
                        }
                    }
                }

                // User clicked Cancel: cancel pasting.
                if (!okToPaste)
                {
                    return false;
                }
            }

            // Either there was no text on the clipboard, no previous lines, or the user confirmed pasting: OK to paste.
            return true;
        }
    }
}
