using de.lorvetor.belvatra.events;

namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// OMAF basic event handler which works with all IEventObjects
	/// </summary>
	public delegate void ModuleEventHandler(object sender, IEventObject eventObject);
}
