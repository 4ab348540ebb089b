/*
 * Converts NMEA 0183 sentence text into GPPosition objects so that other code can read position,
 * time, speed and precision values. Each public Parse method handles one sentence type. It splits
 * the line on commas, reads fixed field indexes, and fills a fresh GPPosition through its setters.
 * The two private helpers turn the ddmm.mmmm and dddmm.mmmm coordinate fields into decimal
 * degrees. Nothing is shared between calls, so the methods can be called in any order.
 */
using System;
using System.IO.Ports;
using System.Globalization;

namespace de.lorvetor.belvatra.modules.position
{
    /// <summary>
    /// Tool to parse Valid NMEA 0183 Sentence
    /// </summary>
    class NMEAParser
    {
        /// <summary>
        /// Reads three degree digits, then two minute digits, then the digits after the point as a
        /// fraction of a minute. For "01131.000": 11 + (31 + 0/1000) / 60 ≈ 11.5167. The E/W letter
        /// is not applied here.
        /// </summary>
        private static double ParseLongitude(string lon)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            double l, r;

            l = Convert.ToDouble(lon.Substring(0, 3), nfi);
            r = Convert.ToDouble(lon.Substring(3, 2), nfi) +
                Convert.ToDouble(lon.Substring(6), nfi) / //seconds
                Math.Pow(10.0, lon.Substring(6).Length);
                
            return l + (r / 60.0);
        }

        /// <summary>
        /// Same scheme as ParseLongitude but with two degree digits. For "4807.038": 48 + (7 +
        /// 38/1000) / 60 ≈ 48.1173.
        /// </summary>
        private static double ParseLatitude(string lat)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            double l, r;

            l = Convert.ToDouble(lat.Substring(0, 2), nfi);
            r = Convert.ToDouble(lat.Substring(2, 2), nfi) +
                Convert.ToDouble(lat.Substring(5), nfi) // seconds
                / Math.Pow(10.0, lat.Substring(5).Length);
           
