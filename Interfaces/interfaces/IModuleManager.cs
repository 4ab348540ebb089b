namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// LORVETOR Modular Application Framework (OMAF) - This interface should be implemented by the module that manages all other modules
	/// </summary>
	public interface IModuleManager : IModule
	{
		/// <summary>
		/// setter method for module list
		/// </summary>
		/// <param name="moduleList">ArrayList with module descriptions to load</param>
		void SetModuleList(System.Collections.ArrayList moduleList);
	}
}
