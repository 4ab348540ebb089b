/*
 * Carries one GPS fix: on top of the Position3D coordinates it stores hemisphere letters, fix
 * quality, satellite count, precision values, time of day split into hour, minute, second and
 * millisecond, heading, and speed in two units. Every setter stores its value as given, with no
 * range check or conversion. The copy constructor hands the coordinate type and X, Y, Z to the
 * base constructor and reads the other values through the source's getters; the source data set
 * label is not copied and starts empty.
 */
using System;

using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.modules.position
{
	public class GPPosition : Position3D
	{
		private String m_sourceDataSet;
		/// <summary>
		/// Default to 'N' and 'E' until a setter changes them.
		/// </summary>
		private char m_northSouth = 'N';
		private char m_eastWest = 'E';
		private short m_quality = 0;
		private double m_precision = 0;
		private double m_precision_vertical = 0;
		private double m_precision_horizontal = 0;
		private short m_satellites = 0;
		/// <summary>
		/// Plain shorts; FilePosComponent fills them from parsed sentences, and nothing here keeps
		/// them within clock ranges.
		/// </summary>
		private short m_hour = 0;
		private short m_minute = 0;
		private short m_second = 0;
		private short m_millisecond = 0;
		private double m_dir = 0;
		/// <summary>
		/// Kept independently: setting one speed never updates the other, so a source that only
		/// sets SpeedN leaves SpeedKmh at its old value.
		/// </summary>
		private double m_speed_kmh = 0;
		private double m_speed_n = 0;

		

		public GPPosition() : base()
		{
            m_sourceDataSet = "";
		}

		public GPPosition(GPPosition copyPos) : base(copyPos.GetCoordinateType(),copyPos.GetX(), copyPos.GetY(), copyPos.GetZ())
		{
			m_sourceDataSet = "";
			m_northSouth = copyPos.GetLatitudeDirection();
			m_eastWest = copyPos.GetLongitudeDirection();
			m_quality = copyPos.GetQuality();
			m_precision = copyPos.GetPrecision();
			m_precision_vertical = copyPos.GetPrecisionVertical();
			m_precision_horizontal = copyPos.GetPrecisionHorizontal();
			m_satellites = copyPos.GetSatellites();
			m_hour = copyPos.GetHour();
			m_minute = copyPos.GetMinute();
			m_second = copyPos.GetSecond();
			m_millisecond = copyPos.GetMillisecond();
			m_dir = copyPos.GetDirection();
			m_speed_kmh = copyPos.GetSpeedKmh();
			m_speed_n = copyPos.GetSpeedN();
		}

        /// <summary>
        /// Both constructors start the label as an empty string; only this setter changes it.
        /// </summary>
        public void SetSourceDataSet(String dataSet)
        {
            m_sourceDataSet = dataSet;
        }

		public String GetSourceDataSet()
		{
            return m_sourceDataSet; 
		}


		public void SetLatitudeDirection(char northSouth)
		{
			m_northSouth = northSouth;
		}
		public char GetLatitudeDirection()
		{
			return m_northSouth;
		}

		public void SetLongitudeDirection(char eastWest)
		{
			m_eastWest = eastWest;
		}
		public char GetLongitudeDirection()
		{
			return m_eastWest;
		}

		public void SetQuality(short quality)
		{
			m_quality = quality;
		}
		public short GetQuality()
		{
			return m_quality;
		}

		/// <summary>
		/// Horizontal and vertical precision are stored apart from the overall precision and are
		/// not derived from it.
		/// </summary>
		public void SetPrecisionVertical(double precisionV)
		{
			m_precision_vertical = precisionV;
		}

		public void SetPrecisionHorizontal(double precisionH)
		{
			m_precision_horizontal = precisionH;
		}
		public double GetPrecisionVertical()
		{
			return m_precision_vertical;
		}

		public double GetPrecisionHorizontal()
		{
			return m_precision_horizontal;
		}

		public void SetSatellites(short satellites)
		{
			m_satellites = satellites;
		}
		public short GetSatellites()
		{
			return m_satellites;
		}

		public void SetHour(short hour)
		{
			m_hour = hour;
		}
		public short GetHour()
		{
			return m_hour;
		}

		public void SetMinute(short minute)
		{
			m_minute = minute;
		}
		public short GetMinute()
		{
			return m_minute;
		}

		public void SetSecond(short second)
		{
			m_second = second;
		}
		public short GetSecond()
		{
			return m_second;
		}

		public void SetMillisecond(short millisecond)
		{
			m_millisecond = millisecond;
		}
		public short GetMillisecond()
		{
			return m_millisecond;
		}

		public void SetDirection(double dir)
		{
			m_dir = dir;
		}
		public double GetDirection()
		{
			return m_dir;
		}

		public void SetSpeedKmh(double speedkmh)
		{
			m_speed_kmh = speedkmh;
		}

		public void SetSpeedN(double speedn)
		{
			m_speed_n = speedn;
		}
		public double GetSpeedKmh()
		{
			return m_speed_kmh;
		}

		public double GetSpeedN()
		{
			return m_speed_n;
		}

	}
}
