/*
 * A user control for one eQSL card: a clickable picture, a callsign label and a hidden flag icon.
 * The owner assigns QSL and later supplies the picture through QSLImage, SetProgressImage or
 * SetErrorImage. A click does not act on the control itself. It sends a message to the parent form
 * through Win32.SendMessage with a COPYDATASTRUCT. That structure holds the text "Call-QSLID", the
 * Buttons flag in dwData and an action code in cbData. Right-click opens a context menu, and each
 * menu choice is sent with one of the THUMBNAIL_MENU codes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using eQSLMaster.Properties;

namespace eQSLMaster {
 public class XThumbnail:UserControl {

  private eQSL mQSL;
  /// <summary>
  /// The control only stores and returns this flag; it never reads it itself.
  /// </summary>
  bool mIsImageLoaded;

  /// <summary>
  /// These are the action codes placed in cbData by OnMenuSelected. A left click sends 0 or 1
  /// instead.
  /// </summary>
  public const int THUMBNAIL_MENU_RELOAD = 1;
  public const int THUMBNAIL_MENU_SAVE_IMAGE = 2;
  public const int THUMBNAIL_MENU_SAVE_ADIF = 3;
  public const int THUMBNAIL_MENU_DETAIL = 4;
  /// <summary>
  /// A picture at most this many pixels high counts as no real card. Such a picture hides the save
  /// menu items, and a left click then asks for the card to be opened from the DB.
  /// </summary>
  public const int THUMBNAIL_IMAGE_MIN_HEIGHT = 100;

  private System.ComponentModel.IContainer components = null;
  private PictureBox pictureBoxQSL;
  private Label labelCallsign;
  private PictureBox pictureBoxButtons;

  public XThumbnail() {
   mIsImageLoaded = false;
   InitializeComponent();
  }

  public eQSL QSL {
   get { return mQSL; }
   set {
    // Clone is called on the incoming value before the null check. The label then shows the
    // callsign, and the loading picture stays until the owner replaces it.
    mQSL = (eQSL)value.Clone();
    if( mQSL != null) {
     labelCallsign.Text = mQSL.Call;
     pictureBoxQSL.Image = Resources.loading64;
    }
   }
  }

  public bool ImageLoaded {
   get { return mIsImageLoaded; }
   set { mIsImageLoaded = value; }
  }

  public bool Flagged {
   // Flagged is simply the visibility of the flag icon.
   get { return pictureBoxButtons.Visible; }
   set { pictureBoxButtons.Visible = value; }
  }

  public void StretchImage() {
   pictureBoxQSL.SizeMode = PictureBoxSizeMode.StretchImage;
  }

  public void SetProgressImage() {
   pictureBoxQSL.Image = Resources.loading64;
   pictureBoxQSL.SizeMode = PictureBoxSizeMode.CenterImage;
  }

  public void SetErrorImage() {
   pictureBoxQSL.Image = Resources.notloaded;
   pictureBoxQSL.SizeMode = PictureBoxSizeMode.CenterImage;
  }

  public Image QSLImage {
   get {
    return pictureBoxQSL.Image;
   }
   set {
    pictureBoxQSL.Image = value;
   }
  }

  private void OnQSLClick(object sender, EventArgs e) {
   Point p;
   ContextMenuStrip menu;
   ToolStripMenuItem item1, item4, item5, item6;
   if( ((MouseEventArgs)e).Button == MouseButtons.Right) {
    // The menu's top-left corner sits at the picture's bottom-left corner, converted to screen
    // coordinates.
    p = new Point(0, pictureBoxQSL.Height);
    p = pictureBoxQSL.PointToScreen( p);
    menu = new ContextMenuStrip();
    item1 = new ToolStripMenuItem();
    item1.Text = "Reload eQSL";
    item1.Image = Resources.reload;
    menu.Items.Add(item1);
    menu.Items.Add(new ToolStripSeparator());
    if( pictureBoxQSL.Image != null && pictureBoxQSL.Image.Height > THUMBNAIL_IMAGE_MIN_HEIGHT) {
     item5 = new ToolStripMenuItem();
     item5.Text = "Save as ADIF...";
     item5.Image = Resources.savea;
     menu.Items.Add(item5);
     item6 = new ToolStripMenuItem();
     item6.Text = "Save as Image...";
     item6.Image = Resources.savei;
     menu.Items.Add(item6);
     menu.Items.Add(new ToolStripSeparator());
    }
    item4 = new ToolStripMenuItem();
    item4.Text = "Detail...";
    item4.Image = Resources.details;
    menu.Items.Add(item4);
    // OnMenuSelected matches items by their Text, so these captions must stay identical to the
    // strings it compares.
    menu.ItemClicked += new ToolStripItemClickedEventHandler(OnMenuSelected);
    menu.Show( p);
   } else {
    IntPtr hWnd = ParentForm.Handle;
    Win32.COPYDATASTRUCT msgdata;
    // For Call "K1ABC" and QSLID 42, the text sent is "K1ABC-42".
    msgdata.lpData = mQSL.Call + "-" + mQSL.QSLID;
    msgdata.dwData = (mQSL.Buttons) ? 1 : 0;
    // A full picture sends cbData 0 with wParam 0. A placeholder sends cbData 1 with wParam 1.
    if( pictureBoxQSL.Image != null && pictureBoxQSL.Image.Height > THUMBNAIL_IMAGE_MIN_HEIGHT) {
     msgdata.cbData = 0; // Open from Thumbnail
     Win32.SendMessage( hWnd, 74, 0, ref msgdata);
    } else {
     msgdata.cbData = 1; // Open from DB, not from Thumbnail
     Win32.SendMessage( hWnd, 74, 1, ref msgdata);
    }
   }
  }

  private void OnMenuSelected(object sender, ToolStripItemClickedEventArgs e) {
   // ParentForm must be set, and its window procedure handles the message.
   IntPtr hWnd = ParentForm.Handle;
   Win32.COPYDATASTRUCT msgdata;
   msgdata.lpData = mQSL.Call + "-" + mQSL.QSLID;
   msgdata.dwData = (mQSL.Buttons) ? 1 : 0;
   msgdata.cbData = 0;
   ToolStripItem item = e.ClickedItem;
   if( item.Text.Equals("Reload eQSL")) {
    msgdata.cbData = THUMBNAIL_MENU_RELOAD;
   } else if( item.Text.Equals("Save as Image...")) {
    msgdata.cbData = THUMBNAIL_MENU_SAVE_IMAGE;
   } else if( item.Text.Equals("Save as ADIF...")) {
    msgdata.cbData = THUMBNAIL_MENU_SAVE_ADIF;
   } else if( item.Text.Equals("Detail...")) {
    msgdata.cbData = THUMBNAIL_MENU_DETAIL;
   }
   // Menu actions always go with wParam 1. An item whose text matches none of the captions sends
   // cbData 0.
   Win32.SendMessage( hWnd, 74, 1, ref msgdata);
  }

  protected override void Dispose( bool disposing) {
   if( disposing && components != null) {
    components.Dispose();
   }
   base.Dispose( disposing);
  }


  private void InitializeComponent() {
   this.pictureBoxQSL = new System.Windows.Forms.PictureBox();
   this.labelCallsign = new System.Windows.Forms.Label();
   this.pictureBoxButtons = new System.Windows.Forms.PictureBox();
   ((System.ComponentModel.ISupportInitialize)(this.pictureBoxQSL)).BeginInit();
   ((System.ComponentModel.ISupportInitialize)(this.pictureBoxButtons)).BeginInit();
   this.SuspendLayout();
   // 
   // pictureBoxQSL
   // 
   this.pictureBoxQSL.Cursor = System.Windows.Forms.Cursors.Hand;
   this.pictureBoxQSL.Location = new System.Drawing.Point(0, 0);
   this.pictureBoxQSL.Name = "pictureBoxQSL";
   this.pictureBoxQSL.Size = new System.Drawing.Size(132, 84);
   this.pictureBoxQSL.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
   this.pictureBoxQSL.TabIndex = 0;
   this.pictureBoxQSL.TabStop = false;
   this.pictureBoxQSL.Click += new System.EventHandler(this.OnQSLClick);
   // 
   // labelCallsign
   //
   this.labelCallsign.AutoSize = true;
   this.labelCallsign.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
   this.labelCallsign.Location = new System.Drawing.Point(3, 90);
   this.labelCallsign.Name = "labelCallsign";
   this.labelCallsign.Size = new System.Drawing.Size(69, 17);
   this.labelCallsign.TabIndex = 1;
   this.labelCallsign.Text = "CALLSIGN";
   // 
   // pictureBoxButtons
   // 
   this.pictureBoxButtons.Image = global::eQSLMaster.Properties.Resources.flag;
   this.pictureBoxButtons.Location = new System.Drawing.Point(110, 90);
   this.pictureBoxButtons.Name = "pictureBoxButtons";
   this.pictureBoxButtons.Size = new System.Drawing.Size(16, 16);
   this.pictureBoxButtons.TabIndex = 2;
   this.pictureBoxButtons.TabStop = false;
   this.pictureBoxButtons.Visible = false;
   // 
   // XThumbnail
   // 
   this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   this.BackColor = System.Drawing.Color.White;
   this.Controls.Add(this.pictureBoxButtons);
   this.Controls.Add(this.labelCallsign);
   this.Controls.Add(this.pictureBoxQSL);
   this.Name = "XThumbnail";
   this.Size = new System.Drawing.Size(132, 112);
   ((System.ComponentModel.ISupportInitialize)(this.pictureBoxQSL)).EndInit();
   ((System.ComponentModel.ISupportInitialize)(this.pictureBoxButtons)).EndInit();
   this.ResumeLayout(false);
   this.PerformLayout();

  }
 }
}
