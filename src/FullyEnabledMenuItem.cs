using System;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
    // This class allows for the enabling and disabling of hotkeys on whole submenus as opposed to 
    // just single menu items. This is achieved by overriding ProcessCmdKey to do a recursive check
    // on all parents in the whole submenu tree.
    [System.ComponentModel.DesignerCategory("")]
    public class FullyEnabledMenuItem : ToolStripMenuItem
    {
        public FullyEnabledMenuItem()
        {
        }
        public FullyEnabledMenuItem(System.Drawing.Image image)
            : base(image)
        {
        }
        public FullyEnabledMenuItem(string text)
            : base(text)
        {
        }
        public FullyEnabledMenuItem(string text, System.Drawing.Image image)
            : base(text, image)
        {
        }
        public FullyEnabledMenuItem(string text, System.Drawing.Image image, EventHandler onClick)
            : base(text, image, onClick)
        {
        }
        public FullyEnabledMenuItem(string text, System.Drawing.Image image, params ToolStripItem[] dropDownItems)
            : base(text, image, dropDownItems)
        {
        }
        public FullyEnabledMenuItem(string text, System.Drawing.Image image, EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
        }
        public FullyEnabledMenuItem(string text, System.Drawing.Image image, EventHandler onClick, Keys shortcutKeys)
            : base(text, image, onClick, shortcutKeys)
        {
            // Mono's base constructor drops the keys.
            ShortcutKeys = shortcutKeys;
        }

        /// <summary>
        /// Position within the owning drop-down, or -1 when the owner isn't a
        /// ToolStripDropDownItem, such as a context menu.
        /// </summary>
        public int Index
        {
            get
            {
                int result = -1;
                ToolStripDropDownItem parent = OwnerItem as ToolStripDropDownItem;
                if (parent != null)
                {
                    result = parent.DropDownItems.IndexOf(this);
                }
                return result;
            }
        }

        // Check if this item and all its parents are enabled before processing the shortcut keys
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // The ability to use the shortcut keys of a sub-menu depends on the parent menu being open
            // (even if not visible). Make sure it is open so that the check is accurate.
            OnParentsDropDownShow();

            // If all the parents are enabled, let the menu process the shortcut as usual. If not, temporarily
            // disable the menu item while processing the shortcut. This way the enabled state of all the
            // parents up the tree are ignored while searching for a shortcut. The shortcut won't get processed
            // here, but OnClick() checks if all the parents are enabled before performing the action.
            if (AreAllParentsEnabled())
            {
                return base.ProcessCmdKey(ref m, keyData);
            }

            // Only this item is disabled, so base processing won't fire the shortcut; its original
            // state is restored afterwards.
            bool originalState = Enabled;
            Enabled = false;
            bool result = base.ProcessCmdKey(ref m, keyData);
            Enabled = originalState; // always re-enable item after

            return result;
        }

        // Recursively ask each group of items to open a drop down submenu
        void OnParentsDropDownShow()
        {
            EventArgs eventArgs = new EventArgs();
            FullyEnabledMenuItem menuItem = this;
            while (menuItem != null)
            {
                menuItem.OnDropDownShow(eventArgs);
                // The walk stops at the first owner that isn't a FullyEnabledMenuItem.
                menuItem = menuItem.OwnerItem as FullyEnabledMenuItem;
            }
        }

        // Check is item and all its parents are enabled
        bool AreAllParentsEnabled()
        {
            if (!Enabled)
            {
                return false;
            }

            // Walks every ancestor up to the top-level item; any disabled one blocks the shortcut.
            ToolStripItem parentItem = OwnerItem;
            while (parentItem != null)
            {
                if (!parentItem.Enabled)
                {
                    return false; // parent item is not enabled
                }

                parentItem = parentItem.OwnerItem;
            }

            return true;
        }
    }
}
