namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// Collection of substituion path types; for better coding; doesnt have to be used
	/// </summary>
	public enum SubstitutionPathType
	{
		/// <summary>
		/// Null is 0, so an unassigned SubstitutionPathType reads as Null.
		/// </summary>
		Null,
		MainPath,
		DataPath,
		PropertyPath,
		ModulePath,
		LogPath,
		ModuleSubDir
	}
}
