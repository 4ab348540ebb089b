using System.Drawing;

namespace de.lorvetor.belvatra.helper
{
	/// <summary>
	/// A point of interest on the map: its id, its position (GK, cm) and its icon
	/// </summary>
	public class MapPoi
	{
		private int m_id;
		private Position3D m_position;
		private MapIcon m_icon;
		private Point m_pixelPoint;

		public MapPoi(int id, Position3D position, MapIcon icon)
		{
			m_id = id;
			m_position = position;
			m_icon = icon;
			// (-1, -1) marks that no pixel position has been set yet.
			m_pixelPoint = new Point(-1, -1);
		}

		#region Getter and Setter
		public int GetId()
		{
			return m_id;
		}

		public Position3D GetPosition()
		{
			return m_position;
		}

		public MapIcon GetIcon()
		{
			return m_icon;
		}

		public void SetPixelPoint(Point pixelPoint)
		{
			m_pixelPoint = pixelPoint;
		}

		public Point GetPixelPoint()
		{
			return m_pixelPoint;
		}
		#endregion

		/// <summary>
		/// Gets the rectangle the icon covers on the map: centered on the pixel point if the icon
		/// has a transparency, else with its top left corner on it
		/// </summary>
		/// <returns>the icon's rectangle in pixels</returns>
		public Rectangle GetPixelRect()
		{
			// Throws if the icon or its bitmap is null.
			Size size = m_icon.GetIconBitmap().Size;
			if(m_icon.HasTransparency())
			{
				// A 16x16 icon at (100, 50) starts at (92, 42); for odd sizes integer division
				// puts the extra pixel right and below.
				return new Rectangle(m_pixelPoint.X - size.Width/2, m_pixelPoint.Y - size.Height/2, size.Width, size.Height);
			}
			return new Rectangle(m_pixelPoint, size);
		}
	}
}
