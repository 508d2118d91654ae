using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Dialog that adds a filter, edits one, or edits several filters of one type at once
    /// </summary>
    [DesignerCategory("")]
    internal class FilterDialog : FilterFindDialogBase
    {
        #region fields

        /// <summary>
        /// Index of the "matches text" choice in the filter type combo
        /// </summary>
        private const int c_textTypeIndex = 0;

        /// <summary>
        /// Index of the "marked by marker" choice in the filter type combo
        /// </summary>
        private const int c_markerTypeIndex = 1;

        /// <summary>
        /// The filter being edited, or null when a new filter is added or several are edited
        /// </summary>
        private Filter m_editFilter;

        /// <summary>
        /// The filters being edited together, or null
        /// </summary>
        /// <remarks>
        /// Each keeps its own value for every field left at "multiple".
        /// </remarks>
        private List<Filter> m_editFilters;

        /// <summary>
        /// Whether the edited filters differ in text, so the text box shows the multiple values text
        /// </summary>
        private bool m_multipleTexts;

        /// <summary>
        /// Whether the edited filters differ in marker, so the marker box shows the multiple text
        /// </summary>
        private bool m_multipleMarkers;

        /// <summary>
        /// Whether the edited filters differ in description
        /// </summary>
        private bool m_multipleDescriptions;

        /// <summary>
        /// Visual Studio-generated fields list
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel m_mainTableLayoutPanel;
        private System.Windows.Forms.Label m_filterTypeLabel;
        private System.Windows.Forms.ComboBox m_filterTypeCombo;
        private System.Windows.Forms.Label m_textLabel;
        private System.Windows.Forms.ComboBox m_textCombo;
        private System.Windows.Forms.FlowLayoutPanel m_checkboxFlowLayoutPanel;
        private CustomCheckbox m_caseSensitiveCheck;
        private CustomCheckbox m_regularExpressionCheck;
        private System.Windows.Forms.Label m_markerLabel;
        private System.Windows.Forms.ComboBox m_markerCombo;
        private System.Windows.Forms.Label m_descriptionLabel;
        private System.Windows.Forms.TextBox m_descriptionTextBox;
        private System.Windows.Forms.FlowLayoutPanel m_optionsFlowLayoutPanel;
        private CustomCheckbox m_excludingCheck;
        private System.Windows.Forms.Label m_foreColorLabel;
        private ColorComboBox m_foreColorCombo;
        private System.Windows.Forms.Label m_backColorLabel;
        private ColorComboBox m_backColorCombo;
        private TableLayoutPanel m_buttonTableLayoutPanel;
        private Button m_cancelButton;
        private Button m_okButton;
        private ToolTip m_toolTip;
        private ErrorProvider m_errorProvider;

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor for adding a new filter
        /// </summary>
        /// <param name="initialText">The text to initialize the dialog's text box with.</param>
        /// <param name="getCustomColors">Supplies the custom colours of the colour dialogs</param>
        public FilterDialog(string initialText, Func<bool, int[]> getCustomColors)
            : base(initialText)
        {
            InitFilterUI(initialText, getCustomColors);
            this.Text = Resource.FilterTitleAdd;
            FinishInit();
        }

        /// <summary>
        /// Constructor for editing one filter
        /// </summary>
        /// <param name="initialText">The text to initialize the dialog's text box with; the
        /// filter's own text replaces it for a text filter.</param>
        /// <param name="filter">The filter to edit</param>
        /// <param name="getCustomColors">Supplies the custom colours of the colour dialogs</param>
        public FilterDialog(string initialText, Filter filter, Func<bool, int[]> getCustomColors)
            : base(initialText)
        {
            InitFilterUI(initialText, getCustomColors);
            this.Text = Resource.FilterTitleEdit;
            m_editFilter = filter;
            ConfigureFromFilter(filter);
            FinishInit();
        }

        /// <summary>
        /// Constructor for editing several filters of one type at once
        /// </summary>
        /// <param name="initialText">The text to initialize the dialog's text box with; the
        /// filters' text replaces it for text filters.</param>
        /// <param name="filters">The filters to edit, all of the same type</param>
        /// <param name="getCustomColors">Supplies the custom colours of the colour dialogs</param>
        public FilterDialog(string initialText, List<Filter> filters, Func<bool, int[]> getCustomColors)
            : base(initialText)
        {
            InitFilterUI(initialText, getCustomColors);
            this.Text = Resource.MultiFilterTitleEdit;
            m_editFilters = filters;
            ConfigureFromFilters(filters);
            FinishInit();
        }

        /// <summary>
        /// Creates the controls, hands them to the base class and fills the static strings
        /// </summary>
        /// <param name="initialText">The text to initialize the dialog's text box with.</param>
        /// <param name="getCustomColors">Supplies the custom colours of the colour dialogs</param>
        private void InitFilterUI(string initialText, Func<bool, int[]> getCustomColors)
        {
            // Designer controls must exist before they are handed to the base fields.
            InitializeComponent();

            // The type is chosen before InitBaseUI validates, since validation depends on it.
            m_filterTypeCombo.Items.Add(Resource.FilterMatchesText);
            m_filterTypeCombo.Items.Add(Resource.FilterMatchesMarker);
            m_filterTypeCombo.SelectedIndex = c_textTypeIndex;
            for (int marker = 1; marker <= LineCollection.maxMark; marker++)
            {
                m_markerCombo.Items.Add(marker.ToString(CultureInfo.CurrentCulture));
            }
            m_markerCombo.SelectedIndex = 0;

            // Hook up ui elements in the base class to the ui elements created by this class
            m_textLabelBase = m_textLabel;
            m_textComboBase = m_textCombo;
            m_caseSensitiveCheckBase = m_caseSensitiveCheck;
            m_regularExpressionCheckBase = m_regularExpressionCheck;
            m_okButtonBase = m_okButton;
            m_cancelButtonBase = m_cancelButton;
            m_toolTipBase = m_toolTip;
            m_errorProviderBase = m_errorProvider;
            InitBaseUI(initialText);

            // assign the non-static strings
            m_filterTypeLabel.Text = Resource.FilterType;
            m_textLabel.Text = Resource.FilterText;
            m_markerLabel.Text = Resource.FilterMarker;
            m_descriptionLabel.Text = Resource.DescriptionText;
            m_excludingCheck.Text = Resource.FilterExcluding;
            m_foreColorLabel.Text = Resource.FilterForegroundColor;
            m_backColorLabel.Text = Resource.FilterBackgroundColor;

            m_foreColorCombo.GetCustomColors = getCustomColors;
            m_backColorCombo.GetCustomColors = getCustomColors;

            m_filterTypeCombo.SelectedIndexChanged += FilterTypeCombo_SelectedIndexChanged;
            m_markerCombo.TextChanged += ValidateInput;
            // Going from checked to indeterminate raises no CheckedChanged, but changes which
            // texts are used as regular expressions.
            m_regularExpressionCheck.CheckStateChanged += ValidateInput;
        }

        /// <summary>
        /// Enables the controls of the chosen type and sizes the form, once it is filled
        /// </summary>
        private void FinishInit()
        {
            FilterTypeCombo_SelectedIndexChanged(null, null);
            // From here on choosing [Custom] opens the colour dialog.
            m_foreColorCombo.Initialized = true;
            m_backColorCombo.Initialized = true;

            // The label column and the widest row set the minimum form width. The main table
            // alone sets the height.
            m_minWidthControls.Add(m_descriptionLabel);
            m_minWidthControls.Add(m_optionsFlowLayoutPanel);
            m_minHeightControls.Add(m_mainTableLayoutPanel);
            RecalculateFormSizes(Width, /*maxWidth*/4000);
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Fills the dialog from an existing filter
        /// </summary>
        /// <param name="f">The filter to initialize the dialog from</param>
        public override void ConfigureFromFilter(Filter f)
        {
            m_filterTypeCombo.SelectedIndex = (f is MarkedFilter) ? c_markerTypeIndex : c_textTypeIndex;
            if (f is MarkedFilter)
            {
                // Markers are shown 1-based, as in the filter list.
                m_markerCombo.Text = (((MarkedFilter)f).Marker + 1).ToString(CultureInfo.CurrentCulture);
            }
            m_excludingCheck.Checked = f.Excluding;
            m_foreColorCombo.SelectedColor = f.ForegroundColor;
            m_backColorCombo.SelectedColor = f.BackgroundColor;
            m_descriptionTextBox.Text = f.Description;
            // The base fills the text, case-sensitive and regular expression fields and validates.
            base.ConfigureFromFilter(f);
        }

        /// <summary>
        /// Fills the dialog from several filters of one type, showing "multiple" where they differ
        /// </summary>
        /// <param name="filters">The filters to initialize the dialog from</param>
        private void ConfigureFromFilters(List<Filter> filters)
        {
            Filter first = filters[0];
            ConfigureFromFilter(first);
            // All the filters keep their type.
            m_filterTypeCombo.Enabled = false;

            if (filters.Exists(f => f.Excluding != first.Excluding))
            {
                SetIndeterminate(m_excludingCheck);
            }
            // ToArgb compares the values, so a named colour equals the same colour read from a file.
            if (filters.Exists(f => f.ForegroundColor.ToArgb() != first.ForegroundColor.ToArgb()))
            {
                m_foreColorCombo.AddIndeterminateColor();
                m_foreColorCombo.SelectedIndex = 0;
            }
            if (filters.Exists(f => f.BackgroundColor.ToArgb() != first.BackgroundColor.ToArgb()))
            {
                m_backColorCombo.AddIndeterminateColor();
                m_backColorCombo.SelectedIndex = 0;
            }
            if (filters.Exists(f => f.Description != first.Description))
            {
                m_multipleDescriptions = true;
                m_descriptionTextBox.Text = Resource.MultipleValuesTextboxText;
            }

            if (first is MarkedFilter)
            {
                if (filters.Exists(f => ((MarkedFilter)f).Marker != ((MarkedFilter)first).Marker))
                {
                    m_multipleMarkers = true;
                    m_markerCombo.Text = Resource.MultipleValuesComboboxText;
                }
            }
            else
            {
                MatchesTextFilter firstText = (MatchesTextFilter)first;
                if (filters.Exists(f => ((MatchesTextFilter)f).Text != firstText.Text))
                {
                    m_multipleTexts = true;
                    m_textCombo.Text = Resource.MultipleValuesTextboxText;
                }
                if (filters.Exists(f => f.CaseSensitive != first.CaseSensitive))
                {
                    SetIndeterminate(m_caseSensitiveCheck);
                }
                if (filters.Exists(f => ((MatchesTextFilter)f).RegularExpression != firstText.RegularExpression))
                {
                    SetIndeterminate(m_regularExpressionCheck);
                }
            }
            ValidateInput(null, null);
        }

        /// <summary>
        /// Shows a check box as "multiple"; the user can still cycle back to that state
        /// </summary>
        /// <param name="check">The check box</param>
        private static void SetIndeterminate(CheckBox check)
        {
            check.ThreeState = true;
            check.CheckState = CheckState.Indeterminate;
        }

        /// <summary>
        /// Gets a value indicating whether a marker filter is chosen
        /// </summary>
        private bool MarkerTypeSelected
        {
            get
            {
                return (c_markerTypeIndex == m_filterTypeCombo.SelectedIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating whether each edited filter keeps its own text
        /// </summary>
        private bool KeepsOwnTexts
        {
            get
            {
                return m_multipleTexts && (Resource.MultipleValuesTextboxText == m_textCombo.Text);
            }
        }

        /// <summary>
        /// Enables the controls of the chosen filter type and revalidates
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        private void FilterTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool markerTypeSelected = MarkerTypeSelected;
            m_textCombo.Enabled = !markerTypeSelected;
            m_caseSensitiveCheck.Enabled = !markerTypeSelected;
            m_regularExpressionCheck.Enabled = !markerTypeSelected;
            m_markerCombo.Enabled = markerTypeSelected;
            ValidateInput(sender, e);
        }

        /// <summary>
        /// Validates the marker of a marker filter, and the kept texts of several text filters
        /// </summary>
        /// <returns>True if the base must not validate the text box</returns>
        protected override bool ValidateMarkerInput()
        {
            m_errorProvider.SetError(m_markerCombo, "");
            m_errorProvider.SetError(m_regularExpressionCheck, "");
            if (MarkerTypeSelected)
            {
                int marker;
                if (!(m_multipleMarkers && (Resource.MultipleValuesComboboxText == m_markerCombo.Text))
                    && !(int.TryParse(m_markerCombo.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out marker)
                         && (1 <= marker) && (marker <= LineCollection.maxMark)))
                {
                    m_validInput = false;
                    m_errorProvider.SetError(m_markerCombo, "The marker must be a number from 1 to 8");
                }
                return true;
            }
            if (!KeepsOwnTexts)
            {
                return false;
            }
            // The text box shows no pattern, so each kept text must parse where it becomes a
            // regular expression.
            foreach (MatchesTextFilter f in m_editFilters)
            {
                bool regularExpression = (CheckState.Indeterminate == m_regularExpressionCheck.CheckState)
                    ? f.RegularExpression
                    : m_regularExpressionCheck.Checked;
                try
                {
                    if (regularExpression)
                    {
                        new Regex(f.Text, MatchesTextFilter.DefaultRegexOptions);
                    }
                }
                catch (ArgumentException e)
                {
                    m_validInput = false;
                    m_errorProvider.SetError(m_regularExpressionCheck, e.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// OK the dialog
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        protected override void OK_Click(object sender, EventArgs e)
        {
            // Base runs first to record the text in the shared history.
            base.OK_Click(sender, e);

            if (null == m_editFilters)
            {
                // m_editFilter is null when a filter is added.
                m_filter = CreateFilter(m_editFilter);
            }
            else
            {
                // One new filter per edited filter, in the same order, for FilterCollection.Replace.
                m_filterList = new List<Filter>();
                foreach (Filter f in m_editFilters)
                {
                    m_filterList.Add(CreateFilter(f));
                }
            }

            // transfer control back to wherever this dialog was called from
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Creates a filter from the dialog's fields
        /// </summary>
        /// <param name="original">The edited filter whose values are kept for fields left at
        /// "multiple", or null for a new filter</param>
        /// <returns>The new filter</returns>
        private Filter CreateFilter(Filter original)
        {
            // A new filter is enabled; an edited one keeps its state.
            bool enabled = (null == original) || original.Enabled;
            bool excluding = (CheckState.Indeterminate == m_excludingCheck.CheckState)
                ? original.Excluding
                : m_excludingCheck.Checked;
            Color foreColor = m_foreColorCombo.IsIndeterminateColor
                ? original.ForegroundColor
                : m_foreColorCombo.SelectedColor;
            Color backColor = m_backColorCombo.IsIndeterminateColor
                ? original.BackgroundColor
                : m_backColorCombo.SelectedColor;
            string description = (m_multipleDescriptions && (Resource.MultipleValuesTextboxText == m_descriptionTextBox.Text))
                ? original.Description
                : m_descriptionTextBox.Text;

            if (MarkerTypeSelected)
            {
                // The filter's marker is 0-based.
                int marker = (m_multipleMarkers && (Resource.MultipleValuesComboboxText == m_markerCombo.Text))
                    ? ((MarkedFilter)original).Marker
                    : int.Parse(m_markerCombo.Text, CultureInfo.CurrentCulture) - 1;
                return new MarkedFilter(enabled, excluding, foreColor, backColor, marker, description);
            }

            MatchesTextFilter textFilter = original as MatchesTextFilter;
            string text = KeepsOwnTexts ? textFilter.Text : m_textCombo.Text;
            bool caseSensitive = (CheckState.Indeterminate == m_caseSensitiveCheck.CheckState)
                ? textFilter.CaseSensitive
                : m_caseSensitiveCheck.Checked;
            bool regularExpression = (CheckState.Indeterminate == m_regularExpressionCheck.CheckState)
                ? textFilter.RegularExpression
                : m_regularExpressionCheck.Checked;
            return new MatchesTextFilter(enabled, excluding, foreColor, backColor,
                text, caseSensitive, regularExpression, description);
        }

        /// <summary>
        /// Visual Studio-generated code to dispose of member objects
        /// </summary>
        /// <param name="disposing">True if the objects need to be disposed of; false if they're already
        /// clean</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Visual Studio-generated code from form designer
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_mainTableLayoutPanel = new TableLayoutPanel();
            m_filterTypeLabel = new Label();
            m_filterTypeCombo = new ComboBox();
            m_textLabel = new Label();
            m_textCombo = new ComboBox();
            m_checkboxFlowLayoutPanel = new FlowLayoutPanel();
            m_caseSensitiveCheck = new CustomCheckbox();
            m_regularExpressionCheck = new CustomCheckbox();
            m_markerLabel = new Label();
            m_markerCombo = new ComboBox();
            m_descriptionLabel = new Label();
            m_descriptionTextBox = new TextBox();
            m_optionsFlowLayoutPanel = new FlowLayoutPanel();
            m_excludingCheck = new CustomCheckbox();
            m_foreColorLabel = new Label();
            m_foreColorCombo = new ColorComboBox();
            m_backColorLabel = new Label();
            m_backColorCombo = new ColorComboBox(true);
            m_buttonTableLayoutPanel = new TableLayoutPanel();
            m_cancelButton = new Button();
            m_okButton = new Button();
            m_toolTip = new ToolTip(components);
            m_errorProvider = new ErrorProvider(components);
            m_mainTableLayoutPanel.SuspendLayout();
            m_checkboxFlowLayoutPanel.SuspendLayout();
            m_optionsFlowLayoutPanel.SuspendLayout();
            m_buttonTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // m_mainTableLayoutPanel
            // 
            m_mainTableLayoutPanel.ColumnCount = 2;
            m_mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            m_mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_mainTableLayoutPanel.Controls.Add(m_filterTypeLabel, 0, 0);
            m_mainTableLayoutPanel.Controls.Add(m_filterTypeCombo, 1, 0);
            m_mainTableLayoutPanel.Controls.Add(m_textLabel, 0, 1);
            m_mainTableLayoutPanel.Controls.Add(m_textCombo, 1, 1);
            m_mainTableLayoutPanel.Controls.Add(m_checkboxFlowLayoutPanel, 1, 2);
            m_mainTableLayoutPanel.Controls.Add(m_markerLabel, 0, 3);
            m_mainTableLayoutPanel.Controls.Add(m_markerCombo, 1, 3);
            m_mainTableLayoutPanel.Controls.Add(m_descriptionLabel, 0, 4);
            m_mainTableLayoutPanel.Controls.Add(m_descriptionTextBox, 1, 4);
            m_mainTableLayoutPanel.Controls.Add(m_optionsFlowLayoutPanel, 1, 5);
            m_mainTableLayoutPanel.Controls.Add(m_buttonTableLayoutPanel, 0, 6);
            m_mainTableLayoutPanel.Dock = DockStyle.Fill;
            m_mainTableLayoutPanel.Location = new Point(6, 6);
            m_mainTableLayoutPanel.Margin = new Padding(0);
            m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            m_mainTableLayoutPanel.RowCount = 7;
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.Size = new Size(708, 254);
            m_mainTableLayoutPanel.TabIndex = 0;
            // 
            // m_filterTypeLabel
            // 
            m_filterTypeLabel.Anchor = AnchorStyles.Right;
            m_filterTypeLabel.AutoSize = true;
            m_filterTypeLabel.Location = new Point(50, 13);
            m_filterTypeLabel.Margin = new Padding(3, 10, 3, 3);
            m_filterTypeLabel.Name = "m_filterTypeLabel";
            m_filterTypeLabel.Size = new Size(40, 18);
            m_filterTypeLabel.TabIndex = 0;
            m_filterTypeLabel.Text = "Filter:";
            // 
            // m_filterTypeCombo
            // 
            m_filterTypeCombo.Anchor = AnchorStyles.Left;
            m_filterTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            m_filterTypeCombo.FormattingEnabled = true;
            m_filterTypeCombo.Location = new Point(96, 10);
            m_filterTypeCombo.Margin = new Padding(3, 10, 3, 3);
            m_filterTypeCombo.Name = "m_filterTypeCombo";
            m_filterTypeCombo.Size = new Size(200, 26);
            m_filterTypeCombo.TabIndex = 1;
            // 
            // m_textLabel
            // 
            m_textLabel.Anchor = AnchorStyles.Right;
            m_textLabel.AutoSize = true;
            m_textLabel.Location = new Point(50, 46);
            m_textLabel.Name = "m_textLabel";
            m_textLabel.Size = new Size(40, 18);
            m_textLabel.TabIndex = 2;
            m_textLabel.Text = "Text:";
            // 
            // m_textCombo
            // 
            m_textCombo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_textCombo.FormattingEnabled = true;
            m_textCombo.Location = new Point(96, 42);
            m_textCombo.Margin = new Padding(3, 3, 20, 3);
            m_textCombo.Name = "m_textCombo";
            m_textCombo.Size = new Size(535, 26);
            m_textCombo.TabIndex = 3;
            // 
            // m_checkboxFlowLayoutPanel
            // 
            m_checkboxFlowLayoutPanel.Anchor = AnchorStyles.Left;
            m_checkboxFlowLayoutPanel.AutoSize = true;
            m_checkboxFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_checkboxFlowLayoutPanel.Controls.Add(m_caseSensitiveCheck);
            m_checkboxFlowLayoutPanel.Controls.Add(m_regularExpressionCheck);
            m_checkboxFlowLayoutPanel.Location = new Point(93, 71);
            m_checkboxFlowLayoutPanel.Margin = new Padding(0);
            m_checkboxFlowLayoutPanel.Name = "m_checkboxFlowLayoutPanel";
            m_checkboxFlowLayoutPanel.Size = new Size(376, 28);
            m_checkboxFlowLayoutPanel.TabIndex = 4;
            m_checkboxFlowLayoutPanel.WrapContents = false;
            // 
            // m_caseSensitiveCheck
            // 
            m_caseSensitiveCheck.Anchor = AnchorStyles.None;
            m_caseSensitiveCheck.AutoSize = true;
            m_caseSensitiveCheck.Location = new Point(3, 3);
            m_caseSensitiveCheck.Name = "m_caseSensitiveCheck";
            m_caseSensitiveCheck.Size = new Size(156, 22);
            m_caseSensitiveCheck.TabIndex = 0;
            m_caseSensitiveCheck.Text = "Case-sensitive [Aa]";
            m_caseSensitiveCheck.UseVisualStyleBackColor = true;
            // 
            // m_regularExpressionCheck
            // 
            m_regularExpressionCheck.AutoSize = true;
            m_regularExpressionCheck.Location = new Point(196, 3);
            m_regularExpressionCheck.Margin = new Padding(34, 3, 3, 3);
            m_regularExpressionCheck.Name = "m_regularExpressionCheck";
            m_regularExpressionCheck.Size = new Size(180, 22);
            m_regularExpressionCheck.TabIndex = 1;
            m_regularExpressionCheck.Text = "Regular expression [R]";
            m_regularExpressionCheck.UseVisualStyleBackColor = true;
            // 
            // m_markerLabel
            // 
            m_markerLabel.Anchor = AnchorStyles.Right;
            m_markerLabel.AutoSize = true;
            m_markerLabel.Location = new Point(34, 106);
            m_markerLabel.Name = "m_markerLabel";
            m_markerLabel.Size = new Size(56, 18);
            m_markerLabel.TabIndex = 5;
            m_markerLabel.Text = "Marker:";
            // 
            // m_markerCombo
            // 
            m_markerCombo.Anchor = AnchorStyles.Left;
            m_markerCombo.FormattingEnabled = true;
            m_markerCombo.Location = new Point(96, 102);
            m_markerCombo.Name = "m_markerCombo";
            m_markerCombo.Size = new Size(110, 26);
            m_markerCombo.TabIndex = 6;
            // 
            // m_descriptionLabel
            // 
            m_descriptionLabel.Anchor = AnchorStyles.Right;
            m_descriptionLabel.AutoSize = true;
            m_descriptionLabel.Location = new Point(3, 137);
            m_descriptionLabel.Name = "m_descriptionLabel";
            m_descriptionLabel.Size = new Size(87, 18);
            m_descriptionLabel.TabIndex = 7;
            m_descriptionLabel.Text = "Description:";
            // 
            // m_descriptionTextBox
            // 
            m_descriptionTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_descriptionTextBox.Location = new Point(96, 134);
            m_descriptionTextBox.Margin = new Padding(3, 3, 20, 3);
            m_descriptionTextBox.Name = "m_descriptionTextBox";
            m_descriptionTextBox.Size = new Size(535, 24);
            m_descriptionTextBox.TabIndex = 8;
            // 
            // m_optionsFlowLayoutPanel
            // 
            m_optionsFlowLayoutPanel.Anchor = AnchorStyles.Left;
            m_optionsFlowLayoutPanel.AutoSize = true;
            m_optionsFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_optionsFlowLayoutPanel.Controls.Add(m_excludingCheck);
            m_optionsFlowLayoutPanel.Controls.Add(m_foreColorLabel);
            m_optionsFlowLayoutPanel.Controls.Add(m_foreColorCombo);
            m_optionsFlowLayoutPanel.Controls.Add(m_backColorLabel);
            m_optionsFlowLayoutPanel.Controls.Add(m_backColorCombo);
            m_optionsFlowLayoutPanel.Location = new Point(93, 161);
            m_optionsFlowLayoutPanel.Margin = new Padding(0);
            m_optionsFlowLayoutPanel.Name = "m_optionsFlowLayoutPanel";
            m_optionsFlowLayoutPanel.Size = new Size(540, 32);
            m_optionsFlowLayoutPanel.TabIndex = 9;
            m_optionsFlowLayoutPanel.WrapContents = false;
            // 
            // m_excludingCheck
            // 
            m_excludingCheck.Anchor = AnchorStyles.None;
            m_excludingCheck.AutoSize = true;
            m_excludingCheck.Location = new Point(3, 5);
            m_excludingCheck.Name = "m_excludingCheck";
            m_excludingCheck.Size = new Size(91, 22);
            m_excludingCheck.TabIndex = 0;
            m_excludingCheck.Text = "Excluding";
            m_excludingCheck.UseVisualStyleBackColor = true;
            // 
            // m_foreColorLabel
            // 
            m_foreColorLabel.Anchor = AnchorStyles.None;
            m_foreColorLabel.AutoSize = true;
            m_foreColorLabel.Location = new Point(114, 7);
            m_foreColorLabel.Margin = new Padding(17, 0, 3, 0);
            m_foreColorLabel.Name = "m_foreColorLabel";
            m_foreColorLabel.Size = new Size(76, 18);
            m_foreColorLabel.TabIndex = 1;
            m_foreColorLabel.Text = "Text Color:";
            // 
            // m_foreColorCombo
            // 
            m_foreColorCombo.Anchor = AnchorStyles.None;
            m_foreColorCombo.Location = new Point(196, 3);
            m_foreColorCombo.Name = "m_foreColorCombo";
            m_foreColorCombo.Size = new Size(130, 26);
            m_foreColorCombo.TabIndex = 2;
            // 
            // m_backColorLabel
            // 
            m_backColorLabel.Anchor = AnchorStyles.None;
            m_backColorLabel.AutoSize = true;
            m_backColorLabel.Location = new Point(346, 7);
            m_backColorLabel.Margin = new Padding(17, 0, 3, 0);
            m_backColorLabel.Name = "m_backColorLabel";
            m_backColorLabel.Size = new Size(85, 18);
            m_backColorLabel.TabIndex = 3;
            m_backColorLabel.Text = "Background:";
            // 
            // m_backColorCombo
            // 
            m_backColorCombo.Anchor = AnchorStyles.None;
            m_backColorCombo.Location = new Point(437, 3);
            m_backColorCombo.Name = "m_backColorCombo";
            m_backColorCombo.Size = new Size(130, 26);
            m_backColorCombo.TabIndex = 4;
            // 
            // m_buttonTableLayoutPanel
            // 
            m_buttonTableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            m_buttonTableLayoutPanel.AutoSize = true;
            m_buttonTableLayoutPanel.ColumnCount = 2;
            m_mainTableLayoutPanel.SetColumnSpan(m_buttonTableLayoutPanel, 2);
            m_buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            m_buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            m_buttonTableLayoutPanel.Controls.Add(m_cancelButton, 1, 0);
            m_buttonTableLayoutPanel.Controls.Add(m_okButton, 0, 0);
            m_buttonTableLayoutPanel.Location = new Point(173, 198);
            m_buttonTableLayoutPanel.Margin = new Padding(2, 6, 2, 2);
            m_buttonTableLayoutPanel.Name = "m_buttonTableLayoutPanel";
            m_buttonTableLayoutPanel.RowCount = 1;
            m_buttonTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            m_buttonTableLayoutPanel.Size = new Size(304, 44);
            m_buttonTableLayoutPanel.TabIndex = 10;
            // 
            // m_cancelButton
            // 
            m_cancelButton.Anchor = AnchorStyles.Right;
            m_cancelButton.Location = new Point(198, 6);
            m_cancelButton.Margin = new Padding(2);
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Size = new Size(104, 32);
            m_cancelButton.TabIndex = 1;
            m_cancelButton.Text = "Cancel";
            m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_okButton
            // 
            m_okButton.Anchor = AnchorStyles.Left;
            m_okButton.Location = new Point(2, 6);
            m_okButton.Margin = new Padding(2, 2, 46, 2);
            m_okButton.Name = "m_okButton";
            m_okButton.Size = new Size(104, 32);
            m_okButton.TabIndex = 0;
            m_okButton.Text = "OK";
            m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_errorProvider
            // 
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_errorProvider.ContainerControl = this;
            // 
            // FilterDialog
            // 
            AutoScaleDimensions = new SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(720, 266);
            Controls.Add(m_mainTableLayoutPanel);
            Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FilterDialog";
            Padding = new Padding(6);
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterParent;
            Text = "FilterDialog";
            m_mainTableLayoutPanel.ResumeLayout(false);
            m_mainTableLayoutPanel.PerformLayout();
            m_checkboxFlowLayoutPanel.ResumeLayout(false);
            m_checkboxFlowLayoutPanel.PerformLayout();
            m_optionsFlowLayoutPanel.ResumeLayout(false);
            m_optionsFlowLayoutPanel.PerformLayout();
            m_buttonTableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).EndInit();
            ResumeLayout(false);
        } // InitializeComponent()
        #endregion methods

    } // class FilterDialog

} // namespace TextAnalysisTool.NET
