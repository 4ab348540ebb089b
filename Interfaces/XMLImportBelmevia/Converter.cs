using System;
using System.Globalization;

namespace de.lorvetor.belvatra.XMLImportBelmevia
{
	/// <summary>
	/// Converts the coordinate strings of the XML files
	/// </summary>
	public class Converter
	{
		/// <summary>
		/// Converts a decimal degree string with '.' as separator to double
		/// </summary>
		/// <param name="part">decimal degrees, e.g. "11.575"</param>
		/// <returns>the degrees as double</returns>
		public static double convertWGS84PartToDouble(String part)
		{
			// A fixed "." separator makes parsing independent of the current culture; null input
			// throws on Trim.
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";
			return Convert.ToDouble(part.Trim(), nfi);
		}
	}
}
