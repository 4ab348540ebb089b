using System;
using System.Threading;
using System.IO.Ports;
using System.Collections;

namespace de.lorvetor.belvatra.modules.position
{
    /// <summary>
    /// implementation of the interface IPosComponent for NMEA positioning. utilizes the .NET-SerialPort class to fetch data messages from the serial port
    /// </summary>
    public class GPSPosComponent
        : IPosComponent, IPosNMEA
    {
        private GPPosition m_position;
        private String m_lastNMEA;
        private ArrayList m_lastNMEABlock;
	    private float m_precision;
        private bool m_active;
        private System.Threading.Timer m_positionUpdateTimer;
        private int m_updateTime;
        private SerialPort m_serialPort;
        private String m_portName;
        private int m_baudRate;
	    private ArrayList m_nmeaSets;
        private bool m_saveOldBlocks;


        /// <summary>
        /// constructor, sets portname to COM8 and baudrate to 4800
        /// </summary>
        public GPSPosComponent()
        {
            m_active = false;
            m_position = new GPPosition();
            m_lastNMEA = null;
            m_lastNMEABlock = new ArrayList();
            m_precision = 0;
            m_positionUpdateTimer = null;
            m_updateTime = 1000;
            m_serialPort = null;
            m_portName = "COM8";
            // 4800 baud is the standard NMEA 0183 rate.
            m_baudRate = 4800;
            m_nmeaSets = new ArrayList();
            m_saveOldBlocks = false;
        }


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="portName">the name of the serial port to read data from (i.e. COM8 on Windows or /dev/ttyS0 on Unix)</param>
        public GPSPosComponent(String portName)
        {
            m_active = false;
            m_position = new GPPosition();
            m_lastNMEA = null;
            m_lastNMEABlock = new ArrayList();
            m_precision = 0;
            m_positionUpdateTimer = null;
            m_updateTime = 1000;
            m_serialPort = null;
            m_portName = portName;
            m_baudRate = 4800;
            m_nmeaSets = new ArrayList();
            m_saveOldBlocks = false;
        }


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="portName">the name of the serial port of the GPS device, e.g. COM8</param>
        /// <param name="baudRate">the baud rate to connect to the GPS device with, e.g. 4800</param>
        public GPSPosComponent(String portName, int baudRate)
        {
            m_active = false;
            m_position = new GPPosition();
            m_lastNMEA = null;
            m_lastNMEABlock = new ArrayList();
            m_precision = 0;
            m_positionUpdateTimer = null;
            m_updateTime = 1000;
            m_serialPort = null;
            m_portName = portName;
            m_baudRate = baudRate;
            m_nmeaSets = new ArrayList();
            m_saveOldBlocks = false;
        }


        /// <summary>
        /// returns the positioning method
        /// </summary>
        /// <returns>PositioningMethod. positioning method</returns>
        public PositioningMethod GetPositioningMethod()
        {
            return PositioningMethod.GPS;
        }


        /// <summary>
        /// start the positioning method
        /// </summary>
        public void Start()
        {
            if (m_serialPort == null)
            {
                // The port object is created once and reused by every later Start.
                m_serialPort = new SerialPort();
            }

            // Closing first lets a changed port name or baud rate take effect, because SerialPort
            // refuses to change PortName while open.
            if (m_serialPort.IsOpen)
            {
                m_serialPort.Close();
            }
            // start serial connection
            try
            {
                m_serialPort.PortName = m_portName;
                m_serialPort.BaudRate = m_baudRate;
                // Open failures, such as a missing or busy port, are swallowed. Success is
                // reported only through IsActive.
                m_serialPort.Open();
            }
            catch
            {
            }
            // Removing before adding keeps exactly one subscription however often Start is called,
            // so a received chunk is not handled twice.
            m_serialPort.DataReceived -= new SerialDataReceivedEventHandler(UpdatePosition);
            m_serialPort.DataReceived += new SerialDataReceivedEventHandler(UpdatePosition);
            
            m_active = m_serialPort.IsOpen;
        }


        /// <summary>
        /// stop the positioning method
        /// </summary>
        public void Stop()
        {
            // The port object and its handler stay in place, so Start can reopen the same port.
            if (m_serialPort != null && m_serialPort.IsOpen)
            {
                m_serialPort.Close();
            }
            
            m_active = false;
        }


        /// <summary>
        /// set the computer to record mode, i.e. tell it that it should record triggered events NMEA messages received by the GPS device. note that by default it is false. should 
        /// only be set to true when full debugging of a course is necessary, as the positioning method will store a NMEA message for each GPS data received, i.e. (commonly) each second.
        /// </summary>
        /// <param name="recordingOn">true for recording on, false for recording off.</param>
        public void SetRecordMode(bool recordingOn)
        {
            // Turning recording off discards lines not yet fetched through GetLastNMEABlock.
            if (m_saveOldBlocks && !recordingOn)
            {
                m_lastNMEABlock.Clear();
                m_lastNMEABlock = new ArrayList();
            }

            m_saveOldBlocks = recordingOn;
        }


        /// <summary>
        /// set the update time, which is the time in milliseconds between to updates of the position fetched, i.e. when next GPS data is read
        /// </summary>
        /// <param name="newUpdateTime">the time in milliseconds to read GPS data, default is 1000</param>
	    public void SetUpdateTime(int newUpdateTime)
        {
            m_updateTime = newUpdateTime;
            if (m_positionUpdateTimer != null)
            {
                m_positionUpdateTimer.Change(m_updateTime, m_updateTime);
            }
        }


        /// <summary>
        /// returns the current position as one position object
        /// </summary>
        /// <returns>current position object</returns>
        public GPPosition GetPosition()
        {
            return m_position;
        }


        /// <summary>
        /// add data sets to read from NMEA; none are read until they are added
        /// </summary>
        /// <param name="dataSet">Array of NMEA data sets as strings: $GPGGA, $GPRMC, $GPGSA, $GPVTG</param>
        public void SetNMEADataSets(String[] dataSet)
        {
            // Appends, so repeated calls accumulate and duplicates are kept. With an empty list no
            // sentence is parsed.
            for (int i = 0; i < dataSet.Length; i++)
            {
                m_nmeaSets.Add(dataSet[i]);
            }
        }


        /// <summary>
        /// returns last NMEA String received
        /// </summary>
        /// <returns>last NMEA String</returns>
        public String GetLastNMEAString()
        {
            return m_lastNMEA;
        }


        /// <summary>
        /// returns the collected NMEA block containing all NMEA messages (if recording was turned on) since the last GetLastNMEABlock call. NOTE THAT YOU NEED TO CALL THIS METHOD
        /// FROM TIME TO TIME AS ELSE THE BLOCK GET'S VERY LARGE!
        /// </summary>
        /// <returns>last NMEA block</returns>
        public String[] GetLastNMEABlock()
        {
            // Shares the lock with UpdatePosition, which runs on the SerialPort event thread.
            // Swapping in a new list hands out each recorded line at most once.
            lock (this)
            {
                String[] val = (String[])m_lastNMEABlock.ToArray(typeof(String));
                
                m_lastNMEABlock.Clear();
                m_lastNMEABlock = new ArrayList();
                
                return val;
            }
        }


        /// <summary>
        /// return position precision
        /// </summary>
        /// <returns>position precision</returns>
        public float GetPrecision()
        {
            return m_precision;
        }
        

        /// <summary>
        /// returns the status of the positioning method
        /// </summary>
        /// <returns>positioning method status</returns>
        public bool IsActive()
        {
            return m_active;
        }


        /// <summary>
        /// method to update the position. is scheduled by the serial port class when new data is available from the GPS device.
        /// </summary>
        /// <param name="sender">not needed, will be the SerialPort object</param>
        /// <param name="e">not needed</param>
        private void UpdatePosition(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // SerialPort raises DataReceived on a secondary thread. ReadLine blocks until a
                // whole line has arrived, and only one line is taken per event, so further
                // buffered lines are read on later events.
                m_lastNMEA = m_serialPort.ReadLine();

                if (m_saveOldBlocks)
                {
                    lock (this)
                    {
                        m_lastNMEABlock.Add(m_lastNMEA);
                    }
                }

                // Only sentences listed through SetNMEADataSets are parsed. Each parse runs before
                // any field is copied, so a line that fails to parse leaves m_position unchanged
                // and the catch drops it.
                if (m_lastNMEA.StartsWith("$GPGGA") && m_nmeaSets.Contains("$GPGGA"))
                {
                    GPPosition posNMEA = NMEAParser.ParseGPGGA(m_lastNMEA);
                    // Fields are copied into the existing object so a reference already returned
                    // by GetPosition sees the update.
                    m_position.SetHour(posNMEA.GetHour());
                    m_position.SetMinute(posNMEA.GetMinute());
                    m_position.SetSecond(posNMEA.GetSecond());
                    m_position.SetMillisecond(posNMEA.GetMillisecond());
                    m_position.SetX(posNMEA.GetX());
                    m_position.SetY(posNMEA.GetY());
                    m_position.SetZ(posNMEA.GetZ());
                    m_position.SetQuality(posNMEA.GetQuality());
                    m_position.SetSatellites(posNMEA.GetSatellites());
                    m_position.SetPrecision(posNMEA.GetPrecision());
                }
                // RMC also writes time and position, so whichever of GGA and RMC arrived last wins
                // for those fields.
                if (m_lastNMEA.StartsWith("$GPRMC") && m_nmeaSets.Contains("$GPRMC"))
                {
                    GPPosition posNMEA = NMEAParser.ParseGPRMC(m_lastNMEA);
                    m_position.SetHour(posNMEA.GetHour());
                    m_position.SetMinute(posNMEA.GetMinute());
                    m_position.SetSecond(posNMEA.GetSecond());
                    m_position.SetMillisecond(posNMEA.GetMillisecond());
                    m_position.SetX(posNMEA.GetX());
                    m_position.SetY(posNMEA.GetY());
                    m_position.SetZ(posNMEA.GetZ());
                    m_position.SetSpeedN(posNMEA.GetSpeedN());
                    m_position.SetDirection(posNMEA.GetDirection());
                }
                // GSA writes the overall precision with SetPrecision, the same setter GGA uses, so
                // the latest of the two wins.
                if (m_lastNMEA.StartsWith("$GPGSA") && m_nmeaSets.Contains("$GPGSA"))
                {
                    GPPosition posNMEA = NMEAParser.ParseGPGSA(m_lastNMEA);
                    m_position.SetPrecision(posNMEA.GetPrecision());
                    m_position.SetPrecisionHorizontal(posNMEA.GetPrecisionHorizontal());
                    m_position.SetPrecisionVertical(posNMEA.GetPrecisionVertical());
                }
                // VTG and RMC both write direction and knots speed; the latest sentence wins.
                if (m_lastNMEA.StartsWith("$GPVTG") && m_nmeaSets.Contains("$GPVTG"))
                {
                    GPPosition posNMEA = NMEAParser.ParseGPVTG(m_lastNMEA);
                    m_position.SetDirection(posNMEA.GetDirection());
                    m_position.SetSpeedN(posNMEA.GetSpeedN());
                    m_position.SetSpeedKmh(posNMEA.GetSpeedKmh());
                }
            }
            catch
            {
            }
        }
    }
}
