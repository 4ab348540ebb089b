/*
 * Init reads the configuration and picks a position source, a file replay or a GPS receiver
 * component, and this module's own timer later turns that source's current fix into PositionEvents
 * sent through the mediator, one per configured coordinate type. Start registers the event
 * listener, creates the timer and starts the source; Pause and Stop undo this, and Stop also drops
 * the source. SelectPositioningMethod can swap sources at any time, carrying over whether
 * positioning ran and whether recording was on. While recording, buffered NMEA lines go to a
 * timestamped .gps file; the view is updated through Invoke only after ShowView.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.events;

namespace de.lorvetor.belvatra.modules.position
{
	public class PositionModule : IModule, ILifeCycle
	{
		private IMediator m_mediator = null;
		private PositionModuleView m_view = null;
		private String m_moduleName = null;
		private String m_dllName = null;
		private int m_moduleId = -1;
		private LifeCycleState m_state = LifeCycleState.Created;
		private Timer m_eventTimer = null;
		private int m_updateTime = 1000;
		private IPosComponent m_posComponent = null;
		private IConfiguration m_configuration = null;
		private bool m_isRecording = false;
		private TextWriter m_recordWriter = null;
		/// <summary>
		/// Whether the source is meant to run; SelectPositioningMethod uses it to start a newly
		/// created source.
		/// </summary>
		private bool m_positioningStarted = false;
		/// <summary>
		/// Sentence prefixes to record, or a single entry "all" for every line; filled from
		/// configuration in Init.
		/// </summary>
		private ArrayList m_recordNMEASets = new ArrayList();
		private CoordinateConverter m_coordinateConverter = null;
		/// <summary>
		/// Lower-cased type names from configuration; each one yields a separate PositionEvent per
		/// tick.
		/// </summary>
		private ArrayList m_coordinateTypes = new ArrayList();
		/// <summary>
		/// Set by ShowView; every Invoke on the view is skipped until then.
		/// </summary>
		private bool m_viewShowed = false;
		/// <summary>
		/// Added to coordinates before conversion; the gk_ offsets below are added after conversion
		/// to GK instead, as SendPositionEvent decides.
		/// </summary>
		private double m_offset_geowgs84_x = 0;
		private double m_offset_geowgs84_y = 0;
		private double m_offset_geowgs84_z = 0;
		private double m_offset_gk_x = 0;
		private double m_offset_gk_y = 0;
		private double m_offset_gk_z = 0;
        	private string m_comport = "COM8";
        	private int m_baudrate = 4800;

		public PositionModule()
			{}

		#region IModule Member

		public void Init(IMediator mediator, int id, String moduleName, String dllName, IConfiguration configuration)
		{
			m_mediator = mediator;
			m_moduleId = id;
			m_moduleName = moduleName;
			m_dllName = dllName;

			m_configuration = configuration;
			// The view must exist before the Recording block below, because StartRecording updates
			// its checkbox.
			m_view = new PositionModuleView(this, m_configuration);
			
			String language = m_configuration.GetValueAsString("general","language");
			m_view.SetLanguage(language);
			
			m_state = LifeCycleState.Initiated;
			m_eventTimer = null;
			m_posComponent = null;
			m_coordinateConverter = new CoordinateConverter(m_configuration);

			String[] coordTypes = m_configuration.GetValuesAsString("coordinate","type");
			for(int i = 0; i < coordTypes.Length; i++)
			{
				m_coordinateTypes.Add(coordTypes[i].ToLower());
			}

            m_offset_geowgs84_x = m_configuration.GetValueAsDouble("offset","geowgs84_x");
            m_offset_geowgs84_y = m_configuration.GetValueAsDouble("offset","geowgs84_y");
            m_offset_geowgs84_z = m_configuration.GetValueAsDouble("offset","geowgs84_z");
            m_offset_gk_x = m_configuration.GetValueAsDouble("offset","gk_x");
            m_offset_gk_y = m_configuration.GetValueAsDouble("offset","gk_y");
            m_offset_gk_z = m_configuration.GetValueAsDouble("offset","gk_z");

            m_comport = m_configuration.GetValueAsString("GPS","Port");
            m_baudrate = m_configuration.GetValueAsInt32("GPS","baudrate");
			m_updateTime = configuration.GetValueAsInt32("General","SendTime");


			if (m_configuration.GetValueAsString("GPS","Active") == "1")
			{
				m_view.SetPositioningMethodChecked(PositioningMethod.GPS);
				this.SelectPositioningMethod(PositioningMethod.GPS);
			}
			// Checked after GPS, so when both are active the file component replaces the GPS one.
			if (m_configuration.GetValueAsString("File","Active") == "1")
			{
				m_view.SetPositioningMethodChecked(PositioningMethod.File);
				this.SelectPositioningMethod(PositioningMethod.File);
			}

			// StartRecording does nothing unless a source was selected above, so recording from
			// configuration needs GPS or File active.
			if (m_configuration.GetValueAsString("Recording","Active") == "1")
			{
				m_view.SetRecordingChecked(true);
				StartRecording();
			}
			else
			{
				m_view.SetRecordingChecked(false);
			}

			String [] dataSets = m_configuration.GetValuesAsString("Recording","NMEADataSet");
			for(int i = 0; i < dataSets.Length; i++)
			{
				m_recordNMEASets.Add(dataSets[i]);
			}

            m_configuration.ClearDocument();
		}

		public void Start()
		{
			if (m_state != LifeCycleState.Started)
			{
				// The guard makes a repeated Start a no-op; coming back from Pause, this
				// re-registers the listener, recreates the timer and restarts the kept source.
				m_mediator.AddEventListener(typeof(PositionEvent), new ModuleEventHandler(this.HandlePositionEvent),m_moduleId);
				m_state = LifeCycleState.Started;
			    TimerCallback callback = new TimerCallback(SendPositionEvent);
			    m_eventTimer = new Timer(callback,null,m_updateTime,m_updateTime);
            
				if (m_posComponent != null)
				{
					this.StartSelectedPositioningMethod();
				}
			}
		}
		
		/// <summary>
		/// Stops the source and timer but keeps the component and any open recording file, so Start
		/// resumes with the same source.
		/// </summary>
		public void Pause()
		{
			if (m_state != LifeCycleState.Paused)
			{
				m_mediator.RemoveEventListener(typeof(PositionEvent),m_moduleId);
                if (m_posComponent != null)
                {
                    m_posComponent.Stop();
                }
                if (m_eventTimer != null)
                {
                    m_eventTimer.Dispose();
                    m_eventTimer = null;
                }
				m_state = LifeCycleState.Paused;
			}
		}
		
		public void Stop()
		{
			if (m_state != LifeCycleState.Stopped)
			{
			    // The timer goes first so no tick uses the component after it is cleared;
			    // StopRecording must run while the component is set, since it does nothing when it
			    // is null and the file would stay open.
			    if (m_eventTimer != null)
			    {
				    m_eventTimer.Dispose();
			        m_eventTimer = null;
			    }

				this.StopRecording();

                if (m_posComponent != null)
                {
                    m_posComponent.Stop();
				    this.m_posComponent = null;
                }

				m_mediator.RemoveAllEventListeners(m_moduleId);
				m_state = LifeCycleState.Stopped;
			}
		}

		public LifeCycleState GetState()
		{
			return m_state;
		}

		public void ShowView()
		{
			if (m_view != null)
			{
				m_view.Show();
				m_viewShowed = true;
			}
		}

        public int GetId()
        {
            return m_moduleId;
        }

        public String GetName()
        {
            return m_moduleName;
        }

		public String GetDllName()
		{
			return m_dllName;
		}

		#endregion

		#region ILifeCycle Member

        /// <summary>
        /// Only X and Y change; the Z offset keeps its configured value. New values apply from the
        /// next tick.
        /// </summary>
        public void SetOffsetGK(double x, double y)
        {
            m_offset_gk_x = x;
            m_offset_gk_y = y;
        }

		#endregion

		public void StartRecording()
		{
            if (m_posComponent != null && m_isRecording == false)
            {
                String targetpath = m_configuration.GetValueAsString("recording","targetpath");
                if (!Directory.Exists(targetpath))
                {
                    Directory.CreateDirectory(targetpath);
                }

                // Name is year, two-digit month and day, underscore, two-digit hour, minute,
                // second: 9:07:03 on day 5 of month 3 gives the year then 0305_090703.gps;
                // FileMode.Create replaces a same-named file.
                DateTime now = DateTime.Now;
                String nowstring = "";
                nowstring += now.Year.ToString();
                if (now.Month < 10)
                {
                    nowstring += "0";
                }
                nowstring += now.Month.ToString();
                if (now.Day < 10)
                {
                    nowstring += "0";
                }
                nowstring += now.Day.ToString();
                nowstring += "_";
                if (now.Hour < 10)
                {
                    nowstring += "0";
                }
                nowstring += now.Hour.ToString();
                if (now.Minute < 10)
                {
                    nowstring += "0";
                }
                nowstring += now.Minute.ToString();
                if (now.Second < 10)
                {
                    nowstring += "0";
                }
                nowstring += now.Second.ToString();
                nowstring += ".gps";
                
                targetpath = Path.Combine(targetpath, nowstring);
                FileStream fs = new FileStream(targetpath,FileMode.Create,FileAccess.Write);
                m_recordWriter = new StreamWriter(fs);
                m_isRecording = true;


                m_view.SetRecordingChecked(true);
                // From here the component buffers each line it reads, and SendPositionEvent drains
                // that buffer into the file.
                m_posComponent.SetRecordMode(true);
            }
        }

		public void StopRecording()
		{
			if (m_posComponent != null && m_isRecording == true)
			{
				m_recordWriter.Close();
				m_recordWriter = null;
				m_isRecording = false;
				m_view.SetRecordingChecked(false);
				// Also makes the component drop lines buffered but not yet written.
				m_posComponent.SetRecordMode(false);
			}
		}

		public void SelectPositioningMethod(PositioningMethod posMethod)
		{
			// Both flags are read before the stops below clear them, so the new source can be
			// restarted and recording resumed.
			bool wasRecording = m_isRecording;
			this.StopRecording();
			bool wasStarted = m_positioningStarted;
			this.StopSelectedPositioningMethod();
			//Reselect new PosMethod
			m_posComponent = null;

			switch (posMethod)
			{
				case PositioningMethod.File:
					// Opens the configured file immediately, so a bad path throws out of this
					// method with the old source already stopped and m_posComponent null.
					m_posComponent = new FilePosComponent(m_configuration.GetValueAsString("File","Filepath"));
					if(wasStarted)
					{
				        this.StartSelectedPositioningMethod();
					}
					if (TypeChecker.IsEqualOrSubTypeOf(m_posComponent.GetType(),typeof(IPosNMEA)))
					{
						((IPosNMEA)m_posComponent).SetNMEADataSets(m_configuration.GetValuesAsString("File","NMEADataSet"));
					}
					// If the component is running, FilePosComponent applies the new period to its
					// timer at once; otherwise it is used when the component starts.
					int newUpdateTime = m_configuration.GetValueAsInt32("File","UpdateTime");
					m_posComponent.SetUpdateTime(newUpdateTime);
					break;
				case PositioningMethod.GPS:
					m_posComponent = new GPSPosComponent(m_comport, m_baudrate);
					if(wasStarted)
					{
				        this.StartSelectedPositioningMethod();
					}
					if (TypeChecker.IsEqualOrSubTypeOf(m_posComponent.GetType(),typeof(IPosNMEA)))
					{
						((IPosNMEA)m_posComponent).SetNMEADataSets(m_configuration.GetValuesAsString("GPS","NMEADataSet"));
					}
					int newUpdateTime2 = m_configuration.GetValueAsInt32("GPS","UpdateTime");
					m_posComponent.SetUpdateTime(newUpdateTime2);
					break;
			}

			// If StartSelectedPositioningMethod above already restarted recording because the
			// view's checkbox is set, this call does nothing through the m_isRecording guard.
			if (wasRecording == true)
			{
				this.StartRecording();
			}
            m_configuration.ClearDocument();
		}

        /// <summary>
        /// Stored only; the values reach the receiver when GPS is next selected, since
        /// GPSPosComponent is created from them in SelectPositioningMethod.
        /// </summary>
        public void SetConnectionParameters(String comPort, int baudRate)
        {
            m_comport = comPort;
            m_baudrate = baudRate;
        }

		public void StartSelectedPositioningMethod()
		{
			if (m_posComponent != null)
			{
				m_posComponent.Start();
			}
			if (m_view.IsRecordingChecked())
			{
				this.StartRecording();
			}
			m_positioningStarted = true;
		}
		
		public void StopSelectedPositioningMethod()
		{
			if (m_posComponent != null)
			{
				m_posComponent.Stop();
			}
			this.StopRecording();
			m_positioningStarted = false;
		}
		
		public IPosComponent GetPosComponent()
		{
			return m_posComponent;
		}
		
		/// <summary>
		/// Runs on a timer thread every m_updateTime milliseconds and does nothing unless the
		/// source reports itself active.
		/// </summary>
		private void SendPositionEvent(Object timerstate)
		{
			// Any exception ends this tick quietly; the next tick starts over.
			try
			{
                if (m_posComponent != null && m_posComponent.IsActive())
            	{
					GPPosition gpp = (GPPosition)m_posComponent.GetPosition();
					Position3D p3d = new Position3D(gpp.GetX(),gpp.GetY(),gpp.GetZ());
						
					p3d.SetPrecision(gpp.GetPrecision());
					// An exact (0, 0) X/Y is still sent, but marked invalid.
					if(gpp.GetX() == 0 && gpp.GetY() == 0)
					{
						p3d.SetValid(false);
					}
					else
					{
						p3d.SetValid(true);
					}
					
					for(int i = 0; i < this.m_coordinateTypes.Count; i++)
					{
						Position3D p3dconverted = new Position3D(p3d);
						// WGS84 offsets apply to every type except gk, and to gk only when all gk
						// offsets are zero, so gk gets one offset set, never both: with gk_x 10
						// and the rest 0, gk is converted unshifted and then gets 10 added to X.
						if ((m_offset_gk_x == 0 && m_offset_gk_y == 0 && m_offset_gk_z == 0 && ((String)m_coordinateTypes[i]).Equals("gk")) || ((String)m_coordinateTypes[i]).Equals("gk") == false)
						{
							p3dconverted.SetX(p3dconverted.GetX() + m_offset_geowgs84_x);
							p3dconverted.SetY(p3dconverted.GetY() + m_offset_geowgs84_y);
							p3dconverted.SetZ(p3dconverted.GetZ() + m_offset_geowgs84_z);
						}

						// A type name matching none of these cases is sent unconverted, with the
						// WGS84 offsets applied.
						switch(((String)m_coordinateTypes[i]))
						{
							case "xyzwgs84":
								m_coordinateConverter.ToXyzWGS84(p3dconverted);
								break;
							case "xyzdatum":
								m_coordinateConverter.ToXyzDatum(p3dconverted);
								break;
							case "geodatum":
								m_coordinateConverter.ToGeoDatum(p3dconverted);
								break;
							case "gk":
								m_coordinateConverter.ToGK(p3dconverted);
								if (m_offset_gk_x != 0 || m_offset_gk_y != 0 || m_offset_gk_z != 0)
								{
									p3dconverted.SetX(p3dconverted.GetX() + m_offset_gk_x);
									p3dconverted.SetY(p3dconverted.GetY() + m_offset_gk_y);
									p3dconverted.SetZ(p3dconverted.GetZ() + m_offset_gk_z);
								}
								break;
						}

						PositionEvent positionEvent = new PositionEvent(p3dconverted);
						String method_mess = "";
						if (m_posComponent.GetPositioningMethod() == PositioningMethod.File)
						{
							method_mess = "File";
						}
						if (m_posComponent.GetPositioningMethod() == PositioningMethod.GPS)
						{
							method_mess = "GPS";
						}
						// Time fields are not zero-padded, so 9:07:03 reads 9:7:3.
						positionEvent.SetMessage(method_mess + ": Position Event (Time: " + gpp.GetHour().ToString() + ":" + gpp.GetMinute().ToString() + ":" + gpp.GetSecond().ToString() + ")");
						m_mediator.SendEvent(this,positionEvent);
					}
					if (TypeChecker.IsEqualOrSubTypeOf(m_posComponent.GetType(), typeof(IPosNMEA)))
		    		{
						if (m_viewShowed)
						{
							PositionModuleShowInfo showinfo = new PositionModuleShowInfo(m_view.ShowInfo);
							m_view.Invoke(showinfo,new Object[] {((IPosNMEA)m_posComponent).GetLastNMEAString() });
						}

						if (m_isRecording)
						{
							String[] blockStr = ((IPosNMEA)m_posComponent).GetLastNMEABlock();

							// With a prefix list, a line is kept when its first six characters,
							// such as "$GPGGA", are in the list; a single "all" entry keeps every
							// line; an empty list writes nothing, though the buffer is still
							// drained.
							if(m_recordNMEASets.Count >= 1 && ((String)m_recordNMEASets[0]).ToLower().Equals("all") == false)
							{
								for(int i = 0; i < blockStr.Length;i++)
								{
									if (m_recordNMEASets.Contains(blockStr[i].Substring(0,6)))
									{
										try
										{
											m_recordWriter.WriteLine(blockStr[i]);
											m_recordWriter.Flush();
										}
										catch
										{
											// A failed write stops recording, closing the file.
											this.StopRecording();
											m_posComponent.SetRecordMode(false);
										}
									}
								}
							}
							if (m_recordNMEASets.Count == 1 && ((String)m_recordNMEASets[0]).ToLower().Equals("all"))
							{
								for(int i = 0; i < blockStr.Length;i++)
								{
									try
									{
										m_recordWriter.WriteLine(blockStr[i]);
										m_recordWriter.Flush();
									}
									catch
									{
										this.StopRecording();
										m_posComponent.SetRecordMode(false);
									}
								}
							}
						}
					}
	
					if (m_viewShowed)
					{
						PositionModuleShowDetails showdetails = new PositionModuleShowDetails(m_view.ShowDetails);
						// The details view gets the component's live GPPosition object, not a
						// copy.
						m_view.Invoke(showdetails,new Object[] {gpp });
					} 
	            }
			}
			catch
			{}
		}

		public void HandlePositionEvent(Object sender, IEventObject eventObject)
		{
			// Matches the exact PositionEvent type only. GK positions go to ShowPositionGK and all
			// others to ShowPosition, and nothing is shown before ShowView.
			if (eventObject.GetType() == typeof(PositionEvent))
			{
				if (m_viewShowed == true)
				{
					PositionEvent positionEvent = (PositionEvent)eventObject;
					if (positionEvent.GetPosition().GetCoordinateType() == CoordinateType.GK)
					{
						PositionModuleShowPositionGK showpositionGK = new PositionModuleShowPositionGK(m_view.ShowPositionGK);
						m_view.Invoke(showpositionGK,new Object[] {(Double)positionEvent.GetX(),(Double)positionEvent.GetY() });
					}
					else
					{
						PositionModuleShowPosition showposition = new PositionModuleShowPosition(m_view.ShowPosition);
						m_view.Invoke(showposition,new Object[] {(Double)positionEvent.GetX(),(Double)positionEvent.GetY() });
					}
				}
			}
			
		}
	}
}
