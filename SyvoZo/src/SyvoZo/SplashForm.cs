/*
 * Shows a given bitmap in a borderless, half-transparent, topmost window centered on screen, with
 * a link that hides the window.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyvoZo
{
    public class SplashForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox m_SplashPictureBox;
        private LinkLabel ll ;
        private LinkLabel linkLabelSite;
        /// <summary>
        /// InitializeComponent must run first so the picture box exists before the image is set;
        /// the client area then takes the picture box's size, replacing the designer's 538 by 318.
        /// </summary>
        public SplashForm(Bitmap splashImage)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Load the splash screen image
            m_SplashPictureBox.Image = splashImage;

            // The size of the form must be the same as the 
            // splash image
            this.ClientSize = m_SplashPictureBox.Size;
        }

        //
        // Clean up any resources being used.
        //
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		///<summary>
		///Required method for Designer support - do not modify
		///the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
		    this.m_SplashPictureBox = new System.Windows.Forms.PictureBox();
		    this.ll = new System.Windows.Forms.LinkLabel();
		    this.linkLabelSite = new System.Windows.Forms.LinkLabel();
		    this.SuspendLayout();
		    // 
		    // m_SplashPictureBox
		    // 
		    this.m_SplashPictureBox.Cursor = System.Windows.Forms.Cursors.AppStarting;
		    this.m_SplashPictureBox.Dock = System.Windows.Forms.DockStyle.Top;
		    this.m_SplashPictureBox.Location = new System.Drawing.Point(0, 0);
		    this.m_SplashPictureBox.Name = "m_SplashPictureBox";
		    this.m_SplashPictureBox.Size = new System.Drawing.Size(112, 80);
		    this.m_SplashPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		    this.m_SplashPictureBox.TabIndex = 0;
		    this.m_SplashPictureBox.TabStop = false;
		    // 
		    // ll
		    // 
		    this.ll.Location = new System.Drawing.Point(0, 0);
		    this.ll.Name = "ll";
		    this.ll.TabIndex = 0;
		    // 
		    // linkLabelSite
		    // 
		    this.linkLabelSite.Location = new System.Drawing.Point(1, 1);
		    this.linkLabelSite.Name = "linkLabelSite";
		    this.linkLabelSite.Size = new System.Drawing.Size(96, 23); 
		    this.linkLabelSite.TabIndex = 14;
		    this.linkLabelSite.TabStop = true;
		    this.linkLabelSite.Text = "mimimize";
		    this.linkLabelSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnMinimize);
		    // 
		    // SplashForm
		    // 
		    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		    this.ClientSize = new System.Drawing.Size(538, 318);
		    this.ControlBox = false;
		    this.Controls.Add(this.linkLabelSite);
		    this.Controls.Add(this.m_SplashPictureBox);
		    this.Cursor = System.Windows.Forms.Cursors.Cross;
		    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		    this.Name = "SplashForm";
		    this.Opacity = 0.5;
		    this.ShowInTaskbar = false;
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		    this.TopMost = true;
		    this.ResumeLayout(false);
		}
		#endregion

  		private void OnMinimize(object sender, LinkLabelLinkClickedEventArgs e)
		{
		    // Hides without closing, so the form is neither closed nor disposed and can be shown
		    // again.
		    this.Hide();
		}
    }
}
