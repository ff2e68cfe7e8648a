using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaTia
{
	public class ScrollingText : Control
	{
		#region Data Members
		private Color m_BackgroundColor = Color.Black;
		private Color m_FontColor = Color.Silver;
		Font m_MyFont;
		protected Timer m_Timer;
		protected string sScrollText = null;
		private string save_lastletter = "";
		private int fourSpaceCounter = 1;
		#endregion

		public ScrollingText ()
		{
			m_Timer = new Timer();
			m_Timer.Interval = 250;
			m_Timer.Enabled = true;
			m_Timer.Tick += new EventHandler(Animate);
			this.BackColor = Color.Black;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_Timer.Dispose();
			base.Dispose(disposing);
		}
		#region Properties Methods
		public Color FontColor
		{
			set
			{
				m_FontColor = value;
				Invalidate();
			}
			get {return this.m_FontColor;}
		}
		public Color BackgroundColor
		{
			set
			{
				m_BackgroundColor = value;
				Invalidate();
			}
			get {return this.m_BackgroundColor;}
		}
		#endregion
		/// <summary>
		/// Rotates the text one character per tick, every 250 ms. It holds 1 s when a "-" or the
		/// fourth space in a row reaches the front; the four spaces added below give one such pause
		/// per cycle.
		/// </summary>
		private void Animate(Object sender, EventArgs e)
		{
			if (sScrollText == null)
			{
				// The first tick after a text change builds the loop text and holds it for 1 s
				// before scrolling.
				sScrollText = this.Text + "    ";
				m_Timer.Interval = 1000;
				Invalidate();
				return;
			}
			string s;
			s = sScrollText.Substring(0,1);//pull first letter

			if (s==" ")
			{
				if (s.Equals(save_lastletter) && fourSpaceCounter <= 4)//write three spaces
					fourSpaceCounter++;
				else
					fourSpaceCounter = 1;
			}

			if (s=="-" || fourSpaceCounter == 4)
			{
				fourSpaceCounter = 1;
				m_Timer.Interval = 1000;//big pause at the end
			}
			else
				m_Timer.Interval = 250;

			save_lastletter =s;
			sScrollText = sScrollText.Substring(1, sScrollText.Length -1) + sScrollText.Substring(0,1);//bring the frirst letter at the end.
			Invalidate();
		}
		//Control Method
		public void StartStop (bool value)
		{
			this.m_Timer.Enabled = value;
		}
		protected override void OnTextChanged(EventArgs e)
		{
			// Clearing the loop text and calling Animate restarts the scroll from the new text at
			// once.
			sScrollText=null;
			object a = new object();
			Animate(a,e);
			base.OnTextChanged(e);
		}
		protected override void OnPaint(PaintEventArgs pe)
		{
			SolidBrush myBrush = new SolidBrush(FontColor);
			// The size is fixed at 11 points, keeping the control's font family and style.
			m_MyFont = new Font(Font.Name,11, Font.Style);
			pe.Graphics.DrawString(sScrollText,m_MyFont,myBrush,0,0);
			base.OnPaint(pe);
			myBrush.Dispose();
			m_MyFont.Dispose();
		}
	}
}
