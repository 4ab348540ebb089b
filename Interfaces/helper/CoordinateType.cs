namespace de.lorvetor.belvatra.helper
{
	/// <summary>
	/// enumeration of coordinate types a Position3D can hold
	/// </summary>
	public enum CoordinateType
	{
		/// <summary>
		/// Listed in the order CoordinateConverter walks: GC, WGS84, WGS84_TRANSFORMED, G, GK.
		/// </summary>
		GC, // geographic WGS84 in degrees (x longitude, y latitude, z height)
		WGS84, // spatial WGS84 (x, y, z)
		WGS84_TRANSFORMED, // spatial coordinates of the target datum (x, y, z)
		G, // geographic coordinates of the target datum in degrees
		GK // Gauss-Krueger (x easting, y northing)
	}
}
