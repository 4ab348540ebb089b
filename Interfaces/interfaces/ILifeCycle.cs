namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// Base interface for all modules and mediator
	/// LORVETOR Modular Application Framework (OMAF) - This interface should be implemented by modules (via IModule) and implemented by Mediator
	/// </summary>
	public interface ILifeCycle
	{
		/// <summary>
		/// Start the implemented object
		/// </summary>
		void Start();

		/// <summary>
		/// Pause the running implemented object
		/// </summary>
		void Pause();

		/// <summary>
		/// Stop the started implemented object
		/// </summary>
		void Stop();

		/// <summary>
		/// Get state of implemented LifeCycle object
		/// </summary>
		/// <returns>state of a module</returns>
		LifeCycleState GetState();
	}
}
