/*
 * Collects a callsign and password, prefilled from the current user's registry key, and signs in
 * through the shared WebModel on a worker thread while a modal ProgressForm blocks input.
 * OnLoginClick checks the fields and writes the callsign back to the registry. If the SavePassword
 * value is positive, it also stores the encrypted password. It then starts the worker and shows
 * the progress dialog. Login runs on that worker and sends every UI change back through Invoke: on
 * failure it closes the dialog and reports an error; on success it closes the dialog, starts the
 * close timer and sets DialogResult to OK.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace eQSLMaster
{
    public class LoginForm : Form, ThreadBreaker
    {
        /// <summary>
        /// mLoginThread starts null so the first click passes the busy check in OnLoginClick.
        /// KeyPreview lets the form see Escape before the focused text box does.
        /// </summary>
        public LoginForm(WebModel model)
        {
            mIsPasswordVisible = false;
            mModel = model;
            mLoginThread = null;
            InitializeComponent();
            KeyPreview = true;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // The timer stays off until a successful login enables it.
            mCloseTimer.Enabled = false;
            textBoxPassword.UseSystemPasswordChar = true;

            // OpenSubKey returns null when the key has never been created, so on first run nothing
            // is prefilled.
            RegistryKey registry = Registry.CurrentUser.OpenSubKey("Software\\ZaltaTia\\eQSLMaster");
            if (registry != null)
            {
                try
                {
                    // Each cast throws if the stored value has another type; the empty catch then
                    // skips every field after it.
                    string value = (string)registry.GetValue("Callsign", "");
                    if (value != "")
                    {
                        textBoxCallsign.Text = value.Trim();
                    }

                    // The password is restored only when SavePassword holds a positive number;
                    // this form reads that flag but never writes it.
                    int saveLogin = (int)registry.GetValue("SavePassword", 0);
                    if (saveLogin > 0)
                    {
                        string pwd = (string)registry.GetValue("Password", "");
                        if (pwd != "")
                        {
                            // The callsign read above is the second argument to Decrypt, as in the
                            // Encrypt call in OnLoginClick; a null or empty result leaves the box
                            // blank.
                            pwd = AESCrypto.Decrypt(pwd, value);
                            if (pwd != null && pwd != "")
                            {
                                textBoxPassword.Text = pwd;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    registry.Close();
                }
            }
        }

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // 0x1b is the Escape character.
            if (e.KeyChar == 0x1b)
            {
                Close();
            }
        }

        private void OnLoginClick(object sender, EventArgs e)
        {
            // A click while a login is still running is ignored.
            if (mLoginThread != null && mLoginThread.IsAlive)
            {
                return;
            }

            string callsign = textBoxCallsign.Text.Trim();
            // Trimmed callsigns shorter than three characters are rejected: "K1" fails, while "
            // AB1 " passes as "AB1".
            if (callsign == "" || callsign.Length < 3)
            {
                MessageBox.Show("Please enter you Callsign", "eQSLMaster", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBoxCallsign.Focus();
                return;
            }

            string password = textBoxPassword.Text.Trim();
            if (password == "")
            {
                MessageBox.Show("Please enter you eQSL.cc password", "eQSLMaster", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBoxPassword.Focus();
                return;
            }

            // CreateSubKey opens the key or creates it, so the callsign is saved even on first
            // run.
            RegistryKey registry = Registry.CurrentUser.CreateSubKey("Software\\ZaltaTia\\eQSLMaster");
            if (registry != null)
            {
                try
                {
                    registry.SetValue("Callsign", callsign);
                    int value = (int)registry.GetValue("SavePassword", 0);
                    if (value > 0 && password != "")
                    {
                        string enc = AESCrypto.Encrypt(password, callsign);
                        if (enc != null && enc != "")
                        {
                            registry.SetValue("Password", enc);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    registry.Close();
                }
            }

            // The lambda captures the already trimmed callsign and password.
            mLoginThread = new Thread(() => { Login(callsign, password); });
            mProgressForm = new ProgressForm(this);
            mProgressForm.MessageText = "Logging in, please wait...";
            mLoginThread.Start();
            // The worker starts before ShowDialog blocks this handler. Its 100 ms sleep in Login
            // gives the dialog time to get a window handle before a fast reply calls Invoke on it.
            mProgressForm.ShowDialog();
        }

        private void Login(string callsign, string password)
        {
            Thread.Sleep(100);
            // The network login runs on the worker, so the UI thread stays free to run the
            // progress dialog.
            if (!mModel.Login(callsign, password))
            {
                if (mProgressForm != null)
                {
                    // Invoke runs the delegate on the thread that owns the progress dialog and
                    // waits for it; exceptions inside are swallowed.
                    mProgressForm.Invoke(new MethodInvoker(
                        delegate ()
                        {
                            try
                            {
                                mProgressForm.Close();
                                MessageBox.Show("Callsign or Password Error!", "eQSLMaster", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    ));
                }
                // Returning here keeps the login form open with its fields filled for another
                // attempt.
                return;
            }

            if (mProgressForm != null)
            {
                mProgressForm.Invoke(new MethodInvoker(
                    delegate ()
                    {
                        try
                        {
                            mProgressForm.Close();
                            // Enabling the timer makes OnTimerTick close this form 1500 ms later.
                            mCloseTimer.Enabled = true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                ));
            }

            // Only a successful login reaches this line. A failure leaves the form open for
            // another try. The form's own thread sets the result.
            Invoke(new MethodInvoker(delegate () { DialogResult = DialogResult.OK; }));
        }

        public void Break()
        {
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The timer is disabled first so the tick acts only once.
            mCloseTimer.Enabled = false;
            Close();
        }

        private void OnEyeClicked(object sender, EventArgs e)
        {
            mIsPasswordVisible = !mIsPasswordVisible;

            if (mIsPasswordVisible)
            {
                pictureBoxEye.Image = Properties.Resources.eye_opened;
                textBoxPassword.UseSystemPasswordChar = false;
                // With UseSystemPasswordChar off, a nonzero PasswordChar would still mask the
                // text, so it is cleared to '\0'.
                textBoxPassword.PasswordChar = '\0';
            }
            else
            {
                pictureBoxEye.Image = Properties.Resources.eye_closed;
                textBoxPassword.UseSystemPasswordChar = true;
                textBoxPassword.PasswordChar = '*';
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires the timer tick (1500 ms), the eye icon click, the Login
        /// button click, and the form's Load and KeyPress handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            label1 = new Label();
            textBoxCallsign = new TextBox();
            label2 = new Label();
            textBoxPassword = new TextBox();
            label3 = new Label();
            label4 = new Label();
            mCloseTimer = new System.Windows.Forms.Timer(components);
            pictureBoxEye = new PictureBox();
            buttonOK = new RoundButton();
            ((ISupportInitialize)(pictureBoxEye)).BeginInit();
            SuspendLayout();

            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI Semibold", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            label1.Location = new Point(63, 62);
            label1.Name = "label1";
            label1.Size = new Size(57, 17);
            label1.TabIndex = 6;
            label1.Text = "Callsign:";

            textBoxCallsign.CharacterCasing = CharacterCasing.Upper;
            textBoxCallsign.Font = new Font("Segoe UI", 9f);
            textBoxCallsign.Location = new Point(66, 82);
            textBoxCallsign.Name = "textBoxCallsign";
            textBoxCallsign.Size = new Size(212, 23);
            textBoxCallsign.TabIndex = 7;

            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI Semibold", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            label2.Location = new Point(63, 118);
            label2.Name = "label2";
            label2.Size = new Size(69, 17);
            label2.TabIndex = 8;
            label2.Text = "Password:";

            textBoxPassword.Font = new Font("Segoe UI", 9f);
            textBoxPassword.Location = new Point(66, 138);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.PasswordChar = '*';
            textBoxPassword.Size = new Size(212, 23);
            textBoxPassword.TabIndex = 9;

            label3.AutoSize = true;
            label3.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Bold);
            label3.Location = new Point(36, 21);
            label3.Name = "label3";
            label3.Size = new Size(272, 21);
            label3.TabIndex = 10;
            label3.Text = "Enter your eQSL.cc login credentials";

            label4.Font = new Font("Segoe UI", 9f);
            label4.Location = new Point(33, 179);
            label4.Name = "label4";
            label4.Size = new Size(283, 58);
            label4.TabIndex = 11;
            label4.Text = "eQSLMaster sends the login data to the eQSL.cc website directly and does not share login credentials with a third-party app or service.";

            mCloseTimer.Interval = 1500;
            mCloseTimer.Tick += new EventHandler(OnTimerTick);

            pictureBoxEye.Image = Properties.Resources.eye_closed;
            pictureBoxEye.Location = new Point(285, 142);
            pictureBoxEye.Name = "pictureBoxEye";
            pictureBoxEye.Size = new Size(16, 16);
            pictureBoxEye.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBoxEye.TabIndex = 12;
            pictureBoxEye.TabStop = false;
            pictureBoxEye.Click += new EventHandler(OnEyeClicked);

            buttonOK.Active = false;
            buttonOK.ActiveColor = Color.LightSkyBlue;
            buttonOK.BackColor = Color.PaleGreen;
            buttonOK.FlatStyle = FlatStyle.Flat;
            buttonOK.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            buttonOK.ForeColor = Color.Black;
            buttonOK.HoverColor = Color.LightSkyBlue;
            buttonOK.Location = new Point(218, 241);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(98, 31);
            buttonOK.TabIndex = 5;
            buttonOK.Text = "Login";
            buttonOK.TextColor = Color.Black;
            buttonOK.UseVisualStyleBackColor = false;
            buttonOK.Click += new EventHandler(OnLoginClick);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(345, 294);
            Controls.Add(pictureBoxEye);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(textBoxPassword);
            Controls.Add(label2);
            Controls.Add(textBoxCallsign);
            Controls.Add(label1);
            Controls.Add(buttonOK);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(273, 212);
            Name = "LoginForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Login";
            Load += new EventHandler(OnLoad);
            KeyPress += new KeyPressEventHandler(OnKeyPress);
            ((ISupportInitialize)(pictureBoxEye)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The shared model that performs the network login.
        /// </summary>
        private readonly WebModel mModel;
        bool mIsPasswordVisible;
        private Thread mLoginThread;
        private ProgressForm mProgressForm;

        private IContainer components;
        private RoundButton buttonOK;
        private Label label1;
        private TextBox textBoxCallsign;
        private Label label2;
        private TextBox textBoxPassword;
        private Label label3;
        private Label label4;
        private System.Windows.Forms.Timer mCloseTimer;
        private PictureBox pictureBoxEye;
    }
}
