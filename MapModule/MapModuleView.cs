/*
 * Shows a map on a Windows Forms screen for its parent MapModule and turns taps, drags, arrow keys
 * and button presses into calls back on that parent. The constructor reads button images, icons,
 * colours, line widths and interaction settings from the configuration. UpdateStaticContent
 * rebuilds m_mapBitmap, a map-sized bitmap with tiles, grid, route, track and POIs. UpdateView
 * copies that bitmap onto the screen-sized m_screenBitmap at an offset from the parent's screen
 * rectangle, adds the live track segment and the icons, and hands the result to the
 * double-buffered panel. UpdateStaticContent must run before UpdateView for the map to appear, and
 * m_cmpp is re-read from the parent before every unit-to-pixel conversion.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Imaging;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.modules.map
{
	public class MapModuleView : System.Windows.Forms.Form
	{
		#region instance members

		private System.ComponentModel.IContainer components;

		private PanelDoubleBuffering panel1;
		private System.Windows.Forms.Label labelWaiting;
		private PictureBoxPress pictureBox1;
		private PictureBoxPress pictureBox2;
		private PictureBoxPress pictureBox3;
		private PictureBoxPress pictureBox4;
		private PictureBoxPress pictureBox5;
		private PictureBoxPress pictureBox6;
        private PictureBoxPress pictureBox7;


		private MapModule m_parent;
		private de.lorvetor.belvatra.interfaces.IConfiguration m_config;

		private MapIcon m_userIcon;
		/// <summary>
		/// Panel pixel where the last pan gesture started, recorded on MouseDown and compared on
		/// MouseUp.
		/// </summary>
		private int m_start_x;
		private int m_start_y;
		/// <summary>
		/// Minimum movement in pixels, per axis, that turns a tap into a drag.
		/// </summary>
		private int m_dragMinX;
		private int m_dragMinY;
		private float m_track_width;
		private System.Drawing.Color m_track_color;
		private float m_route_width;
		private System.Drawing.Color m_route_color;

		private Bitmap m_mapBitmap;
		private Bitmap m_screenBitmap;
		/// <summary>
		/// Divisor that converts the parent's map and screen rectangle units into pixels.
		/// </summary>
		private double m_cmpp;
		/// <summary>
		/// Last track waypoint drawn into m_mapBitmap; the next track segment starts here.
		/// </summary>
		private Waypoint m_lastPoint;

		/// <summary>
		/// Set when a MouseDown hit a POI, so the following MouseUp does not pan the map.
		/// </summary>
		private bool m_poiSelected;
		private bool m_drawTrack;
		/// <summary>
		/// Number of pixels the map centre moves for each arrow key press.
		/// </summary>
		private int m_keyDelta;

		private bool m_drawRoute;
		/// <summary>
		/// Six precision bitmaps, from index 0 (least precise, 50 and above) to index 5 (2 and
		/// below).
		/// </summary>
		private Bitmap[] m_iconsPrecision;
		private MapIcon m_precisionIcon;
		/// <summary>
		/// Fixed screen position of the precision icon; it is not centred on this point.
		/// </summary>
		private System.Drawing.Point m_precisionIconPosition;

		private bool m_showGrid;
		private float m_grid_width;
		private Color m_grid_color;
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for window support with the Windows Forms Designer. Do not change.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapModuleView));
            this.labelWaiting = new System.Windows.Forms.Label();
            this.pictureBox1 = new PictureBoxPress();
            this.pictureBox2 = new PictureBoxPress();
            this.pictureBox3 = new PictureBoxPress();
            this.pictureBox4 = new PictureBoxPress();
            this.pictureBox5 = new PictureBoxPress();
            this.pictureBox6 = new PictureBoxPress();
            this.pictureBox7 = new PictureBoxPress();
            this.panel1 = new PanelDoubleBuffering();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(210, -1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(30, 28);
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // labelWaiting
            // 
            this.labelWaiting.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelWaiting.Location = new System.Drawing.Point(27, 139);
            this.labelWaiting.Name = "labelWaiting";
            this.labelWaiting.Size = new System.Drawing.Size(186, 36);
            this.labelWaiting.Text = "Waiting for position signal. Please wait.";
            this.labelWaiting.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(174, 292);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(30, 28);
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(210, 292);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(30, 28);
            this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
            // 
            // pictureBox4
            // 
            this.pictureBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
            this.pictureBox4.Location = new System.Drawing.Point(138, 292);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(30, 28);
            this.pictureBox4.Click += new System.EventHandler(this.pictureBox4_Click);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new System.Drawing.Point(174, -1);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(30, 28);
            this.pictureBox5.Click += new System.EventHandler(this.pictureBox5_Click);
            // 
            // pictureBox6
            // 
            this.pictureBox6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
            this.pictureBox6.Location = new System.Drawing.Point(0, 292);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(30, 28);
            this.pictureBox6.Click += new System.EventHandler(this.pictureBox6_Click);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(3, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(59, 59);
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // pictureBox7
            // 
            this.pictureBox7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
            this.pictureBox7.Location = new System.Drawing.Point(36, 292);
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.Size = new System.Drawing.Size(30, 28);
            this.pictureBox7.Click += new System.EventHandler(this.pictureBox7_Click);
            // 
            // MapModuleView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox7);
            this.Controls.Add(this.pictureBox6);
            this.Controls.Add(this.pictureBox5);
            this.Controls.Add(this.pictureBox4);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.labelWaiting);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "MapModuleView";
            this.Text = "MapModuleCommonView";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MapModuleView_KeyDown);
            this.ResumeLayout(false);

		}
		#endregion

		public MapModuleView(MapModule parentModule, de.lorvetor.belvatra.interfaces.IConfiguration config)
		{
			m_poiSelected = false;
			m_parent = parentModule;
			m_lastPoint = null;
			m_config = config;
			// Must run before the button images are assigned, because it creates the picture
			// boxes.
			InitializeComponent();

			pictureBox1.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","exit"));
			pictureBox1.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","exit_pressed"));
			pictureBox1.SetPressed(false);
			pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;

			pictureBox2.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","user_center"));
			pictureBox2.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","user_center_pressed"));
			pictureBox2.SetPressed(false);
			pictureBox2.SizeMode= PictureBoxSizeMode.StretchImage;

			pictureBox3.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","zoom_in"));
			pictureBox3.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","zoom_in_pressed"));
			pictureBox3.SetPressed(false);
			pictureBox3.SizeMode = PictureBoxSizeMode.StretchImage;

			pictureBox4.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","zoom_out"));
			pictureBox4.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","zoom_out_pressed"));
			pictureBox4.SetPressed(false);
			pictureBox4.SizeMode= PictureBoxSizeMode.StretchImage;


			pictureBox5.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","context"));
			pictureBox5.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","context_pressed"));
			pictureBox5.SetPressed(false);
			pictureBox5.SizeMode = PictureBoxSizeMode.StretchImage;

			pictureBox6.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","route"));
			pictureBox6.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","route_pressed"));
			pictureBox6.SetPressed(false);
			pictureBox6.SizeMode = PictureBoxSizeMode.StretchImage;

			pictureBox7.ImageReleased = new Bitmap(m_config.GetValueAsString("buttons","track"));
			pictureBox7.ImagePressed = new Bitmap(m_config.GetValueAsString("buttons","track_pressed"));
			pictureBox7.SetPressed(false);
			pictureBox7.SizeMode = PictureBoxSizeMode.StretchImage;


			m_cmpp = m_parent.GetCMPP();

			// A configured width sets the panel size but keeps the designer location; without it
			// the panel fills the client area from the origin.
			if(m_config.GetValueAsString("display","screenWidth") != null)
			{
				panel1.Width = m_config.GetValueAsInt32("display","screenWidth");
				panel1.Height = m_config.GetValueAsInt32("display","screenHeight");
			}
			else
			{
				System.Drawing.Size csize = ClientSize;
				panel1.Location = new System.Drawing.Point(0,0);
				panel1.Width = csize.Width;
				panel1.Height = csize.Height;		
			}

			// The parent gets the panel size so that its screen rectangle matches the pixels drawn
			// here.
			m_parent.SetScreenRectSize(new System.Drawing.Size(panel1.Width,panel1.Height));

			// Both start panel-sized; UpdateStaticContent later replaces m_mapBitmap with one
			// sized to the whole current map.
			m_mapBitmap = new Bitmap(panel1.Width,panel1.Height);
			m_screenBitmap = new Bitmap(panel1.Width,panel1.Height);

			//icons
			Bitmap iconUser = new Bitmap(m_config.GetValueAsString("icons","user"));
			// The colour at this pixel of the icon becomes the colour key, so every pixel of that
			// colour is left undrawn.
			int transparency_x = m_config.GetValueAsInt32("icons","transparencyPixelX");
			int transparency_y = m_config.GetValueAsInt32("icons","transparencyPixelY");
			m_userIcon = new MapIcon(iconUser,new System.Drawing.Point(transparency_x,transparency_y));
			m_iconsPrecision = new Bitmap[6];
			m_iconsPrecision[0] = new Bitmap(m_config.GetValueAsString("icons","precision_0"));
			m_iconsPrecision[1] = new Bitmap(m_config.GetValueAsString("icons","precision_1"));
			m_iconsPrecision[2] = new Bitmap(m_config.GetValueAsString("icons","precision_2"));
			m_iconsPrecision[3] = new Bitmap(m_config.GetValueAsString("icons","precision_3"));
			m_iconsPrecision[4] = new Bitmap(m_config.GetValueAsString("icons","precision_4"));
			m_iconsPrecision[5] = new Bitmap(m_config.GetValueAsString("icons","precision_5"));
			// Without a configured transparency point, the precision icon is built without one and
			// drawn opaque.
			if(m_config.GetValueAsString("icons","precision_trans_x") != null)
			{
				System.Drawing.Point pointTrans = 
					new System.Drawing.Point(m_config.GetValueAsInt32("icons","precision_trans_x"),
					m_config.GetValueAsInt32("icons","precision_trans_y"));
				// A copy of the first precision bitmap, so the icon does not share the array
				// element.
				m_precisionIcon = new MapIcon(new Bitmap(m_iconsPrecision[0]),pointTrans);
			}
			else
			{
				m_precisionIcon = new MapIcon(new Bitmap(m_iconsPrecision[0]));
			}
			m_precisionIconPosition = new System.Drawing.Point(m_config.GetValueAsInt32("icons","precision_x"),
				m_config.GetValueAsInt32("icons","precision_y"));
		
			//interaction
			m_dragMinX = m_config.GetValueAsInt32("interaction","min_drag_delta_x");
			m_dragMinY = m_config.GetValueAsInt32("interaction","min_drag_delta_y");
		
			//tracking
			if(m_config.GetValueAsInt32("tracking","active") > 0)
			{
				m_drawTrack = true;
			}
			else
			{
				m_drawTrack = false;
			}
			// Unknown or missing colour names fall back to green here and for the route; the grid
			// falls back to black.
			switch(m_config.GetValueAsString("tracking","color"))
			{
				case "red":
					m_track_color = System.Drawing.Color.Red;
					break;
				case "green":
					m_track_color = System.Drawing.Color.Green;
					break;
				case "blue":
					m_track_color = System.Drawing.Color.Blue;
					break;
				case "black":
					m_track_color = System.Drawing.Color.Black;
					break;
				default:
					m_track_color = System.Drawing.Color.Green;
					break;
			}
			m_track_width = (float)m_config.GetValueAsDouble("tracking","width");

			//route
			if(m_config.GetValueAsInt32("route","active") > 0)
			{
				m_drawRoute = true;
			}
			else
			{
				m_drawRoute = false;
			}
			switch(m_config.GetValueAsString("route","color"))
			{
				case "red":
					m_route_color = System.Drawing.Color.Red;
					break;
				case "darkred":
					m_route_color = System.Drawing.Color.DarkRed;
					break;
				case "green":
					m_route_color = System.Drawing.Color.Green;
					break;
				case "blue":
					m_route_color = System.Drawing.Color.Blue;
					break;
				case "black":
					m_route_color = System.Drawing.Color.Black;
					break;
				default:
					m_route_color = System.Drawing.Color.Green;
					break;
			}
			m_route_width = (float)m_config.GetValueAsDouble("route","width");
			
			//grid
			if(m_config.GetValueAsString("grid","active") == "1")
			{
				m_showGrid = true;
			}
			else
			{
				m_showGrid= false;
			}
			switch(m_config.GetValueAsString("grid","color"))
			{
				case "red":
					m_grid_color = System.Drawing.Color.Red;
					break;
				case "green":
					m_grid_color = System.Drawing.Color.Green;
					break;
				case "blue":
					m_grid_color = System.Drawing.Color.Blue;
					break;
				case "black":
					m_grid_color = System.Drawing.Color.Black;
					break;
				default:
					m_grid_color = System.Drawing.Color.Black;
					break;
			}
			m_grid_width = (float)m_config.GetValueAsDouble("grid","width");

			//allow arrow key movement
			m_keyDelta = m_config.GetValueAsInt32("interaction","key_delta");
			// Called after the last configuration read, as SetLanguage also does.
			m_config.ClearDocument();
		}

		public void SetLanguage(string language)
		{
			// The language picks the section, for example "de" reads "translation_de".
			string section = "translation_" + language;
			labelWaiting.Text = m_config.GetValueAsString(section,"label_waiting");
			m_config.ClearDocument();
		}
		
		/// <summary>
		/// Picks one of the six bitmaps by threshold: 60 gives index 0, 30.0 exactly is not above
		/// 30 and gives index 2, and 1.5 gives index 5.
		/// </summary>
		public void UpdatePrecision(double precision)
		{
			Bitmap precisionBitmap = null;
			if(precision >= 50.0)
			{
				precisionBitmap = m_iconsPrecision[0];
			}
			else if(precision >30.0)
			{
				precisionBitmap = m_iconsPrecision[1];
			}
			else if(precision > 10.0)
			{
				precisionBitmap = m_iconsPrecision[2];
			}
			else if(precision > 5.0)
			{
				precisionBitmap = m_iconsPrecision[3];
			}
			else if(precision > 2.0)
			{
				precisionBitmap = m_iconsPrecision[4];
			}
			else
			{
				precisionBitmap = m_iconsPrecision[5];
			}
			if(precisionBitmap != null)
			{
				m_precisionIcon.SetIconBitmap(precisionBitmap);
			}			
		}
		
		public void UpdateView()
		{
			// Composes the screen from scratch each time: clear, map bitmap, live track segment,
			// then icons.
			Graphics screenGraphics = Graphics.FromImage(m_screenBitmap);
			screenGraphics.Clear(BackColor);
			System.Drawing.Rectangle mapRect = m_parent.GetCurrentMap().GetRect();
			System.Drawing.Rectangle screenRectGK = m_parent.GetScreenRectGK();
			m_cmpp = m_parent.GetCMPP();

			//calculate pixel coordinates of the topleft corner of the map with respect to the current screen (1,1)
			int coordX = System.Convert.ToInt32((mapRect.X - screenRectGK.X)/m_cmpp);
			// The rectangles' Bottom values act as their upper edges here, e.g. screen Bottom 3000
			// and map Bottom 2800 with divisor 10 put the map 20 pixels down.
			int coordY = System.Convert.ToInt32((screenRectGK.Bottom - mapRect.Bottom) /m_cmpp);

			//draw map
			screenGraphics.DrawImage(m_mapBitmap,coordX,coordY);

			//draw current track
			if(m_lastPoint!=null && m_parent.TrackingActive() && m_drawTrack)
			{
				System.Drawing.Pen pen_track = new System.Drawing.Pen(m_track_color,m_track_width);
				screenGraphics.DrawLine(pen_track,
					m_lastPoint.GetPixelPoint().X +coordX,
					m_lastPoint.GetPixelPoint().Y + coordY,
					m_parent.GetUserPositionPixel().X,
					m_parent.GetUserPositionPixel().Y);
				pen_track.Dispose();
			}
			screenGraphics.Dispose();

			// Draws onto the same screen bitmap after the map, so the icons lie on top.
			UpdateDynamicContent();
			
			// The panel gets the finished image and Invalidate makes it repaint.
			panel1.DrawImage(m_screenBitmap);
			//double buffering class
			panel1.Invalidate();
		}
		
		public void UpdateStaticContent()
		{
			if(m_parent.GetCurrentMap()!= null)
			{
				//draw static objects
				MapObject[] mapObjects = m_parent.GetCurrentMap().GetMapObjects();
				if(mapObjects != null)
				{
					System.Drawing.Rectangle mapRect = m_parent.GetCurrentMap().GetRect();
					m_cmpp = m_parent.GetCMPP();
					// The bitmap covers the whole map, e.g. a 5000 by 4000 rectangle with divisor
					// 10 gives 500 by 400 pixels.
					int bitmapWidth = System.Convert.ToInt32(mapRect.Width/m_cmpp);
					int bitmapHeight = System.Convert.ToInt32(mapRect.Height/m_cmpp);
					// The old bitmap is released before being replaced, since a new map size may
					// differ.
					m_mapBitmap.Dispose();
					m_mapBitmap = new Bitmap(bitmapWidth, bitmapHeight);
					Graphics mapGraphics = Graphics.FromImage(m_mapBitmap);
					mapGraphics.Clear(BackColor);
					MapObject mo;
					// An exception while drawing an object ends the loop and is ignored, keeping
					// the objects drawn so far.
					try
					{
						for(int i=0;i<mapObjects.Length; i++)
						{
							mo = mapObjects[i];
							mapGraphics.DrawImage(
								mo.GetBitmap(),mo.GetPixelRect().X,
								mo.GetPixelRect().Y);
						}
					}
					catch
					{
					}

					//draw grid  on map!!
					if(m_showGrid)
					{
						// Grid spacing is the pixel width of the first map object; with 100 and a
						// height of 400, horizontal lines fall at 0, 100, 200 and 300.
						int deltaGridLine= mapObjects[0].GetPixelRect().Width;
						int x=0;

						Pen pen_grid = new Pen(m_grid_color,m_grid_width);
						// The variable x here holds row positions for the horizontal lines and is
						// reset for the vertical ones below.
						while(x<m_mapBitmap.Height-1)
						{
							mapGraphics.DrawLine(pen_grid,0,x,m_mapBitmap.Width,x);
							x = x+ deltaGridLine;
						}
						x=0;
						while(x<m_mapBitmap.Width-1)
						{
							mapGraphics.DrawLine(pen_grid,x,0,x,m_mapBitmap.Height);
							x = x+ deltaGridLine;
						}
						pen_grid.Dispose();
					}
					//draw current route
					Track route = m_parent.GetCurrentRoute();
					if(route != null && m_drawRoute)
					{
						Waypoint[] wps = route.GetWaypoints();
						System.Drawing.Pen pen_route = new System.Drawing.Pen(m_route_color,m_route_width);
						// Joins consecutive waypoints, so fewer than two waypoints draw nothing.
						for(int i = 1; i<wps.Length; i++)
						{
							mapGraphics.DrawLine(pen_route,
								wps[i-1].GetPixelPoint().X,
								wps[i-1].GetPixelPoint().Y,
								wps[i].GetPixelPoint().X,
								wps[i].GetPixelPoint().Y);
						}
						pen_route.Dispose();
					}

					//draw current track
					Track track = m_parent.GetCurrentTrack();
					if(track != null && m_drawTrack)
					{
						Waypoint[] wps = track.GetWaypoints();
						System.Drawing.Pen pen_track = new System.Drawing.Pen(m_track_color,m_track_width);
						for(int i = 1; i<wps.Length; i++)
						{
							mapGraphics.DrawLine(pen_track,
								wps[i-1].GetPixelPoint().X,
								wps[i-1].GetPixelPoint().Y,
								wps[i].GetPixelPoint().X,
								wps[i].GetPixelPoint().Y);
						}
						pen_track.Dispose();
						//needed to continue tracking when loading the map again...
						if(wps.Length > 0)
						{
							// Lets AddStaticWaypoint and UpdateView continue from the track's end
							// after the map is rebuilt.
							m_lastPoint = wps[wps.Length-1];
						}
					}		

					//draw pois
					MapPoi[] pois = m_parent.GetStaticObjectManager().GetPois();
					Bitmap poiBitmap;
					Point centerPixel;
					ImageAttributes imageAttributes;
					Rectangle destRect;
					for(int i=0; i< pois.Length; i++)
					{
						poiBitmap = pois[i].GetIcon().GetIconBitmap();
						centerPixel = pois[i].GetPixelPoint();
						// POIs with a colour key are centred on their point; the others are drawn
						// with their top-left corner at it.
						if(pois[i].GetIcon().HasTransparency())
						{
							imageAttributes = new ImageAttributes();
							imageAttributes.SetColorKey(
								poiBitmap.GetPixel(pois[i].GetIcon().GetTransparencyPoint().X,
								pois[i].GetIcon().GetTransparencyPoint().Y),
								poiBitmap.GetPixel(pois[i].GetIcon().GetTransparencyPoint().X,
								pois[i].GetIcon().GetTransparencyPoint().Y));
			
							destRect = new Rectangle(centerPixel.X-poiBitmap.Width/2, 
								centerPixel.Y-poiBitmap.Height/2, 
								poiBitmap.Width, poiBitmap.Height);
				
							mapGraphics.DrawImage(poiBitmap,destRect,0,0,
								poiBitmap.Width,poiBitmap.Height,GraphicsUnit.Pixel,
								imageAttributes);
							imageAttributes.Dispose();
						}
						else
						{
							mapGraphics.DrawImage(poiBitmap,centerPixel.X,centerPixel.Y);
						}
					}
					mapGraphics.Dispose();
				}
			}
		}

		/// <summary>
		/// Draws one new track segment straight into the map bitmap instead of rebuilding it; the
		/// first waypoint is only stored, and nothing changes while tracking or track drawing is
		/// off.
		/// </summary>
		public void AddStaticWaypoint(Waypoint waypoint)
		{
			if(m_parent.TrackingActive() && m_drawTrack)
			{
				if(m_lastPoint != null)
				{
					Graphics mapGraphics = Graphics.FromImage(m_mapBitmap);
					System.Drawing.Pen pen_track = new System.Drawing.Pen(m_track_color,m_track_width);
					mapGraphics.DrawLine(pen_track,
						m_lastPoint.GetPixelPoint().X,
						m_lastPoint.GetPixelPoint().Y,
						waypoint.GetPixelPoint().X,
						waypoint.GetPixelPoint().Y);
					pen_track.Dispose();
					mapGraphics.Dispose();

					m_lastPoint = waypoint;
				}
				else
				{
					m_lastPoint = waypoint;
				}
			}
		}

		/// <summary>
		/// Draws a single POI the same way as the loop in UpdateStaticContent; it appears on the
		/// next UpdateView.
		/// </summary>
		public void AddStaticPoi(MapPoi poi)
		{
			Graphics mapGraphics = Graphics.FromImage(m_mapBitmap);
			Bitmap poiBitmap;
			Point centerPixel;
			ImageAttributes imageAttributes;
			Rectangle destRect;
			poiBitmap = poi.GetIcon().GetIconBitmap();
			centerPixel = poi.GetPixelPoint();
			if(poi.GetIcon().HasTransparency())
			{
				imageAttributes = new ImageAttributes();
				imageAttributes.SetColorKey(
					poiBitmap.GetPixel(poi.GetIcon().GetTransparencyPoint().X,
					poi.GetIcon().GetTransparencyPoint().Y),
					poiBitmap.GetPixel(poi.GetIcon().GetTransparencyPoint().X,
					poi.GetIcon().GetTransparencyPoint().Y));
			
				destRect = new Rectangle(centerPixel.X-poiBitmap.Width/2,
					centerPixel.Y-poiBitmap.Height/2, 						
					poiBitmap.Width, poiBitmap.Height);
				
				mapGraphics.DrawImage(poiBitmap,destRect,0,0,
					poiBitmap.Width,poiBitmap.Height,GraphicsUnit.Pixel,
					imageAttributes);
				imageAttributes.Dispose();
			}
			else
			{
				mapGraphics.DrawImage(poiBitmap,centerPixel.X,centerPixel.Y);
			}
			mapGraphics.Dispose();
		}

		/// <summary>
		/// Draws the user icon at the user's screen position and the precision icon at its fixed
		/// position onto m_screenBitmap; UpdateView supplies the map first.
		/// </summary>
		private void UpdateDynamicContent()
		{
			//draw user icon
			Graphics screenGraphics = Graphics.FromImage(m_screenBitmap);
			Bitmap userBitmap = m_userIcon.GetIconBitmap();
			Point centerPixel = m_parent.GetUserPositionPixel();
			
			if(m_userIcon.HasTransparency())
			{
				Point transparency = m_userIcon.GetTransparencyPoint();
				ImageAttributes imageAttributes = new ImageAttributes();
				imageAttributes.SetColorKey(userBitmap.GetPixel(transparency.X,transparency.Y),userBitmap.GetPixel(transparency.X,transparency.Y));
			
				// Centres the icon on the user's pixel; the opaque branch below places its
				// top-left corner there.
				Rectangle destRect = new Rectangle(centerPixel.X-userBitmap.Width/2, centerPixel.Y-userBitmap.Height/2, userBitmap.Width, userBitmap.Height);
				
				screenGraphics.DrawImage(userBitmap,destRect,0,0,userBitmap.Width,userBitmap.Height,GraphicsUnit.Pixel,imageAttributes);
				imageAttributes.Dispose();
			}
			else
			{
				screenGraphics.DrawImage(userBitmap, centerPixel.X,centerPixel.Y);
			}

			//draw precision
			Bitmap precisionBitmap = m_precisionIcon.GetIconBitmap();
			if(m_precisionIcon.HasTransparency())
			{
				Point transparency = m_precisionIcon.GetTransparencyPoint();
				ImageAttributes imageAttributes = new ImageAttributes();
				imageAttributes.SetColorKey(
					precisionBitmap.GetPixel(transparency.X,transparency.Y),
					precisionBitmap.GetPixel(transparency.X,transparency.Y));
			
				Rectangle destRect = new Rectangle(
					m_precisionIconPosition.X,
					m_precisionIconPosition.Y, 
					precisionBitmap.Width, precisionBitmap.Height);
				
				screenGraphics.DrawImage(precisionBitmap,destRect,0,0,precisionBitmap.Width,precisionBitmap.Height,GraphicsUnit.Pixel,imageAttributes);
				imageAttributes.Dispose();
			}
			else
			{
				screenGraphics.DrawImage(precisionBitmap, 
					m_precisionIconPosition.X,
					m_precisionIconPosition.Y);
			}
			screenGraphics.Dispose();
		}
		
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.Hide();  
		}

		public void ShowPosition(string info, double gkx, double gky)
		{
			//hide waiting label when user position is first updated
			labelWaiting.Visible = false;
		}
        
		/// <summary>
		/// Panel size, which is also the size of the screen bitmap.
		/// </summary>
		public int GetMapWidth()
		{
			return panel1.Width;
		}

		public int GetMapHeight()
		{
			return panel1.Height;
		}

		private void panel1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A tap moves the clicked point to the centre; a drag moves the map with the pointer.
			// Reaching either threshold counts as a drag.
			if(!m_poiSelected)
			{
				int delta_x = System.Math.Abs(e.X - m_start_x);
				int delta_y = System.Math.Abs(e.Y - m_start_y);
				//one click
				if(delta_x < m_dragMinX && delta_y<m_dragMinY)
				{
					// E.g. a 240 by 320 panel tapped at (200, 100) moves the centre by (80, -60).
					int deltaX = e.X - panel1.Width/2;
					int deltaY = e.Y - panel1.Height/2;
					m_parent.MoveMapCenterPositionPixel(deltaX,deltaY);
				}
				//dragging
				else		
				{
					// E.g. dragging from (100, 100) to (150, 120) moves the centre by (-50, -20),
					// opposite to the pointer.
					int deltaX = m_start_x-e.X;
					int deltaY = m_start_y-e.Y;
					m_parent.MoveMapCenterPositionPixel(deltaX,deltaY);
				}
			}
			// Reset so the next gesture starts without a POI selection.
			m_poiSelected = false;
		}

		private void panel1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//search for pois
			MapPoi[] pois = this.GetClickedPois(e.X, e.Y);
			// Every hit POI is reported, and that press does not pan; otherwise the start point is
			// kept and following the user stops.
			if(pois != null)
			{
				for(int i=0; i<pois.Length;i++)
				{
					m_parent.SendSelectedPoiEvent(pois[i]);
				}
				m_poiSelected = true;
			}
			else
			{
				m_start_x = e.X;
				m_start_y = e.Y;
				m_parent.SetFollowUserInCenter(false);
				m_poiSelected = false;
			}
		}

		/// <summary>
		/// Converts the click into map-bitmap pixels and returns the POIs under it, or null rather
		/// than an empty array when none match, which MouseDown relies on.
		/// </summary>
		private MapPoi[] GetClickedPois(int clickX, int clickY)
		{
			System.Drawing.Rectangle mapRect = m_parent.GetCurrentMap().GetRect();
			System.Drawing.Rectangle screenRect = m_parent.GetScreenRectGK();
			m_cmpp = m_parent.GetCMPP();

			//calculate pixel coordinates of the topleft corner of the map with respect to the current screen (1,1)
			int coordX = -1 * System.Convert.ToInt32((mapRect.X - screenRect.X)/m_cmpp) + clickX;
			int coordY = -1 * System.Convert.ToInt32((screenRect.Bottom - mapRect.Bottom) /m_cmpp) + clickY;

			ArrayList clickedPois = new ArrayList();

			MapPoi[] pois = m_parent.GetStaticObjectManager().GetPois();
			for(int i=0; i<pois.Length; i++)
			{
				Rectangle poiRect = pois[i].GetPixelRect();
				// Strict comparisons leave clicks exactly on a POI's edge out.
				if(poiRect.Left < coordX && poiRect.Right > coordX &&
					poiRect.Top < coordY && poiRect.Bottom > coordY)
				{
					//bitmap
					if(pois[i].GetIcon().HasTransparency())
					{
						MapIcon icon = pois[i].GetIcon();
						// A click on a pixel with the key colour lands on a transparent part of
						// the icon and is not a hit.
						if(icon.GetIconBitmap().GetPixel(icon.GetTransparencyPoint().X,icon.GetTransparencyPoint().Y)
							!= icon.GetIconBitmap().GetPixel(coordX - poiRect.X, coordY - poiRect.Y))
						{
							clickedPois.Add(pois[i]);
						}
					}
					else
					{
						clickedPois.Add(pois[i]);
					}
				}
			}
			if(clickedPois.Count>0)
			{
				return (MapPoi[])clickedPois.ToArray(typeof(MapPoi));
			}
			return null;

		}
		#region key events
		/// <summary>
		/// With KeyPreview on, the form gets these keys before its child controls. Arrows move by
		/// m_keyDelta and stop following the user; Return toggles following.
		/// </summary>
		private void MapModuleView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.Up)
			{
				m_parent.SetFollowUserInCenter(false);
                m_parent.MoveMapCenterPositionPixel(0, -1*m_keyDelta);
			}
			if(e.KeyCode == System.Windows.Forms.Keys.Down)
			{
				m_parent.SetFollowUserInCenter(false);
				m_parent.MoveMapCenterPositionPixel(0, m_keyDelta);
			}
			if(e.KeyCode == System.Windows.Forms.Keys.Left)
			{
				m_parent.SetFollowUserInCenter(false);
				m_parent.MoveMapCenterPositionPixel(-1*m_keyDelta, 0);
			}
			if(e.KeyCode == System.Windows.Forms.Keys.Right)
			{
				m_parent.SetFollowUserInCenter(false);
				m_parent.MoveMapCenterPositionPixel(m_keyDelta, 0);
			}
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				m_parent.SetFollowUserInCenter(!m_parent.GetFollowUserInCenter());
			}
		}
		#endregion

		private void pictureBox1_Click(object sender, EventArgs e)
		{
			// Each button shows its pressed image, repaints at once with Refresh, runs its action,
			// then shows its released image again.
			pictureBox1.SetPressed(true);
			pictureBox1.Refresh();
			this.Hide(); 	
			pictureBox1.SetPressed(false);
			pictureBox1.Refresh();
		}

		private void pictureBox2_Click(object sender, EventArgs e)
		{
			pictureBox2.SetPressed(true);
			pictureBox2.Refresh();
			m_parent.SetFollowUserInCenter(!m_parent.GetFollowUserInCenter());
			pictureBox2.SetPressed(false);
			pictureBox2.Refresh();	
		}

		private void pictureBox3_Click(object sender, EventArgs e)
		{
			pictureBox3.SetPressed(true);
			pictureBox3.Refresh();		
			m_parent.ZoomIn();
			pictureBox3.SetPressed(false);
			pictureBox3.Refresh();	
		}

		private void pictureBox4_Click(object sender, EventArgs e)
		{
			pictureBox4.SetPressed(true);
			pictureBox4.Refresh();		
			m_parent.ZoomOut();
			pictureBox4.SetPressed(false);
			pictureBox4.Refresh();	
		}

		private void pictureBox5_Click(object sender, EventArgs e)
		{
			pictureBox5.SetPressed(true);
			pictureBox5.Refresh();

			m_parent.SendShowContextModuleEvent();
			pictureBox5.SetPressed(false);
			pictureBox5.Refresh();
		}



		private void pictureBox7_Click(object sender, EventArgs e)
		{
			pictureBox7.SetPressed(true);
			pictureBox7.Refresh();

			// The track is drawn into the map bitmap, so the map is rebuilt and then shown.
			m_drawTrack = !m_drawTrack;
			UpdateStaticContent();
			UpdateView();
			pictureBox7.SetPressed(false);
			pictureBox7.Refresh();
		}

		private void pictureBox6_Click(object sender, EventArgs e)
		{
			pictureBox6.SetPressed(true);
			pictureBox6.Refresh();

			// The route is drawn into the map bitmap, so the map is rebuilt and then shown.
			m_drawRoute = !m_drawRoute;
			UpdateStaticContent();
			UpdateView();
			pictureBox6.SetPressed(false);
			pictureBox6.Refresh();
		}


	}
}
