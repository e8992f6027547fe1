/*
 * A borderless popup that picks a month range and saves it in the current user's registry as
 * OfflineYearFrom, OfflineMonthFrom, OfflineYearTo and OfflineMonthTo. OnLoad disables the pickers
 * and Apply, seeds the reset values with the current month and starts a worker that asks the
 * WebModel for the available date interval. On success the worker stores that interval as the
 * reset values and prefers any range already saved in the registry. It then sends the picker
 * values to the UI thread and enables them. Apply saves and closes; Reset restores the interval;
 * Cancel, Escape and losing focus close without saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace eQSLMaster
{
    /// <summary>
    /// Deactivate closes the popup as soon as another window takes focus.
    /// </summary>
    public class OfflineSearchForm : Form
    {
        public OfflineSearchForm(WebModel model)
        {
            mModel = model;
            InitializeComponent();
            KeyPreview = true;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Apply stays disabled until the worker has filled the pickers.
            buttonApply.Enabled = false;
            dateTimeFrom.Format = DateTimePickerFormat.Custom;
            // Only month and year are shown; the day is always rebuilt as 1.
            dateTimeFrom.CustomFormat = "MMMM yyyy";
            dateTimeFrom.Enabled = false;
            dateTimeTo.Format = DateTimePickerFormat.Custom;
            dateTimeTo.CustomFormat = "MMMM yyyy";
            dateTimeTo.Enabled = false;

            DateTime n = DateTime.Now;
            // Until the worker succeeds, Reset returns to the current month.
            mYearFrom = mYearTo = n.Year;
            mMonthFrom = mMonthTo = n.Month;
            // If the model call fails, the pickers and Apply stay disabled.
            new Thread(ObtainDateInterval).Start();
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Draws a one-pixel frame because FormBorderStyle is None; Width - 1 and Height - 1
            // keep the right and bottom lines inside the form.
            Pen p = new Pen(Color.LightSkyBlue, 1.0f);
            e.Graphics.DrawLine(p, 0, 0, 0, Height);
            e.Graphics.DrawLine(p, 0, Height - 1, Width, Height - 1);
            e.Graphics.DrawLine(p, Width - 1, Height - 1, Width - 1, 0);
            e.Graphics.DrawLine(p, 0, 0, Width - 1, 0);
            p.Dispose();
        }

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 0x1b)
            {
                Close();
            }
        }

        private void OnApply(object sender, EventArgs e)
        {
            RegistryKey registry = Registry.CurrentUser.CreateSubKey("Software\\ZaltaTia\\eQSLMaster");
            if (registry != null)
            {
                try
                {
                    // Only year and month are stored; the day is dropped.
                    registry.SetValue("OfflineYearFrom", dateTimeFrom.Value.Year);
                    registry.SetValue("OfflineMonthFrom", dateTimeFrom.Value.Month);
                    registry.SetValue("OfflineYearTo", dateTimeTo.Value.Year);
                    registry.SetValue("OfflineMonthTo", dateTimeTo.Value.Month);
                    registry.Close();
                }
                catch (Exception)
                {
                }
            }
            Close();
        }

        private void OnReset(object sender, EventArgs e)
        {
            dateTimeFrom.Value = new DateTime(mYearFrom, mMonthFrom, 1);
            dateTimeTo.Value = new DateTime(mYearTo, mMonthTo, 1);
            // buttonReset carries DialogResult.Cancel, which would close a modal popup. Resetting
            // it to None here keeps the popup open.
            DialogResult = DialogResult.None;
        }

        private void OnCancel(object sender, EventArgs e)
        {
            Close();
        }

        private void ObtainDateInterval()
        {
            int yearFrom, monthFrom, yearTo, monthTo;

            DateTime dateFrom = DateTime.Now;
            DateTime dateTo = DateTime.Now;
            // Both dates start at now only because ref arguments must be assigned; the model
            // supplies the real interval.
            if (mModel.ObtainDateInterval(ref dateFrom, ref dateTo))
            {
                // The model's interval becomes the Reset target and the default for the locals.
                yearFrom = mYearFrom = dateFrom.Year;
                yearTo = mYearTo = dateTo.Year;
                monthFrom = mMonthFrom = dateFrom.Month;
                monthTo = mMonthTo = dateTo.Month;

                RegistryKey registry = Registry.CurrentUser.OpenSubKey("Software\\ZaltaTia\\eQSLMaster");
                if (registry != null)
                {
                    try
                    {
                        // Saved values win over the model's interval. Each missing key falls back
                        // to the matching interval part: a saved OfflineYearFrom of 2021 with no
                        // other keys gives 2021 plus the interval's other three parts.
                        yearFrom = (int)registry.GetValue("OfflineYearFrom", dateFrom.Year);
                        monthFrom = (int)registry.GetValue("OfflineMonthFrom", dateFrom.Month);
                        yearTo = (int)registry.GetValue("OfflineYearTo", dateTo.Year);
                        monthTo = (int)registry.GetValue("OfflineMonthTo", dateTo.Month);
                        registry.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                // The popup may have closed meanwhile; its disposed controls are then left alone.
                try
                {
                    // Apply is enabled in the same UI-thread call that fills the From picker.
                    dateTimeFrom.Invoke(new MethodInvoker(
                        delegate ()
                        {
                            dateTimeFrom.Value = new DateTime(yearFrom, monthFrom, 1);
                            dateTimeFrom.Enabled = true;
                            buttonApply.Enabled = true;
                        }
                    ));
                    dateTimeTo.Invoke(new MethodInvoker(
                        delegate ()
                        {
                            dateTimeTo.Value = new DateTime(yearTo, monthTo, 1);
                            dateTimeTo.Enabled = true;
                        }
                    ));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Clicking outside the popup closes it without saving.
        /// </summary>
        private void OnDeactivate(object sender, EventArgs e)
        {
            Close();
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
        /// Both Reset and Cancel carry DialogResult.Cancel; OnReset clears it so that only Cancel
        /// dismisses a modal popup.
        /// </summary>
        private void InitializeComponent()
        {
            saveFileDialog1 = new SaveFileDialog();
            label2 = new Label();
            label1 = new Label();
            buttonReset = new RoundButton();
            buttonCancel = new RoundButton();
            dateTimeTo = new DateTimePickerYearMonth();
            dateTimeFrom = new DateTimePickerYearMonth();
            buttonApply = new RoundButton();
            SuspendLayout();

            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI Semibold", 10f, FontStyle.Bold);
            label2.Location = new Point(11, 22);
            label2.Name = "label2";
            label2.Size = new Size(114, 19);
            label2.TabIndex = 8;
            label2.Text = "QSO Date range:";

            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI Semibold", 10f, FontStyle.Bold);
            label1.Location = new Point(266, 20);
            label1.Name = "label1";
            label1.Size = new Size(15, 19);
            label1.TabIndex = 13;
            label1.Text = "-";

            buttonReset.Active = false;
            buttonReset.ActiveColor = Color.LightSkyBlue;
            buttonReset.BackColor = Color.Beige;
            buttonReset.DialogResult = DialogResult.Cancel;
            buttonReset.FlatStyle = FlatStyle.Flat;
            buttonReset.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            buttonReset.ForeColor = Color.Black;
            buttonReset.HoverColor = Color.LightSkyBlue;
            buttonReset.Location = new Point(14, 62);
            buttonReset.Name = "buttonReset";
            buttonReset.Size = new Size(90, 26);
            buttonReset.TabIndex = 15;
            buttonReset.Text = "Reset";
            buttonReset.TextColor = Color.Black;
            buttonReset.UseVisualStyleBackColor = false;
            buttonReset.Click += new EventHandler(OnReset);

            buttonCancel.Active = false;
            buttonCancel.ActiveColor = Color.LightSkyBlue;
            buttonCancel.BackColor = Color.MistyRose;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.FlatStyle = FlatStyle.Flat;
            buttonCancel.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            buttonCancel.ForeColor = Color.Black;
            buttonCancel.HoverColor = Color.LightSkyBlue;
            buttonCancel.Location = new Point(222, 62);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(90, 26);
            buttonCancel.TabIndex = 14;
            buttonCancel.Text = "Cancel";
            buttonCancel.TextColor = Color.Black;
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += new EventHandler(OnCancel);

            dateTimeTo.CustomFormat = "MMMM-yyyy";
            dateTimeTo.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dateTimeTo.Format = DateTimePickerFormat.Custom;
            dateTimeTo.Location = new Point(285, 20);
            dateTimeTo.Name = "dateTimeTo";
            dateTimeTo.Size = new Size(130, 23);
            dateTimeTo.TabIndex = 12;
            dateTimeTo.Value = new DateTime(2025, 2, 16, 12, 56, 32, 583);

            dateTimeFrom.CustomFormat = "MMMM-yyyy";
            dateTimeFrom.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dateTimeFrom.Format = DateTimePickerFormat.Custom;
            dateTimeFrom.Location = new Point(132, 20);
            dateTimeFrom.Name = "dateTimeFrom";
            dateTimeFrom.Size = new Size(130, 23);
            dateTimeFrom.TabIndex = 9;
            dateTimeFrom.Value = new DateTime(2025, 2, 16, 12, 56, 32, 564);

            buttonApply.Active = false;
            buttonApply.ActiveColor = Color.LightSkyBlue;
            buttonApply.BackColor = Color.PaleGreen;
            buttonApply.FlatStyle = FlatStyle.Flat;
            buttonApply.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            buttonApply.ForeColor = Color.Black;
            buttonApply.HoverColor = Color.LightSkyBlue;
            buttonApply.Location = new Point(325, 62);
            buttonApply.Name = "buttonApply";
            buttonApply.Size = new Size(90, 26);
            buttonApply.TabIndex = 5;
            buttonApply.Text = "Apply";
            buttonApply.TextColor = Color.Black;
            buttonApply.UseVisualStyleBackColor = false;
            buttonApply.Click += new EventHandler(OnApply);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.EnableAllowFocusChange;
            BackColor = Color.White;
            ClientSize = new Size(430, 100);
            ControlBox = false;
            Controls.Add(buttonReset);
            Controls.Add(buttonCancel);
            Controls.Add(label1);
            Controls.Add(dateTimeTo);
            Controls.Add(dateTimeFrom);
            Controls.Add(label2);
            Controls.Add(buttonApply);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(100, 100);
            Name = "OfflineSearchForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Offline Search";
            Deactivate += new EventHandler(OnDeactivate);
            Load += new EventHandler(OnLoad);
            Paint += new PaintEventHandler(OnPaint);
            KeyPress += new KeyPressEventHandler(OnKeyPress);
            ResumeLayout(false);
            PerformLayout();
        }

        private readonly WebModel mModel;
        /// <summary>
        /// The interval from the model, or the current month before it arrives; OnReset rebuilds
        /// the pickers from these values.
        /// </summary>
        private int mYearFrom;
        private int mYearTo;
        private int mMonthFrom;
        private int mMonthTo;

        private IContainer components;
        private SaveFileDialog saveFileDialog1;
        private RoundButton buttonApply;
        private Label label2;
        private DateTimePickerYearMonth dateTimeFrom;
        private DateTimePickerYearMonth dateTimeTo;
        private Label label1;
        private RoundButton buttonCancel;
        private RoundButton buttonReset;
    }
}
