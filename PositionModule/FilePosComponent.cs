/*
 * Replays a text file of NMEA sentences as a position source. Start creates a
 * System.Threading.Timer that calls UpdatePosition every m_updateTime milliseconds. Each tick
 * reads one line, wraps to the file start at its end, and copies fields from enabled sentence
 * types into the one GPPosition that GetPosition returns. While record mode is on, each line read
 * is also appended to a buffer that GetLastNMEABlock drains, both sides locking on the instance. A
 * file must be opened, by the named constructor or SetFilename, before ticks do anything.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.modules.position
{
	public class FilePosComponent : IPosComponent, IPosNMEA
	{
		private String m_filename = null;
		private GPPosition m_position = null;
        private String m_lastNMEA = null;
		/// <summary>
		/// Lines read since the last drain; filled only while m_saveOldBlocks is true, and replaced
		/// with a new empty list on each drain.
		/// </summary>
		private ArrayList m_lastNMEABlock = null;
		private float m_precision = 0;
		private bool m_active = false;
		private Timer m_positionUpdateTimer = null;
		private int m_updateTime = 1000;
		private TextReader m_textReader = null;
		/// <summary>
		/// Sentence prefixes such as "$GPGGA" that may update the position; matched exactly, so
		/// with an empty list lines are read and buffered but never parsed.
		/// </summary>
		private ArrayList m_nmeaSets = null;
		private bool m_saveOldBlocks = false;

        public FilePosComponent()
        {
			m_active = false;
            m_position = new GPPosition();
            m_lastNMEA = null;
			m_lastNMEABlock = new ArrayList();
			m_precision = 0;
            m_filename = null;
			m_positionUpdateTimer = null;
			m_updateTime = 1000;
			m_textReader = null;
			m_nmeaSets = new ArrayList();
			m_saveOldBlocks = false;
        }

		/// <summary>
		/// Opens the file at once, so a missing or unreadable path throws here; the timer waits for
		/// Start.
		/// </summary>
		public FilePosComponent(String filename)
		{
			m_active = false;
			m_position = new GPPosition();
			m_lastNMEA = null;
			m_lastNMEABlock = new ArrayList();
			m_precision = 0;
			m_filename = filename;
			m_positionUpdateTimer = null;
			m_updateTime = 1000;
			FileStream fs = new FileStream(m_filename,FileMode.Open,FileAccess.Read);
			m_textReader = new StreamReader(fs);
			m_nmeaSets = new ArrayList();
			m_saveOldBlocks = false;
		}

		#region IPosComponent Member

		public PositioningMethod GetPositioningMethod()
		{
			return PositioningMethod.File;
		}

		/// <summary>
		/// A second call while the timer exists does nothing, so only one timer drives
		/// UpdatePosition; the first tick comes after one period.
		/// </summary>
		public void Start()
		{
            if (m_positionUpdateTimer == null)
            {
				TimerCallback callback = new TimerCallback(UpdatePosition);
				m_positionUpdateTimer = new Timer(callback,null,m_updateTime,m_updateTime);
                m_active = true;
            }
		}

		public void Stop()
		{
            if (m_positionUpdateTimer != null)
            {
                m_positionUpdateTimer.Dispose();
                m_positionUpdateTimer = null;
                m_active = false;
            }
		}

		/// <summary>
		/// Switching off from on discards lines buffered but not yet drained; switching on collects
		/// from the next tick.
		/// </summary>
		public void SetRecordMode(bool recordingOn)
		{
			if (m_saveOldBlocks && !recordingOn)
			{
				m_lastNMEABlock.Clear();
				m_lastNMEABlock = new ArrayList();
			}
			m_saveOldBlocks = recordingOn;
		}

		/// <summary>
		/// When active, the timer is stopped before the reader is closed so no tick reads from it,
		/// then restarted on the new file's first line.
		/// </summary>
		public void SetFilename(String newFilename)
		{
            if (m_active)
            {
                Stop();
                if (m_textReader != null)
                {
                    m_textReader.Close();
                }
                m_filename = newFilename;
                FileStream fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read);
                m_textReader = new StreamReader(fs);
                this.Start();
            }
            else
            {
                if (m_textReader != null)
                {
                    m_textReader.Close();
                }
                m_filename = newFilename;
                FileStream fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read);
                m_textReader = new StreamReader(fs);
            }
		}

        public void SetUpdateTime(int newUpdateTime)
        {
            m_updateTime = newUpdateTime;

            if (m_positionUpdateTimer != null)
            {
                m_positionUpdateTimer.Change(m_updateTime,m_updateTime);
            }
        }

		public GPPosition GetPosition()
		{
			return m_position;
		}

		public void SetNMEADataSets(String[] dataSet)
		{
			for(int i = 0; i < dataSet.Length; i++)
			{
				m_nmeaSets.Add(dataSet[i]);
			}
		}

		public String GetLastNMEAString()
		{
			return m_lastNMEA;
		}

		/// <summary>
		/// Swaps in a fresh buffer under the same lock UpdatePosition uses, so no line slips in
		/// between copy and clear; lines come back in read order, or as an empty array.
		/// </summary>
		public String[] GetLastNMEABlock()
		{
			lock (this)
			{
				String[] tmpStr = (String[])m_lastNMEABlock.ToArray(typeof(String));
				m_lastNMEABlock.Clear();
				m_lastNMEABlock = new ArrayList();
				return tmpStr;
			}
		}

		public float GetPrecision()
		{
			return m_precision;
		}

		public bool IsActive()
		{
			return m_active;
		}

		#endregion

		private void UpdatePosition(Object timerState)
		{
            if (m_textReader != null)
            {
                // Any exception from reading, reopening or parsing is swallowed, leaving the
                // position as it was for this tick.
                try
                {
                    m_lastNMEA = m_textReader.ReadLine();
                    if (m_lastNMEA == null)
                    {
                        m_textReader.Close();
                        FileStream fs = new FileStream(m_filename, FileMode.Open, FileAccess.Read);
                        m_textReader = new StreamReader(fs);
                        m_lastNMEA = m_textReader.ReadLine();
                    }

					if (m_saveOldBlocks)
					{
						lock (this)
						{
							m_lastNMEABlock.Add(m_lastNMEA);
						}
					}

					// Each sentence type writes only its own fields, so the shared position merges
					// the latest values; a GSA line, for example, changes the precisions and keeps
					// time and coordinates from earlier lines.
					if (m_lastNMEA.StartsWith("$GPGGA") && m_nmeaSets.Contains("$GPGGA"))
					{
						GPPosition gpp = (GPPosition)NMEAParser.ParseGPGGA(m_lastNMEA);
						m_position.SetHour(gpp.GetHour());
						m_position.SetMinute(gpp.GetMinute());
						m_position.SetSecond(gpp.GetSecond());
						m_position.SetMillisecond(gpp.GetMillisecond());
						m_position.SetX(gpp.GetX());
						m_position.SetY(gpp.GetY());
						m_position.SetZ(gpp.GetZ());
						m_position.SetQuality(gpp.GetQuality());
						m_position.SetSatellites(gpp.GetSatellites());
						m_position.SetPrecision(gpp.GetPrecision());
					}

					if (m_lastNMEA.StartsWith("$GPRMC") && m_nmeaSets.Contains("$GPRMC"))
					{
						GPPosition gpp = (GPPosition)NMEAParser.ParseGPRMC(m_lastNMEA);
						m_position.SetHour(gpp.GetHour());
						m_position.SetMinute(gpp.GetMinute());
						m_position.SetSecond(gpp.GetSecond());
						m_position.SetMillisecond(gpp.GetMillisecond());
						m_position.SetX(gpp.GetX());
						m_position.SetY(gpp.GetY());
						m_position.SetZ(gpp.GetZ());
						m_position.SetSpeedN(gpp.GetSpeedN());
						m_position.SetDirection(gpp.GetDirection());
					}

					if (m_lastNMEA.StartsWith("$GPGSA") && m_nmeaSets.Contains("$GPGSA"))
					{
						GPPosition gpp = (GPPosition)NMEAParser.ParseGPGSA(m_lastNMEA);
						m_position.SetPrecision(gpp.GetPrecision());
						m_position.SetPrecisionHorizontal(gpp.GetPrecisionHorizontal());
						m_position.SetPrecisionVertical(gpp.GetPrecisionVertical());
					}

					if (m_lastNMEA.StartsWith("$GPVTG") && m_nmeaSets.Contains("$GPVTG"))
					{
						GPPosition gpp = (GPPosition)NMEAParser.ParseGPVTG(m_lastNMEA);
						m_position.SetDirection(gpp.GetDirection());
						m_position.SetSpeedN(gpp.GetSpeedN());
						m_position.SetSpeedKmh(gpp.GetSpeedKmh());
					}


                }
                catch (Exception)
                {
                }
            }
		}
	}
}
