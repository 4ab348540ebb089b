using System;
using System.Xml.Serialization;

namespace de.lorvetor.belvatra.XMLImportBelmevia.Track
{
	/// <summary>
	/// a GPX 1.1 file with the track of a route
	/// </summary>
	[XmlRoot(Namespace = "http://www.topografix.com/GPX/1/1")]
	[XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
	public class gpx
	{
		/// <summary>
		/// Every element must carry the GPX 1.1 namespace, or the serializer matches nothing and
		/// leaves the arrays null.
		/// </summary>
		[XmlElement("trk")]
		public gpxTrk[] trk;
	}

	/// <summary>
	/// a track segment of trkpt elements
	/// </summary>
	[XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
	public class gpxTrk
	{
		/// <summary>
		/// The trkseg element acts as a wrapper; each trkpt inside it becomes one array entry.
		/// </summary>
		[XmlArrayItem("trkpt")]
		public gpxTrkTrksegTrkpt[] trkseg;
	}

	/// <summary>
	/// a track point in decimal degrees
	/// </summary>
	[XmlType(Namespace = "http://www.topografix.com/GPX/1/1")]
	public class gpxTrkTrksegTrkpt
	{
		/// <summary>
		/// Kept as strings; parsing to numbers is left to the caller.
		/// </summary>
		[XmlAttribute]
		public String lat;
		[XmlAttribute]
		public String lon;
	}
}
