/*
 * Shows a find dialog that collects a search text, case and regular-expression options, and a
 * reverse flag. The constructor builds the designer controls, hands them to the base class's
 * protected fields and calls InitBaseUI, which wires up validation, the shared text history and
 * the OK and Cancel buttons. It then sizes the form from the label and checkbox widths and saves
 * later width changes to Settings. When OK is clicked, a MatchesTextFilter and the reverse flag
 * are stored for the caller to read through FilterObject and Reverse once the dialog has closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ToolBox;


namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Dialog used for initializaing a new search and defining its parameters
    /// </summary>
    [DesignerCategory("Form")]
    internal sealed class FindDialog : FilterFindDialogBase
    {
        #region fields

        /// <summary>
        /// Track whether the search results view should locate  match after or before the current selection
        /// </summary>
        private bool m_reverse;

        /// <summary>
        /// Visual Studio-generated fields list
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer-created controls; all of these except the two layout panels and the reverse
        /// checkbox are also exposed through the base class's fields.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel m_mainTableLayoutPanel;
        private System.Windows.Forms.Label m_textLabel;
        private System.Windows.Forms.ComboBox m_textCombo;
        private System.Windows.Forms.FlowLayoutPanel m_checkboxFlowLayoutPanel;
        private System.Windows.Forms.CheckBox m_caseSensitiveCheck;
        private System.Windows.Forms.CheckBox m_regularExpressionCheck;
        private System.Windows.Forms.CheckBox m_reverseCheck;
        private TableLayoutPanel tableLayoutPanel2;
        private Button m_cancelButton;
        private Button m_okButton;
        private ToolTip m_toolTip;
        private ErrorProvider m_errorProvider;

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor that initializes the initial text presented in the text box
        /// </summary>
        /// <remarks>
        /// The text need not be a valid search -- this control is intended to use the internal validation
        /// process to update input state whenever the input is changed.
        /// </remarks>
        /// <param name="initialText">The text to initialize the dialog's text box with.</param>
        /// <param name="findReverse">The caller's reverse search setting</param>
        public FindDialog(string initialText, bool findReverse)
            : base(initialText)
        {
            // Must run first, because the assignments below copy these control references, and
            // they would still be null before this call.
            InitializeComponent();
            m_reverseCheck.Checked = findReverse;

            // Hook up ui elements in the base class to the ui elements created by this class
            m_textLabelBase = m_textLabel;
            m_textComboBase = m_textCombo;
            m_caseSensitiveCheckBase = m_caseSensitiveCheck;
            m_regularExpressionCheckBase = m_regularExpressionCheck;
            m_okButtonBase = m_okButton;
            m_cancelButtonBase = m_cancelButton;
            m_toolTipBase = m_toolTip;
            m_errorProviderBase = m_errorProvider;
            // Needs every base field assigned above, since InitBaseUI dereferences each one to
            // hook events and set text.
            InitBaseUI(initialText);

            // assign the non-static strings
            this.Text = Resource.FindTitle;
            m_reverseCheck.Text = Resource.FindReverse;

            // RecalculateFormSizes sums these widths: at a scaling factor of 1, the label (40 + 3
            // + 3) plus the flow panel (501) plus padding 12 plus border 17 gives 576, plus twice
            // the system border width.
            m_minWidthControls.Add(m_textLabel);
            m_minWidthControls.Add(m_checkboxFlowLayoutPanel);
            m_minHeightControls.Add(m_mainTableLayoutPanel);

            // Height is pinned to the computed minimum, so only the width can be dragged, up to
            // 4000.
            RecalculateFormSizes(Settings.FindDialogWidth, /*maxWidth*/4000);
            // Attached only after the initial sizing, so the size applied there does not pass
            // through the handler.
            Resize += FindDialog_Resize;
        } // constructor

        /// <summary>
        /// Resize the width setting when the form is resized
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        private void FindDialog_Resize(object sender, EventArgs e)
        {
            if (sender is Form)
            {
                // Stores the new width so the next FindDialog opens at this width through
                // RecalculateFormSizes.
                Settings.FindDialogWidth = Width;
            }
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// OK the dialog
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        protected override void OK_Click(object sender, EventArgs e)
        {
            // Runs first so the search text is moved to the front of the shared history, which is
            // capped at 16 entries.
            base.OK_Click(sender, e);

            // set the filter variable from the state of the ui elements
            m_filter = new MatchesTextFilter(
                enabled: false,
                excluding: false,
                foreColor: Color.Empty,
                backColor: Color.Empty,
                str: m_textCombo.Text,
                caseSensitive: m_caseSensitiveCheck.Checked,
                usesRegularExpression: m_regularExpressionCheck.Checked);

            // reverse the search
            m_reverse = m_reverseCheck.Checked;

            // transfer control back to wherever this dialog was called from
            DialogResult = DialogResult.OK;
            // The filter and reverse flag are set before closing, so they are ready when the
            // caller regains control.
            Close();
        }

        /// <summary>
        /// Gets a value indicating whether search is reverse after form closes
        /// </summary>
        /// <value><c>true</c> if reverse; otherwise, <c>false</c>.
        /// </value>
        public bool Reverse
        {
            get
            {
                // Stays false unless OK was clicked, because only OK_Click assigns m_reverse.
                return m_reverse;
            }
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
                // Disposes the tool tip and error provider, which were created inside this
                // container.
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
            tableLayoutPanel2 = new TableLayoutPanel();
            m_cancelButton = new Button();
            m_okButton = new Button();
            m_textLabel = new Label();
            m_textCombo = new ComboBox();
            m_checkboxFlowLayoutPanel = new FlowLayoutPanel();
            m_caseSensitiveCheck = new CheckBox();
            m_regularExpressionCheck = new CheckBox();
            m_reverseCheck = new CheckBox();
            m_toolTip = new ToolTip(components);
            m_errorProvider = new ErrorProvider(components);
            m_mainTableLayoutPanel.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            m_checkboxFlowLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // m_mainTableLayoutPanel
            // 
            m_mainTableLayoutPanel.ColumnCount = 2;
            m_mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            m_mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_mainTableLayoutPanel.Controls.Add(tableLayoutPanel2, 0, 2);
            m_mainTableLayoutPanel.Controls.Add(m_textLabel, 0, 0);
            m_mainTableLayoutPanel.Controls.Add(m_textCombo, 1, 0);
            m_mainTableLayoutPanel.Controls.Add(m_checkboxFlowLayoutPanel, 1, 1);
            m_mainTableLayoutPanel.Dock = DockStyle.Fill;
            m_mainTableLayoutPanel.Location = new Point(6, 6);
            m_mainTableLayoutPanel.Margin = new Padding(0);
            m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            m_mainTableLayoutPanel.RowCount = 3;
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            m_mainTableLayoutPanel.Size = new Size(591, 115);
            m_mainTableLayoutPanel.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.ColumnCount = 2;
            m_mainTableLayoutPanel.SetColumnSpan(tableLayoutPanel2, 2);
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(m_cancelButton, 1, 0);
            tableLayoutPanel2.Controls.Add(m_okButton, 0, 0);
            tableLayoutPanel2.Location = new Point(143, 69);
            tableLayoutPanel2.Margin = new Padding(2);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Size = new Size(304, 44);
            tableLayoutPanel2.TabIndex = 2;
            // 
            // m_cancelButton
            // 
            m_cancelButton.Anchor = AnchorStyles.Right;
            m_cancelButton.Location = new Point(198, 6);
            m_cancelButton.Margin = new Padding(2);
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Size = new Size(104, 32);
            m_cancelButton.TabIndex = 6;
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
            m_okButton.TabIndex = 5;
            m_okButton.Text = "OK";
            m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_textLabel
            // 
            m_textLabel.Anchor = AnchorStyles.Right;
            m_textLabel.AutoSize = true;
            m_textLabel.Location = new Point(3, 13);
            m_textLabel.Margin = new Padding(3, 10, 3, 5);
            m_textLabel.Name = "m_textLabel";
            m_textLabel.Size = new Size(40, 18);
            m_textLabel.TabIndex = 0;
            m_textLabel.Text = "Text:";
            // 
            // m_textCombo
            // 
            m_textCombo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_textCombo.FormattingEnabled = true;
            m_textCombo.Location = new Point(49, 10);
            m_textCombo.Margin = new Padding(3, 10, 20, 3);
            m_textCombo.Name = "m_textCombo";
            m_textCombo.Size = new Size(522, 26);
            m_textCombo.TabIndex = 1;
            // 
            // m_checkboxFlowLayoutPanel
            // 
            m_checkboxFlowLayoutPanel.Anchor = AnchorStyles.Left;
            m_checkboxFlowLayoutPanel.AutoSize = true;
            m_checkboxFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_checkboxFlowLayoutPanel.Controls.Add(m_caseSensitiveCheck);
            m_checkboxFlowLayoutPanel.Controls.Add(m_regularExpressionCheck);
            m_checkboxFlowLayoutPanel.Controls.Add(m_reverseCheck);
            m_checkboxFlowLayoutPanel.Location = new Point(46, 39);
            m_checkboxFlowLayoutPanel.Margin = new Padding(0);
            m_checkboxFlowLayoutPanel.Name = "m_checkboxFlowLayoutPanel";
            m_checkboxFlowLayoutPanel.Size = new Size(501, 28);
            m_checkboxFlowLayoutPanel.TabIndex = 1;
            m_checkboxFlowLayoutPanel.WrapContents = false;
            // 
            // m_caseSensitiveCheck
            // 
            m_caseSensitiveCheck.Anchor = AnchorStyles.None;
            m_caseSensitiveCheck.AutoSize = true;
            m_caseSensitiveCheck.Location = new Point(3, 3);
            m_caseSensitiveCheck.Name = "m_caseSensitiveCheck";
            m_caseSensitiveCheck.Size = new Size(156, 22);
            m_caseSensitiveCheck.TabIndex = 2;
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
            m_regularExpressionCheck.TabIndex = 3;
            m_regularExpressionCheck.Text = "Regular expression [R]";
            m_regularExpressionCheck.UseVisualStyleBackColor = true;
            // 
            // m_reverseCheck
            // 
            m_reverseCheck.AutoSize = true;
            m_reverseCheck.Location = new Point(413, 3);
            m_reverseCheck.Margin = new Padding(34, 3, 3, 3);
            m_reverseCheck.Name = "m_reverseCheck";
            m_reverseCheck.Size = new Size(85, 22);
            m_reverseCheck.TabIndex = 4;
            m_reverseCheck.Text = "Reverse";
            m_reverseCheck.UseVisualStyleBackColor = true;
            // 
            // m_errorProvider
            // 
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_errorProvider.ContainerControl = this;
            // 
            // FindDialog
            // 
            AutoScaleDimensions = new SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(603, 127);
            Controls.Add(m_mainTableLayoutPanel);
            Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            MaximizeBox = false;
            MaximumSize = new Size(4498, 200);
            MinimizeBox = false;
            MinimumSize = new Size(621, 174);
            Name = "FindDialog";
            Padding = new Padding(6);
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterParent;
            Text = "FindDialog";
            m_mainTableLayoutPanel.ResumeLayout(false);
            m_mainTableLayoutPanel.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            m_checkboxFlowLayoutPanel.ResumeLayout(false);
            m_checkboxFlowLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).EndInit();
            ResumeLayout(false);
        } // InitializeComponent()
        #endregion methods

    } // class FindDialog

} // namespace TextAnalysisTool.NET
