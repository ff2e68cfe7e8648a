/*
 * Shows the about screen. The constructor fills in the registration status, from checking the code
 * against the key bytes, along with the assembly version and the runtime version. A single
 * checkbox mirrors the shared configuration's debugger flag and saves every change straight back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DraroZa;

namespace TalvaTia
{
	/// <summary>
	/// Summary description for FormAbout.
	/// </summary>
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labelReg;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label labelDotNetVer;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label label2;
	
		/// <summary>
		/// regCode is checked against rpn by InTheHand.Registration.Check, and only the label text
		/// depends on the result.
		/// </summary>
		public FormAbout(string regCode, byte[] rpn)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Only the label text depends on this result.
			if (InTheHand.Registration.Check(rpn, regCode))
				labelReg.Text = "Registered";
			else 
				labelReg.Text = "Demo Version";
			// Replaces the designer text "Version 3.1" with the executing assembly's version.
			this.label3.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

			// Unknown runtimes give an empty name, leaving just the raw version.
			string dotNetVer = Logger.GetDotNetVersion();
			// With runtime 1.0.3316.0 this reads ".NETcf Version: SP2 :1.0.3316.0".
			labelDotNetVer.Text = ".NETcf Version: "  + dotNetVer + " :" + Environment.Version.ToString();
			// InitializeComponent has already attached CheckStateChanged, so a saved flag of true
			// fires the handler here and saves the configuration once.
			checkBox1.Checked = Tortavo.AppConfig.Current.Debugger;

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormAbout));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelReg = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.labelDotNetVer = new System.Windows.Forms.Label();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(48, 6);
			this.label1.Size = new System.Drawing.Size(202, 30);
			this.label1.Text = "TalvaTia ";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(50, 218);
			this.label2.Size = new System.Drawing.Size(190, 38);
			this.label2.Text = "Copyright © 2003 Tortavo Corp, All rights reserved. ";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(4, 0);
			this.pictureBox1.Size = new System.Drawing.Size(28, 152);
			// 
			// labelReg
			// 
			this.labelReg.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.labelReg.Location = new System.Drawing.Point(50, 86);
			this.labelReg.Size = new System.Drawing.Size(212, 38);
			this.labelReg.Text = "Checking...";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(52, 60);
			this.label3.Text = "Version 3.1";
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label4.Location = new System.Drawing.Point(50, 190);
			this.label4.Size = new System.Drawing.Size(156, 20);
			this.label4.Text = "support@vendor.example";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Size = new System.Drawing.Size(34, 326);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Black;
			this.panel2.Location = new System.Drawing.Point(0, 258);
			this.panel2.Size = new System.Drawing.Size(260, 60);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(50, 168);
			this.label5.Size = new System.Drawing.Size(178, 20);
			this.label5.Text = "http://www.vendor.example";
			// 
			// labelDotNetVer
			// 
			this.labelDotNetVer.Location = new System.Drawing.Point(48, 128);
			this.labelDotNetVer.Size = new System.Drawing.Size(206, 36);
			this.labelDotNetVer.Text = ".NETcf version ";
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(48, 34);
			this.checkBox1.Size = new System.Drawing.Size(118, 20);
			this.checkBox1.Text = "Debugger On";
			this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
			// 
			// FormAbout
			// 
			this.ClientSize = new System.Drawing.Size(254, 288);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.labelDotNetVer);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labelReg);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Text = "FormAbout";
		}
		#endregion

		/// <summary>
		/// Each change is saved at once, so the setting persists without any further confirmation.
		/// </summary>
		private void checkBox1_CheckStateChanged(object sender, System.EventArgs e)
		{
			Tortavo.AppConfig.Current.Debugger = checkBox1.Checked;
			Tortavo.AppConfig.Current.Save();
		}


	}
}
