/*
 * Fills a read-only monospaced box with the detail text ADIFModel builds for the given card, after
 * InitializeComponent has created the box, and titles the window with the card's call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eQSLMaster
{
    /// <summary>
    /// Shows one card's QSO details as ADIFModel describes them.
    /// </summary>
    public class DetailForm : Form
    {
        public DetailForm(eQSL qsl)
        {
            InitializeComponent();
            textBoxDetail.Text = new ADIFModel(qsl).GetQSLDetail();
            Text = "Detail " + qsl.Call;
        }

        private void OnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            textBoxDetail = new TextBox();
            buttonClose = new RoundButton();
            SuspendLayout();

            textBoxDetail.Font = new Font(FontFamily.GenericMonospace, 9.75f);
            textBoxDetail.Location = new Point(12, 12);
            textBoxDetail.Multiline = true;
            textBoxDetail.Name = "textBoxDetail";
            textBoxDetail.ReadOnly = true;
            textBoxDetail.ScrollBars = ScrollBars.Vertical;
            textBoxDetail.Size = new Size(360, 200);
            textBoxDetail.TabStop = false;

            buttonClose.BackColor = Color.PaleGreen;
            buttonClose.Font = new Font("Segoe UI", 9f);
            buttonClose.HoverColor = Color.LightSkyBlue;
            buttonClose.Location = new Point(297, 222);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(75, 26);
            buttonClose.TabIndex = 0;
            buttonClose.Text = "Close";
            buttonClose.Click += new EventHandler(OnClose);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(384, 260);
            Controls.Add(textBoxDetail);
            Controls.Add(buttonClose);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "DetailForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }

        private TextBox textBoxDetail;
        private RoundButton buttonClose;
    }
}
