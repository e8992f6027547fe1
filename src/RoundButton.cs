/*
 * A flat, borderless button that paints itself as a filled rectangle with centred text. OnPaint
 * picks the fill from the current state, and the mouse enter and leave handlers set the hover flag
 * it reads. Setting Active and a change of the parent's background colour only trigger a repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace eQSLMaster
{
	public class RoundButton : Button
	{
		private Color borderColor = Color.PowderBlue;
		private Color activeColor = Color.LightSkyBlue;
		private Color hoverColor = Color.LightSkyBlue;
		private int borderRadius;
		private bool isActive;
		private bool isHover;

		[Category("RoundButton")]
		public Color ActiveColor
		{
			get{ return activeColor; }
			set{ activeColor = value; }
		}

		[Category("RoundButton")]
		public Color HoverColor
		{
			get{ return hoverColor; }
			set{ hoverColor = value; }
		}

		[Category("RoundButton")]
		public Color TextColor
		{
			get{ return ForeColor; }
			set{ ForeColor = value; }
		}

		[Category("RoundButton")]
		public bool Active
		{
			get{ return isActive; }
			set{ isActive = value; Invalidate(); }
		}

		public RoundButton()
		{
            // Flat style with zero border size keeps the base button from drawing its own border
            // around the area OnPaint fills.
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Size = new System.Drawing.Size(150, 40);
			ActiveColor = Color.LightSkyBlue;
			ForeColor = Color.Black;
			BackColor = Color.PowderBlue;
			HoverColor = Color.LightSkyBlue;
			Active = false;

			Resize += new System.EventHandler(OnResize);
			MouseEnter += new System.EventHandler(OnMouseEnter);
			MouseLeave += new System.EventHandler(OnMouseLeave);
		}

        /// <summary>
        /// Draws over whatever base.OnPaint produced: the fill covers the whole client rectangle,
        /// then the text is centred both ways. Example: enabled and hovered gives hoverColor, while
        /// disabled gives activeColor even when hovered, since the Enabled check comes first.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            Rectangle bounds = ClientRectangle;
            Color color = BackColor;

            // disabled buttons are painted in the active color
            if (!Enabled)
            {
                color = activeColor;
            }
            else if (isHover)
            {
                color = hoverColor;
            }
            pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Brush foreBrush = new SolidBrush(this.ForeColor);
            Brush brush = new SolidBrush(color);
            pevent.Graphics.FillRectangle(brush, bounds);
            float fontHeight = this.Font.GetHeight(pevent.Graphics);
            StringFormat foramt = new StringFormat();
            foramt.LineAlignment = StringAlignment.Center;
            foramt.Alignment = StringAlignment.Center; 
            pevent.Graphics.DrawString(Text, this.Font, foreBrush, bounds, foramt);
            // Brushes and the format are created on every paint, so they are disposed here after
            // drawing.
            foreBrush.Dispose();
            brush.Dispose();
            foramt.Dispose();
        }

        protected override void OnHandleCreated(System.EventArgs e)
		{
			base.OnHandleCreated (e);
			// Repaints the button whenever its container's background colour changes; Parent must
			// already be set when the handle is created.
			this.Parent.BackColorChanged += new System.EventHandler(this.Container_BackColorChanged);
		}

		private void Container_BackColorChanged(object sender, System.EventArgs e)
		{
			Invalidate();
		}

		private void OnResize(object sender, System.EventArgs e)
		{
			// Keeps borderRadius no larger than the height, so a radius of 50 becomes 40 after
			// resizing to a height of 40.
			if(borderRadius > Height)
				borderRadius = Height;
		}

		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			isHover = true;
		}
	
		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			isHover = false;
		}
	}
}
