/*
 * The constructor splits the card key at its last hyphen, loads the cached image and enables the
 * actions the caller allows. Confirm and reject each fetch a page from WebModel and then submit
 * its form, while archive is a single submit. All three pass their result to Finish, and the
 * caller reads RefreshNeeded after the window closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eQSLMaster
{
    /// <summary>
    /// Shows a card's full image from the cache. A card in the inbox can be archived here, and one
    /// that still awaits an answer can also be confirmed or rejected. Each success sets
    /// RefreshNeeded and closes the form; a failure says so and keeps it open.
    /// </summary>
    public class ConfirmForm : Form
    {
        /// <summary>
        /// callAndId must contain a hyphen, since without one the call's Substring(0, -1) throws; a
        /// call with its own hyphens keeps them, because only the last hyphen splits. Confirm and
        /// reject need both flags, archive only inbox.
        /// </summary>
        public ConfirmForm(WebModel model, string callAndId, bool buttons, bool inbox)
        {
            mModel = model;
            RefreshNeeded = false;
            // "DL/K1ABC-123" is the call "DL/K1ABC" and the QSL id "123".
            mQSLID = callAndId.Substring(callAndId.LastIndexOf("-") + 1);
            string call = callAndId.Substring(0, callAndId.LastIndexOf("-"));
            InitializeComponent();
            Text = call;
            pictureBoxQSL.Image = new CacheImage(mQSLID, call, false).GetImage();
            groupBoxConfirm.Enabled = buttons && inbox;
            groupBoxReject.Enabled = buttons && inbox;
            buttonArchive.Enabled = inbox;
            // Preselects the first reason, so a rejection never goes out with an empty reason.
            comboBoxReason.SelectedIndex = 0;
        }

        public bool RefreshNeeded { get; private set; }

        private void OnConfirmClick(object sender, EventArgs e)
        {
            // The && skips the submit when the page fetch returns false, and either false reaches
            // Finish as a failure.
            Finish(mModel.FetchConfirmationPage(mQSLID)
                && mModel.SubmitConfirmationForm(textBoxTime.Text.Trim(), textBoxRST.Text.Trim(), textBoxComment.Text.Trim()), "confirmed");
        }

        private void OnRejectClick(object sender, EventArgs e)
        {
            // The reason is sent as the combo box's text, not its index, and the checkbox as "Y"
            // or "N".
            Finish(mModel.FetchRejectPage(mQSLID)
                && mModel.SubmitRejectForm(comboBoxReason.Text, textBoxOther.Text.Trim(), checkBoxNotify.Checked ? "Y" : "N"), "rejected");
        }

        private void OnArchiveClick(object sender, EventArgs e)
        {
            Finish(mModel.SubmitArchiveForm(mQSLID), "archived");
        }

        private void Finish(bool done, string action)
        {
            if (!done)
            {
                MessageBox.Show("The eQSL could not be " + action + ".", "eQSLMaster", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Set before Close so that a caller checking it after the window closes sees the
            // change.
            RefreshNeeded = true;
            Close();
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            pictureBoxQSL = new PictureBox();
            groupBoxConfirm = new GroupBox();
            labelTime = new Label();
            textBoxTime = new TextBox();
            labelRST = new Label();
            textBoxRST = new TextBox();
            labelComment = new Label();
            textBoxComment = new TextBox();
            buttonConfirm = new RoundButton();
            groupBoxReject = new GroupBox();
            comboBoxReason = new ComboBox();
            labelOther = new Label();
            textBoxOther = new TextBox();
            checkBoxNotify = new CheckBox();
            buttonReject = new RoundButton();
            buttonArchive = new RoundButton();
            buttonClose = new RoundButton();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxQSL)).BeginInit();
            groupBoxConfirm.SuspendLayout();
            groupBoxReject.SuspendLayout();
            SuspendLayout();

            pictureBoxQSL.BackColor = Color.White;
            pictureBoxQSL.Location = new Point(12, 12);
            pictureBoxQSL.Name = "pictureBoxQSL";
            pictureBoxQSL.Size = new Size(600, 380);
            pictureBoxQSL.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxQSL.TabStop = false;

            labelTime.AutoSize = true;
            labelTime.Location = new Point(10, 24);
            labelTime.Text = "QSO time (HHMM):";
            textBoxTime.Location = new Point(120, 21);
            textBoxTime.Size = new Size(60, 20);
            textBoxTime.TabIndex = 0;
            labelRST.AutoSize = true;
            labelRST.Location = new Point(10, 50);
            labelRST.Text = "RST sent:";
            textBoxRST.Location = new Point(120, 47);
            textBoxRST.Size = new Size(60, 20);
            textBoxRST.TabIndex = 1;
            labelComment.AutoSize = true;
            labelComment.Location = new Point(10, 76);
            labelComment.Text = "Comment:";
            textBoxComment.Location = new Point(120, 73);
            textBoxComment.Size = new Size(160, 20);
            textBoxComment.TabIndex = 2;
            buttonConfirm.BackColor = Color.PaleGreen;
            buttonConfirm.HoverColor = Color.LightSkyBlue;
            buttonConfirm.Location = new Point(190, 104);
            buttonConfirm.Name = "buttonConfirm";
            buttonConfirm.Size = new Size(90, 26);
            buttonConfirm.TabIndex = 3;
            buttonConfirm.Text = "Confirm";
            buttonConfirm.Click += new EventHandler(OnConfirmClick);

            groupBoxConfirm.Controls.Add(labelTime);
            groupBoxConfirm.Controls.Add(textBoxTime);
            groupBoxConfirm.Controls.Add(labelRST);
            groupBoxConfirm.Controls.Add(textBoxRST);
            groupBoxConfirm.Controls.Add(labelComment);
            groupBoxConfirm.Controls.Add(textBoxComment);
            groupBoxConfirm.Controls.Add(buttonConfirm);
            groupBoxConfirm.Location = new Point(12, 400);
            groupBoxConfirm.Name = "groupBoxConfirm";
            groupBoxConfirm.Size = new Size(295, 140);
            groupBoxConfirm.Text = "Confirm";

            comboBoxReason.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxReason.Items.AddRange(new object[] { "Not in my log", "Wrong date or time", "Wrong band or mode", "Other" });
            comboBoxReason.Location = new Point(10, 21);
            comboBoxReason.Size = new Size(270, 21);
            comboBoxReason.TabIndex = 0;
            labelOther.AutoSize = true;
            labelOther.Location = new Point(10, 50);
            labelOther.Text = "Other reason:";
            textBoxOther.Location = new Point(100, 47);
            textBoxOther.Size = new Size(180, 20);
            textBoxOther.TabIndex = 1;
            checkBoxNotify.AutoSize = true;
            checkBoxNotify.Location = new Point(10, 76);
            checkBoxNotify.TabIndex = 2;
            checkBoxNotify.Text = "Notify the sender";
            buttonReject.BackColor = Color.MistyRose;
            buttonReject.HoverColor = Color.LightSkyBlue;
            buttonReject.Location = new Point(190, 104);
            buttonReject.Name = "buttonReject";
            buttonReject.Size = new Size(90, 26);
            buttonReject.TabIndex = 3;
            buttonReject.Text = "Reject";
            buttonReject.Click += new EventHandler(OnRejectClick);

            groupBoxReject.Controls.Add(comboBoxReason);
            groupBoxReject.Controls.Add(labelOther);
            groupBoxReject.Controls.Add(textBoxOther);
            groupBoxReject.Controls.Add(checkBoxNotify);
            groupBoxReject.Controls.Add(buttonReject);
            groupBoxReject.Location = new Point(317, 400);
            groupBoxReject.Name = "groupBoxReject";
            groupBoxReject.Size = new Size(295, 140);
            groupBoxReject.Text = "Reject";

            buttonArchive.BackColor = Color.Beige;
            buttonArchive.HoverColor = Color.LightSkyBlue;
            buttonArchive.Location = new Point(12, 552);
            buttonArchive.Name = "buttonArchive";
            buttonArchive.Size = new Size(120, 26);
            buttonArchive.TabIndex = 2;
            buttonArchive.Text = "Move to Archive";
            buttonArchive.Click += new EventHandler(OnArchiveClick);

            buttonClose.BackColor = Color.White;
            buttonClose.HoverColor = Color.LightSkyBlue;
            buttonClose.Location = new Point(522, 552);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(90, 26);
            buttonClose.TabIndex = 3;
            buttonClose.Text = "Close";
            buttonClose.Click += new EventHandler(OnCloseClick);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(624, 590);
            Controls.Add(pictureBoxQSL);
            Controls.Add(groupBoxConfirm);
            Controls.Add(groupBoxReject);
            Controls.Add(buttonArchive);
            Controls.Add(buttonClose);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "ConfirmForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(pictureBoxQSL)).EndInit();
            groupBoxConfirm.ResumeLayout(false);
            groupBoxConfirm.PerformLayout();
            groupBoxReject.ResumeLayout(false);
            groupBoxReject.PerformLayout();
            ResumeLayout(false);
        }

        private readonly WebModel mModel;
        private readonly string mQSLID;

        private PictureBox pictureBoxQSL;
        private GroupBox groupBoxConfirm;
        private Label labelTime;
        private TextBox textBoxTime;
        private Label labelRST;
        private TextBox textBoxRST;
        private Label labelComment;
        private TextBox textBoxComment;
        private RoundButton buttonConfirm;
        private GroupBox groupBoxReject;
        private ComboBox comboBoxReason;
        private Label labelOther;
        private TextBox textBoxOther;
        private CheckBox checkBoxNotify;
        private RoundButton buttonReject;
        private RoundButton buttonArchive;
        private RoundButton buttonClose;
    }
}
