/*
 * Lays out the dialog's controls in code first, and only then fills the registration and version
 * labels, because those labels exist only after InitializeComponent has run. The OK button both
 * closes the dialog with an OK result and answers the Enter key.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using InTheHand.Identity;

namespace SyvoZo
{
	/// <summary>
	/// The server's about box: product, version, and Registered or Demo Version from the licence
	/// check of the saved code and owner.
	/// </summary>
	public class FormAbout : Form
	{
		private Label labelProduct;
		private Label labelVersion;
		private Label labelReg;
		private Button buttonOK;
		private byte[] rpn = new byte[64]; // registration key placeholder

		public FormAbout()
		{
			InitializeComponent();
			if (Registration.Check(rpn, ServerData.Current.RegCode, ServerData.Current.OwnerName))
				labelReg.Text = "Registered";
			else
				labelReg.Text = "Demo Version";
			labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		private void InitializeComponent()
		{
			this.labelProduct = new Label();
			this.labelVersion = new Label();
			this.labelReg = new Label();
			this.buttonOK = new Button();
			this.labelProduct.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold);
			this.labelProduct.Location = new Point(16, 16);
			this.labelProduct.Size = new Size(260, 24);
			this.labelProduct.Text = "SyvoZo - Tortavo Remote server";
			this.labelVersion.Location = new Point(16, 48);
			this.labelVersion.Size = new Size(260, 20);
			this.labelReg.Location = new Point(16, 72);
			this.labelReg.Size = new Size(260, 20);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(200, 104);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			this.AcceptButton = this.buttonOK;
			this.ClientSize = new Size(292, 140);
			this.Controls.AddRange(new Control[] { this.labelProduct, this.labelVersion, this.labelReg, this.buttonOK });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About SyvoZo";
		}
	}
}
