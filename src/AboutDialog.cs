namespace TextAnalysisTool.NET
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    internal sealed class AboutDialog : Form
    {
        public AboutDialog(string versionString)
        {
            // Layout is suspended while the form size and child controls are set, then resumed at
            // the end without forcing an immediate layout pass.
            SuspendLayout();

            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(210, 204);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Resource.AboutTitle is used as a format string whose first placeholder receives the
            // application name.
            Text = string.Format(Resource.AboutTitle, Resource.ApplicationName);

            var pictureBox = new PictureBox();
            pictureBox.Bounds = new Rectangle(16, 16, 32, 32);
            pictureBox.TabIndex = 0;
            pictureBox.Image = Resource.ApplicationIcon.ToBitmap();
            var productLabel = new Label();
            productLabel.Bounds = new Rectangle(64, 16, 146, 16);
            productLabel.TabIndex = 1;
            productLabel.Text = Resource.ApplicationName;
            var versionLabel = new Label();
            versionLabel.Bounds = new Rectangle(64, 40, 146, 16);
            versionLabel.TabIndex = 2;
            versionLabel.Text = versionString;
            var copyrightLabel = new Label();
            copyrightLabel.Bounds = new Rectangle(64, 64, 146, 92);
            copyrightLabel.TabIndex = 3;
            copyrightLabel.Text = "Copyright © 2000-2025\r\nby Sample Author\r\nauthor@mail.example"
                + "\r\n\r\nProtected by United States\r\npatents 6,963,878 and 7,146,379.";
            var okButton = new Button();
            okButton.Bounds = new Rectangle(66, 166, 77, 23);
            okButton.TabIndex = 4;
            okButton.Text = Resource.DialogOK;
            okButton.Click += new EventHandler(OK_Click);
            // Assigning the same button to AcceptButton and CancelButton sends both Enter and
            // Escape to OK_Click.
            AcceptButton = okButton;
            CancelButton = okButton;

            Controls.AddRange(FormUtility.SetFlatStyleSystem(new Control[] {
                okButton, copyrightLabel, versionLabel, productLabel, pictureBox }));

            ResumeLayout(false);
        }

        private void OK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
