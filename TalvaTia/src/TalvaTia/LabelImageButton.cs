/*
 * Draws a clickable label: text, an optional image on the left, and an up or down image after the
 * text that shows the Pressed state. Mouse down and mouse up change Pressed according to the mode.
 * The Pressed setter repaints at once. OnPaint builds its drawing objects fresh on each paint,
 * lays the parts out left to right from the measured text width, then raises labelPaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace TalvaTia
{
	public class LabelImageButton : System.Windows.Forms.Control
	{
		public enum ButtonType
		{
			Button,
			ToggleButton
		}
		
		/// <summary>
		/// Button holds Pressed only while the mouse is down; ToggleButton flips it on each press.
		/// </summary>
		private ButtonType mode = ButtonType.Button;
		private System.Drawing.Image imageButtonUp = null;
		private System.Drawing.Image imageButtonDown = null;
		/// <summary>
		/// When set, the text and the state image shift right by this image's width plus 2 pixels.
		/// </summary>
		private System.Drawing.Image imageASX = null;
		private bool pressed = false;
		private BorderStyle borderStyle = BorderStyle.None;
		/// <summary>
		/// These font settings build a new Font on each paint; changing them does not trigger a
		/// repaint.
		/// </summary>
		private string fontName = "Tahoma";
		private int fontSize = 10;
		private FontStyle fontStyle = FontStyle.Bold;
		
		public event System.EventHandler labelClick;
		public event System.Windows.Forms.PaintEventHandler labelPaint;
		
		public LabelImageButton()
		{
			this.BackColor = Color.LightGray;
			this.ForeColor = Color.Black;			
		}
		
		public System.Windows.Forms.BorderStyle BorderStyle
		{
			get{ return this.borderStyle; }
			set{ this.borderStyle = value; }
		}
		
		public string FontName
		{
			get{ return this.fontName; }
			set{ this.fontName = value; }
		}
		public int FontSize
		{
			get{ return this.fontSize; }
			set{ this.fontSize = value; }
		}
		public FontStyle FontStyle
		{
			get{ return this.fontStyle; }
			set{ this.fontStyle = value; }
		}
		
		public Image ImageButtonUp
		{
			get { return this.imageButtonUp; }
			set { this.imageButtonUp = value; }
		}
		public Image ImageASX
		{
			get { return this.imageASX; }
			set { this.imageASX = value; }
		}
		public Image ImageButtonDown
		{
			get { return this.imageButtonDown; }
			set { this.imageButtonDown = value; }
		}
		/// <summary>
		/// Refresh redraws right away on every assignment, even when the value is unchanged.
		/// </summary>
		public bool Pressed
		{
			get { return pressed; }
			set 
			{ 
				this.pressed = value; 
				this.Refresh();				
			}
		}	
		/// <summary>
		/// The state is updated before the base call, so MouseDown handlers see the new value.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs me)
		{	
			if (this.mode == ButtonType.ToggleButton)
				this.Pressed = !this.Pressed;	
			if (this.mode == ButtonType.Button)
				this.Pressed = true;											
			base.OnMouseDown(me);
		}	
		protected override void OnMouseUp(MouseEventArgs me)
		{				
			if (this.mode == ButtonType.Button)
				this.Pressed = false;							
			base.OnMouseUp(me);
		}

		/// <summary>
		/// Text appears only through OnPaint, so a change must invalidate to show.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			this.Invalidate();
			base.OnTextChanged (e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics grfx = pe.Graphics;
			Pen penBlack = new Pen(Color.Black);
			SolidBrush txtBrushPen = new SolidBrush(this.ForeColor);
			Font lblFont = new Font(this.fontName, this.fontSize, this.fontStyle);
			
			
			// Width - 1 and Height - 1 keep the frame's right and bottom edges inside the control.
			if (BorderStyle == BorderStyle.FixedSingle)
				grfx.DrawRectangle(penBlack, 0,0,this.Width - 1, this.Height - 1);
			else if (BorderStyle == BorderStyle.Fixed3D)
				grfx.DrawRectangle(penBlack, 0,0,this.Width - 1, this.Height - 1);
			
			// Example: with a 16 px left image and text 40.4 px wide, the state image lands at x =
			// 40 + 2 + 16 = 58.
			SizeF fs = grfx.MeasureString(this.Text, lblFont);			
			if (this.imageASX != null)
			{
				grfx.DrawImage(imageASX,0,2);
				grfx.DrawString(this.Text, lblFont, txtBrushPen, this.imageASX.Width + 2, (this.Height - fs.Height) / 2);				
				// The state image is drawn only when both the up and the down image are set.
				if ((this.imageButtonDown != null) && (this.imageButtonUp != null))
				{
					if (Pressed)
						grfx.DrawImage(imageButtonDown,System.Convert.ToInt16(fs.Width) + 2 + imageASX.Width,2);
					else
						grfx.DrawImage(imageButtonUp,System.Convert.ToInt16(fs.Width) + 2 + imageASX.Width,2);
				}					
			}
			else
			{
				grfx.DrawString(this.Text, lblFont, txtBrushPen, 0, (this.Height - fs.Height) / 2);
				if ((this.imageButtonDown != null) && (this.imageButtonUp != null))
				{
					if (Pressed)
						grfx.DrawImage(imageButtonDown,System.Convert.ToInt16(fs.Width) + 2,2);
					else
						grfx.DrawImage(imageButtonUp,System.Convert.ToInt16(fs.Width) + 2,2);
				}					
			}
			penBlack.Dispose();
			txtBrushPen.Dispose();
			lblFont.Dispose();
			// Handlers run after the control's own drawing, so anything they draw appears on top.
			if(labelPaint != null)
				labelPaint(this, pe);
			base.OnPaint(pe);
		}

		/// <summary>
		/// labelClick fires before the standard Click event raised by the base call.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if(labelClick != null)
				labelClick(this, e);		
			base.OnClick (e);
		}
	}
}