            return l + (r / 60.0);
        }

        public static GPPosition ParseGPGGA(string gpLine)
        {
            GPPosition pos = new GPPosition();

            // A "." separator makes number parsing ignore the current culture, which might
            // otherwise expect a comma.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            // A null or empty line returns a GPPosition with nothing set. A line with too few
            // fields throws from indexing or Substring instead.
            if (gpLine != null && gpLine != "")
            {
                string[] elem = gpLine.Split(',');
                pos.SetSourceDataSet(elem[0]);                              //$GPGGA

                string hour = elem[1].Substring(0, 2);
                string minute = elem[1].Substring(2, 2);
                string second = elem[1].Substring(4, 2);
                // Padding to 10 characters gives a milliseconds slice even when the time has no
                // fraction. "144646" becomes "1446460000", giving 0, and "144646.25" becomes
                // "144646.250", giving 250.
                string millisecond = elem[1].PadRight(10, '0').Substring(7, 3);

                pos.SetHour(Convert.ToInt16(hour));
                pos.SetMinute(Convert.ToInt16(minute));
                pos.SetSecond(Convert.ToInt16(second));
                pos.SetMillisecond(Convert.ToInt16(millisecond));

                pos.SetY(ParseLatitude(elem[2]));                           // Latitude 4807.038; 48 degrees 07.038' 09? ,
                pos.SetLatitudeDirection(elem[3][0]);                       // N                ,
                pos.SetX(ParseLongitude(elem[4]));                          // Longitude 01131.000; 11 degrees 31.000' 00? ,
                pos.SetLongitudeDirection(elem[5][0]);                      // E                ,
                pos.SetQuality(Convert.ToInt16(elem[6]));                   // Quality (0-2)    ,
                pos.SetSatellites(Convert.ToInt16(elem[7]));                // Number of satell.,
                pos.SetPrecision(Convert.ToDouble(elem[8], nfi));    // Horizontal dilution of position*,

                // Sometimes no Elevation is given, because no fix!!
                string[] tmp = elem[9].Split('.');
                // An empty altitude field gives 0. Otherwise the whole-number part is parsed
                // first, and the fraction is added below.
                double d = tmp[0] == "" ? 0 : Convert.ToDouble(tmp[0], nfi);
                if(tmp.Length > 1)
                {
                    // The fraction follows the sign of the integer part. "-12.5" gives -12 - 5/10
                    // = -12.5, and "545.4" gives 545.4.
                    d+=(tmp[0].StartsWith("-") ? -1 : 1) * Convert.ToDouble(tmp[1], nfi) / Math.Pow(10.0,tmp[1].Length);
                }
                pos.SetZ(d);                                                // Antenna height above/below mean-sea-level (geoid),
            }
            return pos;
        }

        /// <summary>
        /// Parses the Line and creates a GPPosition Object
        /// </summary>
        /// <param name="gpLine"></param>
        /// <returns></returns>
        public static GPPosition ParseGPRMC(string gpLine)
        {
            GPPosition pos = new GPPosition();

            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            if (gpLine != null && gpLine != "")
            {
                string[] elem = gpLine.Split(',');
                pos.SetSourceDataSet(elem[0]);
                //$GPRMC,144646,A,4807.0360,N,01130.9926,E,0,M,,*17 $GPRMC Recommended minimum specific GPS/Transit
                //elem[1]     UTC time, hh:mm:ss (current), ,
                string hour = elem[1].Substring(0, 2);
                string minute = elem[1].Substring(2, 2);
                string second = elem[1].Substring(4, 2);
                string millisecond = elem[1].PadRight(10, '0').Substring(7, 3);

                pos.SetHour(Convert.ToInt16(hour));
                pos.SetMinute(Convert.ToInt16(minute));
                pos.SetSecond(Convert.ToInt16(second));
                pos.SetMillisecond(Convert.ToInt16(millisecond));
                // RMC fields are shifted by one compared with GGA. elem[2] is the status letter,
                // which is skipped, so latitude is in elem[3].
                pos.SetY(ParseLatitude(elem[3]));
                pos.SetLatitudeDirection(elem[4][0]);                       //  N,	
                pos.SetX(ParseLongitude(elem[5]));                          //  01131.000,  	
                pos.SetLongitudeDirection(elem[6][0]);                      //  E,
                pos.SetSpeedN(Convert.ToDouble(elem[7], nfi));       //  kts,	
                pos.SetDirection(Convert.ToDouble(elem[8], nfi));    //  ,*
            }
            return pos;
        }

        public static GPPosition ParseGPGSA(string gpLine)
        {
            GPPosition pos = new GPPosition();

            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            if (gpLine != null && gpLine != "")
            {
                string[] elem = gpLine.Split(',');
                pos.SetSourceDataSet(elem[0]);                           //$GPGSA
                // Precision of Data
                //Position Dilution of Precision (PDOP)    Meters
                pos.SetPrecision(Convert.ToDouble(elem[15],nfi));//2.7,    Position Dilution of Precision  ,
                pos.SetPrecisionHorizontal(Convert.ToDouble(elem[16], nfi)); //1.6 ; Horizontal Dilution of Precision (HDOP) , 
                // The last field carries the checksum, as in "2.1*39", so only the part before '*'
                // is parsed.
                string[] s = elem[17].Split('*');
                pos.SetPrecisionVertical(Convert.ToDouble(s[0], nfi)); //2.1, Vertical Dilution of Precision (VDOP) *
            }
            return pos;
        }

        public static GPPosition ParseGPVTG(string gpLine)
        {
            GPPosition pos = new GPPosition();

            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            if (gpLine != null && gpLine != "")
            {
                string[] elem = gpLine.Split(',');
                //$GPVTG,,T,,M,5.5,N,10.4,K*65

                pos.SetSourceDataSet(elem[0]);                           //$GPVTG
                // In "$GPVTG,,T,,M,5.5,N,10.4,K*65", elem[5] is knots and elem[7] is km/h. The
                // checksum sits in elem[8], so no '*' split is needed.
                pos.SetSpeedN(Convert.ToDouble(elem[5], nfi));     // 5.5
                pos.SetSpeedKmh(Convert.ToDouble(elem[7], nfi));   // 10.4

            }
            return pos;
        }

    }
}
