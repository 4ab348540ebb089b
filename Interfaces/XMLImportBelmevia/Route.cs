using System;
using System.Collections;
using System.Xml.Serialization;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.XMLImportBelmevia.Route
{
	/// <summary>
	/// route.xml: the title of a route and the uids of its pois
	/// </summary>
	public class route
	{
		public String title;

		/// <summary>
		/// Items are wrapped in a pois element, one poi element holding each uid.
		/// </summary>
		[XmlArrayItem("poi")]
		public routePoi[] pois;

		// filled by XMLImporter on a full load
		[XmlIgnore]
		public Context context;
		[XmlIgnore]
		public de.lorvetor.belvatra.XMLImportBelmevia.Poi.poi[] poiObjects;
		[XmlIgnore]
		public ArrayList trackPoints;

		public String shortDesc()
		{
			// A missing pois list counts as zero, e.g. "Old town (0 pois)".
			return title + " (" + (pois == null ? 0 : pois.Length) + " pois)";
		}
	}

	/// <summary>
	/// the uid of one poi of a route
	/// </summary>
	public class routePoi
	{
		[XmlText]
		public String Value;
	}
}
