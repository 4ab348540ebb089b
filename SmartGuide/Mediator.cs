/*
 * Builds the application from system.xml. The constructor reads the shared settings and path
 * substitutions into a base Configuration. Run then loads each listed module DLL, creates its
 * first concrete IModule type, initiates every loaded module and only then starts them. Modules
 * are found by id or name in the list Run fills, and events pass through a registry of EventField
 * entries keyed by event type, which is read and changed under a lock. Run must follow the
 * constructor, because it reads the module list from the reader the constructor opened.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.events;

namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// The mediator: loads, initiates and starts the modules listed in system.xml and
	/// passes the events between them.
	/// </summary>
	public class Mediator : IMediator
	{
		private MediatorView m_view;
		private ConfigReader m_systemReader;
		private Configuration m_baseConfiguration;
		private Configuration m_mediatorConfiguration;
		private string m_mainModuleName;
		private ArrayList m_modules;
		private ArrayList m_eventFields;

		/// <summary>
		/// Reads the settings and paths of system.xml beside SmartGuide.exe
		/// </summary>
		/// <param name="view">the main window that shows the messages</param>
		public Mediator(MediatorView view)
		{
			m_view = view;
			m_modules = new ArrayList();
			m_eventFields = new ArrayList();
			string basePath = AppDomain.CurrentDomain.BaseDirectory;

			// Run reads the modules from the same document
			ConfigReader reader = new ConfigReader(Path.Combine(basePath, "system.xml"));
			m_systemReader = reader;
			// Only the first character of splitchar is used, so an empty value fails here.
			m_baseConfiguration = new Configuration(reader.GetValue("settings", "valueprefix"),
				reader.GetValue("settings", "substitutionpathprefix"),
				reader.GetValue("settings", "splitchar")[0],
				reader.GetValue("settings", "decimalseparator"));

			// The three path lists are parallel arrays: entry i of each belongs together, so they
			// need equal lengths. Types are parsed ignoring case, and each real path is resolved
			// against the executable's folder, so "maps" becomes the full path of basePath\maps.
			string[] types = reader.GetValues("path", "type");
			string[] substitutions = reader.GetValues("path", "substitution");
			string[] realPaths = reader.GetValues("path", "realpath");
			for (int i = 0; i < types.Length; i++)
			{
				SubstitutionPathType type = (SubstitutionPathType) Enum.Parse(typeof(SubstitutionPathType), types[i], true);
				m_baseConfiguration.AddPath(type, substitutions[i], Path.GetFullPath(Path.Combine(basePath, realPaths[i])));
			}

			m_mediatorConfiguration = new Configuration(reader.GetValue("mediator", "configfile"), m_baseConfiguration);
			m_mainModuleName = reader.GetValue("mediator", "mainmodule");

			// The mediator registers its own handlers under id -1, which no module gets, since
			// module ids start at 0.
			AddEventListener(typeof(MessageEvent), new ModuleEventHandler(HandleMessageEvent), -1);
			AddEventListener(typeof(ShowModuleEvent), new ModuleEventHandler(HandleShowModuleEvent), -1);
		}

		public IConfiguration GetMediatorConfiguration()
		{
			return m_mediatorConfiguration;
		}

		/// <summary>
		/// Loads every module of system.xml from its DLL, initiates them, then starts them in the listed order
		/// </summary>
		public void Run()
		{
			string[] names = m_systemReader.GetValues("module", "name");
			string[] dllNames = m_systemReader.GetValues("module", "dll");
			string[] configFiles = m_systemReader.GetValues("module", "configfile");
			// The document is cleared only after all three module lists have been read.
			m_systemReader.ClearDocument();

			for (int i = 0; i < names.Length; i++)
			{
				m_view.AppendText("Loading " + names[i] + " ...");
				// Each module gets its index in m_modules as its id, which GetModule(int) finds
				// again.
				Assembly assembly = Assembly.LoadFrom(Path.Combine(m_baseConfiguration.GetRealPath(SubstitutionPathType.ModulePath), dllNames[i] + ".dll"));
				foreach (Type type in assembly.GetTypes())
				{
					// Only the first matching type of each DLL is used. A DLL with none adds no
					// module, so later ids shift down and its name shows only its Loading line.
					if (type.IsClass && !type.IsAbstract && TypeChecker.IsEqualOrSubTypeOf(type, typeof(IModule)))
					{
						IModule module = (IModule) Activator.CreateInstance(type);
						module.Init(this, m_modules.Count, names[i], dllNames[i], new Configuration(configFiles[i], m_baseConfiguration));
						m_modules.Add(module);
						m_view.AppendText(names[i] + " initiated");
						break;
					}
				}
			}

			// No module starts before every module is initiated, so a Start may already register
			// with or send events to any other module.
			foreach (IModule module in m_modules)
			{
				module.Start();
				m_view.AppendText(module.GetName() + " started");
			}

			ShowMainModule();
		}

		public void ShowMainModule()
		{
			// An unknown main module name shows nothing.
			ShowModule(m_mainModuleName, -1);
		}

		private IModule GetModule(int id)
		{
			foreach (IModule module in m_modules)
			{
				if (module.GetId() == id)
				{
					return module;
				}
			}
			return null;
		}

		private IModule GetModule(string moduleName)
		{
			foreach (IModule module in m_modules)
			{
				if (module.GetName() == moduleName)
				{
					return module;
				}
			}
			return null;
		}

		public void ChangeModuleState(int id, LifeCycleState newState, int senderId)
		{
			// Unknown ids and states other than Started, Paused and Stopped are ignored, and
			// senderId is not used.
			IModule module = GetModule(id);
			if (module != null)
			{
				switch (newState)
				{
					case LifeCycleState.Started:
						module.Start();
						break;
					case LifeCycleState.Paused:
						module.Pause();
						break;
					case LifeCycleState.Stopped:
						module.Stop();
						break;
				}
			}
		}

		public void ChangeModuleState(string moduleName, LifeCycleState newState, int senderId)
		{
			IModule module = GetModule(moduleName);
			if (module != null)
			{
				ChangeModuleState(module.GetId(), newState, senderId);
			}
		}

		public void AddEventListener(Type eventType, ModuleEventHandler eventHandler, int moduleId)
		{
			lock (m_eventFields)
			{
				// There is one EventField per event type. A second handler from the same module
				// for that type is dropped, so the module keeps its first one.
				foreach (EventField field in m_eventFields)
				{
					if (field.eventType == eventType)
					{
						if (!field.ContainsHandlerForModule(moduleId))
						{
							field.eventContent.Add(new EventFieldContent(eventHandler, moduleId));
						}
						return;
					}
				}
				m_eventFields.Add(new EventField(eventType, eventHandler, moduleId));
			}
		}

		public void RemoveEventListener(Type eventType, int moduleId)
		{
			lock (m_eventFields)
			{
				foreach (EventField field in m_eventFields)
				{
					if (field.eventType == eventType)
					{
						field.RemoveHandlerForModule(moduleId);
					}
				}
			}
		}

		public void RemoveAllEventListeners(int moduleId)
		{
			lock (m_eventFields)
			{
				foreach (EventField field in m_eventFields)
				{
					field.RemoveHandlerForModule(moduleId);
				}
			}
		}

		/// <summary>
		/// Calls every handler registered for the event's type or one of its base types
		/// </summary>
		public void SendEvent(object sender, IEventObject eventObject)
		{
			// Handlers are copied under the lock and called after it is released, so a handler may
			// add or remove listeners or send events without changing the loop or waiting on
			// m_eventFields. A listener on a base type also gets derived events, and handlers run
			// on the sender's thread.
			ArrayList handlers = new ArrayList();
			lock (m_eventFields)
			{
				foreach (EventField field in m_eventFields)
				{
					if (TypeChecker.IsEqualOrSubTypeOf(eventObject.GetType(), field.eventType))
					{
						handlers.AddRange(field.eventContent);
					}
				}
			}
			foreach (EventFieldContent content in handlers)
			{
				content.eventHandler(sender, eventObject);
			}
		}

		public void ShowModule(int moduleId, int senderId)
		{
			IModule module = GetModule(moduleId);
			if (module != null)
			{
				module.ShowView();
			}
		}

		public void ShowModule(string moduleName, int senderId)
		{
			IModule module = GetModule(moduleName);
			if (module != null)
			{
				ShowModule(module.GetId(), senderId);
			}
		}

		public void Exit()
		{
			// Every module is stopped before the view closes.
			foreach (IModule module in m_modules)
			{
				module.Stop();
			}
			m_view.Exit();
		}

		private void HandleMessageEvent(object sender, IEventObject eventObject)
		{
			// Events can arrive from threads other than the view's, so the text is marshaled onto
			// the view's thread through Invoke.
			if (m_view.InvokeRequired)
			{
				m_view.Invoke(new AddTextDelegate(m_view.PushText), new object[] {eventObject.GetMessage()});
			}
			else
			{
				m_view.PushText(eventObject.GetMessage());
			}
		}

		private void HandleShowModuleEvent(object sender, IEventObject eventObject)
		{
			// Only ShowModuleEvent or a subtype reaches this handler through its registration, so
			// the cast holds.
			ShowModule(((ShowModuleEvent) eventObject).GetModuleName(), -1);
		}
	}
}
