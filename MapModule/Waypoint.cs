/*
 * A track point in map coordinates, with a pixel point that starts at (-1,-1) until it is set for
 * drawing. Equality compares only the map point, so two waypoints at the same position are equal
 * even when their pixel points differ.
 */
using System;
using System.Drawing;

namespace de.lorvetor.belvatra.modules.map
{
	public class Waypoint
	{
		private Point m_point;
		private Point m_pixelPoint;
		
		/// <summary>
		/// Constructor of the Waypoint
		/// </summary>
		/// <param name="point"></param>
		public Waypoint(Point point)
		{
			m_point = point;
			m_pixelPoint = new Point(-1,-1);
		}
		
		#region Getter and Setter
		public void SetPoint(Point point)
		{
			m_point = point;
		}
		
		public Point GetPoint()
		{
			return m_point;
		}
		
		public void SetPixelPoint(Point point)
		{
			m_pixelPoint = point;
		}
		
		public Point GetPixelPoint()
		{
			return m_pixelPoint;
		}
	
		#endregion
		
		#region overidden methods for comparison
		public override bool Equals(Object obj)
		{
			Waypoint other = obj as Waypoint;
			if (other == null)
				return false;

			if (m_point.X == other.GetPoint().X)
				if (m_point.Y == other.GetPoint().Y)
					return true;
				
			return false;
		}
		
		public override int GetHashCode()
		{
			// Equal map points always give equal hashes; different points can collide, for example
			// (3,5) and (5,3) both give 6.
			return m_point.X ^ m_point.Y;
		}

		#endregion
	}
}
