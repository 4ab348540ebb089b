using System;

namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// Class to test if a class is a subtype of another class or a subtype of an interface 
	/// </summary>
	public class TypeChecker 
	{
		/// <summary>
		/// Check if subType is equal or a subtype of baseType
		/// </summary>
		/// <param name="subType">Type to check for being subtype of baseType</param>
		/// <param name="baseType">Type to which to check for subTypes</param>
		/// <returns>true if subType is subType of baseType, false if not</returns>
		public static bool IsEqualOrSubTypeOf(Type subType, Type baseType)
		{
			// A null subType or baseType throws NullReferenceException below.
			bool result = false;

			// look if types are the same
			if(subType.FullName == baseType.FullName)
			{
				result = true;
			}
			// if baseType is interface search for implemented interface
			else if(baseType.IsInterface)
			{
				// GetInterfaces includes interfaces inherited from base types and other
				// interfaces.
				Type[] implementedInterfaces = subType.GetInterfaces();

				// search for implemented interfaces
				foreach (Type implementedInterface in implementedInterfaces)
				{
					if(implementedInterface.FullName == baseType.FullName)
					{
						result = true;
						break;
					}
				}
			}
			// search for subType
			else if(subType.IsSubclassOf(baseType))
			{
				result = true;
			}

			return result;
		}
	}
}
