/*
 * Shows the filters of a FilterCollection as an owner-drawn, checkable details list and turns user
 * actions on it into calls on that collection and on the main tool. UpdateDisplay rebuilds the
 * rows from the collection, or only re-syncs check boxes on an enable/disable change. Row index is
 * used throughout as the index into the collection's Filters list, so rows and filters must stay
 * in the same order. Checking, dragging, the context menu and keyboard shortcuts change the
 * collection or open dialogs, while m_updatingDisplay, m_doubleClicked and m_filterDragInProgress
 * keep handlers from acting on changes the display makes itself. Column order and widths are
 * written to Settings whenever they change and restored from there when the columns are created.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Text.RegularExpressions;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// An empty designer category keeps Visual Studio from opening this class in the forms
    /// designer.
    /// </summary>
    [DesignerCategory("")]
    sealed class FilterCollectionDisplay : DragDropListView
    {
        /// <summary>
        /// Keys given to the subitems so a row's hit-count cell can be looked up by name in
        /// ItemChecked; the shortcut column has no entry because it is the item's own text.
        /// </summary>
        enum FilterSubitemEnum
        {
            Modifiers,
            Pattern,
            Description,
            Hitcount
        }

        /// <summary>
        /// Win32 message numbers checked in ProcessKeyMessage and WndProc; LVM_SETCOLUMNORDERARRAY
        /// is the list view message base 0x1000 plus 58.
        /// </summary>
        const int WM_CHAR = 0x0102;
        const int WM_LBUTTONDBLCLK = 0x0203;
        const int LVM_SETCOLUMNORDERARRAY = (0x1000 + 58); 

        readonly CTextAnalysisTool m_textAnalysisTool;
        readonly FilterCollection m_filterCollection;
        readonly FullyEnabledMenuItem m_menuFindDialog;
        readonly FullyEnabledMenuItem m_menuFindPrev;
        readonly FullyEnabledMenuItem m_menuFindNext;
        readonly FullyEnabledMenuItem m_menuMoveUp;
        readonly FullyEnabledMenuItem m_menuMoveDown;
        readonly FullyEnabledMenuItem m_menuEdit;
        readonly FullyEnabledMenuItem m_menuCopy;
        readonly FullyEnabledMenuItem m_menuPaste;
        readonly FullyEnabledMenuItem m_menuRemove;
        /// <summary>
        /// Set while UpdateDisplay rebuilds or rechecks rows, so ItemChecked does not send those
        /// programmatic check changes back to the collection.
        /// </summary>
        bool m_updatingDisplay;
        /// <summary>
        /// Set only for the duration of a drop, so ItemCheck lets check changes raised during the
        /// move through unchanged.
        /// </summary>
        bool m_filterDragInProgress;
        /// <summary>
        /// Set from a double-click in MouseDown until the queued handler has restored the check
        /// boxes; while set, ItemChecked leaves the filters' enabled state alone.
        /// </summary>
        bool m_doubleClicked;
        /// <summary>
        /// Private clipboard format under which copied filters are stored as an XML string; paste
        /// and the Paste menu item test for this format only.
        /// </summary>
        const string CLIPBOARD_DATA_FILTER_FORMAT = "TEXTANALYSISTOOL.NET_FILTERS";
        /// <summary>
        /// Cached drawing objects, recreated in DrawSubItem and DrawItem whenever the matching
        /// highlight colour setting no longer equals their colour.
        /// </summary>
        SolidBrush m_backgroundBrush;
        Pen m_selectionRectanglePen;
        readonly LineCollectionDisplay m_lineCollectionDisplay;
        /// <summary>
        /// Column collection index of the pattern column, the only column that stretches with the
        /// control when the layout is not remembered.
        /// </summary>
        int m_patternColumn;
        /// <summary>
        /// Client width minus pattern column width; -1 means not measured yet, which makes OnLayout
        /// skip resizing.
        /// </summary>
        int m_columnWidthDifference = -1;
        /// <summary>
        /// Adds the five columns with default widths, optionally reapplies a remembered order and
        /// widths, then locates the pattern column and, without a remembered layout, sizes it to
        /// fill the remaining width.
        /// </summary>
        void CreateColumns()
        {
            Columns.Add(Resource.ColumnHeaderShortcut, 37);
            Columns.Add(Resource.ColumnHeaderModifiers, 60);
            Columns.Add(Resource.ColumnHeaderFilterPattern, 595);
            Columns.Add(Resource.ColumnHeaderDescription, 200);
            Columns.Add(Resource.ColumnHeaderHits, 55);

            if (Settings.RememberFilterColumnLayout)
            {
                int insertIndex = 0;
                // The layout string holds comma-separated header:width pairs as written by
                // CacheColumnLayout; a pair X:55 whose X matches a header case-insensitively gives
                // that column width 55 and the next display index, and pairs naming no column are
                // skipped without using up an index.
                foreach (Match m in Regex.Matches(Settings.FilterColumnLayout, @"([\w]*):([\d]+)"))
                {
                    int width;
                    // Digit runs too large for an int fail TryParse, so that pair is skipped.
                    if (int.TryParse(m.Groups[2].Value, out width))
                    {
                        for (int i = 0; i < Columns.Count; i++)
                        {
                            if (string.Compare(Columns[i].Text, m.Groups[1].Value, true) == 0)
                            {
                                // Display indexes are handed out in the order the pairs appear, so
                                // the first matched pair becomes the leftmost column.
                                Columns[i].DisplayIndex = insertIndex;
                                Columns[i].Width = width;
                                insertIndex++;
                                break;
                            }
                        }
                    }
                }
            }

            // Sums the widths of every column except the pattern column; the sum is used only when
            // the layout is not remembered.
            int columnsStaticWidth = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                if (string.Compare(column.Text, Resource.ColumnHeaderFilterPattern) == 0)
                {
                    m_patternColumn = i;
                }
                else
                {
                    columnsStaticWidth += column.Width;
                }
            }

            if (!Settings.RememberFilterColumnLayout)
            {
                // For example, with a client width of 1000 and the other columns at their defaults
                // 37+60+200+55=352, the pattern column gets 1000-352-25=623 and the stored
                // difference becomes 377.
                Columns[m_patternColumn].Width = ClientRectangle.Width - columnsStaticWidth - 25; //25 to enable the horizontal scrollbar
                m_columnWidthDifference = ClientRectangle.Width - Columns[m_patternColumn].Width;
            }

            // Subscribed only after the widths above are set, so this initial sizing does not
            // reach the handler.
            ColumnWidthChanged += FilterCollectionDisplay_ColumnWidthChanged;
        }

        /// <summary>
        /// Where the last mouse button went down, in client coordinates; int.MinValue in both parts
        /// means no press is recorded, which MouseUp restores.
        /// </summary>
        Point m_mouseDownPoint = new Point(int.MinValue, int.MinValue);

        /// <summary>
        /// Configures a checkable, owner-drawn, multi-select details view with drag-drop and column
        /// reordering, wires the event handlers and builds the context menu, whose three find items
        /// carry their FilterFindAction in Tag for Find_Click.
        /// </summary>
        public FilterCollectionDisplay(CTextAnalysisTool textAnalysisTool, FilterCollection filterCollection, 
            LineCollectionDisplay lineCollectionDisplay)
        {
            m_textAnalysisTool = textAnalysisTool;
            m_filterCollection = filterCollection;
            m_lineCollectionDisplay = lineCollectionDisplay;
            CheckBoxes = true;
            View = View.Details;
            FullRowSelect = true;
            MultiSelect = true;
            AllowDrop = true;
            AllowColumnReorder = true;
            CreateColumns();
            ItemCheck += FilterCollectionDisplay_ItemCheck;
            ItemChecked += FilterCollectionDisplay_ItemChecked;
            ItemDropped += FilterCollectionDisplay_ItemDropped;
            MouseDown += FilterCollectionDisplay_MouseDown;
            MouseUp += FilterCollectionDisplay_MouseUp;
            // Owner drawing routes row and cell painting to DrawItem and DrawSubItem, while the
            // header handler asks for default drawing.
            OwnerDraw = true;
            DrawItem += FilterCollectionDisplay_DrawItem;
            DrawSubItem += FilterCollectionDisplay_DrawSubItem;
            DrawColumnHeader += FilterCollectionDisplay_DrawColumnHeader;
            HideSelection = true;
            m_menuFindDialog = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterFindDialog,
                null,
                Find_Click)
            {
                Tag = FilterFindAction.Load
            };
            m_menuFindPrev = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterFindPrevious,
                null,
                Find_Click,
                Keys.Shift | Keys.F8)
            {
                Tag = FilterFindAction.Previous
            };
            m_menuFindNext = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterFindNext,
                null, 
                Find_Click,
                Keys.F8)
            {
                Tag = FilterFindAction.Next
            };
            m_menuMoveUp = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterMoveUp,
                null,
                Move_Click);
            m_menuMoveDown = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterMoveDown,
                null,
                Move_Click);
            m_menuEdit = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterEdit,
                null,
                Edit_Click);
            m_menuCopy= new FullyEnabledMenuItem(
                Resource.ContextMenuFilterCopy,
                null,
                Copy_Click);
            m_menuPaste = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterPaste,
                null,
                Paste_Click);
            m_menuRemove = new FullyEnabledMenuItem(
                Resource.ContextMenuFilterRemove,
                null,
                Remove_Click);
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.AddRange(new ToolStripItem[]{
                m_menuFindPrev, 
                m_menuFindNext, 
                new ToolStripSeparator(), 
                m_menuFindDialog, 
                new ToolStripSeparator(), 
                m_menuMoveUp, 
                m_menuMoveDown, 
                new ToolStripSeparator(), 
                m_menuEdit, 
                m_menuRemove, 
                new ToolStripSeparator(),
                m_menuCopy,
                m_menuPaste,
                new ToolStripSeparator(),
                new FullyEnabledMenuItem(Resource.ContextMenuFilterAdd, null, Add_Click)});
            // Menu items are enabled or disabled each time the menu opens, from the current
            // selection and clipboard.
            ContextMenuStrip.Opening += Menu_Opening;   
        }

        /// <summary>
        /// Lets a check change through only when the pointer is still near the recorded press; if
        /// it moved more than 10 pixels on either axis, e.g. from (5,5) to (5,20), NewValue is
        /// reset to CurrentValue so the box does not toggle. With no recorded press, or during a
        /// drop, the change passes unchanged.
        /// </summary>
        void FilterCollectionDisplay_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            Point lastMouseDown = m_mouseDownPoint;
            if (lastMouseDown.X == int.MinValue || lastMouseDown.Y == int.MinValue)
            {
                return;
            }

            if (m_filterDragInProgress)
            {
                return;
            }

            // Control.MousePosition is in screen coordinates, so it is converted to client
            // coordinates before being compared with the recorded press.
            Point currentMousePosition = this.PointToClient(Control.MousePosition);
            double deltaX = Math.Abs(currentMousePosition.X - lastMouseDown.X);
            double deltaY = Math.Abs(currentMousePosition.Y - lastMouseDown.Y);
            if (deltaX > 10d || deltaY > 10d)
            {
                e.NewValue = e.CurrentValue;
            }
        }

        void FilterCollectionDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            m_mouseDownPoint.X = int.MinValue;
            m_mouseDownPoint.Y = int.MinValue;
        }

        /// <summary>
        /// Records the press for ItemCheck's distance test; a second click of a double-click also
        /// triggers the deferred re-sync and edit dialog below.
        /// </summary>
        void FilterCollectionDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            m_mouseDownPoint = e.Location;
            // Under Mono a double-click reaches MouseDown rather than WndProc, and the list view
            // then toggles the clicked row's check box, without taking a changed NewValue from
            // ItemCheck. While the flag is set ItemChecked leaves the filter alone; once the click
            // has been handled the check boxes are set back from the filters and the dialog opens.
            if (e.Clicks == 2)
            {
                m_doubleClicked = true;
                BeginInvoke((MethodInvoker)delegate
                {
                    foreach (ListViewItem item in Items)
                    {
                        item.Checked = ((Filter)m_filterCollection.Filters[item.Index]).Enabled;
                    }
                    m_doubleClicked = false;
                    EditOrAddFilter();
                });
            }
        }

        /// <summary>
        /// Opens the edit dialog for the first selected filter, or the add dialog when no row is
        /// selected.
        /// </summary>
        void EditOrAddFilter()
        {
            if (SelectedFilter != null)
            {
                m_textAnalysisTool.ShowEditFilterDialog(SelectedFilter);
            }
            else
            {
                m_textAnalysisTool.ShowAddFilterDialog();
            }
        }

        /// <summary>
        /// Acts on the first selected filter only, and only when its row index lies within the
        /// collection and it has a FilteredLines collection; Load opens the find dialog for that
        /// filter, while Previous and Next call FindNextMatch on the line list with searchUp true
        /// or false.
        /// </summary>
        public void DoFind(FilterFindAction action)
        {
            if (SelectedItems.Count > 0 && m_filterCollection != null && 
                SelectedItems[0].Index < m_filterCollection.Filters.Count)
            {
                Filter filter = (Filter)m_filterCollection.Filters[SelectedItems[0].Index];
                LineCollection filteredLines = filter.FilteredLines;
                if (filteredLines != null)
                {
                    if (action == FilterFindAction.Load)
                    {
                        m_textAnalysisTool.ShowFindDialog(false, filter);
                    }
                    else
                    {
                        bool searchUp = action == FilterFindAction.Previous;
                        m_lineCollectionDisplay.ListBox.FindNextMatch(filter, searchUp);
                    }
                }
            }
        }

        void Find_Click(object sender, EventArgs e)
        {
            // The action comes from the Tag set on the menu item in the constructor, so all three
            // find items share this handler.
            FilterFindAction action = (FilterFindAction)((FullyEnabledMenuItem)sender).Tag;
            DoFind(action);
        }

        /// <summary>
        /// Writes each column as header:width in display order joined by commas, e.g. A:37,B:60,
        /// the same format CreateColumns parses back.
        /// </summary>
        public void CacheColumnLayout()
        {
            Settings.FilterColumnLayout = String.Join(
                ",",
                Columns.Cast<ColumnHeader>().OrderBy(c => c.DisplayIndex).Select(
                    c => String.Format("{0}:{1}", c.Text, c.Width)));
        }

        /// <summary>
        /// A width of zero or less on the pattern column is ignored, leaving the stored difference
        /// and layout as they were; otherwise the difference is recomputed so OnLayout keeps the
        /// new width when the control resizes, and the layout is saved.
        /// </summary>
        void FilterCollectionDisplay_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if(e.ColumnIndex == m_patternColumn && Columns[m_patternColumn].Width <= 0)
            {
                return;
            }
            m_columnWidthDifference = ClientRectangle.Width - Columns[m_patternColumn].Width;
            CacheColumnLayout();
        }

        public FilterCollection FilterCollection
        {
            get
            {
                return m_filterCollection;
            }
        }

        void Menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the first selected row counts; -1 stands for no selection.
            int selectedIndex = SelectedItems.Count > 0 ? SelectedItems[0].Index : -1;
            bool linesVisible = m_textAnalysisTool.LinesLoaded && m_textAnalysisTool.LinesVisible; 
            // The find commands need a selected filter and visible loaded lines.
            m_menuFindDialog.Enabled = (-1 != selectedIndex) && linesVisible;
            m_menuFindPrev.Enabled = (-1 != selectedIndex) && linesVisible;
            m_menuFindNext.Enabled = (-1 != selectedIndex) && linesVisible;
            // Move Up needs a row below the top and Move Down a row before the last, e.g. with 3
            // filters a selection at index 2 disables Move Down.
            m_menuMoveUp.Enabled = 0 < selectedIndex;
            m_menuMoveDown.Enabled = -1 != selectedIndex && selectedIndex + 1 < m_filterCollection.Filters.Count;
            m_menuEdit.Enabled = -1 != selectedIndex;
            m_menuRemove.Enabled = -1 != selectedIndex;
            m_menuCopy.Enabled = -1 != selectedIndex;
            m_menuPaste.Enabled = Clipboard.ContainsData(CLIPBOARD_DATA_FILTER_FORMAT);
        }

        /// <summary>
        /// Swaps the first selected filter with its neighbour above or below, relying on
        /// Menu_Opening having enabled the item only when both indexes are in range.
        /// </summary>
        void Move_Click(object sender, EventArgs e)
        {
            int currentIndex = SelectedItems.Count > 0 ? SelectedItems[0].Index : -1;
            int newIndex = currentIndex + (sender == m_menuMoveUp ? -1 : 1);
            m_filterCollection.Swap(
                (Filter)m_filterCollection.Filters[currentIndex],
                (Filter)m_filterCollection.Filters[newIndex]);
            // The list is assumed to have been rebuilt by the collection's change handling before
            // this, so Items[newIndex] already shows the swapped order; the rebuild reselected the
            // old row, which now holds the other filter.
            Items[currentIndex].Selected = false;
            Items[newIndex].Selected = true;
            Items[newIndex].Focused = true;
        }

        void Edit_Click(object sender, EventArgs e)
        {
            ShowEditFiltersDialog();
        }

        /// <summary>
        /// With several rows selected, collects their filters in selection order and, if every one
        /// has the same runtime type as the first selected filter, opens the multi-filter edit
        /// dialog; a single row or mixed types fall back to editing only the first selected filter,
        /// and no selection does nothing.
        /// </summary>
        public void ShowEditFiltersDialog()
        {
            bool filtersSelectedAreOfTheSameType = true;
            List<Filter> selectedFilters = new List<Filter>();
            if (SelectedFilter == null)
            {
                return;
            }
            if (SelectedItems.Count > 1)
            {
                foreach (int selectedIndex in SelectedIndices)
                {
                    var aFilter = (Filter)m_filterCollection.Filters[selectedIndex];
                    if (SelectedFilter.GetType() != aFilter.GetType())
                    {
                        filtersSelectedAreOfTheSameType = false;
                        break;
                    }
                    selectedFilters.Add(aFilter);
                }
            }
            if (SelectedItems.Count == 1 || !filtersSelectedAreOfTheSameType)
            {
                m_textAnalysisTool.ShowEditFilterDialog(SelectedFilter);
            }
            else
            {
                m_textAnalysisTool.ShowEditFilterDialog(selectedFilters);
            }
        }

        void Copy_Click(object sender, EventArgs e)
        {
            if (SelectedItems.Count > 0)
            {
                CopySelectedFiltersToClipboard();
            }
        }

        void Paste_Click(object sender, EventArgs e)
        {
            PasteFiltersFromClipboard();
        }

        /// <summary>
        /// Removes only the filter behind the first selected row, even when several rows are
        /// selected.
        /// </summary>
        void Remove_Click(object sender, EventArgs e)
        {
            m_filterCollection.Remove(SelectedFilter);
        }

        void Add_Click(object sender, EventArgs e)
        {
            m_textAnalysisTool.ShowAddFilterDialog();
        }

        /// <summary>
        /// The filter behind the first selected row, found by row index into the collection; null
        /// when no row is selected.
        /// </summary>
        public Filter SelectedFilter
        {
            get
            {
                if (SelectedItems.Count == 0)
                {
                    return null;
                }
                else
                {
                    return (Filter)m_filterCollection.Filters[SelectedItems[0].Index];
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows, or on an enable/disable change only re-syncs their check boxes, then
        /// restores selection and scroll position and saves the column layout; BeginUpdate and
        /// EndUpdate hold off repainting while rows change.
        /// </summary>
        public void UpdateDisplay()
        {
            BeginUpdate();
            BackColor = Settings.Window;
            ForeColor = Settings.WindowText;
            // Selection and top row are read before Items.Clear discards them.
            int selectedIndex = SelectedItems.Count > 0 ? SelectedItems[0].Index : -1;
            int topIndex = TopItem != null ? TopItem.Index : 0;
            m_updatingDisplay = true;
            // On an enable/disable change only check boxes are synced from the filters; otherwise
            // every row is recreated in collection order, so row index equals filter index.
            if (!m_filterCollection.IsEnableDisableFilterChange)
            {
                Items.Clear();
                int index = 0;
                foreach (Filter filter in m_filterCollection.Filters)
                {
                    ListViewItem item = CreateItemFromFilter(filter, index);
                    Items.Add(item);
                    index++;
                }
            }
            else
            {
                foreach (ListViewItem item in Items)
                {
                    Filter filter = (Filter)m_filterCollection.Filters[item.Index];
                    item.Checked = filter.Enabled;
                }
            }
            if (Items.Count > 0)
            {
                // The old selection is clamped into the new range, e.g. a selection at 5 with 3
                // rows left selects row 2, and no previous selection selects row 0.
                int index = Math.Min(Math.Max(selectedIndex, 0), Items.Count - 1);
                Items[index].Selected = true;
                Items[index].Focused = true;
            }
            EndUpdate();
            // TopItem is set after EndUpdate; if the old top row no longer exists the list shows
            // the first row.
            if (topIndex < Items.Count)
            {
                TopItem = Items[topIndex];
            }
            else if (Items.Count > 0)
            {
                TopItem = Items[0];
            }
            CacheColumnLayout();
            m_updatingDisplay = false;
        }

        /// <summary>
        /// Builds one row: the item text is a shortcut label, letters a to z for indexes 0 to 25
        /// and the decimal index from 26 on (index 2 gives c, index 30 gives 30), followed by
        /// modifiers, pattern, description and hit-count subitems named after FilterSubitemEnum.
        /// </summary>
        static ListViewItem CreateItemFromFilter(Filter f, int index)
        {
            ListViewItem result = new ListViewItem
            {
                Checked = f.Enabled, 
                UseItemStyleForSubItems = false
            };
            if (index < 26)
            {
                char c = (char)('a' + index);
                result.Text = c.ToString();
            }
            else
            {
                result.Text = index.ToString();
            }
            // Joins the excluding and case-sensitive words with the filter type; Trim removes the
            // leading space, e.g. a filter that is neither gives " " plus the type, trimmed to the
            // type alone.
            string modifiers = (f.Excluding ? Resource.FilterToStringExcluding : string.Empty) + (f.CaseSensitive ? " " + Resource.FilterToStringSensitive : string.Empty) + " " + f.FilterType;
            var modifiersSubItem = new ListViewItem.ListViewSubItem();
            modifiersSubItem.Text = modifiers.Trim();
            modifiersSubItem.Name = FilterSubitemEnum.Modifiers.ToString();
            result.SubItems.Add(modifiersSubItem);
            var patternSubItem = new ListViewItem.ListViewSubItem();
            patternSubItem.Text = f.FilterPattern;
            patternSubItem.Name = FilterSubitemEnum.Pattern.ToString();
            patternSubItem.ForeColor = f.ForegroundColor;
            patternSubItem.BackColor = f.BackgroundColor;
            result.SubItems.Add(patternSubItem);
            var descriptionSubItem = new ListViewItem.ListViewSubItem();
            descriptionSubItem.Text = String.IsNullOrEmpty(f.Description) ? String.Empty : f.Description;
            descriptionSubItem.Name = FilterSubitemEnum.Description.ToString();
            result.SubItems.Add(descriptionSubItem);
            var hitsSubItem = new ListViewItem.ListViewSubItem();
            // Disabled filters show an empty hit count instead of a number.
            hitsSubItem.Text = f.Enabled ? f.FilteredLines.Count.ToString() : String.Empty;
            hitsSubItem.Name = FilterSubitemEnum.Hitcount.ToString();
            result.SubItems.Add(hitsSubItem);
            return result;
        }

        /// <summary>
        /// Pushes a user check change to the collection and refreshes that row's hit count; during
        /// UpdateDisplay or a pending double-click the filter is left alone and only the hit count
        /// is refreshed from its current state.
        /// </summary>
        void FilterCollectionDisplay_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e != null && e.Item != null)
            {
                var filter = (Filter)m_filterCollection.Filters[e.Item.Index];
                if (!m_updatingDisplay && !m_doubleClicked)
                {
                    m_filterCollection.SetEnable(filter, e.Item.Checked);
                }
                Items[e.Item.Index].SubItems[FilterSubitemEnum.Hitcount.ToString()].Text =
                    filter.Enabled ? filter.FilteredLines.Count.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Moves the dragged filter to its drop position in the collection, with the flag set
        /// around the move so ItemCheck lets through check changes raised meanwhile.
        /// </summary>
        void FilterCollectionDisplay_ItemDropped(object sender, ItemDroppedEventArgs e)
        {
            m_filterDragInProgress = true;
            Filter filter = m_filterCollection.Filters[e.OldIndex] as Filter;
            m_filterCollection.Move(filter, e.NewIndex);
            m_filterDragInProgress = false;
        }

        /// <summary>
        /// Serialises each selected filter, in SelectedIndices order, into a single filters element
        /// and puts the XML string on the clipboard under the private format; any exception is
        /// caught and ignored.
        /// </summary>
        public void CopySelectedFiltersToClipboard()
        {
            StringWriter writer = new StringWriter();
            XmlTextWriter textWriter = new XmlTextWriter(writer);
            try
            {
                textWriter.WriteStartElement("filters");
                foreach (int filterIndex in SelectedIndices)
                {
                    ((Filter)m_filterCollection.Filters[filterIndex]).ToXml(textWriter);
                }
                textWriter.WriteEndElement();
                // Flushing pushes the buffered XML into the StringWriter before its text is read.
                textWriter.Flush();
                Clipboard.SetData(CLIPBOARD_DATA_FILTER_FORMAT, writer.ToString());
            }
            catch (Exception)
            {
            }
        }

        public static bool ClipboardContainsFilters
        {
            get
            {
                return Clipboard.ContainsData(CLIPBOARD_DATA_FILTER_FORMAT);
            }
        }

        public bool FiltersSelected
        {
            get
            {
                return SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// Parses the clipboard XML, requires a root named filters, turns each child node into a
        /// filter with Filter.FromXml, drops nodes that yield null and adds the rest in one
        /// AddRange call; because AddRange comes last, an exception while parsing adds nothing, and
        /// any exception is caught and ignored.
        /// </summary>
        public void PasteFiltersFromClipboard()
        {
            if (!Clipboard.ContainsData(CLIPBOARD_DATA_FILTER_FORMAT))
            {
                return;
            }
            List<Filter> filters = new List<Filter>();
            try
            {
                XmlTextReader reader = new XmlTextReader(new StringReader((string)Clipboard.GetData(CLIPBOARD_DATA_FILTER_FORMAT)));
                // With DTD processing prohibited, text that contains a DTD throws during Load and
                // so nothing is pasted.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(reader);
                if (xmlDocument.DocumentElement.Name != "filters")
                {
                    return;
                }
                foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
                {
                    Filter f = Filter.FromXml(node);
                    if (f != null)
                    {
                        filters.Add(f);
                    }
                }
                m_filterCollection.AddRange(filters);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the other columns' total width fixed by giving the pattern column the client width
        /// minus m_columnWidthDifference, clamped at 0; e.g. a difference of 377 and a width of 900
        /// give 523. Remembered layouts are not resized here.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Mono's ListView lays out in its constructor, before CreateColumns has measured a width.
            if (!Settings.RememberFilterColumnLayout && 0 <= m_columnWidthDifference)
            {
                int newPatternColumnSize = ClientSize.Width - m_columnWidthDifference;
                Columns[m_patternColumn].Width = Math.Max(0, newPatternColumnSize);
            }
            base.OnLayout(levent);
        }

        /// <summary>
        /// Delete without modifiers removes the first selected filter, Ctrl+C and Ctrl+V copy and
        /// paste filters, digits 1 to 8 and letters A to Z go to the line list, and Return opens
        /// the edit dialog; any key not marked handled, Return included, also reaches the base list
        /// view.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            Keys key = Keys.KeyCode & e.KeyData;
            if (Keys.Delete == key && !e.Shift && !e.Control && !e.Alt && SelectedFilter != null)
            {
                m_filterCollection.Remove(SelectedFilter);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                CopySelectedFiltersToClipboard();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control)
            {
                // Ctrl+V is marked handled only when the clipboard holds filters, otherwise the
                // base list view receives it.
                if (Clipboard.ContainsData(CLIPBOARD_DATA_FILTER_FORMAT))
                {
                    PasteFiltersFromClipboard();
                    e.Handled = true;
                }
            }
            else if (Keys.D1 <= key && key <= Keys.D8 || Keys.A <= key && key <= Keys.Z)
            {
                m_lineCollectionDisplay.ListBox.CallOnKeyDown(e);
                e.Handled = true;
            }
            else if (Keys.Return == key && SelectedFilter != null)
            {
                m_textAnalysisTool.ShowEditFilterDialog(SelectedFilter);
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// A left double-click runs EditOrAddFilter and is not passed to the base list view; a
        /// column reorder request caches the column layout and then goes on to the base control.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDBLCLK)
            {
                EditOrAddFilter();
            }
            else if (m.Msg == LVM_SETCOLUMNORDERARRAY)
            {
                CacheColumnLayout();
                base.WndProc(ref m);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Character messages other than space are reported as processed and go no further; space
        /// still passes through the base processing.
        /// </summary>
        protected override bool ProcessKeyMessage(ref Message m)
        {
            return (WM_CHAR == m.Msg && ' ' != (char)m.WParam) || base.ProcessKeyMessage(ref m);
        }

        /// <summary>
        /// Headers are drawn by the control itself.
        /// </summary>
        void FilterCollectionDisplay_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Paints one cell: selected rows get the highlight colour behind every cell but the
        /// pattern cell, inset one pixel top and bottom and at the outer ends where DrawItem draws
        /// its frame; column 0 draws a check box and the shortcut text, the pattern cell always
        /// fills with the filter's own background, and other cells draw only their text.
        /// </summary>
        void FilterCollectionDisplay_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            var item = e.Item;
            bool itemIsSelected = SelectedItems.Contains(item);
            if (m_backgroundBrush == null || m_backgroundBrush.Color != Settings.FilterHighlight)
            {
                if (m_backgroundBrush != null)
                {
                    m_backgroundBrush.Dispose();
                }
                m_backgroundBrush = new SolidBrush(Settings.FilterHighlight);
            }
            if (itemIsSelected && e.ColumnIndex != m_patternColumn)
            {
                var selectionBackgroundRectangle = new Rectangle(
                    e.Bounds.X,
                    e.Bounds.Y + 1,
                    e.Bounds.Width,
                    e.Bounds.Height - 2);
                if (e.ColumnIndex == 0)
                {
                    selectionBackgroundRectangle.X += 1;
                }
                if (e.ColumnIndex == Columns.Count - 1)
                {
                    selectionBackgroundRectangle.Width -= 1;
                }
                e.Graphics.FillRectangle(m_backgroundBrush, selectionBackgroundRectangle);
            }
            if (e.ColumnIndex == 0)
            {
                var checkBoxGlyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, CheckBoxState.UncheckedNormal);
                int yOffset = (e.Bounds.Height - checkBoxGlyphSize.Width) / 2;
                var checkboxRectangle = new Rectangle(
                    e.Bounds.X + 4,
                    e.Bounds.Y + yOffset,
                    checkBoxGlyphSize.Width,
                    checkBoxGlyphSize.Height);
                CheckBoxRenderer.DrawCheckBox(
                    e.Graphics,
                    checkboxRectangle.Location,
                    item.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                // The shortcut text starts right after the check box glyph.
                var textRectangle = new Rectangle(
                    checkboxRectangle.X + checkBoxGlyphSize.Width,
                    e.Bounds.Y,
                    e.Bounds.Width - checkBoxGlyphSize.Width,
                    e.Bounds.Height);
                TextRenderer.DrawText(
                    e.Graphics,
                    item.Text,
                    item.Font,
                    textRectangle,
                    item.ForeColor,
                    TextFormatFlags.VerticalCenter);
            }
            else if (e.ColumnIndex == m_patternColumn)
            {
                // A new brush per paint because each filter has its own background colour; the
                // using block disposes it.
                using (var backgroundBrush = new SolidBrush(e.SubItem.BackColor))
                {
                    if (itemIsSelected)
                    {
                        e.Graphics.FillRectangle(
                            backgroundBrush,
                            e.Bounds.X,
                            e.Bounds.Y + 1,
                            e.Bounds.Width,
                            e.Bounds.Height - 2);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
                    }
                }
                TextRenderer.DrawText(
                    e.Graphics,
                    e.SubItem.Text,
                    e.SubItem.Font,
                    e.Bounds,
                    e.SubItem.ForeColor,
                    TextFormatFlags.VerticalCenter);
            }
            else
            {
                TextRenderer.DrawText(
                    e.Graphics,
                    e.SubItem.Text,
                    e.SubItem.Font,
                    e.Bounds,
                    e.SubItem.ForeColor,
                    TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Draws only a one-pixel frame around selected rows, with width and height reduced by one
        /// so its right and bottom edges fall inside the row bounds; cell contents are painted in
        /// DrawSubItem.
        /// </summary>
        void FilterCollectionDisplay_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (m_selectionRectanglePen == null || m_selectionRectanglePen.Color != Settings.FilterHighlightBox)
            {
                if (m_selectionRectanglePen != null)
                {
                    m_selectionRectanglePen.Dispose();
                }
                m_selectionRectanglePen = new Pen(Settings.FilterHighlightBox, 1f);
            }
            if (SelectedItems.Contains(e.Item))
            {
                e.Graphics.DrawRectangle(
                    m_selectionRectanglePen,
                    e.Bounds.X,
                    e.Bounds.Y,
                    e.Bounds.Width - 1,
                    e.Bounds.Height - 1);
            }
        }
    }
}
