using System;
using System.Collections;

namespace de.lorvetor.belvatra.modules.map
{
	/// <summary>
	/// Ordered list of waypoints with the newest last. A maximum of -1 (the default) means
	/// unlimited, and a radius of 0 accepts any point that is not an exact repeat of the last one.
	/// </summary>
	public class Track
	{
		private ArrayList m_waypoints;
		private int m_max_points;
		private double m_min_difference_radius;	
		
		public Track()
		{
			m_waypoints = new ArrayList();
			m_max_points = -1;
			m_min_difference_radius = 0;
		}

		/// <summary>
		/// Sets the maximum number of waypoints.
		/// </summary>
		/// <param name="maxPoints">Maximum value for the track. Set it to -1 if you like to have unlimited way points.</param>
		public void SetMaxWaypoints(int maxPoints)
		{
			m_max_points = maxPoints;
		}

		/// <summary>
		/// Sets the minimum distance for changing to waypoints. New points are only stored in case
		/// their distance to the last waypoint is greater than minDiff.
		/// </summary>
		/// <param name="minDiff">Minimum required distance for accepting new waypoints</param>
		public void SetMinDifferenceRadius(double minDiff)
		{
			m_min_difference_radius = minDiff;
		}
		
		/// <summary>
		/// Removes all waypoints from the track.
		/// </summary>
		public void Clear()
		{
			m_waypoints.Clear();
			m_waypoints = new ArrayList();
		}
	
		/// <summary>
		/// Adds a new waypoint to the track. Before adding it the minimum distance is checked.
		/// Waypoints not farther than the minimum distance from the last waypoint are ignored.
		/// Adding a new waypoint can result in removing one or more older waypoints after the maximum of waypoints is reached.
		/// </summary>
		/// <param name="newPoint">Waypoint to be added </param>
		public bool AddWaypoint(Waypoint newPoint)
		{
			bool result = false;
			// The first point is accepted regardless of radius or maximum.
			if (m_waypoints.Count > 0)
			{
				//Check the distance to the last waypoint
				double m_dx = System.Math.Pow(((Waypoint)m_waypoints[m_waypoints.Count -1]).GetPoint().X - newPoint.GetPoint().X, 2);
				double m_dy = System.Math.Pow(((Waypoint)m_waypoints[m_waypoints.Count -1]).GetPoint().Y - newPoint.GetPoint().Y, 2);
				
				
				// Euclidean distance in the waypoints' own X/Y units. The test is strictly
				// greater, so a point exactly at the radius is rejected.
				double distance = System.Math.Sqrt((m_dx+m_dy));
				if(distance > m_min_difference_radius)
				{
					//Check wether the maximum number of trackings is reached or not
					//         (only the last m_max_points have to be stored - the others are deleted, if there are any
					if (m_max_points >= 0 && m_waypoints.Count >= m_max_points)
					{
						// Trims from the front so that the new point fits. With max 5 and 5
						// stored, min(5, 5+1-5) = 1 oldest point is removed. If max is lowered to
						// 3 with 5 stored, 3 are removed and 2 kept. With max 0 all are removed,
						// and the new point is still added.
						m_waypoints.RemoveRange(0, System.Math.Min(m_waypoints.Count, m_waypoints.Count + 1 - m_max_points));
					} 
					//Everything is ok, so add the new waypoint
					m_waypoints.Add(newPoint);
					
					result = true;
				}
			
			} 
			else 
			{
				//No waypoints in table at the moment - so just add it
				m_waypoints.Add(newPoint);			
				result = true;
			}
			
			// False only when the point was too close to the last waypoint.
			return result;
		}
		
		public Waypoint[] GetWaypoints()
		{
			// Returns a new array, so changing it does not alter the track.
			return (Waypoint[])m_waypoints.ToArray(typeof(Waypoint));
		}
		
		public Waypoint GetLastWaypoint()
		{
			if (m_waypoints.Count > 0)
				return (Waypoint) m_waypoints[m_waypoints.Count -1];
			else
				return null;
		}
	}
}
