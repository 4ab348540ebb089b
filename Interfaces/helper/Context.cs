using System.Collections;

namespace de.lorvetor.belvatra.helper
{
	/// <summary>
	/// A tree of context entries, e.g. the vocabularies of a route
	/// </summary>
	public class Context
	{
		private ArrayList m_entries;

		public Context()
		{
			m_entries = new ArrayList();
		}

		public void AddContextEntry(ContextEntry entry)
		{
			m_entries.Add(entry);
		}

		/// <summary>
		/// Gets every entry and every sub entry of the context in one flat list
		/// </summary>
		/// <returns>all context entries</returns>
		public ContextEntry[] GetAllContextEntries()
		{
			ArrayList allEntries = new ArrayList();
			// Pre-order, depth first: an entry comes before its sub entries, so A holding B, then
			// C, gives A, B, C.
			AddEntries(allEntries, (ContextEntry[])m_entries.ToArray(typeof(ContextEntry)));
			return (ContextEntry[])allEntries.ToArray(typeof(ContextEntry));
		}

		/// <summary>
		/// An entry must never be its own descendant, or this recursion never ends.
		/// </summary>
		private static void AddEntries(ArrayList allEntries, ContextEntry[] entries)
		{
			foreach (ContextEntry entry in entries)
			{
				allEntries.Add(entry);
				AddEntries(allEntries, entry.GetSubEntries());
			}
		}
	}

	/// <summary>
	/// One entry of a context: a title, a value ("1" on, "0" off), an uid and its sub entries
	/// </summary>
	public class ContextEntry
	{
		private string m_title;
		private string m_value;
		private string m_uid;
		private ArrayList m_subEntries;

		/// <summary>
		/// Entries made with this overload have a null uid.
		/// </summary>
		public ContextEntry(string title, string value) : this(title, value, null)
		{
		}

		public ContextEntry(string title, string value, string uid)
		{
			m_title = title;
			m_value = value;
			m_uid = uid;
			m_subEntries = new ArrayList();
		}

		public void AddSubEntry(ContextEntry entry)
		{
			m_subEntries.Add(entry);
		}

		#region Getter
		public string GetValue()
		{
			return m_value;
		}

		public string GetUid()
		{
			return m_uid;
		}

		public ContextEntry[] GetSubEntries()
		{
			// Returns a new array each call, so changing it leaves the entry's sub entries
			// untouched.
			return (ContextEntry[])m_subEntries.ToArray(typeof(ContextEntry));
		}
		#endregion
	}
}
