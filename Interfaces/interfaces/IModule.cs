namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// LORVETOR Modular Application Framework (OMAF) - All modules from system has to implement this interface
	/// </summary>
	public interface IModule : ILifeCycle
	{
		/// <summary>
		/// Method that is called to init the module
		/// </summary>
		/// <param name="controlMediator">controlMediator instance</param>
		/// <param name="id">module id</param>
		/// <param name="moduleName">module name</param>
		/// <param name="dllName">dll filename (without extension and path) - Window module have to pass full path</param>
		/// <param name="configuration">instance of IConfiguration - interface to access module specific configuration directly (module should not pres system.xml)</param>
		void Init(IMediator controlMediator, int id, string moduleName, string dllName, IConfiguration configuration);
	
		/// <summary>
		/// get module id that was given to module on module construction
		/// </summary>
		/// <returns>id of type int</returns>
		int GetId();

		/// <summary>
		/// show view, if the module has one
		/// </summary>
		void ShowView();

		/// <summary>
		/// get name of module
		/// </summary>
		/// <returns>string with module name</returns>
		string GetName();

		/// <summary>
		/// get name of module's dll file without path
		/// </summary>
		/// <returns>string with filename of module's dll (pure name without path)</returns>
		string GetDllName();
	}
}
