using System;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;

namespace TalvaTia
{
	/// <summary>
	/// Drives a progress bar made of two PictureBoxes, where the filler's width follows the
	/// grabber's left edge. Times are in milliseconds.
	/// </summary>
	public class Slider
	{
		#region Data Members
		#region Delegates
		public event EventHandler OnHit;
		public event EventHandler OnTimeChange;
		#endregion

		private System.Windows.Forms.Control _parent;
		private PictureBox _filler = null;
		private PictureBox _Grabber = null;
		protected System.Windows.Forms.Timer m_Timer;
		private bool bGrabberMove = false;
		protected int _initLeft;
		protected double MAX_WIDTH = 0;
		public int curX;
		public int lastX;
		private double grabberOffset = 0;
		private bool firsttime = true;
		private double _length = 0;
	
		private bool hit = false; //denote whether the dialog hit the end

		private double _currentTime = 0;
		#endregion
		public Slider (PictureBox _px, PictureBox Grabber, Control parent)
		{
			_filler = _px;
			_Grabber = Grabber;
			_parent = parent;

			this._initLeft = this._Grabber.Left;
			MAX_WIDTH = 200;
			// The grabber's travel runs from _initLeft up to the parent's width minus 40.
			MAX_WIDTH = parent.Width -40;
			m_Timer = new Timer();
			m_Timer.Interval = 1000;
			m_Timer.Enabled = false;
			m_Timer.Tick += new EventHandler(Animate);
		
		
			this._Grabber.MouseDown += new MouseEventHandler(this._Grabber_MouseDown);
			this._Grabber.MouseMove += new MouseEventHandler(this._Grabber_MouseMove);
			this._Grabber.MouseUp += new MouseEventHandler(this._Grabber_MouseUp);
		}
		//Control Method
		public void StartStop (bool value)
		{
			this.firsttime = value;
			this.m_Timer.Enabled = value;
			this.currentTime = 0;
			this._filler.Width = 0;
			this._Grabber.Left = _initLeft;
		}
		//continue the slider for sleep mode, with parameter currentTime
		public void Continue (double value) 
		{
			// firsttime enables the "currentPosition@0" and "Ending" messages when a drag reaches
			// either end.
			firsttime = true;
			this.currentTime = value;
			// value is in milliseconds, like length. For example, length 200000, value 50000,
			// MAX_WIDTH 200 and _initLeft 10 give 50000/200000*190 = 47.5, which Convert.ToInt16
			// rounds to 48.
			this.grabberOffset = Convert.ToInt16(currentTime/this.length* (MAX_WIDTH - _initLeft));
			this._Grabber.Location = new Point ( _initLeft + Convert.ToInt16(grabberOffset), this._Grabber.Top );
			this._filler.Width = this._Grabber.Left;
			this._filler.Invalidate ();
			this._Grabber.Invalidate ();
			this.m_Timer.Enabled = true;
		}
		public void Pause (bool value)
		{
			this.m_Timer.Enabled = value;
		}
		private void Animate (object sender, EventArgs e)
		{
			// Each tick adds the interval (1000 ms) and raises OnTimeChange.
			this.currentTime  += this.m_Timer.Interval;

			// A length of 0, or a grabber past MAX_WIDTH, stops the timer instead of computing an
			// offset.
			if (this.length >0 && this._Grabber.Left <= MAX_WIDTH)
				this.grabberOffset = Convert.ToInt16(currentTime/this.length* (MAX_WIDTH - _initLeft));
			else
				this.m_Timer.Enabled = false; // stop ticking
		
			this._Grabber.Location = new Point ( _initLeft + Convert.ToInt16(grabberOffset), this._Grabber.Top );
			this._filler.Width = this._Grabber.Left;
			this._filler.Invalidate ();
			this._Grabber.Invalidate ();
		}
		public double length 
		{
			get {return _length;}
			// Set in seconds and stored in milliseconds, so 180 becomes 180000.
			set {_length = value * 1000;}
		}
		public double currentTime
		{
			get {return _currentTime;}
			set 
			{
				_currentTime = value;
				if (OnTimeChange!=null)
					OnTimeChange(_currentTime,new EventArgs());
			}
		}
		private void _Grabber_MouseDown ( object sender, MouseEventArgs e ) 
		{
			if (e.Button == MouseButtons.Left)
			{
				this.bGrabberMove = true;
				this.m_Timer.Enabled = false;
				this.lastX = e.X;
				this.hit = false;
			}
		}
		private void _Grabber_MouseMove ( object sender, MouseEventArgs e )
		{
			string sMsg = "";
			if ( this.bGrabberMove ) 
			{
				if ( this._Grabber.Left <= this.MAX_WIDTH && this._filler.Width >=0 ) 
				{
					this.curX = e.X - this.lastX;
					if ( ( this._Grabber.Left + this.curX ) >= _initLeft )
					{
						this._Grabber.Location = new Point ( this._Grabber.Left + curX, this._Grabber.Top);
						this._filler.Width = this._Grabber.Left;
						this._Grabber.Invalidate ();
						this._filler.Invalidate ();
					}
					else //beginning reached
					{
						hit = true;
						if (this.firsttime)
						{
							sMsg = "Beginning";
							sMsg = "currentPosition@0";
						}
						else
							sMsg = "skipme";
					}
				}
				if ( this._filler.Width >= this.MAX_WIDTH )
				{
					hit = true;
					if ( this.firsttime )
						sMsg = "Ending";
					else
						sMsg = "skipme";
				}
				if (hit && OnHit!=null && sMsg != "skipme") // reached the end
				{
					OnHit(sMsg, new EventArgs());
					// Resets the time, filler and grabber to the start and stops the timer.
					StartStop (false); // readjust to default display when slider hit the end
				}
			}
		}
		private void _Grabber_MouseUp ( object sender, MouseEventArgs e )
		{
			if ( this.bGrabberMove ) 
			{
				this.bGrabberMove = false;//seek
				// For example, _initLeft 10, MAX_WIDTH 200, grabber at 105 and length 180000 give
				// 95/190*180000 = 90000 ms, sent as "currentPosition@90". Writing the field skips
				// OnTimeChange, and no seek is sent after an end was hit.
				this._currentTime = length * (Convert.ToDouble(this._Grabber.Left - _initLeft)/Convert.ToDouble(MAX_WIDTH - _initLeft));
				if (OnHit !=null && hit ==false)
					OnHit("currentPosition@"+this._currentTime/1000,new EventArgs());
			}
		}
	}
}
