/*
 * Carries what a handler needs to draw one list item: the drawing surface, font, bounds, index,
 * state and colors. A painter reads these and calls FillBackground or FillWithColor, then
 * optionally DrawFocusRectangle. The helpers draw straight onto the supplied Graphics, which this
 * class never disposes.
 */
using System;
using System.Drawing;

namespace Dialogs
{
    public class ItemPaintEventArgs : EventArgs
    {
        private Color backColor;

        private Color foreColor;

        private Font font;

        private int index;

        private Graphics graphics;

        private Rectangle rect;

        private ItemState state;

        public ItemPaintEventArgs(Graphics graphics, Font font, Rectangle rect, int index, ItemState state, Color foreColor, Color backColor)
        {
            this.graphics = graphics;
            this.font = font;
            this.rect = rect;
            this.index = index;
            this.state = state;
            this.foreColor = foreColor;
            this.backColor = backColor;
        }

        /// <summary>
        /// Without explicit colors, the item falls back to system control text on window
        /// background.
        /// </summary>
        public ItemPaintEventArgs(Graphics graphics, Font font, Rectangle rect, int index, ItemState state)
        {
            this.graphics = graphics;
            this.font = font;
            this.rect = rect;
            this.index = index;
            this.state = state;
            this.foreColor = SystemColors.ControlText;
            this.backColor = SystemColors.Window;
        }
		public Rectangle Bounds
		{
            get
            {
                return rect;
            }
		}
		
        public virtual void FillBackground()
        {
            Brush brush1 = null;
            if (state == ItemState.Selected)
            {
				brush1 = new SolidBrush(SystemColors.Highlight);
            }
            else
            {
                brush1 = new SolidBrush(backColor);
            }
            // The fill starts one pixel right and one pixel down with one pixel less height, so
            // the top row and left column of the item stay unpainted. For example, bounds
            // (10,20,100,30) give a fill of (11,21,100,29).
            Rectangle rectangle1 = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
            rectangle1.Y = rectangle1.Y + 1;
            graphics.FillRectangle(brush1, rectangle1);
            // Each call creates its own brush and releases its native handle here.
            brush1.Dispose();
        }

        /// <summary>
        /// Uses the same geometry as FillBackground but ignores the state, so a selected item gets
        /// the given color too.
        /// </summary>
        public virtual void FillWithColor(Color c)
        {
            Brush brush1 = new SolidBrush(c);
            Rectangle rectangle1 = new Rectangle(rect.X + 1, rect.Y, rect.Width, rect.Height - 1);
            rectangle1.Y = rectangle1.Y + 1;
            graphics.FillRectangle(brush1, rectangle1);
            brush1.Dispose();
        }

        public virtual void DrawFocusRectangle()
        {
            // The width shrinks by one, then Inflate(-1, 0) moves X in by one and shrinks the
            // width by two more. For example, bounds (10,20,100,30) become (11,20,97,30) before
            // the outline is drawn.
            Rectangle rectangle1 = rect;
            rectangle1.Width = rectangle1.Width - 1;
            rectangle1.Inflate(-1, 0);
            using (Pen pen1 = new Pen(SystemColors.Highlight))
                graphics.DrawRectangle(pen1, rectangle1);
        }

        public ItemState State
        {
            get
            {
                return state;
            }
        }

        public Graphics Graphics
        {
            get
            {
                return graphics;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public Font Font
        {
            get
            {
                return font;
            }
        }

        public Color BackColor
        {
            get
            {
                return backColor;
            }
        }

        public Color ForeColor
        {
            get
            {
                return foreColor;
            }
        }
    }
}
