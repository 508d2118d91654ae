using System;
using System.Drawing;
using System.Windows.Forms;
using ToolBox;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// This class implements a confirm paste dialog
    /// </summary>
    [System.ComponentModel.DesignerCategory("")]
    sealed class PasteTextConfirmationDialog : Form
    {
        #region Member variables.
        #region Designer generated variables.

        private Button OKButton;
        private Button cancelButton;
        private Label MessageLabel;
        private CheckBox DoNotAskAgainCheckbox;

        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="PasteTextConfirmationDialog"/> class.
        /// </summary>
        public PasteTextConfirmationDialog()
        {
            // The form is laid out in code rather than by the designer, because
            // DesignerCategory("") keeps the designer off this class.
            OKButton = new Button();
            cancelButton = new Button();
            MessageLabel = new Label();
            DoNotAskAgainCheckbox = new CheckBox();

            SuspendLayout();
            // 
            // OKButton
            // 
            OKButton.Location = new Point(194, 142);
            OKButton.Size = new Size(131, 60);
            OKButton.TabIndex = 0;
            OKButton.Text = Resource.DialogOK;
            OKButton.UseVisualStyleBackColor = true;
            // OK sets DialogResult.OK explicitly. AcceptButton is not set, so Enter does not
            // trigger this button.
            OKButton.Click += new EventHandler(OKButton_Click);            
            // 
            // cancelButton
            // 
            cancelButton.Location = new Point(455, 142);
            cancelButton.Size = new Size(131, 60);
            cancelButton.TabIndex = 1;
            cancelButton.Text = Resource.DialogCancel;
            cancelButton.UseVisualStyleBackColor = true;
            // Cancel returns DialogResult.No rather than Cancel. Callers must test for No or for
            // not-OK, not for Cancel.
            cancelButton.Click += new EventHandler(CancelButton_Click);
            //
            // MessageLabel
            //
            MessageLabel.AutoSize = true;
            MessageLabel.Location = new Point(15, 21);
            MessageLabel.Size = new Size(714, 37);
            MessageLabel.TabIndex = 2;
            MessageLabel.Text = Resource.PasteTextConfirmationMessage;
            // Enlarges the message two points above the inherited font. It is set after AutoSize,
            // so the label's measured size follows the new font.
            MessageLabel.Font = new Font(MessageLabel.Font.FontFamily, MessageLabel.Font.Size + 2);
            //
            // DoNotAskAgainCheckbox
            //
            DoNotAskAgainCheckbox.AutoSize = true;
            DoNotAskAgainCheckbox.Location = new Point(20, 75);
            DoNotAskAgainCheckbox.Size = new Size(95, 20);
            DoNotAskAgainCheckbox.TabIndex = 3;
            // The checkbox text reads "Don't show", so a checked box means stop asking.
            DoNotAskAgainCheckbox.Text = Resource.PasteTextConfirmationNeverAskAgainMessage;
            DoNotAskAgainCheckbox.UseVisualStyleBackColor = true;
            // 
            // PasteTextConfirmationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 30F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            // GrowOnly lets the form widen to fit the enlarged label but never shrink below
            // ClientSize.
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.ClientSize = new System.Drawing.Size(737, 176);
            this.Controls.Add(this.DoNotAskAgainCheckbox);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Name = Resource.PasteTextConfirmationDialogTitle;
            this.Text = Resource.PasteTextConfirmationDialogTitle;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.Padding = new System.Windows.Forms.Padding(18, 21, 18, 21);
            // Esc maps to cancelButton. Its Click handler still sets DialogResult.No.
            this.CancelButton = this.cancelButton;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Class properties.

        /// <summary>
        /// Gets bool value indicating whether to ask again next time.
        /// </summary>
        /// <value>False when the "Don't show" box is checked.</value>
        public bool AskAgain
        {
            get
            {
                return !DoNotAskAgainCheckbox.Checked;
            }
        }

        #endregion

        #region Event Handlers.

        /// <summary>
        /// Handles the Click event of the OKButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form already closes it, so the explicit Close is
            // redundant but harmless.
            DialogResult = DialogResult.OK;

            // Close the dialog.
            Close();
        }

        /// <summary>
        /// Handles the Click event of the cancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // No, not Cancel, is the value a caller gets when the user declines the paste.
            DialogResult = DialogResult.No;

            // Close the dialog.
            Close();
        }

        #endregion
    }
}
