/*
 * Reads settings from an XML file at the given path. The file is loaded on the first lookup and
 * kept until ClearDocument drops it. Each lookup searches elements by a lowercased tag name and
 * returns the text of the first matching attribute or child, or null when nothing matches.
 * GetValues collects every match instead.
 */
using System;
using System.Collections;
using System.Xml;

/// <summary>
/// Diese Klasse liest sämtliche Einstellungen aus einer XML-Datei im angegebenen Pfad aus.
/// </summary>

namespace de.lorvetor.belvatra.mediator
{
	class ConfigReader
	{
		private string m_configFilePath;
		private XmlDocument m_document;

		public ConfigReader (string configFilePath)
		{
			m_configFilePath = configFilePath;
			m_document = null;
		}

		private void LoadDocument ()
		{
			m_document = new XmlDocument ();
			// With no resolver, loading the file does not fetch external resources such as DTDs.
			m_document.XmlResolver = null;
			m_document.Load (m_configFilePath);
		}
		public void ClearDocument ()
		{
			// The next lookup will load the file from disk again and see any changes made to it
			// since.
			m_document = null;
		}

		public string GetAttribute(string node, string attribute)
		{
			string retVal = null;
			if (m_document == null)
			{
				LoadDocument ();
			}
			// GetElementsByTagName is case-sensitive, so only lowercase element names in the file
			// can match, while attribute names are compared case-insensitively.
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
			return retVal;
		}

		/// <summary>
		/// Liefert den Wert aus der Gruppe für den angegebenen String
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public string GetValue (string group, string key)
		{
			string retVal = null;
			if (m_document == null)
			{
				LoadDocument ();
			}

			// Elements are searched in document order, and the first child whose name matches in
			// any group wins, so later duplicates are ignored.
			XmlNodeList groups = m_document.GetElementsByTagName (group.ToLower ());
			bool found = false;
			foreach (XmlNode groupNode in groups)
			{
				foreach (XmlNode node in groupNode.ChildNodes)
				{
					if (node.Name.ToLower () == key.ToLower ())
					{
						retVal = node.InnerText;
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
		/// Liefert die Werte der Gruppe für den angegebenen String
		/// </summary>
		/// <param name="group"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public string[] GetValues (string group, string key)
		{
			ArrayList values = new ArrayList ();
			if (m_document == null)
			{
				LoadDocument ();
			}

			// Every matching child of every matching group is added. If none match, the result is
			// an empty array rather than null.
			XmlNodeList groups = m_document.GetElementsByTagName (group.ToLower ());
			foreach (XmlNode groupNode in groups)
			{
				foreach (XmlNode node in groupNode.ChildNodes)
				{
					if (node.Name.ToLower () == key.ToLower ())
					{
						values.Add (node.InnerText);
					}
				}
			}
			return (string[]) values.ToArray (typeof (string));
		}
	}
}
