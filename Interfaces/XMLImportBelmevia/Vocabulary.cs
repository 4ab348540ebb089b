using System;
using System.Xml.Serialization;

namespace de.lorvetor.belvatra.XMLImportBelmevia.Vocabulary
{
	/// <summary>
	/// a vocabulary file (poi categories or contexts) with its terms
	/// </summary>
	public class vocabulary
	{
		/// <summary>
		/// Terms are repeated term elements directly under the root, with no wrapper.
		/// </summary>
		[XmlElement("term")]
		public vocabularyTerm[] term;
	}

	/// <summary>
	/// one term of a vocabulary
	/// </summary>
	public class vocabularyTerm
	{
		public String uid;
		public String title;
	}
}
