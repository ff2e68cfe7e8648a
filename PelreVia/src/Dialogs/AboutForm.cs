/*
 * Builds a small About dialog whose layout is fixed in InitializeComponent, then fills two labels
 * at construction: registration status from InTheHand.Registration.Check on the given bytes and
 * code, and the executing assembly's version. The Close button's handler closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

namespace Dialogs
{
	/// <summary>
	/// Shows product, version and registration information.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.PictureBox logoPictureBox;
		private System.Windows.Forms.Label registrationLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label emailLabel;
		private System.Windows.Forms.Panel sidePanel;
		private System.Windows.Forms.Panel bottomPanel;
		private System.Windows.Forms.Label webLabel;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label copyrightLabel;
        

		public AboutForm(string regCode, byte[] rpn)
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Replaces the designer's "Checking..." placeholder with one of two fixed texts,
			// chosen by the check's result.
			if (InTheHand.Registration.Check(rpn, regCode))
			{
				registrationLabel.Text = "Registered";
			}
			else
			{
				registrationLabel.Text = "Demo Version";
			}
			versionLabel.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{

			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.titleLabel = new System.Windows.Forms.Label();
			this.copyrightLabel = new System.Windows.Forms.Label();
			this.logoPictureBox = new System.Windows.Forms.PictureBox();
			this.registrationLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.emailLabel = new System.Windows.Forms.Label();
			this.sidePanel = new System.Windows.Forms.Panel();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.webLabel = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.titleLabel.Location = new System.Drawing.Point(48, 16);
			this.titleLabel.Size = new System.Drawing.Size(202, 30);
			this.titleLabel.Text = "Tortavo ToGo";
			// 
			// copyrightLabel
			// 
			this.copyrightLabel.Location = new System.Drawing.Point(50, 196);
			this.copyrightLabel.Size = new System.Drawing.Size(190, 38);
			this.copyrightLabel.Text = "Copyright © 2003 Tortavo Corp, All rights reserved. ";
			// 
			// logoPictureBox
			// 
			this.logoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.logoPictureBox.Location = new System.Drawing.Point(4, 0);
			this.logoPictureBox.Size = new System.Drawing.Size(28, 152);
			// 
			// registrationLabel
			// 
			this.registrationLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.registrationLabel.Location = new System.Drawing.Point(50, 88);
			this.registrationLabel.Size = new System.Drawing.Size(212, 38);
			this.registrationLabel.Text = "Checking...";
			// 
			// versionLabel
			// 
			this.versionLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.versionLabel.Location = new System.Drawing.Point(52, 56);
			this.versionLabel.Text = "Version 1.0";
			// 
			// emailLabel
			// 
			this.emailLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.emailLabel.Location = new System.Drawing.Point(50, 168);
			this.emailLabel.Size = new System.Drawing.Size(156, 20);
			this.emailLabel.Text = "support@vendor.example";
			// 
			// sidePanel
			// 
			this.sidePanel.BackColor = System.Drawing.Color.Black;
			this.sidePanel.Controls.Add(this.logoPictureBox);
			this.sidePanel.Size = new System.Drawing.Size(34, 326);
			// 
			// bottomPanel
			// 
			this.bottomPanel.BackColor = System.Drawing.Color.Black;
			this.bottomPanel.Location = new System.Drawing.Point(0, 258);
			this.bottomPanel.Size = new System.Drawing.Size(260, 60);
			// 
			// webLabel
			// 
			this.webLabel.Location = new System.Drawing.Point(50, 148);
			this.webLabel.Size = new System.Drawing.Size(178, 20);
			this.webLabel.Text = "http://www.vendor.example";
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(170, 236);
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// AboutForm
			// 
			this.ClientSize = new System.Drawing.Size(254, 288);
			this.Controls.Add(this.webLabel);
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.sidePanel);
			this.Controls.Add(this.emailLabel);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.registrationLabel);
			this.Controls.Add(this.copyrightLabel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.btnClose);
			this.Text = "About ";

		}
		#endregion

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
