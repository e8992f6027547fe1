using System;
using System.Drawing;
using System.Windows.Forms;

namespace eQSLMaster {
  /// <summary>
  /// Column 1 is drawn by hand. Its "Link" subitems underline under the mouse and navigate on
  /// click. The Draw events fire only when OwnerDraw is true.
  /// </summary>
  public class XListView : ListView {
    private MainForm mForm;

    // Fields for hit row
    private int mCurrHitRow = -1;

    private int mLastHitRow = -1;
    private Point mCurrentMousePos = Point.Empty;

    public XListView()
      : base() {

      // Assign
      mForm = null;

      // Add event handler for user activities
      MouseMove += new MouseEventHandler(OnMouseMove);
      MouseUp += new MouseEventHandler(OnMouseUp);
      MouseLeave += new EventHandler(OnMouseLeave);

      this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(OnDrawColumnHeader);
      this.DrawItem += new DrawListViewItemEventHandler(OnDrawItem);
      this.DrawSubItem += new DrawListViewSubItemEventHandler(OnDrawSubItem);
    }

    // When the mouse moves...
    public void OnMouseMove(object sender, MouseEventArgs e) {

      // De we need to invalidate the list view
      ListViewHitTestInfo hit = this.HitTest(e.Location);

      // Detected hot track
      if (hit.SubItem != null) {
        if (hit.SubItem.Name == "Link") {
          // The whole list repaints only when the hovered row changes, or after the mouse has left
          // (-1).
          mCurrHitRow = hit.Item.Index;
          if ((mCurrHitRow != mLastHitRow) || (mLastHitRow == -1)) {
            this.Invalidate();
            mLastHitRow = mCurrHitRow;
          }
          Cursor = Cursors.Hand;
        }
        else {
          Cursor = Cursors.Default;
        }
      }
      else {
        Cursor = Cursors.Default;
      }

      // Save current position
      mCurrentMousePos = e.Location;
    }

    private void OnMouseUp(object sender, MouseEventArgs e) {
      // De we need to invalidate the list view
      ListViewHitTestInfo hit = this.HitTest(e.Location);

      // Discover subitem
      if (hit.SubItem != null) {
        // Clicks do nothing until MessageTarget is set. Link subitems need a non-null Tag.
        if (hit.SubItem.Name == "Link" && mForm != null) {
          // Reset all filters and sort from user action
          mForm.ResetFilters();
          // Select callsign
          mForm.Navigate(hit.SubItem.Tag.ToString());
        }
      }
    }

    private void OnMouseLeave(object sender, EventArgs e) {
      // Resetting to -1 makes the next move over a link repaint the list.
      mLastHitRow = -1;
      this.Invalidate();
    }

    // Fire when the header needs to be redrawn
    private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
      // We dont do these fields
      e.DrawDefault = true;
    }

    // Fire before event OnDrawSubItem
    private void OnDrawItem(object sender, DrawListViewItemEventArgs e) {
      // We dont do these items
      e.DrawDefault = true;
    }

    // The magic event that we override for custom drawing
    // The event occur for all items, so we must filter our target column
    private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
      // If we are targeting another column, we exit and use default drawing
      if (e.ColumnIndex == 1) {
        // Get hit info
        ListViewHitTestInfo hit = this.HitTest(mCurrentMousePos);
        // No row is under the mouse, so the text is drawn centered and plain.
        if (hit.Item == null) {
          // Draw a generic subitem
          e.DrawBackground();
          using (Font font = new Font(this.Font, FontStyle.Regular)) {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            e.Graphics.DrawString(e.SubItem.Text, font, SystemBrushes.ControlText, e.Bounds, format);
            format.Dispose();
          }
        }
        else {
          // Get row and cols
          int row = e.Item.Index;
          // Only the Link cell on the hovered row is hot-tracked.
          bool hotTrack = ((e.SubItem.Name == "Link") && (row == hit.Item.Index));

          // Draw a generic subitem
          e.DrawBackground();
          using (Font font = new Font(this.Font, (hotTrack ? FontStyle.Underline : FontStyle.Regular))) {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            // Font
            Brush brush = SystemBrushes.ControlText;
            if (hotTrack) {
              brush = SystemBrushes.HotTrack;
            }
            e.Graphics.DrawString(e.SubItem.Text, font, brush, e.Bounds, format);
            format.Dispose();
          }
        }
      }
      else {
        // Delegate drawing to default
        e.DrawDefault = true;
      }
    }

    // The owner of this delegate
    public MainForm MessageTarget {
      get { return mForm; }
      set { mForm = value; }
    }

    // User resize list view
    public void AutoSizeColumnList() {
      // No columns to resize
      if (Columns.Count == 0) {
        // With no columns the widening loop below could never grow the total.
        return;
      }

      // We start the update here so we dont flicker
      BeginUpdate();

      // First Resize columns to fit content
      AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

      // Calculate total width of all columns
      int totalWidth = 0;
      foreach (ColumnHeader col in Columns) {
        totalWidth += col.Width;
      }

      // Add space for border and scrolls
      totalWidth += SystemInformation.BorderSize.Width * 4;

      // Discover if scrollbar are visible
      int height = 0;
      foreach (ListViewItem item in Items) {
        height += item.Bounds.Height;
        // A vertical scrollbar is assumed once the summed row heights exceed the control height.
        if (height > Height) {
          totalWidth += SystemInformation.VerticalScrollBarWidth;
          break;
        }
      }

      // Resize list to full width
      while (totalWidth < Width) {
        // Example: Width 500 and total 497 over two columns gives +1, +1, +1 (col0, col1, col0),
        // reaching 500.
        foreach (ColumnHeader col in Columns) {
          col.Width += 1;
          totalWidth += 1;
          if (totalWidth >= Width) {
            break;
          }
        }
      }

      // We are done
      EndUpdate();
    }
  }
}
