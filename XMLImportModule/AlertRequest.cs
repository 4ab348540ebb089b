/*
 * Declares a small value type that pairs a request name string with an integer count.
 */
using System;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.XMLImportBelmevia;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.modules.XMLImport
{
	struct AlertRequest
	{
		public String RequestName;
		public int Count;
	}

}
