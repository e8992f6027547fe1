/*
 * Builds a small fixed-size About window; the constructor fills the version label from the running
 * assembly once InitializeComponent has created it, and the OK button only closes the window.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace eQSLMaster
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
            labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void OnOK(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            labelName = new Label();
            labelVersion = new Label();
            buttonOK = new RoundButton();
            SuspendLayout();

            labelName.AutoSize = true;
            labelName.Font = new Font("Segoe UI Semibold", 14f, FontStyle.Bold);
            labelName.Location = new Point(24, 20);
            labelName.Name = "labelName";
            labelName.Text = "eQSLMaster";

            labelVersion.AutoSize = true;
            labelVersion.Font = new Font("Segoe UI", 9f);
            labelVersion.Location = new Point(26, 56);
            labelVersion.Name = "labelVersion";

            buttonOK.BackColor = Color.PaleGreen;
            buttonOK.Font = new Font("Segoe UI", 9f);
            buttonOK.HoverColor = Color.LightSkyBlue;
            buttonOK.Location = new Point(196, 92);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 26);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(OnOK);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 130);
            Controls.Add(labelName);
            Controls.Add(labelVersion);
            Controls.Add(buttonOK);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "AboutForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About eQSLMaster";
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelName;
        private Label labelVersion;
        private RoundButton buttonOK;
    }
}
