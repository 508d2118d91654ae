/*
 * Lets the user choose a text encoding, either the system default or any encoding the runtime
 * lists, and exposes the choice through IsSystemDefault and EncodingName. The caller sets the
 * starting state with SetEncoding, and the Load handler applies it to the radio buttons and the
 * grid. Grid clicks, the default radio button and typing all write into the name text box. Its
 * TextChanged handler checks the name with Encoding.GetEncoding and enables OK only when the name
 * resolves.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
    [DesignerCategory("")]
    internal sealed class EncodingDialog : Form
    {
        private RadioButton m_systemDefaultRadio;
        private RadioButton m_encodingRadio;
        private Button m_okButton;
        private Button m_cancelButton;
        private DataGridView m_encodingsGrid;
        private TextBox m_encodingNameTextBox;

        private bool m_validInput;
        /// <summary>
        /// Cleared only while the default radio button sets the text, so that change neither
        /// switches the radio buttons nor runs the lookup.
        /// </summary>
        private bool m_validationEnabled = true;

        /// <summary>
        /// The starting choice is held here until Load copies it onto the controls.
        /// </summary>
        private bool m_isSystemDefault;
        private string m_originalEncodingName;
        private ErrorProvider m_errorProvider;

        public EncodingDialog()
        {
            InitializeComponent();

            Load += EncodingDialog_Load;

            m_systemDefaultRadio.Text = string.Format(Resource.EncodingDialogSystemDefault, Encoding.Default.WebName);
            m_encodingNameTextBox.TextChanged += EncodingNameTextBoxChanged;

            m_errorProvider = new ErrorProvider();
            m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
        }

        private void EncodingDialog_Load(object sender, EventArgs e)
        {
            m_systemDefaultRadio.Checked = m_isSystemDefault;
            m_encodingRadio.Checked = !m_isSystemDefault;

            if (!m_isSystemDefault)
            {
                // Names are matched case-insensitively; if no row matches, no row is selected and
                // the text box is left unchanged.
                foreach (DataGridViewRow row in m_encodingsGrid.Rows)
                {
                    EncodingInfo info = row.DataBoundItem as EncodingInfo;
                    if (info != null && string.Compare(info.Name, m_originalEncodingName, true) == 0)
                    {
                        row.Selected = true;
                        m_encodingsGrid.CurrentCell = row.Cells[0];
                        m_encodingNameTextBox.Text = info.Name;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Must be called before the dialog is shown, since only the Load handler reads these
        /// values.
        /// </summary>
        public void SetEncoding(bool isSystemDefault, string originalEncodingName)
        {
            m_isSystemDefault = isSystemDefault;
            m_originalEncodingName = originalEncodingName;
        }

        private void EncodingNameTextBoxChanged(object sender, EventArgs ea)
        {
            // Only the failed lookup below sets this to false, so while validation is paused OK is
            // always enabled.
            m_validInput = true;

            if (!m_validationEnabled)
            {
                m_errorProvider.Clear();
            }
            else
            {
                // A typed or grid-driven name counts as picking a specific encoding, so the
                // selection moves to the second radio button.
                m_systemDefaultRadio.Checked = false;
                m_encodingRadio.Checked = true;

                try
                {
                    // The returned encoding is discarded; only whether GetEncoding throws for this
                    // name matters.
                    Encoding.GetEncoding(m_encodingNameTextBox.Text);
                    m_errorProvider.Clear();
                }
                catch (Exception)
                {
                    m_validInput = false;

                    m_errorProvider.SetError(m_encodingNameTextBox, string.Format(Resource.PreferencesDialogEncodingValidationError, m_encodingNameTextBox.Text));
                    m_errorProvider.SetIconAlignment(m_encodingNameTextBox, ErrorIconAlignment.MiddleRight);
                    m_errorProvider.SetIconPadding(m_encodingNameTextBox, 8);
                }
            }

            m_okButton.Enabled = m_validInput;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Reads the radio button rather than m_isSystemDefault, so the value reflects the user's
        /// final choice.
        /// </summary>
        public bool IsSystemDefault
        {
            get { return m_systemDefaultRadio.Checked; }
        }

        public string EncodingName
        {
            get { return m_encodingNameTextBox.Text; }
        }

        void InitializeComponent()
        {
            this.m_systemDefaultRadio = new System.Windows.Forms.RadioButton();
            this.m_encodingRadio = new System.Windows.Forms.RadioButton();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_encodingsGrid = new System.Windows.Forms.DataGridView();
            this.m_encodingNameTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_encodingsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // m_systemDefaultRadio
            // 
            this.m_systemDefaultRadio.AutoSize = true;
            this.m_systemDefaultRadio.Location = new System.Drawing.Point(12, 12);
            this.m_systemDefaultRadio.Name = "m_systemDefaultRadio";
            this.m_systemDefaultRadio.Size = new System.Drawing.Size(96, 17);
            this.m_systemDefaultRadio.TabIndex = 0;
            this.m_systemDefaultRadio.TabStop = true;
            this.m_systemDefaultRadio.UseVisualStyleBackColor = true;
            this.m_systemDefaultRadio.Click += new System.EventHandler(this.m_systemDefaultRadio_Click);
            // 
            // m_encodingRadio
            // 
            this.m_encodingRadio.AutoSize = true;
            this.m_encodingRadio.Location = new System.Drawing.Point(12, 36);
            this.m_encodingRadio.Name = "m_encodingRadio";
            this.m_encodingRadio.Size = new System.Drawing.Size(101, 17);
            this.m_encodingRadio.TabIndex = 1;
            this.m_encodingRadio.TabStop = true;
            this.m_encodingRadio.Text = Resource.EncodingDialogOther;
            this.m_encodingRadio.UseVisualStyleBackColor = true;
            // 
            // m_encodingsGrid
            // 
            this.m_encodingsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_encodingsGrid.Location = new System.Drawing.Point(12, 60);
            this.m_encodingsGrid.Name = "m_encodingsGrid";
            this.m_encodingsGrid.Size = new System.Drawing.Size(478, 260);
            this.m_encodingsGrid.TabIndex = 3;
            this.m_encodingsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.m_encodingsGrid.ShowEditingIcon = false;
            this.m_encodingsGrid.MultiSelect = false;
            this.m_encodingsGrid.DataSource = new SortableBindingList<EncodingInfo>(Encoding.GetEncodings().ToList());

            // Cell events leave out the column headers and the empty space below the rows.
            this.m_encodingsGrid.CellClick += new DataGridViewCellEventHandler(this.m_encodingsGrid_CellClick);
            this.m_encodingsGrid.CellDoubleClick += new DataGridViewCellEventHandler(this.m_encodingsGrid_CellDoubleClick);
            this.m_encodingsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // 
            // m_encodingNameTextBox
            // 
            this.m_encodingNameTextBox.Location = new System.Drawing.Point(13, 330);
            this.m_encodingNameTextBox.Name = "m_encodingNameTextBox";
            this.m_encodingNameTextBox.Size = new System.Drawing.Size(450, 20);
            this.m_encodingNameTextBox.TabIndex = 6;
            this.m_encodingNameTextBox.TextAlign = HorizontalAlignment.Center;

            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Location = new System.Drawing.Point(173, 365);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(75, 23);
            this.m_okButton.TabIndex = 7;
            this.m_okButton.Text = Resource.DialogOK;
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Location = new System.Drawing.Point(254, 365);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
            this.m_cancelButton.TabIndex = 8;
            this.m_cancelButton.Text = Resource.DialogCancel;
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // EncodingDialog
            // 
            this.ClientSize = new System.Drawing.Size(500, 400);
            this.Controls.Add(this.m_encodingNameTextBox);
            this.Controls.Add(this.m_encodingsGrid);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_encodingRadio);
            this.Controls.Add(this.m_systemDefaultRadio);
            this.Name = "EncodingDialog";
            this.Text = Resource.EncodingDialogTitle;
            ((System.ComponentModel.ISupportInitialize)(this.m_encodingsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Pauses validation so that showing the default's web name doesn't make the TextChanged
        /// handler check the other radio button again.
        /// </summary>
        void m_systemDefaultRadio_Click(object sender, EventArgs e)
        {
            m_validationEnabled = false;
            m_encodingNameTextBox.Text = Encoding.Default.WebName;
            m_validationEnabled = true;
        }

        void m_encodingsGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 means the header row, so header clicks are ignored.
            if (e.RowIndex < 0) return;
            m_encodingRadio.Checked = true;

            DataGridView grid = sender as DataGridView;
            if (grid != null && grid.SelectedRows.Count == 1)
            {
                EncodingInfo info = grid.SelectedRows[0].DataBoundItem as EncodingInfo;
                if (info != null)
                {
                    m_encodingNameTextBox.Text = info.Name;
                }
            }
        }

        void m_encodingsGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            m_encodingRadio.Checked = true;

            DataGridView grid = sender as DataGridView;
            if (grid != null && grid.SelectedRows.Count == 1)
            {
                EncodingInfo info = grid.SelectedRows[0].DataBoundItem as EncodingInfo;
                if (info != null)
                {
                    m_encodingNameTextBox.Text = info.Name;
                    // Setting Text runs the TextChanged handler right away, so this reflects the
                    // name just set; if the text was already that name, the earlier result stands.
                    if (m_validInput)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
            }
        }
    }
}
