using System;
using System.Windows.Forms;
using ToolBox;

namespace TextAnalysisTool.NET
{
    [System.ComponentModel.DesignerCategory("")]
    class OptionsDialog : Form
    {
        #region Controls
        private PropertyGrid m_propertyGrid;
        private Button m_okButton;
        private Button m_cancelButton;
        private Button m_applyButton;
        private ButtonDropDownMenu m_moreButton;
        #endregion

        #region Members
        /// <summary>
        /// The last selected index in the OpenFileDialog for importing from file.
        /// </summary>
        private int m_importFilterIndex;

        /// <summary>
        /// The last selected index in the OpenFileDialog for exporting to file.
        /// </summary>
        private int m_exportFilterIndex;

        /// <summary>
        /// Last settings applied.
        /// </summary>
        private OptionsBehaviorProperties m_lastAppliedOptions;

        /// <summary>
        /// A callback for when the configuration file is successfully imported. Currently is supposed to
        /// update the UI based on imported configuration.
        /// </summary>
        private Action<OptionsBehaviorProperties> m_updateSettingsInUI;
        #endregion

        #region Class methods.

        public OptionsDialog(OptionsBehaviorProperties propertiesObject, int importFilterIndex, int exportFilterIndex,
            Action<OptionsBehaviorProperties> updateSettingsInUI)
        {
            this.Icon = Resource.ApplicationIcon;

            m_importFilterIndex = importFilterIndex;
            m_exportFilterIndex = exportFilterIndex;
            m_updateSettingsInUI = updateSettingsInUI;

            // Making a clone so that we don't make any changes to the real member, until apply is called.
            m_lastAppliedOptions = propertiesObject.Clone();

            InitializeComponent();

            FillPropertyGrid(propertiesObject);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The current options configured in the dialog.
        /// </summary>
        /// <value>The configured options.</value>
        public OptionsBehaviorProperties ConfiguredOptions
        {
            get
            {
                return (OptionsBehaviorProperties)m_propertyGrid.SelectedObject;
            }
        }
        #endregion

        #region Windows generated code.

        //---------------------------------------------------------------------
        private void InitializeComponent()
        {
            FullyEnabledMenuItem importMenuItem = new FullyEnabledMenuItem
                (Resource.PreferencesDialogImport, null, this.Import_Click);
            FullyEnabledMenuItem exportMenuItem = new FullyEnabledMenuItem
                    (Resource.PreferencesDialogExport, null, this.Export_Click);
            FullyEnabledMenuItem defaultMenuItem = new FullyEnabledMenuItem
                (Resource.PreferencesDialogDefaults, null, this.Defaults_Click);

            ContextMenuStrip moreContextMenu = new ContextMenuStrip();
            moreContextMenu.Items.AddRange(new ToolStripItem[]{ importMenuItem, exportMenuItem,
                    new ToolStripSeparator(), defaultMenuItem });

            this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_applyButton = new System.Windows.Forms.Button();
            this.m_moreButton = new ButtonDropDownMenu(moreContextMenu);
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.m_propertyGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_propertyGrid.Location = new System.Drawing.Point(12, 12);
            this.m_propertyGrid.Name = "m_propertyGrid";
            this.m_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.m_propertyGrid.Size = new System.Drawing.Size(360, 360);
            this.m_propertyGrid.TabIndex = 2;
            this.m_propertyGrid.ToolbarVisible = false;
            this.m_propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyGrid_PropertyValueChanged);
            // 
            // okButton
            // 
            this.m_okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Location = new System.Drawing.Point(136, 388);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(75, 23);
            this.m_okButton.TabIndex = 6;
            this.m_okButton.Text = Resource.DialogOK;
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // moreButton
            // 
            this.m_moreButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.m_moreButton.Location = new System.Drawing.Point(12, 388);
            this.m_moreButton.Name = "m_moreButton";
            this.m_moreButton.Size = new System.Drawing.Size(75, 23);
            this.m_moreButton.TabIndex = 5;
            this.m_moreButton.Text = Resource.DialogMore;
            this.m_moreButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.m_cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Location = new System.Drawing.Point(217, 388);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
            this.m_cancelButton.TabIndex = 0;
            this.m_cancelButton.Text = Resource.DialogCancel;
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.m_applyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.m_applyButton.Enabled = false;
            this.m_applyButton.Location = new System.Drawing.Point(298, 388);
            this.m_applyButton.Name = "m_applyButton";
            this.m_applyButton.Size = new System.Drawing.Size(75, 23);
            this.m_applyButton.TabIndex = 1;
            this.m_applyButton.Text = Resource.DialogApply;
            this.m_applyButton.UseVisualStyleBackColor = true;
            this.m_applyButton.Click += new System.EventHandler(this.Apply_Click);
            // 
            // OptionsDialog
            //
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(386, 423);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_moreButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_applyButton);
            this.Controls.Add(this.m_propertyGrid);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(402, 441);
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Resource.PreferencesTitle;
            this.ResumeLayout(false);
        }
        #endregion

