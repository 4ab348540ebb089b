/*
 * Shows the state of the position module in one maximized 240x320 form and passes the user's
 * choices back to it. Clicks on the two radio buttons and the recording check box call the
 * PositionModule given to the constructor, while the module pushes texts in through the Show and
 * Set methods. The control texts are read per language from the configuration, and the close
 * button only hides the form.
 */
using System;
using System.Windows.Forms;

using de.lorvetor.belvatra.interfaces;

namespace de.lorvetor.belvatra.modules.position
{
	/// <summary>
	/// The view of the position module: last NMEA sentence, details, position and GK position,
	/// the choice of the positioning method and recording on and off.
	/// </summary>
	public class PositionModuleView : System.Windows.Forms.Form
	{
		private PositionModule m_parent;
		private IConfiguration m_config;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.RadioButton radioButtonGPS;
		private System.Windows.Forms.RadioButton radioButtonFile;
		private System.Windows.Forms.CheckBox checkBoxRecording;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.Label labelDetails;
		private System.Windows.Forms.Label labelPosition;
		private System.Windows.Forms.Label labelPositionGK;
		private System.Windows.Forms.Button buttonClose;

		public PositionModuleView(PositionModule parent, IConfiguration config)
		{
			m_parent = parent;
			m_config = config;
			InitializeComponent();
		}

		public void SetLanguage(string language)
		{
			// For language "en" the texts come from section "translation_en". ClearDocument is
			// called only after the last read.
			string section = "translation_" + language;
			labelTitle.Text = m_config.GetValueAsString(section, "label_title");
			radioButtonGPS.Text = m_config.GetValueAsString(section, "radio_gps");
			radioButtonFile.Text = m_config.GetValueAsString(section, "radio_file");
			checkBoxRecording.Text = m_config.GetValueAsString(section, "check_recording");
			buttonClose.Text = m_config.GetValueAsString(section, "button_close");
			m_config.ClearDocument();
		}

		public void SetPositioningMethodChecked(PositioningMethod method)
		{
			// Both buttons are set from the method, so any value other than GPS or File leaves
			// neither checked. Setting Checked directly raises no Click, so the parent is not
			// called back.
			radioButtonGPS.Checked = (method == PositioningMethod.GPS);
			radioButtonFile.Checked = (method == PositioningMethod.File);
		}

		public void SetRecordingChecked(bool recording)
		{
			checkBoxRecording.Checked = recording;
		}

		public bool IsRecordingChecked()
		{
			return checkBoxRecording.Checked;
		}

		public void ShowInfo(String info)
		{
			labelInfo.Text = info;
		}

		public void ShowDetails(GPPosition pos)
		{
			labelDetails.Text = "Time: " + pos.GetHour() + ":" + pos.GetMinute() + ":" + pos.GetSecond()
				+ "\r\nQuality: " + pos.GetQuality() + "  Satellites: " + pos.GetSatellites()
				+ "\r\nPrecision: " + pos.GetPrecision() + "  Speed: " + pos.GetSpeedKmh() + " km/h";
		}

		public void ShowPosition(double x, double y)
		{
			// The doubles are concatenated with the current culture's number format.
			labelPosition.Text = "x: " + x + "\r\ny: " + y;
		}

		public void ShowPositionGK(double x, double y)
		{
			labelPositionGK.Text = "GK x: " + x + "\r\nGK y: " + y;
		}

		private void radioButtonGPS_Click(object sender, EventArgs e)
		{
			m_parent.SelectPositioningMethod(PositioningMethod.GPS);
		}

		private void radioButtonFile_Click(object sender, EventArgs e)
		{
			m_parent.SelectPositioningMethod(PositioningMethod.File);
		}

		private void checkBoxRecording_Click(object sender, EventArgs e)
		{
			// The click has already toggled the box, so Checked holds the new state: checked
			// starts recording, unchecked stops it.
			if (checkBoxRecording.Checked)
			{
				m_parent.StartRecording();
			}
			else
			{
				m_parent.StopRecording();
			}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			this.Hide();
		}

		private void InitializeComponent()
		{
			this.labelTitle = new System.Windows.Forms.Label();
			this.radioButtonGPS = new System.Windows.Forms.RadioButton();
			this.radioButtonFile = new System.Windows.Forms.RadioButton();
			this.checkBoxRecording = new System.Windows.Forms.CheckBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.labelDetails = new System.Windows.Forms.Label();
			this.labelPosition = new System.Windows.Forms.Label();
			this.labelPositionGK = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.labelTitle.Location = new System.Drawing.Point(4, 4);
			this.labelTitle.Size = new System.Drawing.Size(233, 20);
			this.labelTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// radioButtonGPS
			// 
			this.radioButtonGPS.Location = new System.Drawing.Point(4, 28);
			this.radioButtonGPS.Size = new System.Drawing.Size(110, 20);
			this.radioButtonGPS.Click += new System.EventHandler(this.radioButtonGPS_Click);
			// 
			// radioButtonFile
			// 
			this.radioButtonFile.Location = new System.Drawing.Point(120, 28);
			this.radioButtonFile.Size = new System.Drawing.Size(110, 20);
			this.radioButtonFile.Click += new System.EventHandler(this.radioButtonFile_Click);
			// 
			// checkBoxRecording
			// 
			this.checkBoxRecording.Location = new System.Drawing.Point(4, 52);
			this.checkBoxRecording.Size = new System.Drawing.Size(233, 20);
			this.checkBoxRecording.Click += new System.EventHandler(this.checkBoxRecording_Click);
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(4, 76);
			this.labelInfo.Size = new System.Drawing.Size(233, 44);
			// 
			// labelDetails
			// 
			this.labelDetails.Location = new System.Drawing.Point(4, 124);
			this.labelDetails.Size = new System.Drawing.Size(233, 52);
			// 
			// labelPosition
			// 
			this.labelPosition.Location = new System.Drawing.Point(4, 180);
			this.labelPosition.Size = new System.Drawing.Size(233, 36);
			// 
			// labelPositionGK
			// 
			this.labelPositionGK.Location = new System.Drawing.Point(4, 220);
			this.labelPositionGK.Size = new System.Drawing.Size(233, 36);
			// 
			// buttonClose
			// 
			this.buttonClose.BackColor = System.Drawing.Color.GhostWhite;
			this.buttonClose.Location = new System.Drawing.Point(76, 281);
			this.buttonClose.Size = new System.Drawing.Size(88, 24);
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// PositionModuleView
			// 
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.ControlBox = false;
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.labelPositionGK);
			this.Controls.Add(this.labelPosition);
			this.Controls.Add(this.labelDetails);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.checkBoxRecording);
			this.Controls.Add(this.radioButtonFile);
			this.Controls.Add(this.radioButtonGPS);
			this.Controls.Add(this.labelTitle);
			this.Name = "PositionModuleView";
			this.Text = "PositionModuleView";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
	}
}
