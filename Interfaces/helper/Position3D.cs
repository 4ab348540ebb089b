/*
 * Holds one point as three doubles, tagged with the CoordinateType they are in, plus a precision
 * and a validity flag. Every constructor funnels into the four-argument one, and all fields stay
 * mutable through setters.
 */
namespace de.lorvetor.belvatra.helper
{
	/// <summary>
	/// A position with three coordinates of one coordinate type, its precision and validity
	/// </summary>
	public class Position3D
	{
		private CoordinateType m_coordinateType;
		private double m_x;
		private double m_y;
		private double m_z;
		private double m_precision;
		private bool m_valid;

		/// <summary>
		/// Defaults to the origin as GC coordinates, valid, with precision 0.
		/// </summary>
		public Position3D() : this(CoordinateType.GC, 0, 0, 0)
		{
		}

		public Position3D(Position3D copyPos) : this(copyPos.GetCoordinateType(), copyPos.GetX(), copyPos.GetY(), copyPos.GetZ())
		{
			// The chained constructor resets precision to 0 and validity to true, so these two
			// lines carry the copied position's values over. A null copyPos throws before either
			// line runs.
			m_precision = copyPos.GetPrecision();
			m_valid = copyPos.IsValid();
		}

		public Position3D(double x, double y, double z) : this(CoordinateType.GC, x, y, z)
		{
		}

		/// <summary>
		/// All other constructors end here, so a fresh position is always valid with precision 0,
		/// whatever coordinates it gets.
		/// </summary>
		public Position3D(CoordinateType coordinateType, double x, double y, double z)
		{
			m_coordinateType = coordinateType;
			m_x = x;
			m_y = y;
			m_z = z;
			m_precision = 0;
			m_valid = true;
		}

		#region Getter and Setter
		public double GetX()
		{
			return m_x;
		}

		public void SetX(double x)
		{
			m_x = x;
		}

		public double GetY()
		{
			return m_y;
		}

		public void SetY(double y)
		{
			m_y = y;
		}

		public double GetZ()
		{
			return m_z;
		}

		public void SetZ(double z)
		{
			m_z = z;
		}

		public CoordinateType GetCoordinateType()
		{
			return m_coordinateType;
		}

		public void SetCoordinateType(CoordinateType coordinateType)
		{
			m_coordinateType = coordinateType;
		}

		public bool IsValid()
		{
			return m_valid;
		}

		public void SetValid(bool valid)
		{
			m_valid = valid;
		}

		public double GetPrecision()
		{
			return m_precision;
		}

		public void SetPrecision(double precision)
		{
			m_precision = precision;
		}
		#endregion
	}
}
