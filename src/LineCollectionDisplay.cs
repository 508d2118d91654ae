/*
 * Places a line list box beside a separate vertical scroll bar in a one-row, two-column table, the
 * list taking all remaining width. The list box receives the scroll bar in its constructor, and
 * moving the bar sets the list's TopIndex to the bar's value.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;

namespace TextAnalysisTool.NET
{
    [DesignerCategory("")]
    sealed class LineCollectionDisplay : TableLayoutPanel
    {
        readonly CTextAnalysisTool m_textAnalysisTool;
        readonly LineCollectionDisplayListBox m_listbox;
        readonly VScrollBar m_customScrollBar;
        bool m_disposed;

        public LineCollectionDisplay(CTextAnalysisTool textAnalysisTool)
        {
            m_textAnalysisTool = textAnalysisTool;
            RowCount = 1;
            ColumnCount = 2;
            RowStyles.Add(new RowStyle(SizeType.AutoSize));
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            ColumnStyles.Add(new ColumnStyle());
            m_customScrollBar = new VScrollBar
            {
                Dock = DockStyle.Right,
                Minimum = 0
            };
            m_customScrollBar.Scroll += CustomScrollBar_Scroll;
            m_listbox = new LineCollectionDisplayListBox(
                m_textAnalysisTool,
                m_customScrollBar)
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(m_listbox, 0, 0);
            Controls.Add(m_customScrollBar, 1, 0);
        }

        void CustomScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            m_listbox.TopIndex = e.NewValue;
        }

        public LineCollectionDisplayListBox ListBox
        {
            get
            {
                return m_listbox;
            }
        }

        /// <summary>
        /// m_disposed makes repeated calls do nothing; the children are disposed explicitly only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_customScrollBar.Dispose();
                    m_listbox.Dispose();
                }
                m_disposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
