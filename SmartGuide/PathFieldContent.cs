using de.lorvetor.belvatra.interfaces;

namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// Class for storage of one path entry with a substitution string, the corresponding
	/// substitution string, the real path and the substitution path type.
	/// </summary>
	class PathFieldContent
	{
		/// <summary>
		/// Stores one substitution entry as given, with no checks.
		/// </summary>
		public PathFieldContent (SubstitutionPathType type, string newSubstitutionString, string newRealPath)
		{
			substitutionPathType = type;
			substitutionString = newSubstitutionString;
			realPath = newRealPath;
		}

		public SubstitutionPathType substitutionPathType;
		public string substitutionString;
		public string realPath;
	}
}
