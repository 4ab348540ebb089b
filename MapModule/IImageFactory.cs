using System;
using System.Drawing;

namespace de.lorvetor.belvatra.modules.map
{
	/// <summary>
	/// Provides the MapModule with a map of a specified rectangular region of the earth.
	/// Method Query(Rectangle rect)
	/// Method SetScale(String scale)
	/// </summary>
	public interface IImageFactory
	{
		/// <summary>
		/// Returns the value as it stands; nothing here defines its unit.
		/// </summary>
		double GetCMPP();
		string GetScale();
		Map Query(Rectangle rect);
		void SetScale(string newScale);
	}
}
