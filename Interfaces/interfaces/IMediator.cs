using System;

using de.lorvetor.belvatra.events;

namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// LORVETOR Modular Application Framework (OMAF) - Interface describes methods a controlMediator has to implement
	/// </summary>
	public interface IMediator
	{
		/// <summary>
		/// Run the controlMediator - loads and init all external libraries and start all defined modules
		/// </summary>
		void Run();

		/// <summary>
		/// Change state of a module with given id manualy
		/// </summary>
		/// <param name="id">module id to change state</param>
		/// <param name="newState">new state of module</param>
		/// <param name="senderId">module id that send the method call; -1 if controlMediator was caller</param>
		void ChangeModuleState(int id, LifeCycleState newState, int senderId);

		/// <summary>
		/// Change state of a module with given name manualy
		/// </summary>
		/// <param name="moduleName">module name to change state</param>
		/// <param name="newState">new state of module</param>
		/// <param name="senderId">module id that send the method call; -1 if controlMediator was caller</param>
		void ChangeModuleState(string moduleName, LifeCycleState newState, int senderId);

		/// <summary>
		/// Add a event listener to the controlMediator
		/// </summary>
		/// <param name="eventType">type of event to listen for (have to be a ModuleEvent)</param>
		/// <param name="eventHandler">eventHandler to inform about given event</param>
		/// <param name="moduleId">module id to inform about event via eventHandler</param>
		void AddEventListener(Type eventType, ModuleEventHandler eventHandler, int moduleId);

		/// <summary>
		/// Remove a event listener from the controlMediator
		/// </summary>
		/// <param name="eventType">type of event to listen for (have to be a ModuleEvent) and no longer has to be informed</param>
		/// <param name="moduleId">module id which was informed about event via eventHandler</param>
		void RemoveEventListener(Type eventType, int moduleId);

		/// <summary>
		/// Remove all event listeners from controlMediator that are dedicated for a module
		/// </summary>
		/// <param name="moduleId">module id to remove listeners of</param>
		void RemoveAllEventListeners(int moduleId);

		/// <summary>
		/// Send a event that want to reach all other modules
		/// </summary>
		/// <param name="sender">sender of event</param>
		/// <param name="eventObject">object inherit from EventObject that contains data</param>
		void SendEvent(object sender, IEventObject eventObject);

		/// <summary>
		/// Show the view of a module that is implemented IModule
		/// </summary>
		/// <param name="moduleId">module id to show</param>
		/// <param name="senderId">module id that send the method call; -1 if controlMediator was caller</param>
		void ShowModule(int moduleId, int senderId);

		/// <summary>
		/// Show the view of a module that is implemented IModule
		/// </summary>
		/// <param name="moduleName">module name to show</param>
		/// <param name="senderId">module id that send the method call; -1 if controlMediator was caller</param>
		void ShowModule(string moduleName, int senderId);

		/// <summary>
		/// Exit the program
		/// </summary>
		void Exit();
	}
}
