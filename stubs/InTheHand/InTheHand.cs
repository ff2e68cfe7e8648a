// Stand-in for the InTheHand libraries of the Pocket PC (registration check, registration dialog,
// device owner). The licence checks stay in force: no key is made here, so Check refuses every
// key, and nothing in this file can make it pass.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace InTheHand
{
	public static class Registration
	{
		public static bool Check(byte[] productKey, string regCode)
		{
			return false;
		}
	}
}

namespace InTheHand.Identity
{
	public static class Registration
	{
		public static bool Check(byte[] productKey, string regCode, string ownerName)
		{
			return false;
		}
	}
}

namespace InTheHand.WindowsCE
{
	/// <summary>The device owner's name; on this machine the current user's name.</summary>
	public class Owner
	{
		public string Name
		{
			get { return Environment.UserName; }
		}
	}
}

namespace InTheHand.Windows.Forms
{
	/// <summary>A dialog where the user types a registration key and presses OK.</summary>
	public class RegistrationForm : Form
	{
		private readonly byte[] productKey;
		private readonly TextBox keyBox = new TextBox();

		public RegistrationForm(byte[] productKey)
		{
			this.productKey = productKey;
			Text = "Registration";
			ClientSize = new Size(240, 100);
			var label = new Label { Text = "Registration key:", Location = new Point(8, 8), Size = new Size(224, 20) };
			keyBox.Location = new Point(8, 30);
			keyBox.Size = new Size(224, 20);
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(76, 64) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(156, 64) };
			Controls.AddRange(new Control[] { label, keyBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string Key
		{
			get { return keyBox.Text; }
			set { keyBox.Text = value; }
		}

		public bool IsRegistered
		{
			get { return Registration.Check(productKey, Key); }
		}
	}
}
