namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// enumeration of lifecycle states
	/// LORVETOR Modular Application Framework (OMAF) - This enmueration describes states of LifeCycle modules (that implements ILifeCycle)
	/// </summary>
	public enum LifeCycleState
	{
		/// <summary>
		/// Created is 0, the default of an unset LifeCycleState field.
		/// </summary>
		Created,
		Initiated,
		Started,
		Paused,
		Stopped
	}
}
