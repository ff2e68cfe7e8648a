// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Pocket PC soft keyboard. There is no
// soft keyboard here: it keeps the Enabled value and shows nothing.
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : Component
	{
		public bool Enabled { get; set; }
	}
}
