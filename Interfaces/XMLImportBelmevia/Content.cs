using System;
using System.Xml.Serialization;

namespace de.lorvetor.belvatra.XMLImportBelmevia.Content
{
	/// <summary>
	/// common part of all content files of a poi
	/// </summary>
	public class Icontent
	{
		public String uid;
		public String title;
		public String description;

		/// <summary>
		/// The XML wraps the list in a contextFields element with one contextField element per
		/// entry.
		/// </summary>
		[XmlArrayItem("contextField")]
		public IContextField[] contextFields;
	}

	/// <summary>
	/// the uid of a context (vocabulary term) a content belongs to
	/// </summary>
	public class IContextField
	{
		public String context;
	}
}

namespace de.lorvetor.belvatra.XMLImportBelmevia.Content.Text
{
	/// <summary>
	/// text content
	/// </summary>
	public class text : Icontent
	{
	}
}

namespace de.lorvetor.belvatra.XMLImportBelmevia.Content.Image
{
	/// <summary>
	/// image content, the image itself is bin/uid.jpg
	/// </summary>
	public class image : Icontent
	{
		/// <summary>
		/// Not read from the XML, so after deserialization alone it stays null until set.
		/// </summary>
		[XmlIgnore]
		public String fileName;
	}
}

namespace de.lorvetor.belvatra.XMLImportBelmevia.Content.Audio
{
	/// <summary>
	/// audio content, the audio itself is bin/uid.mp3
	/// </summary>
	public class audio : Icontent
	{
		/// <summary>
		/// Not read from the XML, so it stays null until set separately.
		/// </summary>
		[XmlIgnore]
		public String fileName;
	}
}
