using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace de.lorvetor.belvatra.modules.map
{
	/// <summary>
	/// Panel mit gepufferter Zeichnung.
	/// </summary>
	public class PanelDoubleBuffering : System.Windows.Forms.Panel
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Gepufferte Grafik zum Zeichnen verwenden
		/// </summary>
		private System.Drawing.Bitmap 	m_bmpOffscreen;
		/// <summary>
		/// Image copied into the offscreen buffer on every paint. Images passed to DrawImage are
		/// never disposed by this panel, neither when replaced nor in Dispose.
		/// </summary>
		private System.Drawing.Bitmap	m_drawImage;
		
		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(m_bmpOffscreen != null)
				{
					m_bmpOffscreen.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		public PanelDoubleBuffering()
		{
			m_bmpOffscreen = null;
			// Starts as a blank bitmap at the panel's size at construction time, so OnPaint has
			// something to draw before DrawImage is called.
			m_drawImage = new Bitmap(this.Width, this.Height);
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// the image to be painted
		/// </summary>
		/// <param name="drawImage">The image object</param>
		public void DrawImage(Bitmap drawImage)
		{
			// Only the reference is stored and no repaint is requested; the caller must invalidate
			// the panel for the new image to appear.
			m_drawImage = drawImage;
		}
		
		/// <summary>
		/// overriden OnPaint method to handle new paintings
		/// </summary>
		/// <param name="pe">the paint event arguments</param>
		protected override void OnPaint( PaintEventArgs pe )
		{
			//Gepuffertes Bitmap erzeugen, falls noetig
			if (m_bmpOffscreen == null || m_bmpOffscreen.Size != this.Size)
			{
				// The buffer is recreated only when the panel size changes. The old bitmap is
				// disposed first so that repeated resizes do not keep GDI bitmaps alive.
				if (m_bmpOffscreen != null)
					m_bmpOffscreen.Dispose();
				m_bmpOffscreen = new Bitmap(this.Width, this.Height);
			}

			//Grafik erzeugen fuer das gepufferte Graphics
			Graphics g = Graphics.FromImage(m_bmpOffscreen);

			//Gepufferte Graphic-Objekt fuer die Zeichnung loeschen
			g.Clear(BackColor);

			//Grafik zeichnen, im Graphics-Objekt vom Buffer-Bitmap
			g.DrawImage(m_drawImage, 0,0, new Rectangle(0,0, m_drawImage.Width, m_drawImage.Height), GraphicsUnit.Pixel);
			// The buffer's Graphics is released before the buffer is copied to the screen. It is
			// created anew on each paint.
			g.Dispose();

			//Grafik zeichnen, auf dem Bildschirm
			pe.Graphics.DrawImage(m_bmpOffscreen, 0, 0);

			//Paint-Methode der Basisklasse aufrufen
			base.OnPaint(pe);
		}
		
		/// <summary>
		/// suppresses the background painting, the whole area is drawn in OnPaint
		/// </summary>
		/// <param name="e">the paint event arguments</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			//background wird nicht mehr gemalt
		}
	}
}
