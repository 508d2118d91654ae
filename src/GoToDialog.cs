using System;
using System.Drawing;
using System.Windows.Forms;

using ToolBox;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Dialog that lets the user specify the line number of the selected text after that dialog closes
    /// </summary>
    ///<seealso cref="System.Windows.Forms.Form"/>
    internal class GoToDialog : Form
    {
        #region fields

        /// <summary>
        /// Text to display if the value entered is invalid
        /// </summary>
        private readonly string m_errorMessage;

        /// <summary>
        /// Whether the text entered is valid
        /// </summary>
        private bool m_validInput;

        /// <summary>
        /// The number of the last line of text, which constrains the input range for field entry
        /// </summary>
        private readonly Int32 m_maximumLineNumber;

        /// <summary>
        /// The line number entered after this dialog closes -- available for calling code to retrieve
        /// </summary>
        private int m_lineNumber;

        /// <summary>
        /// Visual Studio-generated fields list
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button m_cancelButton;
        private Button m_okButton;
        private Label m_lineLabel;
        private TextBox m_lineText;
        private ErrorProvider m_errorProvider;

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor that initializes the current line number and the input validation
        /// </summary>
        /// <param name="currentLineNumber">The line number at the beginning of the current line, unless
        /// nothing's selected</param>
        /// <param name="maximumLineNumber">The line number of the last line of text in the current file</param>
        public GoToDialog(int currentLineNumber, int maximumLineNumber)
        {
            // InitializeComponent wires TextChanged to ValidateInput, so any later Text assignment
            // validates immediately.
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            
            // assign the non-static strings
            this.Text = Resource.GoToTitle;
            m_lineLabel.Text = Resource.GoToLine;
            m_lineText.TabIndex = 1;
            // This fires ValidateInput while m_maximumLineNumber is still 0, so that first result
            // is always invalid. The call after the maximum and message are set recomputes it.
            m_lineText.Text = currentLineNumber.ToString(
                System.Globalization.CultureInfo.CurrentCulture);
            m_okButton.TabIndex = 2;
            m_okButton.Text = Resource.DialogOK;
            m_cancelButton.TabIndex = 3;
            m_cancelButton.Text = Resource.DialogCancel;

            // local, non-static strings
            m_maximumLineNumber = maximumLineNumber;
            // Example: with a maximum of 250 this reads "Must specify a line number from 1 to
            // 250". A maximum below 1 makes every entry invalid.
            m_errorMessage = string.Format(
                Resource.GoToInvalidLineNumber,
                m_maximumLineNumber);

            // initialize the validity-of-input data
            ValidateInput(null, null);

        } // constructor

        #endregion constructors

        #region methods
        /// <summary>
        /// Determines whether the contents of the line number entry box represent a valid input
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="ea">Infomation about the event</param>
        private void ValidateInput(object sender, EventArgs ea)
        {
            m_errorProvider.SetError(m_lineText, "");
            m_validInput = false;

            try
            {
                // Empty text, non-numeric text, or a value outside Int32 fails here. m_lineNumber
                // then keeps its previous value.
                m_lineNumber = int.Parse(
                    m_lineText.Text,
                    System.Globalization.CultureInfo.CurrentCulture);
                // Out-of-range numbers are already stored in m_lineNumber. They go to the same
                // handler and message as unparsable text.
                Utility.ThrowExceptionIf(
                    m_lineNumber < 1 || m_maximumLineNumber < m_lineNumber,
                    null,
                    typeof(FormatException));
                m_validInput = true;
            }
            catch (Exception)
            {
                // The exception details are discarded; only the range message is shown.
                m_errorProvider.SetError(m_lineText, m_errorMessage);
            }
            // OK is enabled only after a successful parse within 1 to m_maximumLineNumber.
            m_okButton.Enabled = m_validInput;
        } // ValidateInput

        /// <summary>
        /// OK button event handler.
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        private void OK_Click(object sender, EventArgs e)
        {
            // Reachable only while input is valid, so LineNumber is in range after an OK result.
            DialogResult = DialogResult.OK;
            Close();
        } // OK_Click

        /// <summary>
        /// Cancel button click handler
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">Infomation about the event</param>
        private void Cancel_Click(object sender, EventArgs e)
        {
            // The designer also gives the Cancel button a Cancel DialogResult; this handler sets
            // the same value.
            DialogResult = DialogResult.Cancel;
            Close();
        } // Cancel_Click

        /// <summary>
        /// The line number entered after this form closes that's available to calling code
        /// </summary>
        /// <value>The current line number value entered in the dialog on successful completion
        /// </value>
        public int LineNumber
        {
            get
            {
                return m_lineNumber;
            }
        } // LineNumber

        /// <summary>
        /// Visual Studio generated code to dispose of the form components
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
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            m_cancelButton = new Button();
            m_okButton = new Button();
            m_lineLabel = new Label();
            m_lineText = new TextBox();
            m_errorProvider = new ErrorProvider(components);
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 1);
            tableLayoutPanel1.Controls.Add(m_lineLabel, 0, 0);
            tableLayoutPanel1.Controls.Add(m_lineText, 1, 0);
            tableLayoutPanel1.Location = new System.Drawing.Point(4, 4);
            tableLayoutPanel1.Margin = new Padding(4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new System.Drawing.Size(242, 97);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 2);
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(m_cancelButton, 1, 0);
            tableLayoutPanel2.Controls.Add(m_okButton, 0, 0);
            tableLayoutPanel2.Location = new System.Drawing.Point(21, 50);
            tableLayoutPanel2.Margin = new Padding(2);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Size = new System.Drawing.Size(200, 45);
            tableLayoutPanel2.TabIndex = 9;
            // 
            // m_cancelButton
            // 
            m_cancelButton.Anchor = AnchorStyles.Right;
            m_cancelButton.DialogResult = DialogResult.Cancel;
            m_cancelButton.Location = new System.Drawing.Point(112, 8);
            m_cancelButton.Margin = new Padding(2);
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Size = new System.Drawing.Size(86, 28);
            m_cancelButton.TabIndex = 3;
            m_cancelButton.Text = "Cancel";
            m_cancelButton.UseVisualStyleBackColor = true;
            m_cancelButton.Click += Cancel_Click;
            // 
            // m_okButton
            // 
            m_okButton.Anchor = AnchorStyles.Left;
            m_okButton.Location = new System.Drawing.Point(2, 8);
            m_okButton.Margin = new Padding(2, 2, 12, 2);
            m_okButton.Name = "m_okButton";
            m_okButton.Size = new System.Drawing.Size(86, 28);
            m_okButton.TabIndex = 2;
            m_okButton.Text = "OK";
            m_okButton.UseVisualStyleBackColor = true;
            m_okButton.Click += OK_Click;
            // 
            // m_lineLabel
            // 
            m_lineLabel.Anchor = AnchorStyles.Right;
            m_lineLabel.AutoSize = true;
            m_lineLabel.Location = new System.Drawing.Point(19, 15);
            m_lineLabel.Margin = new Padding(19, 0, 2, 0);
            m_lineLabel.Name = "m_lineLabel";
            m_lineLabel.Size = new System.Drawing.Size(93, 18);
            m_lineLabel.TabIndex = 0;
            m_lineLabel.Text = "&Line number:";
            // 
            // m_lineText
            // 
            m_lineText.Anchor = AnchorStyles.Left;
            m_lineText.Location = new System.Drawing.Point(116, 12);
            m_lineText.Margin = new Padding(2);
            m_lineText.Name = "m_lineText";
            m_lineText.Size = new System.Drawing.Size(82, 24);
            m_lineText.TabIndex = 1;
            m_lineText.TextChanged += ValidateInput;
            // 
            // m_errorProvider
            // 
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_errorProvider.ContainerControl = this;
            // 
            // GoToDialog
            // 
            AcceptButton = m_okButton;
            AutoScaleDimensions = new SizeF(120F, 120F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            CancelButton = m_cancelButton;
            ClientSize = new System.Drawing.Size(250, 106);
            Controls.Add(tableLayoutPanel1);
            Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Margin = new Padding(4);
            Name = "GoToDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Go To";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(m_errorProvider)).EndInit();
            ResumeLayout(false);
        }

        #endregion methods

    } // class GoToDialog
} // namespace TextAnalysisTool.NET
