/*
 * List view whose rows can be dragged to a new position. OnItemDrag starts a drag that carries the
 * selected items, and OnDragOver tracks the gap where the row would land. After the base paint,
 * WndProc draws a line at that gap. OnDragDrop reports the move through ItemDropped but leaves
 * Items unchanged. WndProc also takes over Ctrl-clicks and Shift-clicks to toggle a row or select
 * a range itself. m_insertionLineIndex is the state shared between the drag handlers and painting.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace TextAnalysisTool.NET
{
    [DesignerCategoryAttribute("")]
    public class DragDropListView : ListView
    {
        #region Class Events

        /// <summary>
        /// OldIndex is where the dragged row was; NewIndex is where it belongs once it has been
        /// removed and reinserted.
        /// </summary>
        public class ItemDroppedEventArgs : EventArgs
        {
            public int OldIndex { get; set; }
            public int NewIndex { get; set; }
        }

        public EventHandler<ItemDroppedEventArgs> ItemDropped;

        #endregion

        #region Private Constants

        private const int WM_PAINT = 0x0F,
            WM_LBUTTONDOWN = 0x0201;

        /// <summary>
        /// Button-state flags carried in wParam. The combined values are compared exactly, so
        /// Ctrl+Shift together, or an extra mouse button, leaves the click to the base list view.
        /// </summary>
        private const int MK_LBUTTON = 0x01,
            MK_SHIFT = 0x04,
            MK_CTRL = 0x08,
            MK_LBUTTON_SHIFT = MK_LBUTTON + MK_SHIFT,
            MK_LBUTTON_CTRL = MK_LBUTTON + MK_CTRL;

        #endregion 

        #region Private Member Data

        /// <summary>
        /// Gap where the line is drawn: -1 means no line, and 0 to Items.Count means before that
        /// row, with Count meaning after the last row.
        /// </summary>
        private int m_insertionLineIndex = -1;

        #endregion

        #region Constructors

        public DragDropListView()
            : base()
        {
            // Double buffering reduces flicker from the repaints that each change of insertion gap
            // triggers.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        #endregion

        #region Events

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Only drags that carry a selected-items collection, as started by OnItemDrag, are
            // given the Move effect.
            if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
            {
                e.Effect = DragDropEffects.Move;
            }

            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
            {
                this.DrawInsertionLine(this.GetInsertionIndexFromPos(e.X, e.Y));
            }

            base.OnDragOver(e);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            // Leaving the control removes the line, so no stale marker stays behind.
            this.ClearInsertionLine();

            base.OnDragLeave(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
            {
                // Only the first selected row's index is reported, even when several rows are
                // selected.
                int oldIndex = (e.Data.GetData(typeof(ListView.SelectedListViewItemCollection)) as ListView.SelectedListViewItemCollection)[0].Index;
                int index = this.GetInsertionIndexFromPos(e.X, e.Y);

                if (index != oldIndex)
                {
                    // Gaps are counted before the dragged row is removed. Moving row 1 to the gap
                    // before row 4 gives 4, which becomes 3 once row 1 is taken out. Dropping on
                    // the gap just below the row itself, for example row 2 at gap 3, still raises
                    // the event with both indices equal to 2.
                    if (index > oldIndex)
                    {
                        // adjust to account for the ListViewItem we're going to remove
                        index--;
                    }

                    // Copying the delegate to a local first means a handler removed between the
                    // check and the call cannot cause a null call.
                    EventHandler<ItemDroppedEventArgs> itemDropped = this.ItemDropped;

                    if (itemDropped != null)
                    {
                        itemDropped(this, new ItemDroppedEventArgs()
                        {
                            NewIndex = index,
                            OldIndex = oldIndex
                        });

                    }
                }

                // The line is cleared whether or not a move was reported.
                this.ClearInsertionLine();
            }

            base.OnDragDrop(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            // Other buttons return before calling the base, so ItemDrag subscribers never see
            // those drags.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // DoDragDrop does not return until the drop or cancel, so the base handler runs only
            // after the drag has ended.
            this.DoDragDrop(this.SelectedItems, DragDropEffects.Move);

            base.OnItemDrag(e);
        }

        /// <summary>
        /// Uses the focused row as the anchor and selects the inclusive range up to the clicked row
        /// while deselecting every other row. For example, focused 5 and clicked 2 swap into 2..5.
        /// With no focused row, or a click on the focused row itself, the click toggles just that
        /// row.
        /// </summary>
        private void SelectItemRange(int clickedItemIndex)
        {
            int focusedIndex = -1;
            if (this.FocusedItem != null)
            {
                focusedIndex = this.FocusedItem.Index;
            }
            if (focusedIndex != -1 && focusedIndex != clickedItemIndex)
            {
                int startIndex = focusedIndex, endIndex = clickedItemIndex;
                if (startIndex > endIndex)
                {
                    int temp = startIndex;
                    startIndex = endIndex;
                    endIndex = temp;
                }
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (i >= startIndex && i <= endIndex)
                    {
                        this.Items[i].Selected = true;
                    }
                    else
                    {
                        this.Items[i].Selected = false;
                    }
                }
            }
            else
            {
                this.Items[clickedItemIndex].Selected = !this.Items[clickedItemIndex].Selected;
            }
        }

        private bool HandleLMouseDown(IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;

            // The low 16 bits of lParam hold x and the high bits hold y; for example, 0x00280010
            // gives x 16 and y 40.
            int point = (int)lParam;
            int x = point & 0xFFFF;
            int y = point >> 16;
            var clickedItem = this.GetItemAt(x, y);

            if (clickedItem != null)
            {
                // A Ctrl-click toggles only the clicked row and leaves the rest of the selection
                // as it is.
                if (wParam == (IntPtr)MK_LBUTTON_CTRL)
                {
                    clickedItem.Selected = !clickedItem.Selected;
                    handled = true;
                }
                else if (wParam == (IntPtr)MK_LBUTTON_SHIFT)
                {
                    this.SelectItemRange(clickedItem.Index);
                    handled = true;
                }
            }

            return handled;
        }

        protected override void WndProc(ref Message m)
        {
            bool handled = false;

            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    // Only these two exact flag sets are intercepted, and a click that misses
                    // every row falls through to the base.
                    if (m.WParam == (IntPtr)MK_LBUTTON_SHIFT || m.WParam == (IntPtr)MK_LBUTTON_CTRL)
                    {
                        handled = this.HandleLMouseDown(m.WParam, m.LParam);
                    }
                    break;
            }


            // Handled clicks never reach the base list view, so only the selection change made
            // above takes effect.
            if (!handled)
            {
                base.WndProc(ref m);
            }

            switch (m.Msg)
            {
                // Runs after the base has painted, so the line lands on top: at the top edge of
                // the row at the gap, or at the bottom of the last row when the gap equals Count.
                case WM_PAINT:
                    if (m_insertionLineIndex >= 0 && m_insertionLineIndex < this.Items.Count)
                    {
                        Rectangle rect = this.Items[m_insertionLineIndex].GetBounds(ItemBoundsPortion.Entire);
                        this.RenderInsertionLine(rect.Right, rect.Top);
                    }
                    else if (m_insertionLineIndex == this.Items.Count)
                    {
                        Rectangle rect = this.Items[this.Items.Count - 1].GetBounds(ItemBoundsPortion.Entire);
                        this.RenderInsertionLine(rect.Right, rect.Bottom);
                    }
                    break;
            }
        }

        private void DrawInsertionLine(int index)
        {
            // Invalidates only when the gap changes, because DragOver keeps firing while the
            // pointer rests.
            if (this.m_insertionLineIndex != index)
            {
                this.m_insertionLineIndex = index;
                this.Invalidate();
            }
        }

        private void ClearInsertionLine()
        {
            if (this.m_insertionLineIndex != -1)
            {
                this.m_insertionLineIndex = -1;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Converts drag coordinates from screen to client and hit-tests at x 0, so only the
        /// vertical position matters. The result ranges from 0 to Items.Count.
        /// </summary>
        private int GetInsertionIndexFromPos(int x, int y)
        {
            Point pt = this.PointToClient(new Point(x, y));
            var item = this.GetItemAt(0, pt.Y);

            if (item == null)
            {
                // A point outside every row snaps to the first row when it lies above that row's
                // bottom edge, and to the last row otherwise.
                if (pt.Y < this.Items[0].GetBounds(ItemBoundsPortion.Entire).Bottom)
                {
                    item = this.Items[0];
                }
                else
                {
                    item = this.Items[this.Items.Count - 1];
                }
            }

            Rectangle itemRect = item.GetBounds(ItemBoundsPortion.Entire);

            // The upper half of a row means the gap before it, and the lower half the gap after;
            // for example, with a row's top at 40 and height 20, y 45 gives its index and y 55
            // gives its index plus 1.
            if (pt.Y < itemRect.Top + (itemRect.Height / 2))
            {
                return item.Index;
            }
            else
            {
                return item.Index + 1;
            }
        }

        private void RenderInsertionLine(int x, int y)
        {
            // Draws straight onto the control with a 2-pixel pen from the left edge to x; the line
            // lasts only until the next paint, which is why WM_PAINT draws it again.
            using (Graphics g = this.CreateGraphics())
            using (Pen insertionLinePen = new Pen(SystemColors.ControlDarkDark, 2))
            {
                g.DrawLine(insertionLinePen, 0, y, x, y);
            }
        }

        #endregion
    }
}
