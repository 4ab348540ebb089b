/*
 * Shows a maximized disclaimer with optional translated texts. Accept hides the form and calls
 * StartApplication on the parent view, while Decline only hides it.
 */
using System;
using System.Windows.Forms;
using de.lorvetor.belvatra.interfaces;

namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// Shows the disclaimer; accepting it starts the application, declining only closes the dialog.
	/// </summary>
	public class MediatorDisclaimerView : System.Windows.Forms.Form
	{
		private MediatorView m_parent;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		public MediatorDisclaimerView(MediatorView parent, IConfiguration config)
		{
			m_parent = parent;
			InitializeComponent();

			// the texts of the language, if there is one
			if (config.GetValueAsString("general", "language") != null)
			{
				// For language "de" the texts come from section "translation_de". Without a
				// language, the English texts set in InitializeComponent stay.
				string transSectionString = "translation_" + config.GetValueAsString("general", "language");
				label1.Text = config.GetValueAsString(transSectionString, "disclaimer_text");
				button1.Text = config.GetValueAsString(transSectionString, "button_accept");
				button2.Text = config.GetValueAsString(transSectionString, "button_decline");
			}
			// This runs whether or not a language was read.
			config.ClearDocument();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The dialog is hidden before the application starts.
			this.Hide();
			m_parent.StartApplication();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			this.Hide();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(233, 236);
			this.label1.Text = "SmartGuide shows your position, the map and the sights of your route. Its position can be wrong: watch the traffic and your way, not the screen.";
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.GhostWhite;
			this.button1.Location = new System.Drawing.Point(76, 255);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(88, 20);
			this.button1.Text = "Accept";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.GhostWhite;
			this.button2.Location = new System.Drawing.Point(76, 281);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(88, 20);
			this.button2.Text = "Decline";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// MediatorDisclaimerView
			// 
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.ControlBox = false;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Name = "MediatorDisclaimerView";
			this.Text = "Disclaimer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
	}
}
