/*
 * Lets the user choose how music is copied and writes each choice straight into the config object
 * passed in. Encode holds 0 for copying files unchanged, or the trackbar level 1 to 5. TwoPass
 * holds 0 or 1. On Load, handlers are attached around LoadSettings so that filling the controls
 * does not trigger the radio handlers. Save persists the config and returns OK, while Close only
 * closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Dialogs
{
public class EncodingOptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Label qualityLabel;
		private System.Windows.Forms.RadioButton selectQualityRadioButton;
		private System.Windows.Forms.RadioButton noEncodeRadioButton;
		private System.Windows.Forms.Label sizeInfoLabel;
		private System.Windows.Forms.Label smallestSizeLabel;
		private System.Windows.Forms.Label bestQualityLabel;
		private System.Windows.Forms.TrackBar qualityTrackBar;
		private System.Windows.Forms.CheckBox twoPassCheckBox;
		private System.Windows.Forms.Panel separatorPanel;
		private System.Windows.Forms.Label titleLabel;
		private PelreVia.AppConfig config;
	public EncodingOptionsForm(PelreVia.AppConfig appconfig)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			config = appconfig;
			this.Load +=new EventHandler (EncodingOptionsForm_Load);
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
			this.saveButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.qualityLabel = new System.Windows.Forms.Label();
			this.selectQualityRadioButton = new System.Windows.Forms.RadioButton();
			this.noEncodeRadioButton = new System.Windows.Forms.RadioButton();
			this.sizeInfoLabel = new System.Windows.Forms.Label();
			this.smallestSizeLabel = new System.Windows.Forms.Label();
			this.bestQualityLabel = new System.Windows.Forms.Label();
			this.qualityTrackBar = new System.Windows.Forms.TrackBar();
			this.twoPassCheckBox = new System.Windows.Forms.CheckBox();
			this.separatorPanel = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(26, 239);
			this.saveButton.Size = new System.Drawing.Size(72, 23);
			this.saveButton.Text = "Save";
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(120, 239);
			this.closeButton.Size = new System.Drawing.Size(74, 23);
			this.closeButton.Text = "Close";
			// 
			// qualityLabel
			// 
			this.qualityLabel.Location = new System.Drawing.Point(8, 38);
			this.qualityLabel.Size = new System.Drawing.Size(204, 23);
			this.qualityLabel.Text = "Copy music at this quality:";
			// 
			// selectQualityRadioButton
			// 
			this.selectQualityRadioButton.Location = new System.Drawing.Point(10, 92);
			this.selectQualityRadioButton.Size = new System.Drawing.Size(150, 24);
			this.selectQualityRadioButton.Text = "Select quality level";
			// 
			// noEncodeRadioButton
			// 
			this.noEncodeRadioButton.Location = new System.Drawing.Point(10, 62);
			this.noEncodeRadioButton.Size = new System.Drawing.Size(238, 24);
			this.noEncodeRadioButton.Text = "Do Not Encode (copy files  as is)";
			// 
			// sizeInfoLabel
			// 
			this.sizeInfoLabel.Location = new System.Drawing.Point(18, 178);
			this.sizeInfoLabel.Size = new System.Drawing.Size(218, 23);
			// 
			// smallestSizeLabel
			// 
			this.smallestSizeLabel.Location = new System.Drawing.Point(8, 122);
			this.smallestSizeLabel.Size = new System.Drawing.Size(66, 38);
			this.smallestSizeLabel.Text = "Smallest Size";
			// 
			// bestQualityLabel
			// 
			this.bestQualityLabel.Location = new System.Drawing.Point(188, 124);
			this.bestQualityLabel.Size = new System.Drawing.Size(60, 42);
			this.bestQualityLabel.Text = "Best Quality";
			// 
			// qualityTrackBar
			// 
			this.qualityTrackBar.Location = new System.Drawing.Point(76, 118);
			this.qualityTrackBar.Maximum = 5;
			this.qualityTrackBar.Minimum = 1;
			this.qualityTrackBar.Size = new System.Drawing.Size(108, 56);
			this.qualityTrackBar.Value = 1;
			// 
			// twoPassCheckBox
			// 
			this.twoPassCheckBox.Location = new System.Drawing.Point(18, 206);
			this.twoPassCheckBox.Size = new System.Drawing.Size(214, 20);
			this.twoPassCheckBox.Text = "Two-pass encoding";
			// 
			// separatorPanel
			// 
			this.separatorPanel.BackColor = System.Drawing.Color.Black;
			this.separatorPanel.Location = new System.Drawing.Point(0, 28);
			this.separatorPanel.Size = new System.Drawing.Size(240, 1);
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.titleLabel.ForeColor = System.Drawing.Color.Blue;
			this.titleLabel.Location = new System.Drawing.Point(12, 6);
			this.titleLabel.Size = new System.Drawing.Size(194, 22);
			this.titleLabel.Text = "Encoding";
			// 
			// EncodingOptionsForm
			// 
			this.Controls.Add(this.separatorPanel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.twoPassCheckBox);
			this.Controls.Add(this.sizeInfoLabel);
			this.Controls.Add(this.smallestSizeLabel);
			this.Controls.Add(this.bestQualityLabel);
			this.Controls.Add(this.qualityTrackBar);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.qualityLabel);
			this.Controls.Add(this.selectQualityRadioButton);
			this.Controls.Add(this.noEncodeRadioButton);
			this.Text = "Tortavo ToGo";
		}
		#endregion

		private void LoadSettings() 
		{			
			// 0 means no encoding, so the trackbar is parked at 1, its minimum, and disabled,
			// since its range has no 0.
			if (config.Encode == 0)
			{
				noEncodeRadioButton.Checked = true;
				qualityTrackBar.Value = 1;
				SetQualityControlsEnabled(false);
			}
			else
			{
				selectQualityRadioButton.Checked = true;
				// Any other value goes on the trackbar unchanged, so it must lie in the trackbar's
				// 1 to 5 range.
				qualityTrackBar.Value = config.Encode;
				SetQualityControlsEnabled(true);
			}
			// Any nonzero TwoPass value checks the box.
			twoPassCheckBox.Checked = Convert.ToBoolean(config.TwoPass);
		}
		private void noEncodeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			SetQualityControlsEnabled (!noEncodeRadioButton.Checked);
			// This runs on every change of this button, whether checked or unchecked, and always
			// writes 0.
			config.Encode =0;
		}

		private void SetQualityControlsEnabled(bool _status)
		{
			smallestSizeLabel.Enabled = _status;
			bestQualityLabel.Enabled = _status;
			qualityTrackBar.Enabled = _status;
			sizeInfoLabel.Enabled = _status;
			
		}
		private void selectQualityRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			SetQualityControlsEnabled (selectQualityRadioButton.Checked);
			// Picking a quality takes the level already on the trackbar, so a trackbar at 3 stores
			// Encode 3.
			config.Encode = qualityTrackBar.Value;
		}
		/// <summary>
		/// The settings object already holds the edits. Save only calls save and reports OK, and
		/// Close leaves the in-memory edits in place.
		/// </summary>
		private void saveButton_Click(object sender, EventArgs e)
		{
			config.save();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		private void closeButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void EncodingOptionsForm_Load(object sender, EventArgs e)
		{
			// The trackbar handler is attached before LoadSettings so that setting its value from
			// config refreshes the size label. The radio handlers are attached after it, so
			// checking a button while loading writes nothing back.
			qualityTrackBar.ValueChanged+=new EventHandler(qualityTrackBar_ValueChanged);
			LoadSettings();
			noEncodeRadioButton.CheckedChanged +=new EventHandler(noEncodeRadioButton_CheckedChanged);
			selectQualityRadioButton.CheckedChanged +=new EventHandler(selectQualityRadioButton_CheckedChanged);
			closeButton.Click +=new EventHandler(closeButton_Click);
			this.saveButton.Click += new EventHandler(saveButton_Click);
			// Loading may leave the value as it was, so the size label is filled here; no encoding
			// keeps its 0.
			qualityTrackBar_ValueChanged(qualityTrackBar, EventArgs.Empty);
			// The call above stores the trackbar's 1 into Encode, which is why a no-encode config
			// is set back to 0.
			if (noEncodeRadioButton.Checked)
				config.Encode = 0;
			twoPassCheckBox.CheckStateChanged +=new EventHandler(twoPassCheckBox_CheckStateChanged);
			
		}

		private void qualityTrackBar_ValueChanged(object sender, EventArgs e)
		{
			// Each level from 1 to 5 shows an estimated size per CD and a bitrate, and the level
			// itself is then stored as Encode.
			switch (qualityTrackBar.Value)
			{
				case 0:
					sizeInfoLabel.Text = "";
					break;
				case 1:
					sizeInfoLabel.Text = "Uses about 14 MB per CD (32 kps)";
					break;
				case 2:
					sizeInfoLabel.Text = "Uses about 22 MB per CD (48 kps)";
					break;
				case 3:
					sizeInfoLabel.Text = "Uses about 28 MB per CD (64 kps)";
					break;
				case 4:
					sizeInfoLabel.Text = "Uses about 42 MB per CD( 96 kps)";
					break;
                case 5:
					sizeInfoLabel.Text = "Uses about 56 MB per CD( 128 kps)";
					break;
			}
			config.Encode = qualityTrackBar.Value;
		}

		private void twoPassCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			// Stored as 1 when checked and 0 when not.
			config.TwoPass  = Convert.ToInt16 (twoPassCheckBox.Checked);
		}
	}
}
