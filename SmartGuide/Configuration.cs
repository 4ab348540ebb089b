using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.IO;

using de.lorvetor.belvatra.interfaces;

namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// Diese Klasse verwaltet den Zugriff auf die Konfiguration einer Konfigurationsdatei,
	/// die im XML-Format vorliegen muss.
	/// </summary>
	class Configuration : IConfiguration
	{
		private string m_filename;
		private ArrayList m_paths;
		private string m_substitutionPathPrefix;
		private string m_valuePrefix;
		private char m_splitChar;
		private XmlDocument m_document;
		private string m_decimalSeparator;

		/// <summary>
		/// Konstruktor für eine einfacher Konfigurationsdatei. Hier muss keine Datei geladen werden.
		/// </summary>
		/// <param name="valuePrefix"></param>
		/// <param name="substitutionPathPrefix"></param>
		/// <param name="splitChar"></param>
		/// <param name="decimalSeparator"></param>
		public Configuration (string valuePrefix, string substitutionPathPrefix, char splitChar, string decimalSeparator)
		{
			// No file is set, so this instance only carries paths and format settings, e.g. for
			// the copying constructor.
			m_filename = null;
			m_document = null;
			m_paths = new ArrayList ();
			m_valuePrefix = valuePrefix;
			m_substitutionPathPrefix = substitutionPathPrefix;
			m_splitChar = splitChar;
			m_decimalSeparator = decimalSeparator;
		}
		
		/// <summary>
		/// Konstruktor für die angegebene XML-Datei, der die Einstellungen der übergebenen Konfiguration übernimmt.
		/// Die Datei wird erst beim ersten Zugriff geladen.
		/// </summary>
		/// <param name="filename"></param>
		public Configuration (string filename, Configuration copyCfg)
		{
			m_filename = filename;
			m_document = null;
			m_paths = new ArrayList ();
			for (int i = 0; i < copyCfg.CountPaths(); ++i)
			{
				// New entries are built rather than sharing the source objects, because AddPath
				// changes entries in place and would otherwise alter both configurations.
				m_paths.Add (new PathFieldContent (copyCfg.GetPathAt (i).substitutionPathType, copyCfg.GetPathAt (i).substitutionString, copyCfg.GetPathAt (i).realPath));
			}
			m_valuePrefix = copyCfg.GetValuePrefix ();
			m_substitutionPathPrefix = copyCfg.GetSubstitutionPathPrefix ();
			m_splitChar = copyCfg.GetSplitChar ();
			m_decimalSeparator = copyCfg.GetDecimalSeparator ();
		}

		public string GetDecimalSeparator ()
		{
			return m_decimalSeparator;
		}

		private void LoadDocument()
		{
			m_document = new XmlDocument ();
			// No external resources such as DTDs or entities are fetched while loading.
			m_document.XmlResolver = null;
			// Without a PropertyPath entry the real path is "", and the file name is used
			// unchanged.
			m_document.Load (Path.Combine (GetRealPath (SubstitutionPathType.PropertyPath), m_filename));
		}

		public void ClearDocument ()
		{
			// The next lookup reloads the file from disk.
			m_document = null;
		}
		
		/// <summary>
		/// Liefert die Anzahl der verfügbaren Pfade.
		/// </summary>
		/// <returns></returns>
		public int CountPaths ()
		{
			return m_paths.Count;
		}

		/// <summary>
		/// Fügt einen neuen Pfadersetzungseintrag hinzu oder ersetzt einen bestehenden
		/// (basierend auf dem SubstitutionPathType).
		/// </summary>
		/// <param name="type"></param>
		/// <param name="newSubstitutionString"></param>
		/// <param name="newRealPath"></param>
		public void AddPath (SubstitutionPathType type, string newSubstitutionString, string newRealPath)
		{
			// At most one entry per type is kept; a second call with the same type overwrites it.
			bool found = false;
			for (int i = 0; i < m_paths.Count; ++i)
			{
				if (((PathFieldContent) m_paths[i]).substitutionPathType == type)
				{
					((PathFieldContent) m_paths[i]).realPath = newRealPath;
					((PathFieldContent) m_paths[i]).substitutionString = newSubstitutionString.ToLower ();
					found = true;
					break;
				}
			}
			if (!found)
			{
				m_paths.Add (new PathFieldContent (type, newSubstitutionString.ToLower (), newRealPath));
			}
		}

		/// <summary>
		/// Liefert den Inhalt des Pfadeintrags mit der angegebenen index-Nummer.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public PathFieldContent GetPathAt (int index)
		{
			if (index < m_paths.Count && index >= 0)
			{
				return (PathFieldContent) m_paths[index];
			}
			// An index outside the list gives null.
			return null;
		}

		/// <summary>
		/// Liefert den zu substituierenden Pfad anhand des angegebenen SubstitutionsPfadtyps.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public string GetRealPath (SubstitutionPathType type)
		{
			for (int i = 0; i < m_paths.Count; ++i)
			{
				if (((PathFieldContent) m_paths[i]).substitutionPathType == type)
				{
					string str = ((PathFieldContent) m_paths[i]).realPath;
					return str;
				}
			}
			// An unknown type gives "", which Path.Combine skips over.
			return "";
		}

		/// <summary>
		/// Liefert den zu substituierenden Pfad anhand der gegebenen Ersetzungszeichenkette.
		/// </summary>
		/// <param name="substitutionString"></param>
		/// <returns></returns>
		public SubstitutionPathType GetSubstitutionPathType (string substitutionString)
		{
			for (int i = 0; i < m_paths.Count; ++i)
			{
				// Only the input is lowercased, so the prefix has to be lowercase in order to
				// match.
				if ((m_substitutionPathPrefix + ((PathFieldContent) m_paths[i]).substitutionString) == substitutionString.ToLower())
				{
					return ((PathFieldContent) m_paths[i]).substitutionPathType;
				}
			}
			// Null is returned when no entry matches; GetRealPath then gives "" unless a Null
			// entry exists.
			return SubstitutionPathType.Null;
		}

		/// <summary>
		/// Liefert den Wertepräfix zurück.
		/// </summary>
		/// <returns></returns>
		public string GetValuePrefix ()
		{
			return m_valuePrefix;
		}

		/// <summary>
		/// Liefert den Ersetzungspfadpräfix.
		/// </summary>
		/// <returns></returns>
		public string GetSubstitutionPathPrefix ()
		{
			return m_substitutionPathPrefix;
		}

		/// <summary>
		/// Liefert den Trenner zurück, der beim Aufteilen eines Werteeintrags in
		/// der XML-Datei verwendet werden soll.
		/// </summary>
		/// <returns></returns>
		public char GetSplitChar ()
		{
			return m_splitChar;
		}

		public string GetAttribute(string node, string attribute)
		{
			string retVal = null;
			if (m_document == null)
			{
				LoadDocument ();
			}
			// GetElementsByTagName matches case-sensitively, so element names in the file must be
			// lowercase. Attribute names are compared without regard to case.
			XmlNodeList groups = m_document.GetElementsByTagName (node.ToLower ());
			bool found = false;
			foreach (XmlNode groupNode in groups)
			{
				foreach (XmlAttribute attributeNode in groupNode.Attributes)
				{
					if (attributeNode.Name.ToLower () == attribute.ToLower ())
					{
						retVal = attributeNode.InnerText;
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
			// Takes the first match in document order; null if none is found.
			return retVal;
		}

		/// <summary>
		/// Liefert den Wert aus der Gruppe für den angegebenen String.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		private string GetValue (string group, string key)
		{
			string retVal = null;
			if (m_document == null)
			{
				LoadDocument ();
			}

			// The group tag must be lowercase in the file; key names are matched without regard to
			// case. The first match wins, and a missing key gives null.
			XmlNodeList groups = m_document.GetElementsByTagName (group.ToLower ());
			bool found = false;
			foreach (XmlNode groupNode in groups)
			{
				foreach (XmlNode node in groupNode.ChildNodes)
				{
					if (node.Name.ToLower () == key.ToLower ())
					{
						retVal = ParseRetValue (node.InnerText);
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Liefert die Werte der Gruppe für den angegebenen String.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		private string[] GetValues (string group, string key)
		{
			ArrayList values = new ArrayList ();
			if (m_document == null)
			{
				LoadDocument ();
			}

			// Collects matches from all groups in document order; the array is empty when none are
			// found.
			XmlNodeList groups = m_document.GetElementsByTagName (group.ToLower ());
			foreach (XmlNode groupNode in groups)
			{
				foreach (XmlNode node in groupNode.ChildNodes)
				{
					if (node.Name.ToLower () == key.ToLower ())
					{
						values.Add (ParseRetValue (node.InnerText));
					}
				}
			}
			return (string[]) values.ToArray (typeof (string));
		}

		/// <summary>
		/// Liefert einen String für den angegebenen key in der gewünschten Gruppe.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public string GetValueAsString (string group, string key)
		{
			return GetValue (group, key);
		}
		
		/// <summary>
		/// Liefert einen Doublewert für den angegebenen key in der gewünschten Gruppe.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public Double GetValueAsDouble (string group, string key)
		{
			System.Globalization.NumberFormatInfo myNFI = new System.Globalization.NumberFormatInfo();
			myNFI.NumberDecimalSeparator = m_decimalSeparator;
			return Convert.ToDouble (GetValue (group, key), myNFI);
		}
		
		/// <summary>
		/// Liefert einen Int32-Wert für den angegebenen key in der gewünschten Gruppe.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public Int32 GetValueAsInt32 (string group, string key)
		{
			// Parsed with the current culture; a missing key gives 0.
			return Convert.ToInt32 (GetValue (group, key));
		}

		/// <summary>
		/// Liefert alle Strings für den angegebenen key in der gewünschten Gruppe.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public string[] GetValuesAsString (string group, string key)
		{
			return GetValues (group, key);
		}

		/// <summary>
		/// Liefert alle Doublewerte für den angegebenen key in der gewünschten Gruppe.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public double[] GetValuesAsDouble (string group, string key)
		{
			string [] values = GetValues (group, key);
			ArrayList retVals = new ArrayList ();

			System.Globalization.NumberFormatInfo myNFI = new System.Globalization.NumberFormatInfo();
			myNFI.NumberDecimalSeparator = m_decimalSeparator;
			for (int i = 0; i < values.Length; i++)
			{
				retVals.Add (Convert.ToDouble (values[i], myNFI));
			}
			return (double[]) retVals.ToArray (typeof (double));
		}

		/// <summary>
		/// Liefert alle Int32-Werte für den angegebenen key in der gewünschten Gruppe.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public Int32[] GetValuesAsInt32 (string group, string key)
		{
			string [] values = GetValues (group, key);
			ArrayList retVals = new ArrayList ();

			for (int i = 0; i < values.Length; i++)
			{
				retVals.Add (Convert.ToInt32 (values[i]));
			}
			return (Int32[]) retVals.ToArray (typeof (Int32));
		}

		/// <summary>
		/// Diese Methode ersetzt die Ersetzungspfade im Rückgabewert durch die
		/// in der Konfigurationsklasse vorhandenen realen Pfade.
		/// </summary>
		/// <param name="retValue"></param>
		/// <returns></returns>
		private string ParseRetValue (string retValue)
		{
			// Only text that begins with the value prefix is rewritten; any other text is returned
			// as it stands. Example: with value prefix "@", split char ';' and path prefix "%",
			// "@%data;maps;a.xml" becomes the real path registered for "data", combined with
			// "maps" and "a.xml".
			if (retValue.StartsWith (m_valuePrefix))
			{
				retValue = retValue.Remove (0, m_valuePrefix.Length);
				string [] parts = retValue.Split (m_splitChar);
				retValue = "";
				foreach (string part in parts)
				{
					if (part.StartsWith (m_substitutionPathPrefix))
					{
						// A part that matches no entry contributes "" and is dropped. A rooted
						// part makes Path.Combine discard everything before it.
						SubstitutionPathType type = GetSubstitutionPathType (part.ToLower ());
						retValue = System.IO.Path.Combine (retValue, GetRealPath (type));
					}
					else
					{
						retValue = System.IO.Path.Combine (retValue, part);
					}
				}
			}
			return retValue;
		}
	}
}
