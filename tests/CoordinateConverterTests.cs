/*
 * Checks coordinate conversion against cs2cs reference values, with a three metre tolerance. The
 * second test converts one position in place through geographic, XYZ and shifted-datum steps,
 * reading its coordinate type after each step.
 */
using System;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class CoordinateConverterTests
	{
		private static CoordinateConverter Converter()
		{
			return new CoordinateConverter(TestHelper.ModuleConfiguration(new Mediator(null), "test_module.xml"));
		}

		[Fact]
		public void GeographicWgs84ToGaussKruegerMatchesCs2cs()
		{
			// echo "48.137 11.575 0" | cs2cs -f %.3f EPSG:4326 EPSG:31468
			Position3D position = new Position3D(11.575, 48.137, 0);
			Converter().ToGK(position);
			Assert.Equal(CoordinateType.GK, position.GetCoordinateType());
			Assert.InRange(position.GetX(), 4468475.474 - 3, 4468475.474 + 3);
			Assert.InRange(position.GetY(), 5333305.224 - 3, 5333305.224 + 3);
		}

		[Fact]
		public void EachStepConvertsOnlyFromTheTypeBeforeIt()
		{
			CoordinateConverter converter = Converter();
			Position3D position = new Position3D(0, 0, 0);
			converter.ToXyzWGS84(position);
			Assert.Equal(CoordinateType.WGS84, position.GetCoordinateType());
			// Latitude and longitude 0 give x equal to the WGS84 equatorial radius of 6378137 m.
			Assert.Equal(6378137, position.GetX(), 3);
			// A second call on a position that is already WGS84 leaves it as it is.
			converter.ToXyzWGS84(position);
			Assert.Equal(6378137, position.GetX(), 3);

			converter.ToXyzDatum(position);
			Assert.Equal(CoordinateType.WGS84_TRANSFORMED, position.GetCoordinateType());
			// The lower bound allows the -598.1 m x shift plus up to 50 m more.
			Assert.InRange(position.GetX(), 6378137 - 598.1 - 50, 6378137 - 598.1);

			// the zone follows the longitude: 9 degrees east is zone 3
			Position3D west = new Position3D(9.0, 48.137, 0);
			converter.ToGK(west);
			// In Gauss-Krüger the easting starts with the zone number followed by 500000 m at the
			// zone's central meridian, so 9° east gives about 3500000.
			Assert.InRange(west.GetX(), 3499000, 3501000);
		}
	}
}
