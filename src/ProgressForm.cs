/*
 * ControlBox is false, so the window has no close box and stays open until code closes it; the
 * Stop click only calls Break on the breaker given to the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eQSLMaster
{
    /// <summary>
    /// Modal wait window shown while a worker thread runs. The worker closes it through Invoke;
    /// Stop only tells the breaker, which decides what to stop and whether to close it.
    /// </summary>
    public class ProgressForm : Form
    {
        public ProgressForm(ThreadBreaker breaker)
        {
            mBreaker = breaker;
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the label directly, so a worker thread must set it through Invoke.
        /// </summary>
        public string MessageText
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        private void OnStopClick(object sender, EventArgs e)
        {
            mBreaker.Break();
        }

        private void InitializeComponent()
        {
            pictureBoxLoading = new PictureBox();
            labelMessage = new Label();
            buttonStop = new RoundButton();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLoading)).BeginInit();
            SuspendLayout();

            pictureBoxLoading.Image = Properties.Resources.loading64;
            pictureBoxLoading.Location = new Point(12, 12);
            pictureBoxLoading.Name = "pictureBoxLoading";
            pictureBoxLoading.Size = new Size(64, 64);
            pictureBoxLoading.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBoxLoading.TabStop = false;

            labelMessage.Font = new Font("Segoe UI", 9.75f);
            labelMessage.Location = new Point(86, 12);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new Size(220, 64);
            labelMessage.Text = "Loading, please wait...";
            labelMessage.TextAlign = ContentAlignment.MiddleLeft;

            buttonStop.BackColor = Color.MistyRose;
            buttonStop.Font = new Font("Segoe UI", 9f);
            buttonStop.HoverColor = Color.LightSkyBlue;
            buttonStop.Location = new Point(218, 86);
            buttonStop.Name = "buttonStop";
            buttonStop.Size = new Size(88, 26);
            buttonStop.TabIndex = 0;
            buttonStop.Text = "Stop";
            buttonStop.Click += new EventHandler(OnStopClick);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(318, 132);
            ControlBox = false;
            Controls.Add(pictureBoxLoading);
            Controls.Add(labelMessage);
            Controls.Add(buttonStop);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "ProgressForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "eQSLMaster";
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLoading)).EndInit();
            ResumeLayout(false);
        }

        private readonly ThreadBreaker mBreaker;

        private PictureBox pictureBoxLoading;
        private Label labelMessage;
        private RoundButton buttonStop;
    }
}
