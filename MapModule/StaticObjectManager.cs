/*
 * Keeps a list of map POIs with unique ids. ContainsPoi scans the list linearly for an id, and the
 * add methods use it to skip any POI whose id is already stored. RemovePoi removes only the first
 * match it finds.
 */
using System.Collections;

namespace de.lorvetor.belvatra.modules.map
{
	public class StaticObjectManager
	{
		private ArrayList m_pois;
		
		public StaticObjectManager()
		{
			m_pois = new ArrayList();	
		}
		
		public bool ContainsPoi(int id)
		{
			bool result = false;
			
			for (int i=0; i < m_pois.Count; i++)
			{
				if(((helper.MapPoi)m_pois[i]).GetId() == id)
				{
					result = true;
					break;
				}
			}
				
			
			return result;
		}
		
		
		public void AddPoi(helper.MapPoi poi)
		{
			if (!ContainsPoi(poi.GetId()))
				m_pois.Add(poi);
		}
		
		/// <summary>
		/// Each item is checked against the list as it grows, so repeated ids within the same array
		/// are also added only once.
		/// </summary>
		public void AddPois(helper.MapPoi[] pois)
		{
			for (int i=0; i < pois.Length; i++)
			{
				if (!ContainsPoi(pois[i].GetId()))
					m_pois.Add(pois[i]);
			}
		}
		
		public void RemovePoi(int id)
		{
			for (int i=0; i < m_pois.Count; i++)
			{
				if(((helper.MapPoi)m_pois[i]).GetId() == id)
				{
					m_pois.RemoveAt(i);
					break;
				}
			}
		}
		
		public void ClearPois()
		{
			m_pois.Clear();
			m_pois = new ArrayList();
		}
		
		public helper.MapPoi GetPoi(int id)
		{
			
			return null;
		}
		
		public helper.MapPoi[] GetPois()
		{
			// Returns an empty array, not null, when no POIs are stored.
			return (helper.MapPoi[])m_pois.ToArray(typeof(helper.MapPoi));
		}
	}
}
