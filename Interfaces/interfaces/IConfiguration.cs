using System;

namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// Interface for accessing data in configuration file
	/// Assumptations about layout of configuration file
	/// Main structure
	/// <config>
	///		<group_1 />
	///		<group_2>
	///			<value_1 key="KEY_NAME">VALUE</value_1> 
	///			<value_2 key="KEY_NAME" />
	///			<value_3 key="KEY_NAME" count="4">MULTI_VALUE_1 MULTI_VALUE_2 MULTI_VALUE_3 MULTI_VALUE_4</value_3>
	///		</group_2>
	///	</config>
	/// </summary>
	public interface IConfiguration
	{
		/// <summary>
		/// Get value of key 'key'; group is list of nodes ^= path to searched node
		/// group string here doesn't have to start with '/', it is done by method automaticaly; but it have to end without '/'
		/// </summary>
		/// <param name="group">first node until searched node</param>
		/// <param name="key">attribute name of searched node, attribute contains value</param>
		/// <returns>value of key as string</returns>
		String GetValueAsString(String group, String key);
		
		/// <summary>
		/// Get value of key 'key'; group is list of nodes ^= path to searched node
		/// group string here doesn't have to start with '/', it is done by method automaticaly; but it have to end without '/'
		/// </summary>
		/// <param name="group">first node until searched node</param>
		/// <param name="key">attribute name of searched node, attribute contains value</param>
		/// <returns>value of key as double</returns>
		double GetValueAsDouble(String group, String key);
		
		/// <summary>
		/// Get value of key 'key'; group is list of nodes ^= path to searched node
		/// group string here doesn't have to start with '/', it is done by method automaticaly; but it have to end without '/'
		/// </summary>
		/// <param name="group">first node until searched node</param>
		/// <param name="key">attribute name of searched node, attribute contains value</param>
		/// <returns>value of key as int</returns>
		int GetValueAsInt32(String group, String key);

		/// <summary>
		/// Get values of key 'key' contained as multi values in one attribute; group is list of nodes ^= path to searched node
		/// group string here doesn't have to start with '/', it is done by method automaticaly; but it have to end without '/'
		/// </summary>
		/// <param name="group">first node until searched node</param>
		/// <param name="key">attribute name of searched node, attribute contains value</param>
		/// <returns>value of key as string[]</returns>
		String[] GetValuesAsString(String group, String key);

		/// <summary>
		/// Get values of key 'key' contained as multi values in one attribute; group is list of nodes ^= path to searched node
		/// group string here doesn't have to start with '/', it is done by method automaticaly; but it have to end without '/'
		/// </summary>
		/// <param name="group">first node until searched node</param>
		/// <param name="key">attribute name of searched node, attribute contains value</param>
		/// <returns>value of key as double[]</returns>
		double[] GetValuesAsDouble(String group, String key);

		/// <summary>
		/// Get values of key 'key' contained as multi values in one attribute; group is list of nodes ^= path to searched node
		/// group string here doesn't have to start with '/', it is done by method automaticaly; but it have to end without '/'
		/// </summary>
		/// <param name="group">first node until searched node</param>
		/// <param name="key">attribute name of searched node, attribute contains value</param>
		/// <returns>value of key as int[]</returns>
		int[] GetValuesAsInt32(String group, String key);
		/// <summary>
		/// disposes the opened document
		/// </summary>
		void ClearDocument();
	}
}
