/*
 * Four mouse handlers set the hover and pressed flags and invalidate, and OnPaint reads the flags
 * to pick the fill. Because OnPaint never calls the base, the button's Text is not drawn; only the
 * fill and the image appear.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace eQSLMaster
{
	/// <summary>
	/// Flat toolbar button drawn as a filled rectangle with its image centred. The fill takes the
	/// hover colour under the mouse and the mouse-down colour while pressed.
	/// </summary>
	public class ToolbarButton : Button
	{
		private Color hoverColor = Color.LightCyan;
		private Color mouseDownColor = Color.LightSkyBlue;
		private bool isHover;
		private bool isMouseDown;

		[Category("ToolbarButton")]
		public Color HoverColor
		{
			get{ return hoverColor; }
			set{ hoverColor = value; }
		}

		[Category("ToolbarButton")]
		public Color MouseDownColor
		{
			get{ return mouseDownColor; }
			set{ mouseDownColor = value; }
		}

		public ToolbarButton()
		{
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderSize = 0;

			MouseEnter += new System.EventHandler(OnMouseEnter);
			MouseLeave += new System.EventHandler(OnMouseLeave);
			MouseDown += new MouseEventHandler(OnMouseDown);
			MouseUp += new MouseEventHandler(OnMouseUp);
		}

		/// <summary>
		/// Redraws the button after its Image has been replaced.
		/// </summary>
		public void UpdateImage()
		{
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			Color color = BackColor;
			// Pressed wins over hover, and a disabled button ignores both and keeps BackColor.
			if (Enabled && isMouseDown)
			{
				color = mouseDownColor;
			}
			else if (Enabled && isHover)
			{
				color = hoverColor;
			}
			using (Brush brush = new SolidBrush(color))
			{
				pevent.Graphics.FillRectangle(brush, ClientRectangle);
			}
			if (Image != null)
			{
				// Centres the image: a 40-pixel button with a 24-pixel image gives x = 8, and an
				// odd gap of 17 is truncated to 8.
				int x = (Width - Image.Width) / 2;
				int y = (Height - Image.Height) / 2;
				if (Enabled)
				{
					pevent.Graphics.DrawImage(Image, x, y, Image.Width, Image.Height);
				}
				else
				{
					// Draws the image greyed on the fill colour, which here is always BackColor
					// because the flags are ignored when the button is disabled.
					ControlPaint.DrawImageDisabled(pevent.Graphics, Image, x, y, color);
				}
			}
		}

		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			isHover = true;
			Invalidate();
		}

		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			isHover = false;
			Invalidate();
		}

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			// The pressed colour shows even after the pointer leaves, until MouseUp clears this
			// flag.
			isMouseDown = true;
			Invalidate();
		}

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			isMouseDown = false;
			Invalidate();
		}
	}
}
