using System;
namespace de.lorvetor.belvatra.modules.position
{
    /// <summary>
    /// interface to be implemented by NMEA reading methods, for creation of different positioning components
    /// </summary>
    public interface IPosNMEA
    {
        /// <summary>
        /// add data sets to read from NMEA
        /// </summary>
        /// <param name="dataSet">Array of NMEA data sets as strings: $GPGGA, $GPRMC, $GPGSA, $GPVTG</param>
        void SetNMEADataSets(String[] dataSet);


        /// <summary>
        /// returns last NMEA String received
        /// </summary>
        /// <returns>last NMEA String</returns>
        String GetLastNMEAString();


        /// <summary>
        /// returns the collected NMEA block containing all NMEA messages (if recording was turned on) since the last GetLastNMEABlock call.
        /// </summary>
        /// <returns>last NMEA block</returns>
        String[] GetLastNMEABlock();
    }
}
