/*
 * Start window of the mediator. It creates the Mediator, takes its configuration, switches to full
 * screen, and applies an optional splash image and translated texts. It then binds six hardware
 * keys to itself. The first Start click opens the disclaimer view, which may call
 * StartApplication. StartApplication runs the mediator once, and later calls only bring the main
 * module forward. Exit leaves full screen and ends the application.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.helpers;

namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// Zusammenfassung für MediatorView.
	/// </summary>
	public class MediatorView : System.Windows.Forms.Form
	{
		private Mediator m_mediator;		
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		/// <summary>
		/// While true, AppendText and PushText discard their text, because the splash image covers
		/// the message box.
		/// </summary>
		private bool m_splashscreenOn;
		private IConfiguration m_config;
		private Microsoft.WindowsCE.Forms.HardwareButton hwb1;
		private Microsoft.WindowsCE.Forms.HardwareButton hwb2;
		private Microsoft.WindowsCE.Forms.HardwareButton hwb3;
		private Microsoft.WindowsCE.Forms.HardwareButton hwb4;
		private Microsoft.WindowsCE.Forms.HardwareButton hwb5;
		private Microsoft.WindowsCE.Forms.HardwareButton hwb6;
		/// <summary>
		/// Stays false until the first Mediator.Run returns. It decides whether Start opens the
		/// disclaimer or shows the main module.
		/// </summary>
		private bool m_running;
		private System.Windows.Forms.Label label3;
		private FSEngine m_fse;
		private MediatorDisclaimerView m_disclaimerView;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public MediatorView()
		{
			m_running = false;
			// Ruft die Methode auf, um den Mediator zu instanzieren.
			m_mediator = new Mediator(this);
			// Hole Konfiguration
			m_config = m_mediator.GetMediatorConfiguration();
			//
			// Erforderlich für die Unterstützung des Windows Form-Designer
			//
			InitializeComponent();

			m_fse = new FSEngine();
			String scWidth = m_config.GetValueAsString("screen", "width");
			m_fse.DoFullScreen(true);
			// Splashscreen einstellen falls vorhanden
			m_splashscreenOn = false;
			// Any non-null splashscreen value turns the splash on and is used as the bitmap file
			// path. The picture is stretched over the whole client area, and the buttons are
			// raised above it so they stay clickable.
			if(m_config.GetValueAsString ("general", "splashscreen") != null)
			{
				m_splashscreenOn = true;
				pictureBox1.Width = this.ClientSize.Width;
				pictureBox1.Height = this.ClientSize.Height;
				pictureBox1.Image = new Bitmap(m_config.GetValueAsString ("general", "splashscreen"));
				pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
				// bringe Bild nach ganz vorne
				pictureBox1.BringToFront();
				pictureBox1.Visible = true;
				button1.BringToFront();
				button2.BringToFront();
			}
			// Sprache einstellen, falls vorhanden
			if(m_config.GetValueAsString ("general", "language") != null)
			{
				// The value picks a config section, for example "de" reads "translation_de". A
				// missing key there sets that control's text to null.
				SetLanguage (m_config.GetValueAsString ("general", "language"));
			}

			//das HBConfig muss erst nach der InitializeComponents aufgerufen werden, da die Window-Handle, die damit abgeholt wird, erst durch die InitializeComponents erzeugt wird.
			HBConfig();
			
			// Erstelle Disclaimer View
			m_disclaimerView = new MediatorDisclaimerView (this, m_config);
		}
		
		/// <summary>
		/// Binds application keys 1 to 6 to this form. If creating or assigning one throws, a
		/// message is shown and the keys after it stay unassigned.
		/// </summary>
		private void HBConfig()
		{
			try
			{
				hwb1 = new HardwareButton();
				hwb2 = new HardwareButton();
				hwb3 = new HardwareButton();
				hwb4 = new HardwareButton();
				hwb5 = new HardwareButton();
				hwb6 = new HardwareButton();

				hwb1.AssociatedControl = this;
				hwb2.AssociatedControl = this;
				hwb3.AssociatedControl = this;
				hwb4.AssociatedControl = this;	
				hwb5.AssociatedControl = this;
				hwb6.AssociatedControl = this;

				hwb1.HardwareKey = HardwareKeys.ApplicationKey1;
				hwb2.HardwareKey = HardwareKeys.ApplicationKey2;
				hwb3.HardwareKey = HardwareKeys.ApplicationKey3;
				hwb4.HardwareKey = HardwareKeys.ApplicationKey4;
				hwb5.HardwareKey = HardwareKeys.ApplicationKey5;
				hwb6.HardwareKey = HardwareKeys.ApplicationKey6;
			}
			catch(Exception exception)
			{
				MessageBox.Show(exception.Message + " Check if the hardware button is physically available on this device.");
			}
		}

		private void SetLanguage (string language)
		{
			string transSectionString = "translation_" + language;
			label3.Text = m_config.GetValueAsString(transSectionString, "label_loading");
			button1.Text = m_config.GetValueAsString (transSectionString, "button_start");
			button2.Text = m_config.GetValueAsString (transSectionString, "button_exit");
			label2.Text = m_config.GetValueAsString (transSectionString, "label_messages");
		}

		// Ausgabe bei Start des Mediators
		public void AppendText(string text)
		{
			if (!m_splashscreenOn)
			{
				textBox1.Text += text + "\r\n";
			}
		}

		/// <summary>
		/// Prepends, so the newest message appears at the top, unlike AppendText.
		/// </summary>
		public void PushText(string text)
		{
			if (!m_splashscreenOn)
			{
				textBox1.Text = text + "\r\n" + textBox1.Text;
			}
		}
		
		public void Exit()
		{
			Application.Exit();
		}
		
		/// <summary>
		/// Before the first run, the disclaimer decides whether to start. Afterwards,
		/// StartApplication just shows the main module.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			if (!m_running)
			{
				// Zeige Disclaimer-View. Hier wird StartApplication() evtl. aufgerufen
				m_disclaimerView.Show();
			}
			else
			{
				StartApplication();
			}
		}

		public void StartApplication()
		{
			// The buttons are disabled, and Refresh paints the loading label before Run executes
			// on this thread. m_running is set only after Run returns, so if Run throws, the
			// buttons stay disabled and the next click shows the disclaimer again.
			if(!m_running)
			{
				// buttons permanent deaktivieren
				button1.Enabled = false;
				button2.Enabled = false;
				// Starte den Mediator
				label3.BringToFront();
				label3.Visible = true;
				this.Refresh();

				this.BringToFront ();
				this.Focus ();
				// starte Mediator
				m_mediator.Run ();

				m_running = true;
				label3.Visible = false;
				// Buttons wieder aktivieren
				button1.Enabled = true;
				button2.Enabled = true;
			}
			else
			{
				m_mediator.ShowMainModule();
			}
		}
		
		private void button2_Click(object sender, EventArgs e)
		{
			// Full screen is switched off before exiting, reversing the DoFullScreen(true) call
			// made in the constructor.
			m_fse.DoFullScreen(false);
			Exit();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(4, 56);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(233, 167);
            this.textBox1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(4, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(233, 20);
            this.label1.Text = "SmartGuide Mediator";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(233, 20);
            this.label2.Text = "Messages";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 50);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.GhostWhite;
            this.button1.Location = new System.Drawing.Point(76, 255);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(88, 20);
            this.button1.TabIndex = 3;
            this.button1.Text = "Start";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.GhostWhite;
            this.button2.Location = new System.Drawing.Point(76, 281);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(88, 20);
            this.button2.TabIndex = 4;
            this.button2.Text = "Exit";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label3.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(4, 230);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(233, 20);
            this.label3.Text = "Loading. Please wait.";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // MediatorView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.pictureBox1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "MediatorView";
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

		}
		#endregion
	}
}
