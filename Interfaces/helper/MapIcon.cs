using System.Drawing;

namespace de.lorvetor.belvatra.helper
{
	/// <summary>
	/// An icon drawn on the map, with an optional pixel whose color is drawn transparent
	/// </summary>
	public class MapIcon
	{
		private Bitmap m_bitmap;
		private bool m_hasTransparency;
		/// <summary>
		/// Only meaningful when m_hasTransparency is true.
		/// </summary>
		private Point m_transparencyPoint;

		public MapIcon(Bitmap bitmap)
		{
			m_bitmap = bitmap;
			m_hasTransparency = false;
		}

		/// <summary>
		/// Only this constructor turns transparency on; MapPoi then centers the icon on its pixel
		/// point.
		/// </summary>
		public MapIcon(Bitmap bitmap, Point transparencyPoint)
		{
			m_bitmap = bitmap;
			m_hasTransparency = true;
			m_transparencyPoint = transparencyPoint;
		}

		#region Getter and Setter
		public Bitmap GetIconBitmap()
		{
			return m_bitmap;
		}

		public void SetIconBitmap(Bitmap bitmap)
		{
			m_bitmap = bitmap;
		}

		public bool HasTransparency()
		{
			return m_hasTransparency;
		}

		public Point GetTransparencyPoint()
		{
			return m_transparencyPoint;
		}
		#endregion
	}
}
