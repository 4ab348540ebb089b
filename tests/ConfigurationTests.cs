/*
 * Checks how a module configuration file is read on top of a base configuration that supplies the
 * value prefix, split character, decimal separator and named property and data paths. Each test
 * builds a fresh pair through ModuleConfiguration, then reads typed values from test_module.xml by
 * section and key.
 */
using System;
using System.IO;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class ConfigurationTests
	{
		private static Configuration ModuleConfiguration(string decimalSeparator)
		{
			return ModuleConfiguration("_$_", ';', decimalSeparator);
		}

		private static Configuration ModuleConfiguration(string valuePrefix, char splitChar, string decimalSeparator)
		{
			Configuration baseConfiguration = new Configuration(valuePrefix, "$", splitChar, decimalSeparator);
			// The two data paths differ only in the case of their names; the asserts below expect
			// the value of the one named Data.
			baseConfiguration.AddPath(SubstitutionPathType.PropertyPath, "config", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config"));
			baseConfiguration.AddPath(SubstitutionPathType.DataPath, "data", "/first");
			baseConfiguration.AddPath(SubstitutionPathType.DataPath, "Data", "/srv/data");
			return new Configuration("test_module.xml", baseConfiguration);
		}

		[Fact]
		public void ModuleFileGivesSubstitutedPathsSeveralValuesAndDecimals()
		{
			IConfiguration config = ModuleConfiguration(".");
			Assert.Equal(Path.Combine("/srv/data", "maps"), config.GetValueAsString("Maps", "scalesPath"));
			Assert.Equal("maps", config.GetValueAsString("maps", "plainpath"));
			Assert.Equal(new string[] {"500", "1000", "2000"}, config.GetValuesAsString("maps", "scale"));
			Assert.Equal(new int[] {500, 1000, 2000}, config.GetValuesAsInt32("maps", "scale"));
			Assert.Equal(2.5, config.GetValueAsDouble("maps", "factor"));
			Assert.Null(config.GetValueAsString("maps", "missing"));

			// system.xml's value prefix and split char
			config = ModuleConfiguration("#_", '|', ".");
			Assert.Equal(Path.Combine("/srv/data", "maps"), config.GetValueAsString("maps", "otherPath"));
			// Under the prefix "#_" the text with the prefix "_$_" is no longer seen as a
			// substitution, so it comes back exactly as written, split character included.
			Assert.Equal("_$_$data;maps", config.GetValueAsString("maps", "scalesPath"));
		}

		[Fact]
		public void DecimalSeparatorOfTheSystemIsUsed()
		{
			IConfiguration config = ModuleConfiguration(",");
			Assert.Equal(2.5, config.GetValueAsDouble("maps", "commaFactor"));
			// With "," as the separator, the text 2.5 is not a number.
			Assert.Throws<FormatException>(delegate { config.GetValueAsDouble("maps", "factor"); });
			// The list reader gives a single value here, with the minus sign kept.
			Assert.Equal(new double[] {-598.1}, ModuleConfiguration(".").GetValuesAsDouble("coordinate", "helmert_dx"));
		}
	}
}
