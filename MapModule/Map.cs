/*
 * Holds the map tiles returned for one query and a bounding rectangle that grows to enclose every
 * added tile. The first tile sets the rectangle, and each later tile widens it on any side it
 * sticks out. Clear and Dispose both dispose every tile's bitmap; Clear leaves an empty, usable
 * map, while Dispose sets the list to null. PrintMap writes the bounding rectangle and each tile's
 * id and rectangle to a Log.
 */
using System;
using System.Drawing;
using System.Collections;

using de.lorvetor.belvatra.interfaces;
namespace de.lorvetor.belvatra.modules.map
{
	public class Map : IDisposable
	{
		private Rectangle		m_rect;
		
		private ArrayList 		m_mapObjects;
		
		public Map()
		{
			m_mapObjects 	= new ArrayList();
			m_rect			= new Rectangle();
		}
		
		public void Clear()
		{
			for(int i=0; i<m_mapObjects.Count; i++)
			{
				((MapObject) m_mapObjects[i]).Dispose();
			}
			m_mapObjects.Clear();
			
			m_mapObjects 	= new ArrayList();
			m_rect			= new Rectangle();
		}
		
		public void Dispose() 
		{
			for(int i=0; i<m_mapObjects.Count; i++)
			{
				((MapObject) m_mapObjects[i]).Dispose();
			}
			m_mapObjects.Clear();
			
			m_mapObjects	= null;
		}
		
		public void AddMapObject(MapObject newObject)
		{
			Rectangle tmpRect = newObject.GetRect();
			
			// On an empty map the rectangle is replaced by the tile's own, so the default
			// (0,0,0,0) is never part of the union.
			if (m_mapObjects.Count == 0)
			{
				m_rect			= tmpRect;
			}
			
			//adding the new map-object to the map
			m_mapObjects.Add(newObject);
			
			//calculating the greatest of all rectangles
			//for the calculation of the corresponding position on the panel
			if (m_rect.Top > tmpRect.Top)
			{
				// Top is moved before Bottom is checked, and Left before Right, because Bottom and
				// Right are derived from the already updated Y and X. Example: rect (0,0,10,10)
				// plus tile (-5,2,4,20) gives Height 22 from Bottom 22-0, Width 15 with X -5, so
				// the result is (-5,0,15,22).
				m_rect.Height += m_rect.Y - tmpRect.Y;
				m_rect.Y = tmpRect.Y;
			}
				
			if (m_rect.Bottom < tmpRect.Bottom)
			{
				m_rect.Height = tmpRect.Bottom - m_rect.Y;
			}

			if (m_rect.Left > tmpRect.Left)
			{
				m_rect.Width += m_rect.X - tmpRect.X;
				m_rect.X = tmpRect.X;
			}			
				
			if (m_rect.Right < tmpRect.Right)
			{
				m_rect.Width = tmpRect.Right - m_rect.X;
			}
		}
		
		public Rectangle GetRect()
		{
			return m_rect;
		}
		
		public MapObject[] GetMapObjects()
		{
			// Returns null rather than an empty array when there are no tiles, so callers must
			// check for null.
			if (m_mapObjects.Count > 0)
				return (MapObject[])m_mapObjects.ToArray(typeof(MapObject));
			else
				return null;
		}
		
		public void PrintMap(Log log)
		{
			log.Out("===========================================");
			log.Out("Printing Map ...");
			//write map size information
			log.Out("  --> Map Rect:");
			log.Out("   |----> X            " + m_rect.X);
			log.Out("   |----> Y            " + m_rect.Y);
			log.Out("   |----> Width        " + m_rect.Width);
			log.Out("   |----> Height       " + m_rect.Height);
			log.Out("   |----> Left         " + m_rect.Left);
			log.Out("   |----> Right        " + m_rect.Right);
			log.Out("   |----> Top          " + m_rect.Top);
			log.Out("   |----> Bottom       " + m_rect.Bottom);
			log.Out("   |----> Rect.ToString " + m_rect.ToString());
			
			//write information about all map objects
			Rectangle 	tmpRect;
			for (int i=0; i < m_mapObjects.Count; i++)
			{
				tmpRect = ((MapObject) m_mapObjects[i]).GetRect();
				log.Out("----> MapObject No. " + i);
				log.Out("   |----> ID           " + ((MapObject) m_mapObjects[i]).GetId());
				log.Out("   |----> X            " + tmpRect.X);
				log.Out("   |----> Y            " + tmpRect.Y);
				log.Out("   |----> Width        " + tmpRect.Width);
				log.Out("   |----> Height       " + tmpRect.Height);
				log.Out("   |----> Left         " + tmpRect.Left);
				log.Out("   |----> Right        " + tmpRect.Right);
				log.Out("   |----> Top          " + tmpRect.Top);
				log.Out("   |----> Bottom       " + tmpRect.Bottom);
				log.Out("   |----> Rect.ToString " + tmpRect.ToString());
			}
		}	
	}
	
}
