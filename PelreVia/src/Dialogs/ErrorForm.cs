using System.Drawing;
using System.Windows.Forms;
namespace Dialogs
{
	/// <summary>
	/// Shows the given error text in a multiline text box.
	/// </summary>
	public class ErrorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel separatorPanel;
		private System.Windows.Forms.TextBox errorTextBox;
		private System.Windows.Forms.Label titleLabel;
		public ErrorForm(string Error)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set after InitializeComponent, because the text box does not exist before that call.
			errorTextBox.Text = Error;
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
			this.separatorPanel = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			this.errorTextBox = new System.Windows.Forms.TextBox();
			// 
			// separatorPanel
			// 
			this.separatorPanel.BackColor = System.Drawing.Color.Black;
			this.separatorPanel.Location = new System.Drawing.Point(2, 28);
			this.separatorPanel.Size = new System.Drawing.Size(240, 1);
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.titleLabel.ForeColor = System.Drawing.Color.Blue;
			this.titleLabel.Location = new System.Drawing.Point(12, 6);
			this.titleLabel.Size = new System.Drawing.Size(194, 22);
			this.titleLabel.Text = "Error Information";
			// 
			// errorTextBox
			// 
			this.errorTextBox.Location = new System.Drawing.Point(8, 42);
			this.errorTextBox.Multiline = true;
			this.errorTextBox.Size = new System.Drawing.Size(226, 222);
			this.errorTextBox.Text = "";
			// 
			// ErrorForm
			// 
			this.Controls.Add(this.errorTextBox);
			this.Controls.Add(this.separatorPanel);
			this.Controls.Add(this.titleLabel);
			this.Text = "FormError";
		}
		#endregion
	}
}
