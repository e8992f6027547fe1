/*
 * A modal Settings dialog for five on/off options, stored as integers 1 or 0 under the program's
 * key in HKEY_CURRENT_USER. The Load handler first sets built-in defaults and then reads the key.
 * Only OK writes the values back and sets DialogResult.OK. Cancel and Escape just close the form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace eQSLMaster {
 public class SettingsForm:Form {

  private CheckBox checkBoxKeepLogged;
  private CheckBox checkBoxSavePassword;
  private CheckBox checkBoxLoadInbox;
  private CheckBox checkBoxLoadLatest;
  private RoundButton buttonCancel;
  private RoundButton buttonOK;
  private CheckBox checkBoxDownloadQSL;

  private System.ComponentModel.IContainer components = null;

  public SettingsForm() {
   InitializeComponent();
   // With KeyPreview on, OnKeyPress sees Escape even while a checkbox or button has focus.
   KeyPreview = true;
  }

  private void OnLoad(object sender, EventArgs e) {
   // These defaults stay in place when the key is missing, and when reading fails partway through.
   // Only "Keep me logged in" starts checked.
   checkBoxKeepLogged.Checked = true;
   checkBoxSavePassword.Checked = false;
   checkBoxLoadInbox.Checked = false;
   checkBoxLoadLatest.Checked = false;
   checkBoxDownloadQSL.Checked = false;
   RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\ZaltaTia\eQSLMaster");
   if( key != null) {
    try {
     // GetValue returns the given default when the name is absent. Any positive value counts as
     // checked, so 2 checks the box, while 0 or -1 clears it. A value that is not a boxed int
     // makes the cast throw, and the empty catch stops the read at that point.
     checkBoxKeepLogged.Checked = ((int)key.GetValue("KeepLogged", 1)) > 0;
     checkBoxSavePassword.Checked = ((int)key.GetValue("SavePassword", 0)) > 0;
     checkBoxLoadInbox.Checked = ((int)key.GetValue("LoadInbox", 0)) > 0;
     checkBoxLoadLatest.Checked = ((int)key.GetValue("LoadLatest", 0)) > 0;
     checkBoxDownloadQSL.Checked = ((int)key.GetValue("DownloadQSL", 0)) > 0;
     key.Close();
    } catch( Exception ) {}
   }
  }

  private void OnKeyPress(object sender, KeyPressEventArgs e) {
   // Character 27 is Escape. The form closes without saving and without setting DialogResult.
   if( e.KeyChar == 27) {
    Close();
   }
  }

  private void OnOK(object sender, EventArgs e) {
   // The key is created on a first run, before the main form has ever saved its settings.
   RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\ZaltaTia\eQSLMaster");
   if( key != null) {
    try {
     key.SetValue("KeepLogged", (checkBoxKeepLogged.Checked) ? 1 : 0);
     key.SetValue("SavePassword", (checkBoxSavePassword.Checked) ? 1 : 0);
     key.SetValue("LoadInbox", (checkBoxLoadInbox.Checked) ? 1 : 0);
     key.SetValue("LoadLatest", (checkBoxLoadLatest.Checked) ? 1 : 0);
     key.SetValue("DownloadQSL", (checkBoxDownloadQSL.Checked) ? 1 : 0);
     key.Close();     
    } catch( Exception ) {}
   }

   // This is the only place that sets DialogResult.OK. A caller using ShowDialog can tell a saved
   // result from a cancelled one.
   DialogResult = DialogResult.OK;
   Close();
  }

  private void OnCancel(object sender, EventArgs e) {
   Close();
  }

  protected override void Dispose( bool disposing) {
   if( disposing && components != null) {
    components.Dispose();
   }
   base.Dispose( disposing);
  }

  // <summary>
  // Required method for Designer support - do not modify
  // the contents of this method with the code editor.
  // </summary>
  private void InitializeComponent() {
      this.checkBoxKeepLogged = new System.Windows.Forms.CheckBox();
      this.checkBoxSavePassword = new System.Windows.Forms.CheckBox();
      this.checkBoxLoadInbox = new System.Windows.Forms.CheckBox();
      this.checkBoxLoadLatest = new System.Windows.Forms.CheckBox();
      this.buttonOK = new eQSLMaster.RoundButton();
      this.buttonCancel = new eQSLMaster.RoundButton();
      this.checkBoxDownloadQSL = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // checkBoxKeepLogged
      // 
      this.checkBoxKeepLogged.AutoSize = true;
      this.checkBoxKeepLogged.Location = new System.Drawing.Point(22, 30);
      this.checkBoxKeepLogged.Name = "checkBoxKeepLogged";
      this.checkBoxKeepLogged.Size = new System.Drawing.Size(114, 17);
      this.checkBoxKeepLogged.TabIndex = 0;
      this.checkBoxKeepLogged.Text = "Keep me logged in";
      this.checkBoxKeepLogged.UseVisualStyleBackColor = true;
      // 
      // checkBoxSavePassword
      // 
      this.checkBoxSavePassword.AutoSize = true;
      this.checkBoxSavePassword.Location = new System.Drawing.Point(22, 62);
      this.checkBoxSavePassword.Name = "checkBoxSavePassword";
      this.checkBoxSavePassword.Size = new System.Drawing.Size(149, 17);
      this.checkBoxSavePassword.TabIndex = 1;
      this.checkBoxSavePassword.Text = "Save encrypted password";
      this.checkBoxSavePassword.UseVisualStyleBackColor = true;
      // 
      // checkBoxLoadInbox
      // 
      this.checkBoxLoadInbox.AutoSize = true;
      this.checkBoxLoadInbox.Location = new System.Drawing.Point(22, 94);
      this.checkBoxLoadInbox.Name = "checkBoxLoadInbox";
      this.checkBoxLoadInbox.Size = new System.Drawing.Size(242, 17);
      this.checkBoxLoadInbox.TabIndex = 2;
      this.checkBoxLoadInbox.Text = "Load the Inbox content at the program startup";
      this.checkBoxLoadInbox.UseVisualStyleBackColor = true;
      // 
      // checkBoxLoadLatest
      // 
      this.checkBoxLoadLatest.AutoSize = true;
      this.checkBoxLoadLatest.Location = new System.Drawing.Point(22, 126);
      this.checkBoxLoadLatest.Name = "checkBoxLoadLatest";
      this.checkBoxLoadLatest.Size = new System.Drawing.Size(261, 17);
      this.checkBoxLoadLatest.TabIndex = 3;
      this.checkBoxLoadLatest.Text = "Download the latest eQSLs at the program startup";
      this.checkBoxLoadLatest.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      this.buttonOK.Active = false;
      this.buttonOK.ActiveColor = System.Drawing.Color.LightSkyBlue;
      this.buttonOK.BackColor = System.Drawing.Color.PaleGreen;
      this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.buttonOK.ForeColor = System.Drawing.Color.Black;
      this.buttonOK.HoverColor = System.Drawing.Color.LightSkyBlue;
      this.buttonOK.Location = new System.Drawing.Point(387, 216);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 26);
      this.buttonOK.TabIndex = 5;
      this.buttonOK.Text = "OK";
      this.buttonOK.TextColor = System.Drawing.Color.Black;
      this.buttonOK.UseVisualStyleBackColor = false;
      this.buttonOK.Click += new System.EventHandler(this.OnOK);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Active = false;
      this.buttonCancel.ActiveColor = System.Drawing.Color.LightSkyBlue;
      this.buttonCancel.BackColor = System.Drawing.Color.White;
      this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.buttonCancel.ForeColor = System.Drawing.Color.Black;
      this.buttonCancel.HoverColor = System.Drawing.Color.LightSkyBlue;
      this.buttonCancel.Location = new System.Drawing.Point(301, 216);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 26);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.TextColor = System.Drawing.Color.Black;
      this.buttonCancel.UseVisualStyleBackColor = false;
      this.buttonCancel.Click += new System.EventHandler(this.OnCancel);
      // 
      // checkBoxDownloadQSL
      // 
      this.checkBoxDownloadQSL.AutoSize = true;
      this.checkBoxDownloadQSL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.checkBoxDownloadQSL.Location = new System.Drawing.Point(22, 158);
      this.checkBoxDownloadQSL.Name = "checkBoxDownloadQSL";
      this.checkBoxDownloadQSL.Size = new System.Drawing.Size(325, 17);
      this.checkBoxDownloadQSL.TabIndex = 6;
      this.checkBoxDownloadQSL.Text = "Download full size eQSL images on navigation (slow)";
      this.checkBoxDownloadQSL.UseVisualStyleBackColor = true;
      // 
      // SettingsForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(474, 254);
      this.Controls.Add(this.checkBoxDownloadQSL);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.checkBoxLoadLatest);
      this.Controls.Add(this.checkBoxLoadInbox);
      this.Controls.Add(this.checkBoxSavePassword);
      this.Controls.Add(this.checkBoxKeepLogged);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(273, 212);
      this.Name = "SettingsForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Settings";
      this.Load += new System.EventHandler(this.OnLoad);
      this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
      this.ResumeLayout(false);
      this.PerformLayout();

  }
 }
}
