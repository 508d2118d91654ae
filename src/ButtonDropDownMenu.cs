using System;
using System.Drawing;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Helper class for Buttons that have a menu that drops down when they are clicked.
    /// </summary>
    public class ButtonDropDownMenu : Button
    {
        /// <summary>
        /// Tracks whether the last click opened the menu, so that the next click closes it instead
        /// of showing it again.
        /// </summary>
        private bool m_menuIsOpened;
        private ContextMenuStrip m_contextMenu;

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonDropDownMenu"/> class.
        /// </summary>
        /// <param name="dropDownMenu">The drop down menu.</param>
        public ButtonDropDownMenu(ContextMenuStrip dropDownMenu)
        {
            m_contextMenu = dropDownMenu;
            // The Closing handler clears the open flag, so a menu closed by any route other than a
            // click on this button is shown again on the next click.
            m_contextMenu.Closing += new ToolStripDropDownClosingEventHandler(ContextMenu_Closing);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Gets the drop down menu associated with this control.
        /// </summary>
        /// <value>The drop down menu.</value>
        public ContextMenuStrip DropDownMenu
        {
            get
            {
                return m_contextMenu;
            }
        }

        //---------------------------------------------------------------------
        #region Protected methods.

        /// <summary>
        /// The OnClick method toggles the m_menuIsOpened if m_contextMenu is not null.
        /// This prevents the ContextMenu from immediately opening and closing when you click the button to close it.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnClick(EventArgs e)
        {
            // DropDownMenu returns the menu given to the constructor. A null menu makes that
            // constructor throw at the Closing subscription, so this check does not fire for an
            // instance built through it.
            if (DropDownMenu != null)
            {
                if (m_menuIsOpened)
                {
                    m_menuIsOpened = false;
                }
                else
                {
                    // The flag is set before Show, because the menu's Closing handler may run in
                    // between and has to see the open state.
                    m_menuIsOpened = true;
                    // "onClick" is fired before the ContextMenu is actually opened so setting to the opposite per the above.
                    // Clicking the button while it is open will cause ContextMenu to Close first.
                    // Then since we don't check for the ContextMenu Opened/Closed state we also Open it again. Hence, m_menuIsOpened.
                    DropDownMenu.Show(this.Parent, new System.Drawing.Point(this.Left, this.Bottom));
                }
            }

            // The base Click event is always raised, whether the menu opened or closed.
            base.OnClick(e);
        }

        #endregion

        #region Events handlers.

        private void ContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // When we close the menu by clicking outside of it we still set this flag so that we don't effectively
            // reopen the ContextMenu next time we call Show upon click.
            if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
            {
                // The button's client area in screen coordinates, for comparison against the
                // cursor position.
                Rectangle screenBounds = this.RectangleToScreen(this.ClientRectangle);

                // Since the AppClicked variable will be true when we are closing the menu due to the button being clicked
                // we don't actually want to close the menu, since we want to apply the opposite check in onClick method.
                if (screenBounds.Contains(Control.MousePosition))
                {
                    // A click on this button leaves the flag set, so OnClick treats that click as
                    // the one that closes the menu.
                    return;
                }
            }

            // Any other close reason, including an outside click, clears the flag, so the next
            // button click opens the menu.
            m_menuIsOpened = false;
        }

        #endregion
    }
}
