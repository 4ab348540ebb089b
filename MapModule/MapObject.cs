/*
 * Holds one map tile: an id, its bitmap, and its rectangle in map coordinates, plus a pixel
 * rectangle that is set separately for placing it on the panel. Dispose releases the bitmap and
 * sets the id to -1.
 */
using System;
using System.Drawing;

namespace de.lorvetor.belvatra.modules.map
{
	public class MapObject : IDisposable
	{
		private int m_id;
		private Bitmap m_bitmap;
		private Rectangle m_rect;
		/// <summary>
		/// Stays an empty rectangle until SetPixelRect is called.
		/// </summary>
		private Rectangle m_pixelRect;
		
		public MapObject(int id, Bitmap bitmap, Rectangle rect)
		{
			m_id = id;
			m_bitmap = bitmap;
			m_rect = rect;
		}
		
		
		
		public void Dispose()
		{
			m_bitmap.Dispose();
			m_id = -1;
		}
		
		#region Getter and Setter
		public int GetId()
		{
			return m_id;
		}
		
		public Bitmap GetBitmap()
		{
			return m_bitmap;
		}
		
		public Rectangle GetRect()
		{
			return m_rect;
		}
		
		public void SetPixelRect(Rectangle pixelRect)
		{
			m_pixelRect = pixelRect;
		}
		
		public Rectangle GetPixelRect()
		{
			return m_pixelRect;
		}	
		#endregion
	}
}