        #region Class methods.

        /// <summary>
        /// Sets instance of PropertiesConfiguration in the UI.
        /// </summary>
        /// <param name="propertiesObject">The properties object.</param>
        private void FillPropertyGrid(object propertiesObject)
        {
            m_propertyGrid.SelectedObject = propertiesObject;
        }

        /// <summary>
        /// Applies the preferences to the PropertiesConfiguration and persists the settings to roaming location.
        /// </summary>
        private void ApplyOptions()
        {
            m_updateSettingsInUI(ConfiguredOptions);

            // Update the last applied options property.
            m_lastAppliedOptions = ConfiguredOptions.Clone();

            m_applyButton.Enabled = false;

            // Save the settings.
            Settings.Save();
        }

        //---------------------------------------------------------------------
        #endregion

        #region Event handlers for controls in the dialog box.

        /// ------------- Event Handlers to handle the UI --------------

        /// <summary>
        /// When defaults button clicked set PropertiesConfiguration to defaults.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Defaults_Click(object sender, EventArgs e)
        {
            FillPropertyGrid(Settings.ToDefaultOptions());
            if (!ConfiguredOptions.Equals(m_lastAppliedOptions))
            {
                m_applyButton.Enabled = true;
            }
        }

        /// <summary>
        /// When apply button clicked set the PropertiesConfiguration to the new property object.
        /// Persist the reference roaming settings so that application starts with them next time.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Apply_Click(object sender, EventArgs e)
        {
            ApplyOptions();
        }

        /// <summary>
        /// Imports settings from a xml file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Import_Click(object sender, EventArgs e)
        {
            if (!m_lastAppliedOptions.Equals(ConfiguredOptions))
            {
                if (CTextAnalysisTool.ShowMessageBox(Resource.PreferencesImportChangedMessage,
                    MessageBoxIcon.Question, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Resource.PreferencesImportExportFilter;
                dialog.FilterIndex = m_importFilterIndex;
                dialog.InitialDirectory = Settings.LastFileDirectory;
                dialog.Title = Resource.PreferencesImportTitle;

                if (DialogResult.OK == dialog.ShowDialog(this))
                {
                    OptionsBehaviorProperties optionsBehaviorProperties;

                    // Only remember the new filter index and last file directory if we are successful in opening the file.
                    m_importFilterIndex = dialog.FilterIndex;
                    Settings.LastFileDirectory = new System.IO.FileInfo(dialog.FileName).DirectoryName;

                    if (Settings.ImportConfiguration(dialog.FileName, out optionsBehaviorProperties))
                    {
                        FillPropertyGrid(optionsBehaviorProperties);
                        if (!ConfiguredOptions.Equals(m_lastAppliedOptions))
                        {
                            m_applyButton.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Export User settings to a xml file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Export_Click(object sender, EventArgs e)
        {
            // Get user's confirmation on whether to apply settings before export.
            if (!m_lastAppliedOptions.Equals(ConfiguredOptions))
            {
                DialogResult result = CTextAnalysisTool.ShowMessageBox(Resource.PreferencesExportChangedMessage, MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel);

                // Apply presentation settings.
                if (result == DialogResult.Yes)
                {
                    ApplyOptions();
                }
                else if (result == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Let user specify the xml file path to export settings.
            using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
            {
                saveFileDialog1.Filter = Resource.PreferencesImportExportFilter;
                saveFileDialog1.FilterIndex = m_exportFilterIndex;
                saveFileDialog1.InitialDirectory = Settings.LastFileDirectory;
                saveFileDialog1.Title = Resource.PreferencesExportTitle;

                if (DialogResult.OK == saveFileDialog1.ShowDialog(this))
                {
                    // Only remember the new filter index and last file directory if we are successful in saving the file.
                    m_exportFilterIndex = saveFileDialog1.FilterIndex;
                    Settings.LastFileDirectory = new System.IO.FileInfo(saveFileDialog1.FileName).DirectoryName;

                    Settings.ExportConfiguration(saveFileDialog1.FileName, ConfiguredOptions);
                }
            }
        }

        /// <summary>
        /// Handles the PropertyValueChanged event of the m_propertyGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (!ConfiguredOptions.Equals(m_lastAppliedOptions))
            {
                m_applyButton.Enabled = true;
            }
            else
            {
                m_applyButton.Enabled = false;
            }
        }

        #endregion
    }

}
