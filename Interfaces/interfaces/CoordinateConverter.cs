using System;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// Converts a Position3D in place along GC, WGS84, WGS84_TRANSFORMED, G, GK; each step first
	/// runs the earlier steps if needed. A position already past a step's input type comes through
	/// unchanged.
	/// </summary>
	public class CoordinateConverter
	{
		private IConfiguration m_config = null; // configuration class	
		private double m_source_ellipsoid_halfaxis_a; // halfaxis big for actual data set
		private double m_source_ellipsoid_halfaxis_b; // halfaxis small for actual data set
		private double m_target_ellipsoid_halfaxis_a; // halfaxis big for destination data set
		private double m_target_ellipsoid_halfaxis_b; // halfaxis small for destination data set
		private double m_helmert_dx; // horizontal shift of x
		private double m_helmert_dy; // horizontal shift of y
		private double m_helmert_dz; // horizontal shift of z
		private double m_helmert_rotx; // rotation (in arc seconds) of x
		private double m_helmert_roty; // rotation (in arc seconds) of y
		private double m_helmert_rotz; // rotation (in arc seconds) of z
		private double m_helmert_dm; // shift factor
		private double m_meridianAdd; // a constant added to x (easting)

		/// <summary>
		/// All values are read before ClearDocument, so any new parameter must be read above that
		/// call.
		/// </summary>
		public CoordinateConverter(IConfiguration config)
		{
			m_config = config;
			m_source_ellipsoid_halfaxis_a = m_config.GetValueAsDouble("Coordinate", "source_ellipsoid_halfaxis_a");
			m_source_ellipsoid_halfaxis_b = m_config.GetValueAsDouble("Coordinate", "source_ellipsoid_halfaxis_b");
			m_target_ellipsoid_halfaxis_a = m_config.GetValueAsDouble("Coordinate", "target_ellipsoid_halfaxis_a");
			m_target_ellipsoid_halfaxis_b = m_config.GetValueAsDouble("Coordinate", "target_ellipsoid_halfaxis_b");
			m_helmert_dx = m_config.GetValueAsDouble("Coordinate", "helmert_dx");
			m_helmert_dy = m_config.GetValueAsDouble("Coordinate", "helmert_dy");
			m_helmert_dz = m_config.GetValueAsDouble("Coordinate", "helmert_dz");
			m_helmert_rotx = m_config.GetValueAsDouble("Coordinate", "helmert_rotx");
			m_helmert_roty = m_config.GetValueAsDouble("Coordinate", "helmert_roty");
			m_helmert_rotz = m_config.GetValueAsDouble("Coordinate", "helmert_rotz");
			// The scale term is sub1 minus sub2, e.g. 5 and 4.99999 give 0.00001; ToXyzDatum
			// multiplies by (1 - dm).
			m_helmert_dm = m_config.GetValueAsDouble("Coordinate", "helmert_dm_sub1");
			m_helmert_dm -= m_config.GetValueAsDouble("Coordinate", "helmert_dm_sub2");
			m_meridianAdd = m_config.GetValueAsDouble("Coordinate", "meridian_add");

			m_config.ClearDocument();
		}

		/// <summary>
		/// Convert geocentric coordinates to WGS84 coordinates (x, y, z)
		/// </summary>
		/// <param name="position">position with geocentric coordinates to convert</param>
		public void ToXyzWGS84(Position3D position)
		{
			// only if position is geocentric make the conversion
			if(position.GetCoordinateType() == CoordinateType.GC)
			{
				// 180 / pi.
				double degreesPerRadian = 57.29577951308232;
				double longitude = position.GetX()/degreesPerRadian; // x = longitude
				double latitude = position.GetY()/degreesPerRadian; // y = latitude
				double height = position.GetZ(); // z = height

				double sinLatitude = Math.Sin(latitude);

				// calculation parameter ellipsoid
				double e_square = (m_source_ellipsoid_halfaxis_a * m_source_ellipsoid_halfaxis_a - m_source_ellipsoid_halfaxis_b * m_source_ellipsoid_halfaxis_b) / (m_source_ellipsoid_halfaxis_a * m_source_ellipsoid_halfaxis_a);
				double tmp = Math.Sqrt(1 - e_square*sinLatitude*sinLatitude);
				// Prime vertical radius of curvature N = a / sqrt(1 - e² sin² latitude).
				double v_lat = m_source_ellipsoid_halfaxis_a/tmp;

				// calculate WGS84 coordinates (e.g. for GPS displaying)
				double cos_latitude = Math.Cos(latitude);
				double cos_longitude = Math.Cos(longitude);
				double sin_longitude = Math.Sin(longitude);

                // set position info
                position.SetCoordinateType(CoordinateType.WGS84);
				// Geodetic to spatial: X = (N+h) cos lat cos lon, Y = (N+h) cos lat sin lon, Z =
				// ((1-e²)N + h) sin lat; height must use the unit of the axes.
				position.SetX((v_lat+height)*cos_latitude*cos_longitude);
				position.SetY((v_lat+height)*cos_latitude*sin_longitude);
				position.SetZ((((1-e_square)*v_lat)+height)*sinLatitude);
			}
		}

		/// <summary>
		/// Convert position coordinates to transformed datum spatial coordinates (x, y, z)
		/// This happens by helmert transformation
		/// </summary>
		/// <param name="position">position with geocentric coordinates to convert</param>
		public void ToXyzDatum(Position3D position)
		{
			// if position isn't WGS84 convert it to WGS84
			if(position.GetCoordinateType() != CoordinateType.WGS84)
			{
				// ToXyzWGS84 only converts GC; for any other type the check below fails and
				// nothing changes.
				ToXyzWGS84(position);				
			}

			// only if position is WGS84 make the conversion
			if(position.GetCoordinateType() == CoordinateType.WGS84)
			{
				// calculate data set parameter
				double h11 = 1.0 * (1-m_helmert_dm);
				// The rotation values go straight into the matrix (small-angle form), each scaled
				// by (1 - dm).
				double h12 = m_helmert_rotz * (1-m_helmert_dm);
				double h13 = -m_helmert_roty * (1-m_helmert_dm);
				double h21 = -m_helmert_rotz * (1-m_helmert_dm);
				double h22 = 1.0 * (1-m_helmert_dm);
				double h23 = m_helmert_rotx * (1-m_helmert_dm);
				double h31 = m_helmert_roty * (1-m_helmert_dm);
				double h32 = -m_helmert_rotx * (1-m_helmert_dm);
				double h33 = 1.0 * (1-m_helmert_dm);

				// calculate datum
				double xh1 = h11*position.GetX() + h12*position.GetY() + h13*position.GetZ();
				double xh2 = h21*position.GetX() + h22*position.GetY() + h23*position.GetZ();
				double xh3 = h31*position.GetX() + h32*position.GetY() + h33*position.GetZ();

				double x = m_helmert_dx + xh1;
				double y = m_helmert_dy + xh2;
				double z = m_helmert_dz + xh3;

                // set position info
                position.SetCoordinateType(CoordinateType.WGS84_TRANSFORMED);
				position.SetX(x);
				position.SetY(y);
				position.SetZ(z);
			}
		}

		/// <summary>
		/// Convert coordinates to geographical coordinates
		/// </summary>
		/// <param name="position">position with spatial coordinates of actual system to convert</param>
		public void ToGeoDatum(Position3D position)
		{
			// if position isn't transformed datum make the conversion
			if(position.GetCoordinateType() != CoordinateType.WGS84_TRANSFORMED)
			{
		   		ToXyzDatum(position);
			}

			// only if position is transformed datum make the conversion
			if(position.GetCoordinateType() == CoordinateType.WGS84_TRANSFORMED)
			{
				// method of Gudermann is used
				// calculation parameter ellipsoid
				double degreesPerRadian = 57.29577951308232;
				// The latitude iteration starts from 45°.
				double latitude = 45.0/degreesPerRadian;
				double sinLatitude = Math.Sin(latitude);
				double e_square = (m_target_ellipsoid_halfaxis_a * m_target_ellipsoid_halfaxis_a - m_target_ellipsoid_halfaxis_b * m_target_ellipsoid_halfaxis_b) / (m_target_ellipsoid_halfaxis_a * m_target_ellipsoid_halfaxis_a);	
				double height = 0; // height
				// Distance from the z axis, sqrt(X² + Y²).
				double temp = Math.Sqrt(position.GetX()*position.GetX() + position.GetY()*position.GetY());
				// iterate latitude
				for(int pos = 0; pos < 6; pos++)
				{
					// latitude = atan(Z / p / (1 - e² N / (p / cos latitude))), with N taken from
					// the previous sinLatitude; six fixed rounds, no convergence test.
					latitude = Math.Atan(position.GetZ()/(temp)/(1 - (e_square * (m_target_ellipsoid_halfaxis_a/(Math.Sqrt(1-e_square*(sinLatitude*sinLatitude)))))/((temp)/Math.Cos(latitude))));
					sinLatitude = Math.Sin(latitude);
					// parameter height
					height = (temp)/Math.Cos(latitude)-m_target_ellipsoid_halfaxis_a/Math.Sqrt(1-e_square*(sinLatitude*sinLatitude));
				}

				// parameter longitude
				double longitude = Math.Atan(position.GetY()/position.GetX());
				
				// set position info
                position.SetCoordinateType(CoordinateType.G);	
				// Back to degrees, with x longitude and y latitude as in GC.
				position.SetX(longitude*degreesPerRadian);
				position.SetY(latitude*degreesPerRadian);
				position.SetZ(height);
			}
		}

		/// <summary>
		/// Convert position coordinates to gauss-kruger (former RD1903)
		/// </summary>
		/// <param name="position">position with geographical coordinates to convert</param>
		public void ToGK(Position3D position)
		{
			// if position isn't geographical convert it to geographical
			if(position.GetCoordinateType() != CoordinateType.G)
			{
				ToGeoDatum(position);
			}

			// only if position is geographical make the conversion
			if(position.GetCoordinateType() == CoordinateType.G)
			{
				double degreesPerRadian = 57.29577951308232;
				// Second eccentricity squared, (a² - b²) / b², unlike the first eccentricity in
				// ToXyzWGS84.
				double e_square = (m_target_ellipsoid_halfaxis_a * m_target_ellipsoid_halfaxis_a - m_target_ellipsoid_halfaxis_b * m_target_ellipsoid_halfaxis_b) / (m_target_ellipsoid_halfaxis_b * m_target_ellipsoid_halfaxis_b);
				// c = a² / b, the polar radius of curvature.
				double c = m_target_ellipsoid_halfaxis_a * m_target_ellipsoid_halfaxis_a / m_target_ellipsoid_halfaxis_b;
				double latitude = position.GetY()/degreesPerRadian;
				// Meridian arc series in e'² up to the fifth power; y becomes the arc length from
				// the equator to the latitude.
				double nominatorAx = c * (1 - 0.75*e_square + 0.703125*Math.Pow(e_square, 2) - 0.68359375*Math.Pow(e_square, 3) + 0.67291259765625*Math.Pow(e_square, 4) - 0.6661834716796875*Math.Pow(e_square, 5));
				double nominatorBx = 0.5*c*(0.75*e_square - 0.9375*Math.Pow(e_square, 2) + 1.025390625*Math.Pow(e_square, 3) - 1.07666015625*Math.Pow(e_square, 4) + 1.1103057861328125*Math.Pow(e_square, 5));
				double nominatorCx = 0.25*c*(0.234375*Math.Pow(e_square, 2) - 0.41015625*Math.Pow(e_square, 3) + 0.538330078125*Math.Pow(e_square, 4) - 0.63446044921875*Math.Pow(e_square, 5));
				double nominatorDx = 0.16666666666666666*c*(0.068359375*Math.Pow(e_square, 3) - 0.15380859375*Math.Pow(e_square, 4) + 0.23792266845703125*Math.Pow(e_square, 5));
				double nominatorEx = 0.125*c*(0.01922607421875*Math.Pow(e_square, 4) - 0.0528717041015625*Math.Pow(e_square, 5));
				double nominatorFx = 0.1*c*(0.00528717041015625*Math.Pow(e_square, 5));
				double y = (nominatorAx*latitude - nominatorBx*Math.Sin(2*latitude) + nominatorCx*Math.Sin(4*latitude) - 
					nominatorDx*Math.Sin(6*latitude) + nominatorEx*Math.Sin(8*latitude) - nominatorFx*Math.Sin(10*latitude));

				double nominatorAPh = Math.Tan(latitude);
				// e' = sqrt(a² - b²) / b; below, CPh = e' cos lat, APh = tan lat, DPh = N = c /
				// sqrt(1 + CPh²).
				double nominatorBPh = Math.Sqrt(m_target_ellipsoid_halfaxis_a*m_target_ellipsoid_halfaxis_a-m_target_ellipsoid_halfaxis_b*m_target_ellipsoid_halfaxis_b)/m_target_ellipsoid_halfaxis_b;
				double nominatorCPh = nominatorBPh*Math.Cos(latitude);
				double nominatorDPh = Math.Sqrt(1 + nominatorCPh*nominatorCPh);
				nominatorDPh = c/nominatorDPh;
				double nominatorEPh = Math.Cos(latitude);
				double nominatorFPh = nominatorDPh*nominatorEPh;
				double nominatorGPh = 0.5*nominatorAPh*nominatorDPh*nominatorEPh*nominatorEPh;
				double nominatorHPh = 0.16666666666666666*nominatorDPh*nominatorEPh*nominatorEPh*nominatorEPh*(1 - nominatorAPh*nominatorAPh + nominatorCPh*nominatorCPh);
				double nominatorIPh = 0.041666666666666664*nominatorDPh*Math.Sin(latitude)*nominatorEPh*nominatorEPh*nominatorEPh*(5 - nominatorAPh*nominatorAPh + 9*nominatorCPh*nominatorCPh + 4*nominatorCPh*nominatorCPh*nominatorCPh*nominatorCPh);
				double nominatorJPh = 0.008333333333333333*nominatorDPh*nominatorEPh*nominatorEPh*nominatorEPh*nominatorEPh*nominatorEPh*(5 - 18*nominatorAPh*nominatorAPh + nominatorAPh*nominatorAPh*nominatorAPh*nominatorAPh + 14*nominatorCPh*nominatorCPh - 58*nominatorCPh*nominatorCPh*nominatorAPh*nominatorAPh + 13*nominatorCPh*nominatorCPh*nominatorCPh*nominatorCPh - 64*nominatorCPh*nominatorCPh*nominatorCPh*nominatorCPh*nominatorAPh*nominatorAPh);

				// Central meridian is the nearest multiple of 3°: 11.575 gives m = 12, zoneAdd =
				// 4,000,000 and a difference of -0.425°. At 7.5° Math.Round rounds to even, giving
				// m = 6.
				double m = 3*Math.Round(position.GetX()/3);
				double zoneAdd = m/3*1000000;
				double longitude = (position.GetX() - m); // parameter
				longitude /= degreesPerRadian;
				// Northing is the arc length plus terms in l² and l⁴, with l in radians.
				double northing = y+nominatorGPh*longitude*longitude+nominatorIPh*longitude*longitude*longitude*longitude;
				// The zone number becomes the millions part of the easting; with meridian_add
				// 500000, zone 4 on its central meridian gives 4,500,000, in the unit of the axes.
				double easting = nominatorFPh*longitude+nominatorHPh*longitude*longitude*longitude+nominatorJPh*longitude*longitude*longitude*longitude*longitude+m_meridianAdd+zoneAdd;

                // set position info
                position.SetCoordinateType(CoordinateType.GK);
				// z keeps the ellipsoid height from ToGeoDatum.
				position.SetY(northing);
				position.SetX(easting);
			}
		}
	}
}
