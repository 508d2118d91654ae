using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ToolBox;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Base class for classes that provide parameters for searching for text
    /// </summary>
    /// <remarks>
    /// This base class provides all common logic <see cref="FindDialog"/> and
    /// <see cref="FilterDialog"/>, except for logic for which separate designer-generated forms are
    /// required. The assumption is that subclasses are in separate designer-generated source files, and this
    /// base class takes the ui elements created by the designer as inputs in the sub-class's constructor,
    /// and then performs common validation. To reduce the chances of sub-class designer code conflicts,
    /// this class does not declare any of the form's controls directly.
    /// 
    /// This class is not used on its own; it doesn't provide a constructor that calls its
    /// <see cref="InitBaseUI"/> function.
    /// </remarks>
    [DesignerCategory("")]
    internal class FilterFindDialogBase : Form
    {
        #region fields

        /// <summary>
        /// Static member to store previous text data
        /// </summary>
        /// <remarks>
        /// A single common list is used for all instances of subclass of this form, so the user history is
        /// shared across find and add filter.
        /// </remarks>
        static private ArrayList previousTextEntries = new ArrayList();

        /// <summary>
        /// Text label for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected Label m_textLabelBase;

        /// <summary>
        /// Text box combo for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected ComboBox m_textComboBase;

        /// <summary>
        /// Case-sensitive check box for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected CheckBox m_caseSensitiveCheckBase;

        /// <summary>
        /// Regular expression check box for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected CheckBox m_regularExpressionCheckBase;

        /// <summary>
        /// OK button for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected Button m_okButtonBase;

        /// <summary>
        /// Cancel button for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected Button m_cancelButtonBase;

        /// <summary>
        /// Tool tip object for use by sub-class
        /// </summary>
        /// <remarks>
        /// Expected to be initialized by the sub-class constructor
        /// </remarks>
        protected ToolTip m_toolTipBase;

        /// <summary>
        /// The error provider that displays what's wrong with the text combobox entry
        /// </summary>
        protected ErrorProvider m_errorProviderBase;

        /// <summary>
        /// Whether the contents of input fields represent valid search parameters
        /// </summary>
        /// <remarks>
        /// This field is maintained by the logic in this class.
        /// </remarks>
        protected bool m_validInput = false;

        /// <summary>
        /// Container for a single filter from ConfigureFromFilter
        /// </summary>
        internal Filter m_filter;

        /// <summary>
        /// Container for a list of filters from ConfigureFromFilter
        /// </summary>
        internal List<Filter> m_filterList;

        /// <summary>
        /// Controls whose widths add up to the minimum form width
        /// </summary>
        /// <remarks>
        /// Expected to be filled by the sub-class constructor
        /// </remarks>
        protected List<Control> m_minWidthControls = new List<Control>();

        /// <summary>
        /// Controls whose heights add up to the minimum form height
        /// </summary>
        /// <remarks>
        /// Expected to be filled by the sub-class constructor
        /// </remarks>
        protected List<Control> m_minHeightControls = new List<Control>();

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>
        /// This constructor is provided for use by Visual Studio's form designer.
        /// This class is not intended to have an instance created via this constructor.
        /// Subclasses must provide their own constructor which initializes the variables set by the Visual
        /// Studio form designer and then calls the <see cref="InitBaseUI"/> function
        /// </remarks>
        public FilterFindDialogBase()
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="FilterFindDialogBase"/> class
        /// </summary>
        /// <param name="initialText">Text to initialize the <see cref="m_textComboBase"/> field</param>
        public FilterFindDialogBase(string initialText)
        {
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Initializes the common UI elements for this dialog.
        /// </summary>
        /// <param name="initialText">Text to initialize the <see cref="m_textComboBase"/> field</param>
        protected void InitBaseUI(string initialText)
        {
            // Center over the owner form rather than at the designer's default position.
            this.StartPosition = FormStartPosition.CenterParent;

            // assign the static strings
            m_textLabelBase.Text = Resource.FilterText;
            // TextChanged is hooked before the initial text is set, so assigning initialText also
            // revalidates. All base fields must already be assigned, because ValidateInput touches
            // the OK button and the error provider.
            m_textComboBase.TextChanged += ValidateInput;
            // The shared history is copied into this combo only once, here. Entries added later by
            // another open dialog won't appear until a new dialog is created.
            m_textComboBase.Items.AddRange(previousTextEntries.ToArray());
            m_caseSensitiveCheckBase.Text = Resource.FilterCaseSensitive + " " + Resource.FilterToStringSensitive;
            m_regularExpressionCheckBase.Text = Resource.FilterRegularExpression + " " + Resource.FilterToStringRegularExpression;
            m_regularExpressionCheckBase.CheckedChanged += ValidateInput;
            m_regularExpressionCheckBase.MouseDown += RegularExpressionCheck_MouseDown;
            m_okButtonBase.Text = Resource.DialogOK;
            m_okButtonBase.Click += OK_Click;
            m_cancelButtonBase.Text = Resource.DialogCancel;
            m_cancelButtonBase.Click += Cancel_Click;
            // Enter clicks OK through the form's accept button.
            this.AcceptButton = m_okButtonBase;
            // Escape clicks Cancel, which runs Cancel_Click.
            this.CancelButton = m_cancelButtonBase;
            m_toolTipBase.SetToolTip(
                m_regularExpressionCheckBase,
                Resource.FilterRegularExpressionToolTip);
            // Set after the handler is attached, so a non-empty initial text is validated as it is
            // assigned.
            m_textComboBase.Text = initialText;
            Shown += FilterFindDialogBase_Shown;

            // Remaining UI element initialization
            this.SizeGripStyle = SizeGripStyle.Show;
            // Explicit call because assigning a Text equal to the current one raises no
            // TextChanged, so an empty initialText would otherwise leave OK enabled and no error
            // shown.
            ValidateInput(null, null);
        }

        /// <summary>
        /// Places focus in the dialog text edit box after the form has been shown.
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the traditional event params object</param>
        private void FilterFindDialogBase_Shown(object sender, EventArgs e)
        {
            m_textComboBase.Select();
        }

        /// <summary>
        /// Recalculate the form size
        /// </summary>
        /// <remarks>
        /// This function governs the form size, run as late in the process as possible after all the
        /// necessary elements are created or loaded
        /// </remarks>
        /// <param name="targetDialogWidth">user-specified setting to scale for dpi changes</param>
        /// <param name="maxDialogWidth">maximum allowed dialog width set by sub-class</param>
        protected virtual void RecalculateFormSizes(int targetDialogWidth, int maxDialogWidth)
        {
            // Rescale first, so the control widths and heights summed below are the DPI-adjusted
            // values.
            this.RescaleForDPI();
            m_errorProviderBase.RescaleForDPI();

            // Example: at 150% scaling, borderWidth = (int)(17 * 1.5) = 25, since the cast
            // truncates 25.5.
            float dpiScalingFactor = ControlExtensions.GetDPIScalingFactor();
            int borderWidth = (int)(17 * dpiScalingFactor);
            // The minimum width is form padding plus scaled border plus both window borders. Each
            // control in m_minWidthControls then adds its own width and horizontal margins.
            int minFormWidth = this.Padding.Left
                               + this.Padding.Right
                               + borderWidth
                               + (2 * SystemInformation.BorderSize.Width);
            for (int i = 0; i < m_minWidthControls.Count; i++)
            {
                minFormWidth += m_minWidthControls[i].Width
                                    + m_minWidthControls[i].Margin.Left
                                    + m_minWidthControls[i].Margin.Right;
            }
            // The caption is counted only in the height; controls in m_minHeightControls add their
            // height and vertical margins.
            int minFormHeight = SystemInformation.CaptionHeight
                                + this.Padding.Top
                                + this.Padding.Bottom
                                + (2 * SystemInformation.BorderSize.Height)
                                + borderWidth;
            for (int i = 0; i < m_minHeightControls.Count; i++)
            {
                minFormHeight += m_minHeightControls[i].Height
                                    + m_minHeightControls[i].Margin.Top
                                    + m_minHeightControls[i].Margin.Bottom;
            }

            // AutoSize off so the explicit sizes below are not overridden by layout.
            this.AutoSize = false;
            // Maximum and minimum height are equal, so the form can only be resized horizontally.
            this.MaximumSize = new Size(maxDialogWidth, minFormHeight);
            this.MinimumSize = new Size(minFormWidth, minFormHeight);
            // The requested width is kept between MinimumSize and MaximumSize, so a stored width
            // outside that range is clamped.
            this.Size = new Size(targetDialogWidth, minFormHeight);
        }

        /// <summary>
        /// Initializes the text box, case sensitive box, and regular expression box with values from an
        /// existing filter.
        /// </summary>
        /// <remarks>
        /// This function is used when an existing filter is edited with this dialog box.
        ///
        /// Derived classes must override this function if they can be used to edit filter types other than
        /// those handled here.
        /// </remarks>
        /// <param name="f">The filter to initialize the dialog from. Must be of type
        /// <see cref="MatchesTextFilter"/></param>
        public virtual void ConfigureFromFilter(Filter f)
        {
            // Any other filter type leaves the controls unchanged, but validation still runs
            // below.
            if (f is MatchesTextFilter)
            {
                MatchesTextFilter filter = (MatchesTextFilter)f;
                m_textComboBase.Text = filter.Text;
                m_caseSensitiveCheckBase.Checked = filter.CaseSensitive;
                m_regularExpressionCheckBase.Checked = filter.RegularExpression;
            }
            // Assigning the same Text or Checked value raises no change event, so validation is
            // forced here.
            ValidateInput(null, null);
        }

        /// <summary>
        /// Validates that the text search parameters constitute a valid search.
        /// </summary>
        /// <param name="sender">The event sender (ignored)</param>
        /// <param name="ea">The event data (ignored)</param>
        protected void ValidateInput(object sender, EventArgs ea)
        {
            // Clear any previous error before re-evaluating; input is assumed valid until a check
            // fails.
            m_errorProviderBase.SetError(m_textComboBase, "");

            string find = m_textComboBase.Text;
            m_validInput = true;
            string validationError = "";

            // When a subclass reports a marker input, none of the text checks below run.
            // m_validInput stays true unless the override itself changes it.
            if (!ValidateMarkerInput())
            {
                // Inputs representing markers are validated by an overridden function.
                // The remaining code handles regular text inputs.
                if (find.Length == 0)
                {
                    m_validInput = false;
                    validationError = Resource.FilterInvalidText;
                }
                else if (m_regularExpressionCheckBase.Checked)
                {
                    // The Regex is built only to test the syntax and is discarded. It uses the
                    // filter's own default options so a pattern accepted here parses the same way
                    // when matching.
                    try
                    {
                        new Regex(find, MatchesTextFilter.DefaultRegexOptions);
                    }
                    catch (ArgumentException e)
                    {
                        m_validInput = false;
                        validationError = e.Message;
                        // Keeps only the text between the last " - " and the last line break,
                        // dropping one more character before the break. Example: "ab - cd.\r\nef"
                        // gives index1 = 2 + 3 = 5 and index2 = 8 - 1 = 7, so Substring(5, 2) is
                        // "cd".
                        int index1 = validationError.LastIndexOf(" - ");
                        int index2 = validationError.LastIndexOf("\r\n");
                        if (-1 != index1 && -1 != index2)
                        {
                            index1 += 3;
                            index2--;
                            validationError = validationError.Substring(index1, index2 - index1);
                        }
                        // otherwise display all of the exception text
                    }
                }
            }
            // An empty string removes the error icon.
            m_errorProviderBase.SetError(m_textComboBase, validationError);
            // OK is usable only while the current input passes validation.
            m_okButtonBase.Enabled = m_validInput;
        }

        /// <summary>
        /// A sub-class override function to provide text validation logic
        /// </summary>
        /// <remarks>
        /// This function is called by <see cref="ValidateInput"/>.
        /// Sub-classes override it to return true when the <see cref="FilterFindDialogBase.m_textComboBase"/>
        /// term represents a special marker search, in which case the logic here cannot be used to validate
        /// text search inputs. This function returns false by default.
        /// </remarks>
        /// <returns>True if the text represents a search input that is not validated by this class</returns>
        protected virtual bool ValidateMarkerInput()
        {
            // The default means every input is validated as plain text or a regular expression.
            return false;
        }

        /// <summary>
        /// Mouse down handler for the checkbox
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        public void RegularExpressionCheck_MouseDown(object sender, MouseEventArgs e)
        {
            // if user right-clicked the check-box control, send them to MSDN to read about
            // regular expression options.
            if (MouseButtons.Right == e.Button)
            {
                // Process.Start on a web address opens it with the shell's default handler, and
                // throws if none can be launched. The failure is reported to the user rather than
                // propagated.
                try
                {
                    // start a new process for this Internet site
                    Process.Start(Resource.FilterRegularExpressionURL);
                }
                catch (Exception exception)
                {
                    CTextAnalysisTool.ShowMessageBox(
                        Resource.FilterRegularExpressionURLError,
                        exception,
                        MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// OK button event handler.
        /// </summary>
        /// <remarks>
        /// Records the current search text in the shared history list. Sub-classes override this function,
        /// call it, and then populate the parameters so that they're available from the calling program
        /// after the OK button is clicked to close the dialog.
        /// </remarks>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        protected virtual void OK_Click(object sender, EventArgs e)
        {
            // get the current text search parameters to use for matching
            string find = m_textComboBase.Text;

            // Load a static list with previous matching texts.  Erase the new text if it exists already
            previousTextEntries.Remove(find);
            // Removing first, then inserting at 0, moves a repeated entry to the front instead of
            // duplicating it. Matching is exact, so entries differing only in case are kept
            // separately.
            previousTextEntries.Insert(0, find);

            // Limit input to a fixed number of entries.
            Int32 maxEntries = 16;
            // Each OK adds at most one entry, so the list holds at most 17 here. Removing index 16
            // drops the oldest and keeps 16.
            if (maxEntries < previousTextEntries.Count)
            {
                previousTextEntries.RemoveAt(maxEntries);
            }
        }

        /// <summary>
        /// Cancel button click handler
        /// </summary>
        /// <remarks>
        /// This function is attached to the cancel button by <see cref="InitBaseUI"/>
        /// </remarks>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        private void Cancel_Click(object sender, EventArgs e)
        {
            // The result is Cancel, so FilterObject keeps whatever value it had.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Retrieves the configured filter object from a successful return from this dialog.
        /// </summary>
        /// <value>The configured filter object from a successful return from this dialog
        /// </value>
        public Filter FilterObject
        {
            get
            {
                // In FindDialog this is set only by OK_Click, so it is null after Cancel.
                return m_filter;
            }
        }

        /// <summary>
        /// Retrieves the configured filter object list from a successful return from this dialog
        /// </summary>
        /// <value>The configured filter object from a successful return from this dialog
        /// </value>
        public List<Filter> FilterList
        {
            get
            {
                // FindDialog never sets this, so it is null for a find.
                return m_filterList;
            }
        }

        #endregion methods

    } // class FilterFindDialogBase
} // namespace TextAnalysisTool.NET
