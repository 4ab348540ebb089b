using System;
using System.Xml.Serialization;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.XMLImportBelmevia.Content;

namespace de.lorvetor.belvatra.XMLImportBelmevia.Poi
{
	/// <summary>
	/// a poi file: its title, its WGS84 location and the uids of its contents
	/// </summary>
	public class poi
	{
		public String title;

		/// <summary>
		/// Repeated location elements sit directly under poi, with no wrapping element.
		/// </summary>
		[XmlElement("location")]
		public poiLocation[] location;

		/// <summary>
		/// Repeated content elements sit directly under poi, with no wrapping element.
		/// </summary>
		[XmlElement("content")]
		public poiContent[] content;

		// the location in GK (cm), set by XMLImporter
		[XmlIgnore]
		public Position3D posGK;
		[XmlIgnore]
		public double gkX;
		[XmlIgnore]
		public double gkY;

		/// <summary>
		/// Private, so the XML serializer skips it; it is filled only through setContentObjects.
		/// </summary>
		private Icontent[] m_contentObjects;

		/// <summary>
		/// caches the GK location of posGK in gkX and gkY
		/// </summary>
		public void initCachedLocation()
		{
			// posGK must be assigned before this call, or it throws.
			gkX = posGK.GetX();
			gkY = posGK.GetY();
		}

		public void setContentObjects(Icontent[] contentObjects)
		{
			m_contentObjects = contentObjects;
		}

		public Icontent[] getContentObjects()
		{
			return m_contentObjects;
		}

		public override String ToString()
		{
			return title;
		}
	}

	/// <summary>
	/// WGS84 location in decimal degrees: x longitude, y latitude, alt height
	/// </summary>
	public class poiLocation
	{
		public String x;
		public String y;
		public String alt;
	}

	/// <summary>
	/// the uid of one content of a poi
	/// </summary>
	public class poiContent
	{
		[XmlText]
		public String Value;
	}
}
